/*
 * Runs a player vehicle on top of CarController. Each physics step it feeds player input into the
 * drivetrain, deciding gear requests, cruise throttle and clutch. It also keeps exhaust particles,
 * the fuel gauge, the speed label and paint dirt in step with the drivetrain. Awake caches the
 * transform, camera script and axles, and Initialize relies on them; Initialize binds input
 * callbacks, picks the camera and applies vehicle properties through SetProperties. Camera modes,
 * headlamp beams, rain, turn signals, horn and waypoint tracking are also handled here. Position
 * and rotation can be saved to and restored from a dictionary.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleInputManager : CarController
{
    /// <summary>
    /// One object per beam. ChangeBeam steps _beam through them, and IsHeadlamps only reports
    /// lights on when exactly two lamps are assigned.
    /// </summary>
    public GameObject[] Headlamps;
    /// <summary>
    /// Start turns off receiveShadows on these. In first-person views they are disabled and their
    /// parent's renderer stops receiving shadows, so each one needs a parent with a Renderer.
    /// </summary>
    public Renderer[] ShadowCasters;
    /// <summary>
    /// The first material slot of each renderer takes the paint material and the dirt amount. Null
    /// entries are skipped.
    /// </summary>
    public Renderer[] PaintDirtTargets;
    /// <summary>
    /// These materials copy the paint's base texture and color in SetPaint.
    /// </summary>
    public Material[] PaintTextureTargets;
    public Material Aluminium;
    public Material Chrome;
    /// <summary>
    /// Camera anchors. The tag of each anchor chooses the mode in SetCamera: FirstPersonCamera,
    /// FirstPersonObjects, FollowCamera, TopCamera, or a fixed view for any other tag.
    /// </summary>
    public Transform[] DrivingCameras;
    /// <summary>
    /// Shown in first-person views, while ExteriorObjects are hidden at the same time.
    /// </summary>
    public GameObject[] InteriorObjects;
    public GameObject[] ExteriorObjects;
    public VehicleDashboard Dashboard;
    public AudioSource HornAudio;
    public GameObject AccessoryRoot;

    protected PlayerInput _input;
    protected Transform _transf;
    /// <summary>
    /// Holds whichever camera script SetCamera enabled last. Awake starts it as the game manager's
    /// CameraSmoothFollow.
    /// </summary>
    protected MonoBehaviour MainCamera;
    /// <summary>
    /// Position at the previous physics step. The distance and dirt updates measure movement from
    /// here.
    /// </summary>
    protected Vector3 _prevPos;
    protected CarGameManager _gm;
    protected TrafficWaypoint _currentWaypoint;
    /// <summary>
    /// Sum of world units moved, before the scaling done in TravelDistance.
    /// </summary>
    protected float _travelDistance;
    protected IWManager _iw;
    
    protected UISprite _fuelui;
    protected UILabel _speedui;
    
    /// <summary>
    /// The getter scales the raw sum, so 216 units read as 2000. The setter stores the value
    /// unscaled: setting 108 and then reading gives 1000.
    /// </summary>
    public int TravelDistance { get { return Mathf.RoundToInt(_travelDistance * 1000 / 108f); } set { _travelDistance = value; } }
    public TrafficWaypoint Waypoint { get { return _currentWaypoint; } set { _currentWaypoint = value; } }
    public Drivetrain Drivetrain { get { return drivetrain; } }

    protected AccessoryProperties[] _accessories;
    protected FuelTank _fuelTank;
    protected Rain _rain;
    protected Axles _axles;
    protected AlarmBeacons _beacons;

    /// <summary>
    /// Shader property IDs, looked up once in Awake and reused by SetPaint and ApplyDirt.
    /// </summary>
    protected int _dirtid;
    protected int _basetexid;
    protected int _reflectcolorid;
    protected int _colorid; 
    
    /// <summary>
    /// Kept in 0..1 by the clamp in FixedUpdate. Setting Dirt pushes the value to the materials at
    /// once.
    /// </summary>
    protected float _dirt;
    public float Dirt
    {
        get
        {
            return _dirt;
        }
        set
        {
            _dirt = value;
            ApplyDirt();
        }
    }

    protected IWGameManager _ggm;
    protected ParticleSystem[] _exhausts;
    /// <summary>
    /// Index into DrivingCameras of the active view.
    /// </summary>
    protected int _cam;

    public AlarmBeacons Beacons { get { return _beacons; } }

    public FuelTank FuelTank
    {
        get
        {
            // Fetched lazily as the drivetrain's first tank. With no tanks it stays null, and
            // every access tries again.
            if(!_fuelTank && drivetrain.fuelTanks.Length > 0)
                _fuelTank = drivetrain.fuelTanks[0];

            return _fuelTank;
        }
    }

    public MonoBehaviour CameraScript { get { return MainCamera; } }
    
    public float Velocity
    {
        get
        {
            if (drivetrain)
                return drivetrain.velo;
            else return 0f;
        }
    }



    public AccessoryProperties[] Accessories
    {
        get
        {
            // With a root, accessories are searched among children including inactive ones, and
            // the search repeats while the result is empty. Without a root an empty array is
            // returned, so callers can loop over it.
            if (AccessoryRoot)
            {
                if(_accessories == null || _accessories.Length == 0)
                    _accessories = AccessoryRoot.GetComponentsInChildren<AccessoryProperties>(true);
            }
            else if (_accessories == null)
            {
                _accessories = new AccessoryProperties[0];
            }
            
            return _accessories;
        }
    }
   
    
    public int ActiveCamera { get { return _cam; } }
    /// <summary>
    /// Pending gear request set by PerformGearboxAction; -1 means none. GetInput consumes it.
    /// </summary>
    protected int _gear = -1;

    /// <summary>
    /// Cruise state. _cruiseVelo is the target in drivetrain.velo units, and 0 means cruise is off.
    /// _cruiseThrottle is computed in FixedUpdate and replaces player throttle in GetInput.
    /// </summary>
    private SSTools.CallbackArg _cruiseStatusCallback;
    private float _cruiseVelo;
    private float _cruiseThrottle;
    
    public virtual IDictionary SerializeState()
    {
        Dictionary<string, object> d = new Dictionary<string, object>();

        // A vehicle below -100 on y counts as fallen out of the world, so nothing is saved and an
        // empty dictionary is returned.
        if (_transf.position.y < -100f)
            return d;

        // x and y keep two decimals, while z is rounded to a whole number. Rotation is rounded the
        // same way on the next line.
        d.Add("pos", new float[] { (float)Math.Round(_transf.position.x, 2), (float)Math.Round(_transf.position.y, 2), (float)Math.Round(_transf.position.z) });
        d.Add("rot", new float[] { (float)Math.Round(_transf.eulerAngles.x, 2), (float)Math.Round(_transf.eulerAngles.y, 2), (float)Math.Round(_transf.eulerAngles.z) });

        return d;
    }

    public virtual void DeserializeState(IDictionary d)
    {
        if (d == null)
            return;
       
        if (d.Contains("pos"))
        {
            // The list needs at least three entries that SSTools.ToFloat can read.
            IList p = d["pos"] as IList; 
            
            // A saved height below -100 stops the restore. The "trailer" key is removed from the
            // caller's dictionary, and rotation is not applied.
            if (SSTools.ToFloat(p[1]) < -100f)
            {
                d.Remove("trailer");
                return;
            }
            else _transf.position = new Vector3(SSTools.ToFloat(p[0]), SSTools.ToFloat(p[1]), SSTools.ToFloat(p[2])); 

        }
        
        if (d.Contains("rot"))
        {
            IList r = d["rot"] as IList;

           // Rotation is restored on its own, so a dictionary holding only "rot" still turns the
           // vehicle.
           _transf.eulerAngles =  new Vector3(SSTools.ToFloat(r[0]), SSTools.ToFloat(r[1]), SSTools.ToFloat(r[2]));

        }  
    }


    public virtual Bounds GetBounds()
    {
        return SSTools.CalculateBounds(this.gameObject);
    }

    public void StartRain(bool rain)
    {
        // The rain system is told whether the view is first-person, so it can match the camera
        // location.
        if (_rain)
            _rain.SetRaining(rain, IsFirstPersonCamera());
    }

    public void PauseRain()
    {
        if (_rain)
            _rain.Pause();
    }


    public void ResumeRain()
    {
        if (_rain)
            _rain.Resume();
    }

    public int OnWipers()
    {
        // Without a rain system the result is 0; otherwise it is whatever SwitchWipers returns.
        if (!_rain)
            return 0;


        return _rain.SwitchWipers();
    }

    public bool IsRainSystemAvailable()
    {
        return _rain != null;
    }

    public void ResetDistancePosition()
    {
        _prevPos = _transf.position;
    }

    protected override void Awake()
    {
        base.Awake();

        _transf = transform;
               
        // MainCamera is only set when a game manager exists. Initialize and SetCamera call into
        // MainCamera, so they need it.
        _gm = CarGameManager.Instance() as CarGameManager;
        
        if (_gm)
        {
            MainCamera = _gm.MainCamera.GetComponent<CameraSmoothFollow>();
        }

        // Stays null when the manager is not an IWGameManager.
        _ggm = _gm as IWGameManager;

        _rain = GetComponentInChildren<Rain>();
        _axles = GetComponent<Axles>();
        _beacons = GetComponent<AlarmBeacons>();
        
        if(_beacons)
        {
            // Beacons start without a menu button. SetAccessories initializes them again with the
            // button when a beacons accessory is shown.
            _beacons.Initialize(null);

            SoundController sndctrl = GetComponent<SoundController>();

            if (sndctrl)
                sndctrl.alarm = _beacons;
        }

        

        _dirtid = Shader.PropertyToID("_DirtAmount");
        _basetexid = Shader.PropertyToID("_BaseTex");
        _reflectcolorid = Shader.PropertyToID("_ReflectColor");
        _colorid = Shader.PropertyToID ("_Color");
    }

    protected override void Start()
    {
        base.Start();
		
       // The fuel and speed widgets are only wired up when the menu helper exists.
       if(GameMenuHelper.Instance)
       {
			_fuelui = GameMenuHelper.Instance.Fuel;
			// The fuel widget's parent is hidden for vehicles without a tank.
			_fuelui.transform.parent.gameObject.SetActive(FuelTank != null);
			_speedui = GameMenuHelper.Instance.Speed;
       }

        foreach (Renderer rend in ShadowCasters)
            rend.receiveShadows = false;

        // Distance counting starts from the spawn position.
        _prevPos = _transf.position;
    }

    protected override void Update()
    {
        base.Update();

        // _exhausts is only filled by SetAccessories when an exhaust accessory is shown.
        if(_exhausts != null)
        {
            foreach (ParticleSystem ps in _exhausts)
            {
                // Exhaust particles scale with rpm, for example 1000 rpm gives 12 particles per
                // second at speed 0.5. They darken from white to black as throttle goes from 0 to
                // 1, and stop when the tank is empty; a vehicle without a tank never runs dry.
                if (FuelTank == null || FuelTank.currentFuel > 0)
                {
                    ps.emissionRate = drivetrain.rpm * 0.012f;
                    ps.startSpeed = drivetrain.rpm * 0.0005f;
                    ps.startColor = Color.Lerp(Color.white, Color.black, throttle);
                }
                else
                    ps.emissionRate = 0f;
            }       
        }

        if(FuelTank != null)
        {
            // Fill is the fraction of capacity. Colors by fraction: 0.6 gives dark green, 0.4
            // yellow, 0.2 orange and 0.1 red.
            _fuelui.fillAmount = FuelTank.currentFuel / FuelTank.tankCapacity;
            if (_fuelui.fillAmount >= 0.5f)
                _fuelui.color = SSTools.darkgreen;
            else if (_fuelui.fillAmount >= 0.3f)
                _fuelui.color = Color.yellow;
            else if (_fuelui.fillAmount >= 0.15f)
                _fuelui.color = SSTools.orange;
            else
                _fuelui.color = Color.red;
        }        
    }

    protected override void FixedUpdate()
    {
        base.FixedUpdate();

        if (_speedui != null)
			_speedui.text = Mathf.RoundToInt(drivetrain.FakeVeloKmh).ToString();

        if (_cruiseVelo > 0)
        {
            // Below 3 velocity units, cruise is cancelled and reported as off. The return also
            // skips the distance, dirt and grip updates for this step.
            if(drivetrain.velo < 3f)
            {
                _cruiseVelo = 0f;
                if (_cruiseStatusCallback != null)
                    _cruiseStatusCallback(false); 
                return;
            }
            
            float diff = _cruiseVelo - drivetrain.velo;
            
            // Lerp clamps its factor to 0..1. A shortfall of 2 gives 0.55, a shortfall of 4 or
            // more gives full throttle, and at or above the target the throttle holds at 0.1.
            _cruiseThrottle = Mathf.Lerp(0.1f, 1f, diff / 4f);
        }

        Vector3 pos = _transf.position;
        float dist = (pos - _prevPos).magnitude;
        
        _travelDistance += dist;

        _prevPos = _transf.position;
        // Driving wears dirt off at 0.0001 per unit moved, so 100 units clean 0.01.
        _dirt -= dist * 0.0001f;
        _dirt = Mathf.Clamp01(_dirt);
        ApplyDirt();

        // Above 30 km/h, every wheel gets half the largest lateral slip, clamped to 1, as
        // gripSlip. gripVelo rises 0.001 per km/h over 30, so 80 km/h gives 0.05. At or below 30
        // km/h the last values stay.
        if (drivetrain.FakeVeloKmh > 30f)
        {
            float maxSlip = 0f;

            foreach(Wheel wheel in _axles.allWheels)
            {
                float slip = Mathf.Abs(wheel.lateralSlip);

                if (slip > maxSlip)
                    maxSlip = slip;
            }

            foreach (Wheel wheel in _axles.allWheels)
            {
                wheel.gripSlip = Mathf.Clamp01(maxSlip) * 0.5f;
                wheel.gripVelo = (drivetrain.FakeVeloKmh - 30f) * 0.001f;
            }
        }
    }

   

    protected override void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear)
    {
        // The input source supplies only the four axes. Clutch and engine start are fixed at the
        // end.
        _input.GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput);

        // A request from reverse into a forward gear, or from a forward gear into reverse, while
        // velo is above 1 grinds the gears and keeps the current gear. Any other request is taken
        // as is. Either way the request is cleared after one use.
        if (_gear >= 0)
        {
            if (drivetrain.gear == drivetrain.firstReverse)
            {
                if (_gear >= drivetrain.first && drivetrain.velo > 1f)
                {
                    drivetrain.grindGears = true;
                    targetGear = drivetrain.gear;
                }
                else
                    targetGear = _gear;
            }
            else if (drivetrain.gear >= drivetrain.first)
            {
                if (_gear == drivetrain.firstReverse && drivetrain.velo > 1f)
                {
                    drivetrain.grindGears = true;
                    targetGear = drivetrain.gear;
                }
                else
                    targetGear = _gear;               
            }
            else
            {
                targetGear = _gear;
            }
            _gear = -1;
        }
        else
        {
            targetGear = drivetrain.gear;
        }
            
        // Once the drivetrain holds the target gear, the input's shown gear is synced. The follow
        // camera locks when orbited only while in reverse.
        if(drivetrain.gear == targetGear && _input.Gear != drivetrain.gear)
        {
            _input.SetGear(drivetrain.gear);

            if (drivetrain.gear == drivetrain.firstReverse)
            {
                if (CameraScript as CameraSmoothFollow)
                    (CameraScript as CameraSmoothFollow).LockWhenOrbited = true;
            }
            else
            {
                if (CameraScript as CameraSmoothFollow)
                    (CameraScript as CameraSmoothFollow).LockWhenOrbited = false;
            }
        }

        // While cruising, braking above 0.2 lowers the target by 4 units per second, so cruising
        // at 20 and braking for 1 second gives 16. Below 5 cruise is cancelled. Throttle above 0.9
        // raises the target by 1 unit per second. Player throttle is always replaced by the cruise
        // throttle.
        if(_cruiseVelo > 0)
        {
            if(brakeInput > 0.2f)
            {
                _cruiseVelo -= 4f * Time.deltaTime;
                if (_cruiseVelo < 5f)
                {
                    _cruiseVelo = 0f;
                    if(_cruiseStatusCallback != null)
                        _cruiseStatusCallback(false);
                }
            }
            else if(throttleInput > 0.9f)
               _cruiseVelo += Time.deltaTime;

            throttleInput = _cruiseThrottle;
        }

        clutchInput = 0f;
        startEngineInput = false;

    }

    public virtual void Initialize(VehicleProperties vp, PlayerInput input, int Cam, int gearbox)
    {
        // GetInput reads from _input, so this must run before the first physics step that drives.
        _input = input;

        SteeringWheel steering = GetComponentInChildren<SteeringWheel>();

        if(steering != null)
            steering.carController = this;

        TurnSignals ts = GetComponent<TurnSignals>();

        if (ts)
        {
            ts.SetSignalsCallback(OnTurnSignals);
        }
        
        // MainCamera comes from Awake, so a scene without a game manager fails here.
        CameraFreeView gcam = MainCamera.GetComponent<CameraFreeView>();

        if (gcam != null)
            gcam.Controller = this;

        // A camera index at or past the end of DrivingCameras falls back to 0.
        if (Cam >= DrivingCameras.Length)
            Cam = 0;

        _cam = SetCamera(Cam);

        Drivetrain d = GetComponent<Drivetrain>();
        
        // Properties are applied before the gearbox settings below, so the drivetrain has its
        // gears by the time d.first is read.
        SetProperties(vp);
     
        // Vehicle ID 20 is limited to gearbox mode 1.
        if (vp.ID == 20 && gearbox > 1)
            gearbox = 1;

        // Gearbox 0 keeps drivetrain defaults. Mode 1 turns off autoReverse. Mode 2 and above also
        // enables the shifter and turns off automatic.
        if (gearbox > 0)
            d.autoReverse = false;

        if (gearbox > 1)
            d.shifter = true;

        if(gearbox > 1)
            d.automatic = false;

        d.gear = d.first;

        _input.SetGearbox(gearbox, d);
        _input.SetGear(d.gear);

        // An existing gearbox handler on the input is kept.
        if (input.GearboxAction == null)
            input.GearboxAction = PerformGearboxAction;
        
        _input.BindCallbacks(PerformDirLeftAction, PerformDirRightAction, PerformHornAction);

        Rigidbody rb = GetComponent<Rigidbody>();

        // Rear suspension is made 10 percent stiffer than the front.
        SetSuspensionProperties(rb.mass, 1f, 1.1f);

        _iw = IWManager.Instance;
        // Subscribed on every Initialize and never removed, so calling it
        // repeatedly or destroying the vehicle leaves extra handlers behind.
        _iw.OnTargetReached += OnIWTargetReached;

        // Gives the vehicle a small forward speed of 0.25 at spawn.
        rb.velocity = _transf.forward * 0.25f;
    }

   
    public void SetSuspensionProperties(float mass, float frontCoef = 1f, float rearCoef = 1f )
    {
        Wheel[] wheels = _axles.allWheels;
        
        // Rate is weight per wheel divided by rear suspension travel, plus 25 percent. For 1200 kg
        // on 4 wheels with 0.2 travel: 2940 / 0.2 = 14700, then 18375. The front gets 18375 and
        // the rear 20212.5 with coefficients 1 and 1.1.
        float rate = ((mass * 9.8f) / wheels.Length) / _axles.rearAxle.suspensionTravel;
               
        rate *= 1.25f;
        
        _axles.frontAxle.suspensionRate = rate * frontCoef;
        _axles.rearAxle.suspensionRate = rate * rearCoef;

        // Extra axles use the rear coefficient. Rates are set on both axles and wheels.
        foreach (Axle a in _axles.otherAxles)
        {
            a.suspensionRate = rate * rearCoef;
            foreach (Wheel w in a.wheels)
            {
                w.suspensionRate = rate * rearCoef;
            }
        }

        foreach(Wheel w in _axles.frontAxle.wheels)
        {
            w.suspensionRate = rate * frontCoef;
        }

        foreach (Wheel w in _axles.rearAxle.wheels)
        {
            w.suspensionRate = rate * rearCoef;
        }
    }

    public void SetProperties(VehicleProperties vp)
    {
        // The drivetrain is set up first, and CalcValues runs after the torque curve and gears are
        // in place. _dirt is set before SetPaint because SetPaint writes it into the materials.
        WheelProperties wp = vp.GetWheel(vp.ActiveWheel);
        PaintProperties pp = vp.GetPaint();

        Drivetrain d = GetComponent<Drivetrain>();
        
        d.shiftTime = vp.GetShiftTime();

        d.SetTorqueCurve(vp.GetTorqueCurve(), true);
        d.SetGearRatios(vp.GetGears(), vp.GetFinalDrive());
        Debug.Log("engine.Gears = " + string.Join(", ", new List<float>(vp.GetGears()).ConvertAll(x => x.ToString()).ToArray()));
        d.fuelConsumptionAtConstantSpeed = vp.GetFuelConsumption();

        d.CalcValues(1f, true);
        d.CalcIdleThrottle();

        FuelTank tank = GetComponent<FuelTank>();

        if(tank)
        {
            tank.tankCapacity = vp.GetTankCapacity();
            tank.currentFuel = vp.Fuel;
        }

        _dirt = vp.Dirt;

        // A custom color is written into the paint's shared material before it is applied.
        if (pp.Custom)
            pp.Mat.color = vp.CustomColor;

        SetPaint(pp);
        
        SetWheels(wp);
        SetAccessories(vp.Accessories);

        SetLifeSupport(vp.LifeSupportArray);

    }

    /// <summary>
    /// args is an object array. If the first entry is true, the second is an exact gear. Otherwise
    /// the second is a direction: positive asks for first gear from reverse or neutral, and zero or
    /// negative asks for reverse from a forward gear or neutral. Other cases leave no request.
    /// </summary>
    protected void PerformGearboxAction(object args)
    {
        object[] param = args as object[];

        if ((bool)param[0])
        {
            _gear = (int)param[1];
            return;
        }

        int up = (int)param[1];
        
        if (up > 0)
        {
            if (drivetrain.gear == drivetrain.firstReverse || drivetrain.gear == drivetrain.neutral)
                _gear = drivetrain.first;
        }
        else
        {
            if (drivetrain.gear >= drivetrain.first || drivetrain.gear == drivetrain.neutral)
                _gear = drivetrain.firstReverse;
        }
    }


    private void OnIWTargetReached(object arg)
    {
        object[] parms = arg as object[];

        // Entries 2 and 3 are the reached route index and the route count. Index 1 of 3 moves the
        // target to 2, and index 2 of 3 clears the route.
        int routeIdx = (int)parms[2];
        int routeCount = (int)parms[3];
        Debug.Log("OnIWTargetReached: " + routeIdx.ToString() + ", " + routeCount.ToString());

        if(routeIdx + 1 < routeCount)
            _iw.SetRouteTarget(routeIdx + 1);
        else
            _iw.ClearRoute();
    }

    private void OnTurnSignals(object arg)
    {
        object[] parms = arg as object[];
        
        // The three flags from TurnSignals are forwarded to the input's indicator display.
        _input.SetDirLights((bool)parms[0], (bool)parms[1], (bool)parms[2]);
    }

    private void PerformHornAction(object args)
    {
        bool play = (bool)args;

        if (HornAudio) {

            // The horn loops for as long as it is held, until a false call stops it.
            if (play)
            {
                HornAudio.loop = true;
                HornAudio.Play();
            }
            else
                HornAudio.Stop();
        }
    }


    private void PerformDirLeftAction()
    {
        TurnSignals ts = GetComponent<TurnSignals>();

        // Toggles the left signal and always turns the right one off. The right action mirrors
        // this.
        if (ts)
            ts.SetDirLights(!ts.Left, false);
    }

    private void PerformDirRightAction()
    {
        TurnSignals ts = GetComponent<TurnSignals>();

        if (ts)
            ts.SetDirLights(false, !ts.Right);
    }

    public void AddFuel(float f)
    {
        // Fuel is added with no cap at tank capacity.
        if(FuelTank != null)
            FuelTank.currentFuel += f;
    }

    public float GetFuelLevel()
    {
        if (FuelTank != null)
            return FuelTank.currentFuel;
        else
            return 0f;
    }

    public float GetFuelConsumed()
    {
        if (FuelTank != null)
            return FuelTank.FuelConsumed;
        else
            return 0f;
    }

    public void ResetFuelConsumed()
    {
        if (FuelTank != null)
            FuelTank.FuelConsumed = 0f;
    }

    public virtual int ChangeCamera()
    {
        // With zero or one camera the view is left alone and 0 is returned.
        if (DrivingCameras.Length <= 1)
            return 0;

        _cam++;
        // The index wraps, so with 3 cameras index 2 goes to 0.
        _cam %= DrivingCameras.Length;
        
        SetCamera(_cam);

        if (_rain)
            _rain.SetCamraLocation(IsFirstPersonCamera());

        return _cam;
    }

    public virtual int GetMaxCameras()
    {
        return DrivingCameras.Length;
    }

    public virtual bool IsFirstPersonCamera()
    {
        return DrivingCameras[_cam].tag == "FirstPersonCamera";
    }

    public virtual int GetActiveCamera()
    {
        return _cam;
    }


    public int SetCamera(int Cam)
    {
         // All three camera scripts are expected on the same object as MainCamera.
         // FirstPersonObjects shows the interior but falls to the fixed-view branch for camera
         // placement.
         CameraSmoothFollow smooth = MainCamera.GetComponent<CameraSmoothFollow>();
        CameraFreeView free = MainCamera.GetComponent<CameraFreeView>();
        CameraTopFollow top = MainCamera.GetComponent<CameraTopFollow>();
        bool firstObjects = DrivingCameras[Cam].tag == "FirstPersonObjects";
        bool firstCamera = DrivingCameras[Cam].tag == "FirstPersonCamera";
        bool followCam = !firstCamera && DrivingCameras[Cam].tag == "FollowCamera";
        
        ActivateFirstPersonObjects(firstCamera || firstObjects);
        
        // Flares saved when entering the top view are put back on active lamps.
        foreach (GameObject hl in Headlamps)
        {
            if(hl.activeSelf && _flare != null)
                hl.GetComponent<Light>().flare = _flare;
        }

        if (_beacons)
            _beacons.SetFirstPersonCamera(firstCamera);

        if (firstCamera)
        {
            // First-person uses the free view, parented to the vehicle and aimed from the anchor.
            MainCamera = free;
            MainCamera.transform.parent = _transf;
            free.Target = DrivingCameras[Cam];
            free.enabled = true;
            smooth.enabled = false;
            top.enabled = false;
            free.Reset();
        }
        else if (followCam)
        {
            smooth.enabled = true;
            free.enabled = false;
            top.enabled = false;
            MainCamera = smooth;
            // The follow camera is unparented. Its distance and height are the absolute local
            // offsets of the anchor, and the height ratio falls back to 0.5 without
            // CameraSettings.
            MainCamera.transform.parent = null;
            CameraSettings cs = DrivingCameras[Cam].GetComponent<CameraSettings>();
            smooth.Target = _transf;
            smooth.Distance = Mathf.Abs(DrivingCameras[Cam].localPosition.z);
            smooth.Height = Mathf.Abs(DrivingCameras[Cam].localPosition.y);
            if (cs != null)
                smooth.TargetHeightRatio = cs.HeightRatio;
            else
                smooth.TargetHeightRatio = 0.5f;

            smooth.Reset();
        }
        else
        {
            free.enabled = false;
            smooth.enabled = false;
            // A fixed view copies the anchor pose and rides with the vehicle. MainCamera keeps its
            // previous script unless the top view is chosen.
            MainCamera.transform.position = DrivingCameras[Cam].position;
            MainCamera.transform.rotation = DrivingCameras[Cam].rotation;
            MainCamera.transform.parent = _transf;

            if (DrivingCameras[Cam].tag == "TopCamera")
            {
                
                top.enabled = true;

                // The top view strips flares from active lamps, saving the first one so it can be
                // restored later.
                foreach (GameObject hl in Headlamps)
                {
                    if (hl.activeSelf)
                    {
                        if(_flare == null)
                            _flare = hl.GetComponent<Light>().flare;

                        hl.GetComponent<Light>().flare = null;
                    }
                }

                top.Reset();
                MainCamera = top;
            }
            else
            {
                top.enabled = false;
            }
        }

        return Cam;
    }


    protected void ActivateFirstPersonObjects(bool active)
    {
        // First-person views show the interior and hide the exterior. Shadow casters are off in
        // those views and on otherwise.
        foreach (GameObject g in InteriorObjects)
            g.SetActive(active);

        foreach (GameObject g in ExteriorObjects)
            g.SetActive(!active);

        if (Dashboard)
            Dashboard.ShowNeedles(active);

        foreach (Renderer shadow in ShadowCasters)
        {
            shadow.transform.parent.GetComponent<Renderer>().receiveShadows = !active;
            shadow.enabled = !active;
        }
    }

    /// <summary>
    /// Accepts only a new waypoint facing within 90 degrees of the vehicle, and stores it as the
    /// current one. A waypoint at 120 degrees, or the current one again, is rejected.
    /// </summary>
    protected bool CheckValidWaypoint(TrafficWaypoint tw)
    {
        if (tw == null)
            return false;

        if (tw == _currentWaypoint)
            return false;

        float angle = Vector3.Angle(_transf.forward, tw.Transf.forward);

        if (angle >= 90f)
            return false;
      
        _currentWaypoint = tw;
        return true;
    }

    void OnTriggerEnter(Collider col)
    {
        // Colliders without a TrafficWaypoint give null, which the check rejects.
        TrafficWaypoint tw = col.GetComponent<TrafficWaypoint>();
        CheckValidWaypoint(tw);
    }

    public void OnMapShift(Vector3 shift)
    {
        // Only the follow camera is reset after the map shifts.
        CameraSmoothFollow smooth = MainCamera as CameraSmoothFollow;
        if (smooth)
            smooth.Reset();
    }

    
    public bool ChangeHeadlights()
    {
        bool ok = false;

        // If the lamp at _beam was off, only that lamp is turned on; every other lamp is turned
        // off. With beam 0 and all lamps off, lamp 0 comes on and true is returned. A second call
        // turns everything off and returns false.
        for (int i = 0; i < Headlamps.Length; i++)
        {
            Headlamps[i].SetActive(!Headlamps[i].activeSelf && i == _beam);
            ok = ok || Headlamps[i].activeSelf;
        }

        return ok;
    }

    protected int _beam;

    public int ChangeBeam()
    {
        // Turns the current lamp off and the next one on, even when the lights were off before.
        // With two lamps it alternates between 0 and 1.
        Headlamps[_beam].SetActive(false);

        _beam++;
        _beam %= Headlamps.Length;

        Headlamps[_beam].SetActive(true);

        return _beam;
    }
    public bool IsHeadlamps()
    {
        return Headlamps != null && Headlamps.Length == 2 && (Headlamps[0].activeSelf || Headlamps[1].activeSelf);
    }

    public int GetHeadlampBeam()
    {
        return _beam;
    }

    /// <summary>
    /// Flare saved by the top view so SetCamera can put it back on the headlamps.
    /// </summary>
    Flare _flare;

   



    /// <summary>
    /// Cruise:
    /// Toggle to keep the current velocity or go back to manual engine throttle
    /// </summary>
    public void SetCruiseControl(SSTools.CallbackArg stateCallback)
    {
        // Cruise only starts above 5 velocity units, locking the current speed as the target. The
        // callback is stored only when cruise is enabled, so disabling reports to the stored
        // callback.
        if (_cruiseVelo == 0f)
        {
            if (drivetrain.velo > 5f)
            {
                _cruiseStatusCallback = stateCallback;
                _cruiseVelo = drivetrain.velo;
                if (_cruiseStatusCallback != null)
                    _cruiseStatusCallback(true);
            }
        }
        else
        {
            _cruiseVelo = 0f;
            _cruiseThrottle = 0f;
            if (_cruiseStatusCallback != null)
                _cruiseStatusCallback(false);
        }
    }

    public void SetWheels(WheelProperties p)
    {
        if (!p)
            return;

        // Front wheels get the front mesh, while rear and extra axles get the rear mesh. Each
        // wheel model needs a MeshFilter with a Renderer.
        Axles axle = GetComponent<Axles>();

        foreach(Wheel wheel in axle.frontAxle.wheels)
        {
            MeshFilter filter = wheel.model.GetComponentInChildren<MeshFilter>();
            filter.mesh = p.FrontMesh;

            if (p.SecondMaterial != null)
            {
                Renderer rend = filter.GetComponent<Renderer>();
                // sharedMaterials returns an array, so it is edited and assigned back. A second
                // material fills or replaces slot 1, and without one the renderer is cut back to a
                // single slot.
                Material[] srcmat = rend.sharedMaterials;
                Material[] destmat = srcmat;

                if (srcmat.Length == 1)
                {
                    destmat = new Material[2] { srcmat[0], null };
                }

                destmat[1] = p.SecondMaterial;
                rend.sharedMaterials = destmat;
            }
            else
            {
                Renderer rend = filter.GetComponent<Renderer>();
                Material[] srcmat = rend.sharedMaterials;

                if (srcmat.Length == 2)
                    rend.sharedMaterials = new Material[1] { srcmat[0] };
            }
        }

        foreach (Wheel wheel in axle.rearAxle.wheels)
        {
            MeshFilter filter = wheel.model.GetComponentInChildren<MeshFilter>();
            filter.mesh = p.RearMesh;

            if (p.SecondMaterial != null)
            {
                Renderer rend = filter.GetComponent<Renderer>();
                Material[] srcmat = rend.sharedMaterials;
                Material[] destmat = srcmat;

                if (srcmat.Length == 1)
                {
                    destmat = new Material[2] { srcmat[0], null };
                }

                destmat[1] = p.SecondMaterial;
                rend.sharedMaterials = destmat;
            }
            else
            {
                Renderer rend = filter.GetComponent<Renderer>();
                Material[] srcmat = rend.sharedMaterials;

                if (srcmat.Length == 2)
                    rend.sharedMaterials = new Material[1] { srcmat[0] };
            }
        }
        
        foreach (Axle ax in axle.otherAxles)
        {
            foreach (Wheel wheel in ax.wheels)
            {
                MeshFilter filter = wheel.model.GetComponentInChildren<MeshFilter>();
                filter.mesh = p.RearMesh;

                if (p.SecondMaterial != null)
                {
                    Renderer rend = filter.GetComponent<Renderer>();
                    Material[] srcmat = rend.sharedMaterials;
                    Material[] destmat = srcmat;

                    if (srcmat.Length == 1)
                    {
                        destmat = new Material[2] { srcmat[0], null };
                    }

                    destmat[1] = p.SecondMaterial;
                    rend.sharedMaterials = destmat;
                }
                else
                {
                    Renderer rend = filter.GetComponent<Renderer>();
                    Material[] srcmat = rend.sharedMaterials;

                    if (srcmat.Length == 2)
                        rend.sharedMaterials = new Material[1] { srcmat[0] };
                }
            }
        }
    }

    public void SetPaint(PaintProperties p)
    {
        if (!p)
            return;


        for (int i = 0; i < PaintDirtTargets.Length; i++)
        {
            Renderer r = PaintDirtTargets[i];

            if (r)
            {
                Material[] mats = r.sharedMaterials;
                // The paint becomes slot 0, and dirt is written into that shared material, so
                // every renderer using it shows the same dirt.
                mats[0] = p.Mat;
                mats[0].SetFloat(_dirtid, _dirt);
                r.sharedMaterials = mats;
            }
        }

        for(int i = 0; i < PaintTextureTargets.Length; i++)
        {
            Material m = PaintTextureTargets[i];

            if(m != null)
            {
                m.mainTexture = p.Mat.GetTexture(_basetexid);
                m.color = p.Mat.GetColor(_colorid);
            }
        }

        if (Aluminium)
            Aluminium.SetFloat(_dirtid, _dirt);

        if (Chrome)
            Chrome.SetColor(_reflectcolorid, Color.Lerp(SSTools.reflectiongrey, Color.black, (1f - _dirt)));
    }

    /// <summary>
    /// Pushes the current dirt to the same materials without changing the paint. It runs from the
    /// Dirt setter and every physics step.
    /// </summary>
    private void ApplyDirt()
    {
        for (int i = 0; i < PaintDirtTargets.Length; i++)
        {
            Renderer r = PaintDirtTargets[i];

            if (r)
            {
                Material[] mats = r.sharedMaterials;
                mats[0].SetFloat(_dirtid, _dirt);
                r.sharedMaterials = mats;
            }
        }

        if (Aluminium)
            Aluminium.SetFloat(_dirtid, _dirt);

        if (Chrome)
            Chrome.SetColor(_reflectcolorid, Color.Lerp(SSTools.reflectiongrey, Color.black, (1f - _dirt)));
    }

    public void SetAccessories(int[] accessories)
    {
        // accessories is indexed by accessory type and holds the chosen ID. With accessories[type]
        // = 3, only the accessory of that type with ID 3 is shown.
        foreach(AccessoryProperties ap in Accessories)
        {
            bool found = accessories[(int)ap.Type] == ap.ID;

            ap.Show(found);

            if(ap.Type == AccessoryType.eExhaust && found)
            {
                ParticleSystem[] ps = ap.gameObject.GetComponentsInChildren<ParticleSystem>(true);

                // The exhaust particles of the shown exhaust replace any earlier set.
                _exhausts = new ParticleSystem[ps.Length];

                for (int i = 0; i < ps.Length; i++)
                    _exhausts[i] = ps[i];
            }

            if(ap.Type == AccessoryType.eBeacons && found)
            {
                // A shown beacons accessory replaces the beacons found in Awake, both for this
                // class and for the sound controller.
                _beacons = ap.gameObject.GetComponent<AlarmBeacons>();

                if(_beacons)
                    _beacons.Initialize(GameMenuHelper.Instance == null ? null : GameMenuHelper.Instance.BeaconsBtn);

                SoundController sndctrl = GetComponent<SoundController>();

                if (sndctrl)
                    sndctrl.alarm = _beacons;
            }
        }
    }

    public void SetLifeSupport(LifeSupportProperties[] lspa)
    {
        // Each name is searched under the previously found transform, so the entries form a chain
        // down the hierarchy. The walk stops at the first name that is not found.
        Transform find = _transf;

        foreach (LifeSupportProperties p in lspa)
        {
            find = SSTools.FindChildTransform(p.name, find, true);

            if (find == null)
                break;

            find.gameObject.SetActive(p.Owned);
        }

    }

}
