/*
 * Runs the ambulance driving scene on top of CarGameManager. Start binds the buttons and world
 * events, restores patients still on cooldown from GameData.PodData and picks a first emergency.
 * Update waits for IWManager to be ready, spawns the vehicle, and starts navigation once the first
 * cell change arrives. A patient goes from GetAvailablePatientData through navigation, loading and
 * unloading to a /patient/ request, the reward screen and the _expatients cooldown table. Fuel,
 * toll, help and car wash send pay or ad requests whose replies update token, funds and vehicle.
 * Queued ResourceUpdateData entries make the funds and life-support panels take turns.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Purchasing;


/// <summary>
/// Overrides CarGameManager's lifecycle, spawn point, low-quality and fuel-station/toll-gate hooks;
/// _local, GameData, MainCamera, LocalTestVehicle, _localVehicle and _gamepadInput come from the
/// base class.
/// </summary>
public class IWGameManager : CarGameManager
{
    /// <summary>
    /// Indexed by (int)InputMode. Start enables only the entry matching _local.InputMode, or none
    /// when a gamepad is connected, and OnInitialFadeIn, SpawnLocalVehicle and
    /// ShowAmbulanceGameplayUI use the same index.
    /// </summary>
    public PlayerInput[] PlayerInput = null;
    /// <summary>
    /// Read only when _local.RealGameplay is false; otherwise SpawnLocalVehicle takes the gearbox
    /// from the profile.
    /// </summary>
    public GearboxType TestGearbox = GearboxType.eAutomatic; // override for profile gearbox in standalone mode
    /// <summary>
    /// Seconds a delivered patient stays in _expatients before OnPatientUpdate resets it; 86400 s
    /// is 24 hours.
    /// </summary>
    public int ResetTime = 86400;
    public SSNotification Notification = null;

    /// <summary>
    /// Time.time at Start; StartExit subtracts it to get whole seconds of play for Stats.PlayTime.
    /// </summary>
    protected float _gameStartTime = 0;

    protected Transform _spawnPoint = null;
    /// <summary>
    /// This and the two vp_Timer fields below are stored so OnDestroy can cancel them.
    /// </summary>
    protected vp_Timer _fadeInTimer = null;

    /// <summary>
    /// Delivered patients keyed by patient number, each with a ResetTime in SSTools.Seconds()
    /// units; carried between scenes through GameData.PodData and dropped once that time has
    /// passed.
    /// </summary>
    protected Dictionary<int, PatientObjectData> _expatients = new Dictionary<int, PatientObjectData>();

    protected vp_Timer _patientUpdateTimer = null;
    protected vp_Timer _resourceTimer = null;

    protected GameMenuHelper _gmh = null;
    /// <summary>
    /// Assigned in SpawnLocalVehicle, so it stays null until the world is ready and the vehicle
    /// exists; many handlers test it first for that reason.
    /// </summary>
    protected VehicleInputManager _vim = null;
    /// <summary>
    /// Pools of inactive objects per key, filled by ReleaseCacheObject and drained by
    /// CreateCacheObject.
    /// </summary>
    protected Dictionary<string, BetterList<GameObject>> _objectCache = new Dictionary<string, BetterList<GameObject>>();
    /// <summary>
    /// While true, Update starts navigation to _emergency on the first frame the vehicle is ready;
    /// the navigate methods clear it so a route the player chose is not replaced.
    /// </summary>
    protected bool _spawnNavigate = true;
    /// <summary>
    /// Cleared once the out-of-fuel message is shown so it appears once; while it is false the help
    /// handlers only refuel instead of also moving the vehicle, and then set it again.
    /// </summary>
    protected bool _checkFuel = true;

    protected IWManager _iw = null;
    /// <summary>
    /// Set once IWManager reports ready; gates the vehicle spawn, the minimap toggle and patient
    /// asset registration.
    /// </summary>
    protected bool _iwready = false;
    /// <summary>
    /// Last value of GameData.AvailableItemCount; a fresh count minus this gives the newly unlocked
    /// items shown in the GPS panel and as chests on the reward screen.
    /// </summary>
    protected int _depotItems = 0;

    protected APIManager _api = null;
    /// <summary>
    /// The patient being driven to or carried; null while idle, which makes the GPS button blink
    /// and lets OnResourceTimer alternate the panels.
    /// </summary>
    protected PatientObjectData _emergency = null;
    /// <summary>
    /// Side through which the vehicle entered its current cell, from OnIWCellChanged or the parsed
    /// spawn string; orients the start arrows and picks the road for HelpResetVehicle.
    /// </summary>
    protected IWDirection _activeCellEntry = 0;

    /// <summary>
    /// Patient objects matching _emergency as registered by OnPatientAssetLoaded; IsSafeForTraffic
    /// keeps traffic waypoints at least 15 m from the active ones.
    /// </summary>
    protected BetterList<IWPatient> _loadedPatients = new BetterList<IWPatient>();

    /// <summary>
    /// Set by OnPatientCompleted; Update hands the patient over once speed drops below 1 and clears
    /// it, and ShowHospitalButton(false) cancels it.
    /// </summary>
    protected bool _canunload = false;
    /// <summary>
    /// Last value passed to ShowHospitalButton, restored on the button when the reward screen
    /// closes.
    /// </summary>
    protected bool _enterHospitalBtn = false;

    protected Stats _stats = null;
    /// <summary>
    /// Set by the first OnIWCellChanged after spawning; Update needs it before starting the initial
    /// navigation.
    /// </summary>
    protected bool _vehicleReady = false;

    /// <summary>
    /// Gate from the last OnTollGate call; the toll payment and ad replies open it.
    /// </summary>
    private IWTollGate _iwTollGate = null;

    /// <summary>
    /// Time.time after which the GPS button starts blinking while no emergency is set; pushed 30 s
    /// ahead on every frame an emergency exists.
    /// </summary>
    private float _inactiveTime = 0.0f;
    /// <summary>
    /// Time.time at which the GPS blink is stopped; 0 means none is pending.
    /// </summary>
    private float _notificationTime = 0.0f;

    /// <summary>
    /// Which panel is on screen: true for funds, false for life support. Only UpdateCurrentResource
    /// changes it, at the end of a swap animation.
    /// </summary>
    private bool _resourcesFunds = false;
    private bool _resourceUpdateInProgress = false;

    /// <summary>
    /// A queued display change: callback runs once the panel selected by funds is showing.
    /// </summary>
    private class ResourceUpdateData
    {
        public SSTools.Callback callback = null;
        public bool funds = false;
    }

    /// <summary>
    /// FIFO queue; TickResourceUpdates takes at most one entry per frame and none while a swap is
    /// playing.
    /// </summary>
    private BetterList<ResourceUpdateData> _resourceUpdates = new BetterList<ResourceUpdateData>();
    /// <summary>
    /// The entry whose swap animation is playing; while it is set the queue is blocked and
    /// UpdateFunds and UpdateLifeSupport queue instead of drawing directly.
    /// </summary>
    private ResourceUpdateData _currentResourceUpdate = null;
    /// <summary>
    /// With the next field, throttles UpdateLifeSupport: the last value drawn and the earliest
    /// Time.time for the next unforced redraw.
    /// </summary>
    private int _prevLifeSupport = 0;
    private float _lifesupportUpdateTime = 0.0f;

    /// <summary>
    /// Fetches APIManager.Instance on first access and keeps it; Start reads it once so the
    /// handlers that use _api directly find it set.
    /// </summary>
    public APIManager Api
    {
        get
        {
            if (_api == null) _api = APIManager.Instance;
            return _api;
        }
    }

    public VehicleInputManager VIM
    {
        get
        {
            return _vim;
        }
    }

    /// <summary>
    /// Created on first access by adding a stats record to the active profile and tagging it with
    /// the vehicle id; later reads return the same object, which StartExit and StartLevelLoad fill
    /// in.
    /// </summary>
    public Stats Stats
    {
        get
        {
            if (_stats == null)
            {
                _stats = global::LocalPlayer.Instance().ActiveProfile.AddStats();
                _stats.VehicleId = _local.VehicleID;
            }

            return _stats;
        }
    }

    protected override void Start()
    {
        base.Start();

        // _iw must be set before the world events are subscribed and the world is loaded further
        // down.
        _iw = IWManager.Instance;

        _api = Api;

        _gameStartTime = Time.time;

        // A joystick whose first name is non-empty replaces every on-screen input with a hidden
        // GamepadPlayerInput; otherwise only the input whose index equals _local.InputMode is
        // enabled.
        string[] joysticks = Input.GetJoystickNames();

        if (joysticks.Length > 0 && joysticks[0].Length > 0)
        {
            GameObject go = new GameObject("__gamepad__");
            // Hidden in the hierarchy and not saved with the scene.
            go.hideFlags = HideFlags.HideAndDontSave;

            _gamepadInput = go.AddComponent<GamepadPlayerInput>();
            for (int i = 0; i < PlayerInput.Length; ++i)
                PlayerInput[i].gameObject.SetActive(false);
        }
        else
            for (int i = 0; i < PlayerInput.Length; ++i)
                PlayerInput[i].gameObject.SetActive(_local.InputMode == (InputMode)i);

        // Low quality shortens the draw distance from 260 to the 125 returned by
        // GetLowQualityCameraFarClip and asks IWManager for lower asset quality.
        if (_local.GameQuality != Quality.eLow)
            MainCamera.farClipPlane = 260;
        else
        {
            MainCamera.farClipPlane = GetLowQualityCameraFarClip();
            _iw.AssetQuality = 1;
        }

        PerfStats.ShowStats = Globals.ShowFPS;
        PerfStats.StatsLabel.gameObject.SetActive(Globals.ShowFPS);

        _gmh = GameMenuHelper.Instance;

        // Button bindings and UIHelper registration happen only when a GameMenuHelper exists;
        // UIHelper's previous set is cleared first.
        if (_gmh != null)
        {
            // Beta builds repurpose the developer button to toggle rain.
            if (Globals.Beta)
            {
                _gmh.DevCompleteMission.onClick.Clear();
                _gmh.DevCompleteMission.onClick.Add(new EventDelegate(OnStartRain));
            }

            _gmh.DevCompleteMission.gameObject.SetActive(Globals.Beta);
            _gmh.Debug.gameObject.SetActive(Globals.Beta);

            _gmh.ExitButton.onClick.Add(new EventDelegate(OnExitButton));
            _gmh.QuitYes.onClick.Add(new EventDelegate(OnQuit_Yes));
            _gmh.QuitNo.onClick.Add(new EventDelegate(OnQuit_No));
            _gmh.DriverCamera.onClick.Add(new EventDelegate(ChangeCamera));
            _gmh.FuelBtn.onClick.Add(new EventDelegate(OnFuelStationBtn));
            _gmh.TollBtn.onClick.Add(new EventDelegate(OnTollGateBtn));
            _gmh.GPS.onClick.Add(new EventDelegate(OnOpenGPSBtn));
            _gmh.CruiseControl.onClick.Add(new EventDelegate(OnCruiseControl));
            _gmh.HelpButton.onClick.Add(new EventDelegate(OnHelp));
            _gmh.Wipers.onClick.Add(new EventDelegate(OnWipersButton));
            _gmh.Headlights.onClick.Add(new EventDelegate(ChangeHeadlights));
            _gmh.HeadlightBeam.onClick.Add(new EventDelegate(ChangeBeam));
            _gmh.MinimapBtn.onClick.Add(new EventDelegate(OnMinimap));
            _gmh.CarwashBtn.onClick.Add(new EventDelegate(OnCarwashBtn));
            _gmh.BeaconsBtn.onClick.Add(new EventDelegate(OnBeaconsBtn));
            _gmh.DepotBtn.onClick.Add(new EventDelegate(OnDepotBtn));
            _gmh.PatientBtn.onClick.Add(new EventDelegate(OnPatientBtn));
            _gmh.HospitalBtn.onClick.Add(new EventDelegate(OnHospitalButton));

            UIHelper.Instance.Clear();

            UIHelper.Instance.Add(_gmh.DevCompleteMission);
            UIHelper.Instance.Add(_gmh.ExitButton);
            UIHelper.Instance.Add(_gmh.QuitYes);
            UIHelper.Instance.Add(_gmh.QuitNo);
            UIHelper.Instance.Add(_gmh.DriverCamera);
            UIHelper.Instance.Add(_gmh.FuelBtn);
            UIHelper.Instance.Add(_gmh.TollBtn);
            UIHelper.Instance.Add(_gmh.GPS);
            UIHelper.Instance.Add(_gmh.CruiseControl);
            UIHelper.Instance.Add(_gmh.HelpButton);
            UIHelper.Instance.Add(_gmh.Wipers);
            UIHelper.Instance.Add(_gmh.Headlights);
            UIHelper.Instance.Add(_gmh.HeadlightBeam);
            UIHelper.Instance.Add(_gmh.MinimapBtn);
            UIHelper.Instance.Add(_gmh.CarwashBtn);
            UIHelper.Instance.Add(_gmh.BeaconsBtn);
            UIHelper.Instance.Add(_gmh.DepotBtn);
            UIHelper.Instance.Add(_gmh.PatientBtn);
            UIHelper.Instance.Add(_gmh.HospitalBtn);
        }

        // A zero change only refreshes the funds label, queued behind a panel swap if the funds
        // panel is not showing.
        UpdateFunds(0);

        // The screen stays black until OnIWReady fades in.
        OverlayManager.Instance.SetBlack();
        _iw.OnPathUpdated += OnIWPathUpdated;
        _iw.OnTargetReached += OnIWTargetReached;
        _iw.OnCellChanged += OnIWCellChanged;
        _iw.OnNextTarget += OnIWNextTarget;
        IWClimate.Instance.RainCallback += OnRainStateChanged;
        // Climate is held at time 0.5 and disabled until OnIWReady applies the profile's day/night
        // settings.
        IWClimate.Instance.DayLength = 100001;
        IWClimate.Instance.SetTime(0.5f);
        IWClimate.Instance.enabled = false;

        // Restores cooldowns saved by StartLevelLoad: each entry is a list whose first element is
        // the patient number, and only entries whose ResetTime is still ahead are kept. PodData is
        // then cleared so a later Start finds nothing to restore twice.
        if (GameData.PodData != null)
        {
            IDictionary dict = GameData.PodData;
            int now = SSTools.Seconds();

            if (dict.Contains("expatients"))
            {
                foreach (IList expatient in dict["expatients"] as IList)
                {
                    int number = Convert.ToInt32(expatient[0]);
                    PatientObjectData pod = GameData.GetPatientObjectDataNum(number);
                    pod.Deserialize(expatient);

                    if (pod.ResetTime > now)
                        _expatients.Add(number, pod);
                }
            }
        }

        GameData.PodData = null; // clear pod data

        // Real gameplay spawns the profile's vehicle; test mode keeps LocalTestVehicle, which
        // Awake also copied into _local.VehicleID.
        if (_local.RealGameplay)
            LocalTestVehicle = _local.VehicleID;

        VehicleProperties prop = GameData.GetVehicle(LocalTestVehicle);

        // A new player (no deliveries, vehicle in the depot, no cooldowns) gets patient 146 with
        // LastGPSDistance 1, which Update handles as already at the ambulance; anyone else gets a
        // random patient of category 1 to 3, since the int Random.Range excludes 4.
        if (_local.Patients == 0 && prop.InDepot && _expatients.Count == 0)
        {
            PatientObjectData pod = GameData.GetPatientObjectDataNum(146);
            pod.LastGPSDistance = 1;
            _emergency = pod;
            _spawnNavigate = true;
        }
        else
        {
            _emergency = GetAvailablePatientData((EmergencyCategory)UnityEngine.Random.Range(1, 4));
            _spawnNavigate = true;
        }

        // Gives 30 s before the GPS button may start blinking.
        _inactiveTime = Time.time + 30.0f;

        if (prop)
        {
            IWClimate.Instance.SetState(prop.Snow, prop.Outside);
            // map path overriden by profile
            string map = _iw.SavePath;

            // A vehicle's own WorldMap replaces IWManager's SavePath, e.g. "city" loads
            // "Assets/Maps/city".
            if (!string.IsNullOrEmpty(prop.WorldMap))
                map = "Assets/Maps/" + prop.WorldMap;
            _iw.LoadWorld(map);
        }

        // Baseline for counting items unlocked later.
        _depotItems = GameData.AvailableItemCount(_local.Funds, _local.Patients);
        // Starts the 10 s loop that alternates the panels while idle.
        _resourceTimer = vp_Timer.In(10.0f, OnResourceTimer);
        // Forced so the life-support panel shows 0 at once, bypassing the throttle; 0 of max 1
        // gives an empty bar.
        UpdateLifeSupport(0, 1, true);

        // With traffic off in the profile the traffic system is destroyed outright.
        if (!_local.Traffic && TrafficSystem.Instance())
            DestroyImmediate(TrafficSystem.Instance().gameObject);
    }

    /// <summary>
    /// Runs before Start; in test mode the profile's vehicle id is replaced by LocalTestVehicle so
    /// later GameData.GetVehicle(_local.VehicleID) calls refer to the test vehicle.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        if (!_local.RealGameplay)
            _local.VehicleID = LocalTestVehicle;
    }

    protected override void Update()
    {
        base.Update();

        // LocalTestVehicle doubles as a one-shot spawn request: it is set to -1 before spawning so
        // the vehicle is created once.
        if (_iwready)
        {
            if (LocalTestVehicle != -1)
            {
                int id = LocalTestVehicle;
                LocalTestVehicle = -1;
                SpawnLocalVehicle(id);
            }
        }

        // Escape toggles the quit dialog.
        if (Input.GetKeyDown(KeyCode.Escape))
        {
            if (_gmh.QuitConfirm.activeSelf)
            {
                OnQuit_No();
            }
            else
            {
               ShowQuitConfirm();
            }
        }

        // Readiness is polled each frame with the minimap's load percentage shown meanwhile; since
        // this runs after the spawn block, the vehicle spawns one frame after OnIWReady.
        if (!_iwready)
        {
            bool ready = IWManager.Instance.IsReady();
            if (ready)
            {
                _iwready = true;
                OnIWReady();
            }
            else
            {
                if (IWMinimap.Instance)
                {
                    OverlayManager.Instance.SetText("Preparing..." + IWMinimap.Instance.Progress + "%");
                }
            }
        }

        // Out of fuel means an empty tank, speed under 0.1 and no overlay animation playing; the
        // message offers help and is not repeated until a help purchase sets _checkFuel again.
        if (_checkFuel && _vim)
        {
            if (_vim.GetFuelLevel() == 0f && Mathf.Abs(_vim.Velocity) < 0.1f && !OverlayManager.Instance.IsPlaying())
            {
                _checkFuel = false;
                MessageManager.Instance.AddMessage("你没有油了，呼叫帮助", "info", () => { OnHelp(); });
            }
        }

        // Initial navigation waits for the first cell event. LastGPSDistance 0 means the patient
        // must be reached by route; any other value gives 40 s of life support, a distance of 1
        // and a south exit arrow in the hospital cell.
        if (_vehicleReady && _spawnNavigate)
        {
            _spawnNavigate = false;

            if (_emergency.LastGPSDistance == 0)
                OnNavigateToEmergency(_emergency);
            else
            {   // patient spawned on top of the ambulance
                _emergency.MaxLifeSupport = 40;
                _emergency.LifeSupport = _emergency.MaxLifeSupport;
                UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport, true);
                SetTravelingDistance(1);

                IWHospitalCell hc = IWPlayer.Instance.Cell as IWHospitalCell;

                if (hc)
                    hc.ShowDepotExitDirection(IWDirection.IWSouth);
            }
        }

        // While idle the GPS button blinks: every 35 s a ping-pong colour tween starts, and the
        // block below stops it 5 s later.
        if (_emergency == null)
        {
            if (_inactiveTime < Time.time)
            {
                _inactiveTime = Time.time + 35.0f;
                TweenColor tc = _gmh.GPS.GetComponent<TweenColor>();
                tc.style = UITweener.Style.PingPong;
                tc.PlayForward();
                _notificationTime = Time.time + 5.0f;
            }
        }
        else
            _inactiveTime = Time.time + 30.0f;

        // Returns the tween to its first frame and stops it.
        if (_notificationTime > 0.0f && _notificationTime < Time.time)
        {
            _notificationTime = 0.0f;
            TweenColor tc = _gmh.GPS.GetComponent<TweenColor>();
            tc.ResetToBeginning();
            tc.Sample(0.0f, true);
            tc.enabled = false;
        }
        
        // UpdateLifeSupport throttles this to one redraw per second when the value changes.
        if (_emergency != null)
        {
            int ls = _emergency.LifeSupport;

            UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport, false);
        }

        // Unloading waits until the ambulance has nearly stopped after OnPatientCompleted.
        if (_canunload && _vim.Velocity < 1.0f)
        {
            _canunload = false;
            ActivatePatientInHospital();
        }

        // Starts at most one queued panel change per frame.
        TickResourceUpdates();
    }

    /// <summary>
    /// Called once from Update when the world has finished loading.
    /// </summary>
    private void OnIWReady()
    {
        // Reads the spawn point, which also initialises the spawn cell in IWManager.
        PrepareGameplay();

        // Traffic resumes with a check that keeps cars away from loaded patients.
        if (_local.Traffic && TrafficSystem.Instance() != null)
        {
            TrafficSystem.Instance().SetCustomSafeCheck(IsSafeForTraffic);
            TrafficSystem.Instance().Resume();
        }

        OverlayManager.Instance.SetText(string.Empty);

        // Time of day continues from the saved value: saved fraction plus real seconds since
        // _local.TimeStart divided by the day length, wrapped to 0..1. Example: 0.9 + 30/100 =
        // 1.2, stored as 0.2.
        float tod = _local.TimeOfDay + (Time.realtimeSinceStartup - _local.TimeStart) / _local.DayLength;

        tod -= Mathf.FloorToInt(tod);

        // Rain is allowed only when RainMode is 0. DayNightType 0 runs with the profile's day
        // length from the computed time; 1 fixes time 0.5, 2 fixes time 0.0, and other values take
        // the computed time with the fixed day length.
        IWClimate.Instance.CanRain = _local.RainMode == 0;
        IWClimate.Instance.DayLength = _local.DayNightType != 0 ? 100001 : _local.DayLength;

        if (_local.DayNightType == 0)
            IWClimate.Instance.SetTime(tod);
        else if (_local.DayNightType == 1)
            IWClimate.Instance.SetTime(0.5f);
        else if (_local.DayNightType == 2)
            IWClimate.Instance.SetTime(0.0f);
        else
            IWClimate.Instance.SetTime(tod);

        IWClimate.Instance.enabled = true;

        // Fades in one second later; OnInitialFadeIn then initialises input and starts the
        // cooldown loop.
        _fadeInTimer = vp_Timer.In(1.0f, () =>
        {
            OverlayManager.Instance.DoFadeIn(OnInitialFadeIn);
        });
    }

    /// <summary>
    /// Returns an object from key's pool, instantiating from prefab only when the pool is empty,
    /// then places and activates it; pools are created on first use and Pop takes the last-added
    /// object.
    /// </summary>
    public GameObject CreateCacheObject(string key, GameObject prefab, Vector3 pos, Quaternion rot)
    {
        if (!_objectCache.ContainsKey(key))
            _objectCache.Add(key, new BetterList<GameObject>());

        BetterList<GameObject> cache = _objectCache[key];

        if (cache.Count == 0)
            cache.Add(Instantiate(prefab, pos, rot) as GameObject);

        GameObject obj = cache.Pop();

        obj.transform.position = pos;
        obj.transform.rotation = rot;
        obj.SetActive(true);

        return obj;
    }

    /// <summary>
    /// Deactivates and unparents obj and returns it to key's pool; null is ignored.
    /// </summary>
    public void ReleaseCacheObject(string key, GameObject obj)
    {
        if (obj == null)
            return;

        obj.SetActive(false);

        obj.transform.parent = null;

        if (!_objectCache.ContainsKey(key))
            _objectCache.Add(key, new BetterList<GameObject>());

        _objectCache[key].Add(obj);
    }

    // OnIWCellChanged
    //
    // arg[0] = current cell
    // arg[1] = way point

    private void OnIWCellChanged(object arg)
    {
        // Sides are checked in the fixed order east, west, north, south; the first that is an exit
        // of the cell and whose entry holds the waypoint becomes _activeCellEntry and is saved as
        // "<key> <side>", which ParseSpawn reads back. If none matches, both keep their values.
        object[] arr = arg as object[];

        IWCell cell = arr[0] as IWCell;
        TrafficWaypoint tw = arr[1] as TrafficWaypoint;
        string key = cell.GetKey();

        VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);

        // remember entry point
        if (cell.IsExit(IWDirection.IWEast) && cell.IsEastEntry(tw))
        {
            _activeCellEntry = IWDirection.IWEast;
            vp.SpawnCell = key + " " + IWDirection.IWEast.ToString();
        }
        else
        {
            if (cell.IsExit(IWDirection.IWWest) && cell.IsWestEntry(tw))
            {
                _activeCellEntry = IWDirection.IWWest;
                vp.SpawnCell = key + " " + IWDirection.IWWest.ToString();
            }
            else
            {
                if (cell.IsExit(IWDirection.IWNorth) && cell.IsNorthEntry(tw))
                {
                    _activeCellEntry = IWDirection.IWNorth;
                    vp.SpawnCell = key + " " + IWDirection.IWNorth.ToString();
                }
                else
                {
                    if (cell.IsExit(IWDirection.IWSouth) && cell.IsSouthEntry(tw))
                    {
                        _activeCellEntry = IWDirection.IWSouth;
                        vp.SpawnCell = key + " " + IWDirection.IWSouth.ToString();
                    }
                }
            }
        }

        // The debug label adds the sublevel name when the cell has one.
        if (_iw.Cells[cell.GetKey()].sublevel != null)
        {
            key = key + " - " + _iw.Cells[cell.GetKey()].sublevel.Name;
        }


        _gmh.Debug.text = key;
        // The first cell event after spawning marks the vehicle ready for Update's initial
        // navigation.
        if (!_vehicleReady)
            _vehicleReady = true;
    }

    // OnIWPathUpdated
    //
    // arg: IWRouteData - clone of the new route

    private void OnIWPathUpdated(object arg)
    {
        // Remaining cells are path length minus current index minus one, each shown as one km;
        // e.g. 8 cells at index 2 shows 5km.
        IWManager.IWRouteData rd = arg as IWManager.IWRouteData;

        if (rd != null)
        {
            SetTravelingDistance(rd.path.Count - rd.pathidx - 1);
        }
    }

    // OnIWTargetReached
    //
    // arg[0] = current destination
    // arg[1] = current route data
    // arg[2] = remaining distance in meters
    // arg[3] = total distance in meters

    private void OnIWTargetReached(object arg)
    {
        // At a fuel station or hospital the cell's arrows are reset to show how to enter, using
        // the entry side of the route's last step; the distance label is hidden in every case.
        object[] arr = arg as object[];
        IWDestination wd = arr[0] as IWDestination;
        IWManager.IWRouteData rd = arr[1] as IWManager.IWRouteData;
        int remaining = (int)arr[2];
        int total = (int)arr[3];
        IWFuelStation fs = wd.Asset as IWFuelStation;

        if (fs != null)
        {
            IWFuelStationCell cell = fs.GetComponentInParent<IWFuelStationCell>();

            if (cell && rd != null && rd.path.Count > 0)
            {
                IWDirection entry = rd.path[rd.path.Count - 1].entry;

                cell.ResetDirectionArrows();
                cell.ShowFuelEntryDirection(entry);
            }
        }
        else
        {
            IWHospital hp = wd.Asset as IWHospital;

            if (hp != null)
            {
                IWHospitalCell cell = hp.GetComponentInParent<IWHospitalCell>();

                if (cell != null && rd != null && rd.path.Count > 0)
                {
                    IWDirection entry = rd.path[rd.path.Count - 1].entry;

                    cell.ResetDirectionArrows();
                    cell.ShowDepotEntryDirection(entry);
                }
            }
        }

        _gmh.RouteDistance.gameObject.SetActive(false);
    }

    // OnIWNextTarget
    //
    // arg[0] = current destination
    // arg[1] = current route data

    private void OnIWNextTarget(object arg)
    {
        // Same arrow handling as OnIWTargetReached for the next destination, but the distance
        // label stays visible and both asset types are checked independently.
        object[] arr = arg as object[];
        IWDestination wd = arr[0] as IWDestination;
        IWManager.IWRouteData rd = arr[1] as IWManager.IWRouteData;
        IWHospital hp = wd.Asset as IWHospital;

        if (hp != null)
        {
            IWHospitalCell cell = hp.GetComponentInParent<IWHospitalCell>();

            if (cell != null && rd != null && rd.path.Count > 0)
            {
                IWDirection entry = rd.path[rd.path.Count - 1].entry;

                cell.ResetDirectionArrows();
                cell.ShowDepotEntryDirection(entry);
            }
        }

        IWFuelStation fs = wd.Asset as IWFuelStation;

        if (fs != null)
        {
            IWFuelStationCell cell = fs.GetComponentInParent<IWFuelStationCell>();

            if (cell && rd != null && rd.path.Count > 0)
            {
                IWDirection entry = rd.path[rd.path.Count - 1].entry;

                cell.ResetDirectionArrows();
                cell.ShowFuelEntryDirection(entry);
            }
        }
    }

    /// <summary>
    /// Runs after the world is ready, since GetSpawnPoint initialises the spawn cell in IWManager.
    /// </summary>
    protected void PrepareGameplay()
    {
        _spawnPoint = GetSpawnPoint(LocalTestVehicle);
    }

    protected override float GetLowQualityCameraFarClip()
    {
        return 125.0f;
    }

    /// <summary>
    /// Draws at once only when the funds panel is showing and no swap is playing; otherwise the
    /// change waits in the queue until TickResourceUpdates shows that panel. Callers pass a delta,
    /// often server funds minus local funds.
    /// </summary>
    public void UpdateFunds(int change)
    {
        if (_resourcesFunds && _currentResourceUpdate == null)
            DoUpdateFunds(change);
        else UpdateResources(true, () => { DoUpdateFunds(change); });
    }

    /// <summary>
    /// Adds change to the local total, refreshes the label and replays its scale tween.
    /// </summary>
    public void DoUpdateFunds(int change)
    {
        _local.Funds += change;
        _gmh.Funds.text = _local.Funds.ToString();
        TweenScale ts = _gmh.Funds.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();
    }


    /// <summary>
    /// Adds a fixed 500 directly, without the resource queue.
    /// </summary>
    public void addmoney()
    {
        _local.Funds += 500;
        _gmh.Funds.text = _local.Funds.ToString();
        TweenScale ts = _gmh.Funds.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();
    }

    /// <summary>
    /// Starts the chosen input only after the fade and begins the one-second cooldown loop.
    /// </summary>
    private void OnInitialFadeIn()
    {
        PlayerInput[(int)_local.InputMode].Initialize();

        OnPatientUpdate();
    }

    public void OnExitButton()
    {
        ShowQuitConfirm();
    }

    /// <summary>
    /// Pauses by setting timeScale to 0 and pausing audio; OnQuit_No and StartExit undo both.
    /// </summary>
    protected void ShowQuitConfirm()
    {
        _gmh.QuitConfirm.SetActive(true);
        Time.timeScale = 0;
        AudioListener.pause = true;
    }

    public void OnQuit_Yes()
    {
        Debug.LogError("这里加原生");
        MFADManager.ShowADOnPlay();
        // Making the body kinematic stops it from moving while the scene fades out; while the
        // world is still loading there is no vehicle yet.
        if (_vim != null)
            _vim.GetComponent<Rigidbody>().isKinematic = true;
        // this fixes the ambulance being respawned in depot
        // ambulance will now be respawned next to the base tile
        GameData.GetVehicle(_local.VehicleID).InDepot = false;
        StartExit();
    }

    /// <summary>
    /// Records play time in whole seconds and adds this session's distance and fuel to Stats,
    /// unpauses, and fades out into StartLevelLoad. The quit, hospital and depot exits set InDepot
    /// before coming here.
    /// </summary>
    private void StartExit()
    {
        Stats.PlayTime = Mathf.RoundToInt(Time.time - _gameStartTime);
        if (_vim != null)
        {
            // StartLevelLoad later adds Stats.Distance to the vehicle's mileage, so this must run
            // first.
            Stats.Distance += _vim.TravelDistance;
            Stats.Fuel += _vim.GetFuelConsumed();
        }

        _local.LoadAdOnLevelLoad = true;
        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1;
        AudioListener.pause = false;
        OverlayManager.Instance.DoFadeOut(StartLevelLoad);
    }

    public void OnQuit_No()
    {
        _gmh.QuitConfirm.SetActive(false);
        Time.timeScale = 1;
        AudioListener.pause = false;
    }

    /// <summary>
    /// Saves camera, fuel and profile, then quits after an overlay cycle; unlike StartLevelLoad it
    /// writes no vehicle state or cooldowns.
    /// </summary>
    public void OnQuitApp()
    {
        _gmh.QuitConfirm.SetActive(false);

        if (_vim != null)
        {
            _local.DriveCam = _vim.ActiveCamera;
            GameData.GetVehicle(_local.VehicleID).Fuel = _vim.GetFuelLevel();
        }

        _local.Save(GameData);
        OverlayManager.Instance.DoCycle(() => { Application.Quit(); });
    }

    /// <summary>
    /// When performance drops, asset quality is lowered and the traffic system is suspended,
    /// cleared and destroyed.
    /// </summary>
    public override void OnAutoLowQuality()
    {
        base.OnAutoLowQuality();

        _iw.AssetQuality = 1;

        TrafficSystem ts = TrafficSystem.Instance();

        if (ts)
        {
            ts.Suspend();
            ts.Clear();
            DestroyImmediate(ts.gameObject);
        }
    }

    /// <summary>
    /// Runs after the fade-out started by StartExit.
    /// </summary>
    private void StartLevelLoad()
    {
        if (_vim != null)
        {
            VehicleProperties vp = GameData.GetVehicle(_local.VehicleID);

            // Outside the depot the vehicle state is kept only when a downward ray within 20 m
            // with mask 4096 hits; the world origin is first moved to that cell so the state is
            // relative to it. Otherwise, or in the depot, the state is emptied so the next spawn
            // uses the spawn point.
            if (!vp.InDepot)
            {
                RaycastHit hit;

                if (Physics.Raycast(_vim.transform.position, Vector3.down, out hit, 20.0f, 4096))
                {
                    IWCell cell = hit.collider.GetComponentInParent<IWCell>();

                    UpdateWorldOrigin(cell);
                    vp.State = _vim.SerializeState();

                    if (cell != null)
                    {
                        // A SpawnCell naming another cell is replaced by the bare key, dropping
                        // the side; an empty one stays empty and GetSpawnPoint later falls back to
                        // _local.Spawn.
                        if (!string.IsNullOrEmpty(vp.SpawnCell) && !vp.SpawnCell.StartsWith(cell.GetKey()))
                            vp.SpawnCell = cell.GetKey();
                    }
                }
                else
                    vp.State = new Dictionary<string, object>();
            }
            else
                vp.State = new Dictionary<string, object>();

            _local.DriveCam = _vim.ActiveCamera;
            vp.SetClimate(IWClimate.Instance.Snow, IWClimate.Instance.Outside);
            vp.WorldMap = _iw.MapName;
            vp.Fuel = _vim.GetFuelLevel();
            vp.Mileage += Stats.Distance;
            vp.Dirt = _vim.Dirt;
        }

        // Only patients whose cooldown has not expired are handed to the next scene through
        // GameData.PodData, which Start reads back.
        Dictionary<string, object> pd = new Dictionary<string, object>();
        List<object> expatients = new List<object>();
        int now = SSTools.Seconds();

        foreach (PatientObjectData pod in _expatients.Values)
        {
            if (pod.ResetTime > now)
                expatients.Add(pod.Serialize());
        }

        pd.Add("expatients", expatients);
        GameData.PodData = pd;

        _local.Save(GameData);
        // The LevelLoader scene then loads the menu.
        Globals.NextLevelName = "menu";
        SceneManager.LoadScene("LevelLoader");
    }

    /// <summary>
    /// Depot vehicles start from the profile spawn, others from their SpawnCell; an empty spawn is
    /// replaced by the profile one and stored. The parsed cell and side initialise IWManager, and
    /// any world shift is passed to the minimap. In the depot the first IWHospital among the
    /// hospital cell's assets gives the spawn transform; otherwise IWManager's spawn point is used.
    /// </summary>
    protected override Transform GetSpawnPoint(int vehicleid)
    {
        string spawn = null;
        Vector3 shift = Vector3.zero;

        VehicleProperties prop = GameData.GetVehicle(vehicleid);

        if (prop.InDepot )
        {
            spawn = _local.Spawn;
        }
        else
        {
            spawn = prop.SpawnCell;
        }

        if (string.IsNullOrEmpty(spawn))
        {
            prop.SpawnCell = _local.Spawn;
            spawn = prop.SpawnCell;
        }

        string cell; IWDirection entry;

        if (ParseSpawn(spawn, out cell, out entry))
        {
            _activeCellEntry = entry;
            shift = IWManager.Instance.InitializeSpawn(cell, entry);
        }
        else
        {
            // Spawn text that fails to parse falls back to cell "0_0" with the default side.
            shift = IWManager.Instance.InitializeSpawn("0_0", default(IWDirection));
        }

        if (shift != Vector3.zero)
            IWMinimap.Instance.SetMapShift(shift);

        if (prop.InDepot)
        {
            IWHospitalCell hc = _iw.Cells[cell].cell as IWHospitalCell;

            if (hc)
            {
                for (int i = 0; i < hc.Assets.Count; i++)
                {
                    IWHospital hp = hc.Assets[i] as IWHospital;

                    if (hp)
                        return hp.Spawn;
                }
            }
        }

        return IWManager.Instance.SpawnPoint;
    }

    /// <summary>
    /// Splits on spaces: the first part is the cell key, and the second is searched for East, West,
    /// North, South in that order. Example: "2_3 IWNorth" gives cell "2_3" and IWNorth. A missing
    /// or unmatched side leaves entry 0; only null or empty input returns false.
    /// </summary>
    protected bool ParseSpawn(string spawn, out string cell, out IWDirection entry)
    {
        cell = null;
        entry = 0;

        if (!string.IsNullOrEmpty(spawn))
        {
            string[] split = spawn.Split(' ');

            cell = split[0];

            if (split.Length > 1)
            {
                if (split[1].IndexOf("East") >= 0)
                    entry = IWDirection.IWEast;
                else
                {
                    if (split[1].IndexOf("West") >= 0)
                        entry = IWDirection.IWWest;
                    else
                    {
                        if (split[1].IndexOf("North") >= 0)
                            entry = IWDirection.IWNorth;
                        else
                        {
                            if (split[1].IndexOf("South") >= 0)
                                entry = IWDirection.IWSouth;
                        }
                    }
                }
            }

            return true;
        }

        return false;
    }

    /// <summary>
    /// After the base spawn, adds an IWPlayer to the vehicle and registers it with IWManager,
    /// restores the saved state, and initialises input, camera and gearbox. Gamepad input takes
    /// priority over the on-screen one, and a depot vehicle's saved state is dropped first.
    /// </summary>
    protected override void SpawnLocalVehicle(int vehicleID)
    {
        base.SpawnLocalVehicle(vehicleID);

        IWPlayer ip = NGUITools.AddMissingComponent<IWPlayer>(_localVehicle);

        Drivetrain dt = _localVehicle.GetComponent<Drivetrain>();
        Axles ax = _localVehicle.GetComponent<Axles>();

        _vim = _localVehicle.GetComponent<VehicleInputManager>();

        GameMenuHelper.Instance.CameraName.text = string.Format("{0}", _local.DriveCam + 1);
        PlayerInput active_input = _gamepadInput ? _gamepadInput : PlayerInput[(int)_local.InputMode];
        GearboxType gearbox = _local.Gearbox;

        if (!_local.RealGameplay)
            gearbox = TestGearbox;

        VehicleProperties vp = GameData.GetVehicle(vehicleID);

        if (vp.InDepot)
            vp.State = new Dictionary<string, object>();
        
        _vim.DeserializeState(vp.State);
        _vim.Initialize(vp, active_input, _local.DriveCam, (int)gearbox);
        _iw.InitializePlayer(ip);
        _vim.Waypoint = ip.Waypoint;

        // ChangeHeadlights toggles, so at night this switches them and updates both buttons.
        if (IWClimate.Instance.Night)
            ChangeHeadlights();
    }

    /// <summary>
    /// Predicate on asset custom data: true only when a CargoCenter list has more than three
    /// elements and its third element converts to 1.
    /// </summary>
    private bool FilterLightCargoCenters(object arg)
    {
        IWAssetData asset = arg as IWAssetData;

        if (asset != null)
        {
            IDictionary dict = asset.custom as IDictionary;

            if (dict != null && dict.Contains("CargoCenter"))
            {
                IList l = dict["CargoCenter"] as IList;

                if (l.Count > 3)
                    return (Convert.ToInt32(l[2]) == 1);
            }
        }

        return false;
    }

    public void ChangeCamera()
    {
        if (_vim)
        {
            int camera = _vim.ChangeCamera();

            // The label shows the camera index one-based.
            GameMenuHelper.Instance.CameraName.text = string.Format("{0}", camera + 1);
        }
    }

    public void UpdateUICamera()
    {
        GameMenuHelper.Instance.CameraName.text = string.Format("{0}", _vim.GetActiveCamera() + 1);
    }

    public void ChangeHeadlights()
    {
        if (_localVehicle)
        {
            // The vehicle's toggle returns the new state: green button and visible beam button
            // when on, white and hidden when off.
            if (_vim.ChangeHeadlights())
            {
                GameMenuHelper.Instance.Headlights.defaultColor = Color.green;
                _gmh.HeadlightBeam.gameObject.SetActive(true);
            }
            else
            {
                GameMenuHelper.Instance.Headlights.defaultColor = Color.white;
                _gmh.HeadlightBeam.gameObject.SetActive(false);
            }
        }
    }

    public void ChangeBeam()
    {
        if (_vim)
        {
            int level = _vim.ChangeBeam();

            UILabel label = _gmh.HeadlightBeam.GetComponent<WidgetHelper>().Widgets[0] as UILabel;

            // Level 0 shows LOW, any other level HIGH.
            label.text = level == 0 ? "LOW" : "HIGH";
        }
    }

    public void ShowDriverCamera(bool show)
    {
        // Toggles the grandparent of the camera label, taking the whole camera widget group with
        // it.
        GameMenuHelper.Instance.CameraName.cachedTransform.parent.parent.gameObject.SetActive(show);
    }

    public override TrafficWaypoint GetPlayerVehicleWaypoint()
    {
        if (_vim)
            return _vim.Waypoint;

        return null;
    }

    /// <summary>
    /// Recentres the world on cell c, or on the player's cell. When IWManager reports a non-zero
    /// shift, traffic is cleared and the vehicle, an unparented main camera, the minimap and the
    /// vehicle's internal data move by the same offset. Called before saving state and inside
    /// overlay cycles.
    /// </summary>
    private void UpdateWorldOrigin(IWCell c = null)
    {
        if (c == null)
            c = IWPlayer.Instance.Cell;

        if (c == null)
            return;

        Vector3 shift = _iw.SetWorldOrigin(c.X, c.Y);

        if (shift != Vector3.zero)
        {
            TrafficSystem ts = TrafficSystem.Instance();

            if (ts != null)
                ts.Clear();

            Vector3 pos = _vim.transform.position;

            _vim.transform.position = pos + shift;
            _vim.ResetDistancePosition();

            // A parented camera moves with its parent, so only an unparented one is shifted here.
            if (MainCamera.transform.parent == null)
            {
                pos = MainCamera.transform.position;
                MainCamera.transform.position = pos + shift;
            }

            IWMinimap.Instance.SetMapShift(shift);
            _vim.OnMapShift(shift);
        }
    }

    /// <summary>
    /// Splits "x_y" at the first underscore, e.g. "12_7" gives 12 and 7, and routes from the
    /// player's cell to that cell from any side as IWDestination3.
    /// </summary>
    private void NavigateToJobDestination(string destination)
    {
        int index = destination.IndexOf("_");
        int x = Convert.ToInt32(destination.Substring(0, index));
        int y = Convert.ToInt32(destination.Substring(index + 1));
        IWManager.IWRouteData rd = _iw.FindRouteToTarget(x, y, IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWWest | IWDirection.IWEast, IWDestinationType.IWDestination3, IWPlayer.Instance.Cell);

        if (rd != null && rd.path.Count > 0)
        {
            _iw.HideDirectionArrows();
            ShowStartDirectionArrows(rd);
            SetTravelingDistance(rd.path.Count - 1);
            _spawnNavigate = false;
        }
    }

    /// <summary>
    /// Shows the count with a km suffix and replays its tween; a negative count hides the label.
    /// </summary>
    private void SetTravelingDistance(int cells)
    {
        if (cells >= 0)
        {
            _gmh.RouteDistance.text = cells.ToString() + "km";
            TweenScale ts = _gmh.RouteDistance.GetComponent<TweenScale>();

            if (ts != null)
            {
                ts.ResetToBeginning();
                ts.PlayForward();
            }
        }

        _gmh.RouteDistance.gameObject.SetActive(cells >= 0);
    }

    /// <summary>
    /// funds chooses paying with money rather than an ad reward; the reply is handled by
    /// OnBuyFuelComplete.
    /// </summary>
    public void BuyFuel(bool funds, int amount)
    {
        Dictionary<string, object> data = new Dictionary<string,object>();

        data.Add("id", _local.ActiveProfile.ID);
        data.Add("vehicleid", _local.VehicleID);
        data.Add("funds", funds);
        data.Add("amount", amount);
        Api.SendRequest("/buyfuel/", data, OnBuyFuelComplete, null);
    }

    /// <summary>
    /// Server funds replace the local total via the difference passed to UpdateFunds; the returned
    /// amount is divided by 1000 before AddFuel, e.g. 25000 adds 25. errNoFunds gets a notice,
    /// other errors go to HandleResponseError.
    /// </summary>
    private void OnBuyFuelComplete(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            int funds = SSTools.GetDictInt("funds", r.Dict);
            int amount = SSTools.GetDictInt("amount", r.Dict);
            UpdateFunds(funds - _local.Funds);
            _vim.AddFuel(amount / 1000f);
            AchievementManager.Instance.Report("fill_fuel", true);
            Notification.Add("Fuel added!", true);
            AchievementManager.Instance.Report("fuel", true);
        }
        else if (r.Error == "errNoFunds")
            Notification.Add("Not enough money!", true);
        else
            HandleResponseError(r);
    }

    /// <summary>
    /// Session errors offer a restart that clears the token and exits; an HTTP error offers Retry,
    /// which resends the same URL, data, callback and context; any other error text is shown as a
    /// notice.
    /// </summary>
    private void HandleResponseError(APIResponse r)
    {
        if (r.Error == "errNoProfile" || r.Error == "errNoProfileLoaded" || r.Error == "errToken")
        {
            MessageManager.Instance.AddMessage("Your session has expired!\nLet's restart the game.", "Error", RestartGameCallback);
        }
        else if (r.Error == "HTTP Error")
        {
            APIRequest req = r.Request;

            MessageManager.Instance.AddMessage("Please check your Internet connection!", "Error", delegate() {
                _api.SendRequest(req.Url, req.Data, r.Callback, r.Context);
            }, "Retry");
        }
        else
            Notification.Add(r.Error, true);
    }

    private void RestartGameCallback()
    {
        _local.Token = string.Empty;
        OnQuit_Yes();
    }

    /// <summary>
    /// Builds the GPS list from one eSimple draw plus one draw for each category 1 to 3, storing
    /// each reachable patient's route length in cells; the second argument is the count of items
    /// unlocked since _depotItems was last updated.
    /// </summary>
    private void OnOpenGPSBtn()
    {
        TrafficWaypoint tw = IWPlayer.Instance.Waypoint;
        List<PatientObjectData> emergencies = new List<PatientObjectData>();
        PatientObjectData pod = GetAvailablePatientData(EmergencyCategory.eSimple);

        if (pod != null)
        {
            IWManager.IWRouteData r = _iw.FindRouteToCell(pod.X, pod.Y, (IWDirection)pod.AccessFrom, tw, IWDestinationType.IWDestination1, false);

            // No route (the patient's own cell gives none, an unreachable one an empty path) leaves
            // the patient out of the GPS list.
            if (r != null && r.path.Count > 0)
            {
                pod.LastGPSDistance = r.path.Count - 1;
                emergencies.Add(pod);
            }
        }

        for (int i = 1; i <= 3; ++i)
        {
            pod = GetAvailablePatientData((EmergencyCategory)i);

            if (pod != null)
            {
                IWManager.IWRouteData r = _iw.FindRouteToCell(pod.X, pod.Y, (IWDirection)pod.AccessFrom, tw, IWDestinationType.IWDestination1, false);

                if (r != null && r.path.Count > 0)
                {
                    pod.LastGPSDistance = r.path.Count - 1;
                    emergencies.Add(pod);
                }
            }
        }

        _gmh.SimpleGPS.Show(emergencies.ToArray(), GameData.AvailableItemCount(_local.Funds, _local.Patients) - _depotItems);
    }

    /// <summary>
    /// Asks IWManager for one IWDestination4 route from the player's cell and waypoint, sets it as
    /// the current route and shows arrows and distance.
    /// </summary>
    public void OnNavigateToFuel()
    {
        IWPlayer player = IWPlayer.Instance;
        IWManager.IWRouteData[] rd = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination4, 1);

        if (rd != null && rd.Length > 0 && rd[0].path != null)
        {
            _spawnNavigate = false;
            _iw.SetRoute(rd[0]);
            ShowStartDirectionArrows(rd[0]);
            SetTravelingDistance(rd[0].path.Count - 1);
        }
        else
            Notification.Add("Unable to find path to fuel station!", true);
    }

    /// <summary>
    /// pod becomes the emergency even without a route. With one, life support is 15 s plus cells
    /// times (11 − Category), e.g. 6 cells in category 2 gives 15 + 6×9 = 69 s, drawn immediately.
    /// </summary>
    public void OnNavigateToEmergency(PatientObjectData pod)
    {
        _emergency = pod;
        IWManager.IWRouteData rd = _iw.FindRouteToCell(pod.X, pod.Y, (IWDirection)pod.AccessFrom, IWPlayer.Instance.Waypoint, IWDestinationType.IWDestination1, true);


        if (rd != null && rd.path.Count > 0)
        {
            pod.LastGPSDistance = rd.path.Count - 1;
            // set life support to max simulation length
            _emergency.MaxLifeSupport = 15 + pod.LastGPSDistance * (11 - pod.Category);
            _emergency.LifeSupport = _emergency.MaxLifeSupport;
            UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport, true);
            _iw.HideDirectionArrows();
            ShowStartDirectionArrows(rd);
            SetTravelingDistance(rd.path.Count - 1);
        }
        else
            Notification.Add("Unable to find patient!", true);
    }

    /// <summary>
    /// Routes to an IWDestination3 target; while a patient is targeted or on board a notice is also
    /// shown.
    /// </summary>
    public void OnNavigateToDepot() // can be also used to simply get to nearest depot
    {
        IWPlayer player = IWPlayer.Instance;

        _iw.HideDirectionArrows();

        IWManager.IWRouteData[] rd = _iw.FindDestinationRoute(player.Cell, player.Waypoint, IWDestinationType.IWDestination3, 1);

        if (rd != null && rd.Length > 0 && rd[0].path != null)
        {
            _spawnNavigate = false;
            _iw.SetRoute(rd[0]);
            ShowStartDirectionArrows(rd[0]);
            SetTravelingDistance(rd[0].path.Count - 1);

            if (_emergency != null) 
                Notification.Add("快回到医院", true);
        }
        else
            Notification.Add("Unable to find path to hospital!", true);
    }

    /// <summary>
    /// Draws the first step's arrows in the player's cell. A fuel station cell on a fuel route
    /// shows entry arrows from _activeCellEntry. In a hospital cell a depot route shows entry
    /// arrows, while a patient or fuel route shows the exit side and, when the neighbour on that
    /// side is visible, its arrow for the second step. Elsewhere the cell shows entry to exit.
    /// </summary>
    private void ShowStartDirectionArrows(IWManager.IWRouteData rd)
    {
        if (rd.path.Count == 0)
            return;

        IWCell cell = IWPlayer.Instance.Cell;
        IWFuelStationCell fs = cell as IWFuelStationCell;
        IWDirection exit = rd.path[0].exit;

        if (fs && rd.type == IWDestinationType.IWDestination4)
        {
            fs.ResetDirectionArrows();
            fs.ShowFuelEntryDirection(_activeCellEntry);
        }
        else
        {
            IWHospitalCell hc = cell as IWHospitalCell;

            if (hc)
            {
                if (rd.type == IWDestinationType.IWDestination3)
                {
                    hc.ResetDirectionArrows();
                    hc.ShowDepotEntryDirection(_activeCellEntry);
                }
                else if (rd.type == IWDestinationType.IWDestination1 || rd.type == IWDestinationType.IWDestination4) // door to depot or entry to fuel station
                {
                    hc.ResetDirectionArrows();
                    hc.ShowDepotExitDirection(exit);

                    if (rd.path.Count > 1)
                    {
                        IWManager.IWPathData pd = rd.path[1];

                        switch(exit)
                        {
                            // A combined north and south exit matches no single neighbour, so no
                            // neighbour arrow is drawn.
                            case IWDirection.IWNorth | IWDirection.IWSouth:
                                break;
                            case IWDirection.IWNorth:
                                IWCell nc = hc.North;

                                if (nc != null && _iw.IsCellVisible(nc.GetKey()))
                                {
                                    nc.ShowDirectionArrow(pd.entry, pd.exit);
                                    return;
                                }
                                break;
                            case IWDirection.IWSouth:
                                IWCell sc = hc.South;

                                if (sc != null && _iw.IsCellVisible(sc.GetKey()))
                                {
                                    sc.ShowDirectionArrow(pd.entry, pd.exit);
                                    return;
                                }
                                break;
                            case IWDirection.IWWest:
                                IWCell wc = hc.West;

                                if (wc != null && _iw.IsCellVisible(wc.GetKey()))
                                {
                                    wc.ShowDirectionArrow(pd.entry, pd.exit);
                                    return;
                                }
                                break;
                            case IWDirection.IWEast:
                                IWCell ec = hc.East;

                                if (ec != null && _iw.IsCellVisible(ec.GetKey()))
                                {
                                    ec.ShowDirectionArrow(pd.entry, pd.exit);
                                    return;
                                }
                                break;
                        }

                    }
                }
                else
                    cell.ShowDirectionArrow(_activeCellEntry, exit);
            }
            else
                cell.ShowDirectionArrow(_activeCellEntry, exit);
        }
    }

    private void OnMinimap()
    {
        // Toggles only once the world is ready; the button is blue while the map is shown.
        if (_iwready)
        {
            IWMinimap im = IWMinimap.Instance;

            im.Show(!im.IsVisible());
            _gmh.MinimapBtn.defaultColor = im.IsVisible() ? Color.blue : Color.white;
        }
    }

    /// <summary>
    /// This and ResumeNPCs affect only the NPCs of the player's current cell.
    /// </summary>
    public void SuspendNPCs()
    {
        if (IWPlayer.Instance)
        {
            IWPlayer player = IWPlayer.Instance;

            if (player.Cell != null)
                player.Cell.SuspendNPCs();
        }
    }

    public void ResumeNPCs()
    {
        if (IWPlayer.Instance)
        {
            IWPlayer player = IWPlayer.Instance;

            if (player.Cell != null)
                player.Cell.ResumeNPCs();
        }
    }

    public override void OnFuelStation(bool entered)
    {
        Drivetrain dt = _localVehicle.GetComponent<Drivetrain>();

        // The fuel button appears only for vehicles with at least one tank.
        if (dt.fuelTanks.Length > 0)
            _gmh.FuelBtn.gameObject.SetActive(entered);
    }

    public override void OnTollGate(bool entered, IWTollGate tg)
    {
        _gmh.TollBtn.gameObject.SetActive(entered);
        _iwTollGate = tg;
    }

    /// <summary>
    /// Requires speed at most 1; the camera script stays off while the toll dialog is open and each
    /// of its three callbacks turns it back on.
    /// </summary>
    public void OnTollGateBtn()
    {
        if (_localVehicle.GetComponent<Drivetrain>().velo > 1.0f)
        {
            Notification.Add("你要停下来!", true);
            return;
        }

        _vim.CameraScript.enabled = false;
        OverlayManager.Instance.DoCycle(() =>
        {
            UpdateWorldOrigin();
            _gmh.Toll.Show(_local.AdValue, _iwTollGate, true, OnBuyTollCallback, OnAdsTollCallback, OnCancelTollCallback);
        });
    }

    private void OnBuyTollCallback()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("id", _local.ActiveProfile.ID);
        data.Add("token", _local.Token);
        // Price is AdValue times the gate's PriceInAdValue, e.g. 50 × 3 = 150.
        data.Add("amount", _local.AdValue * _iwTollGate.PriceInAdValue);
        _api.SendRequest("/pay/", data, OnPayTollCompleted);
    }

    private void OnAdsTollCallback()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> data = new Dictionary<string, object>() { { "id", _local.ActiveProfile.ID }, { "token", _local.Token }, { "consume", true } };
        _api.SendRequest("/ad/", data, OnAdTollCompleted);
    }

    /// <summary>
    /// The reply's token replaces the stored one; success opens the gate, hides its button and, for
    /// a ferry gate, sets the vehicle's Ticket.
    /// </summary>
    private void OnAdTollCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);

            if (_iwTollGate)
            {
                _iwTollGate.Open();
                _gmh.TollBtn.gameObject.SetActive(false);
                if (_iwTollGate.Ferry) ActivateFerry();
            }
        }
        else
            HandleResponseError(r);
    }

    private void OnCancelTollCallback()
    {
        _vim.CameraScript.enabled = true;
    }

    /// <summary>
    /// Like OnAdTollCompleted, plus funds synced from the server and a notice on errNoFunds.
    /// </summary>
    private void OnPayTollCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            int funds = SSTools.GetDictInt("funds", r.Dict);
            UpdateFunds(funds - _local.Funds);

            if (_iwTollGate)
            {
                _iwTollGate.Open();
                _gmh.TollBtn.gameObject.SetActive(false);
                if (_iwTollGate.Ferry) ActivateFerry();
            }
        }
        else if (r.Error == "errNoFunds")
            Notification.Add("钱不够", true);
        else
            HandleResponseError(r);
    }

    private void ActivateFerry()
    {
        VehicleProperties prop = GameData.GetVehicle(_local.VehicleID);

        prop.Ticket = true;
    }

    /// <summary>
    /// Requires speed at most 1; a current route to a fuel station is cleared, and the dialog gets
    /// capacity and current fuel from the first tank plus price and ad value.
    /// </summary>
    public void OnFuelStationBtn()
    {
        Drivetrain dt = _localVehicle.GetComponent<Drivetrain>();

        if (dt.velo > 1.0f)
        {
            Notification.Add("你要停下来", true);
            return;
        }

        if (_iw.RouteTarget != null && _iw.RouteTarget.type ==  IWDestinationType.IWDestination4)
        {
            _iw.ClearRoute();
            _iw.HideDirectionArrows();
        }

        if (dt.fuelTanks.Length > 0)
        {
            _vim.CameraScript.enabled = false;
            FuelTank ft = dt.fuelTanks[0];

            OverlayManager.Instance.DoCycle(() =>
            {
                UpdateWorldOrigin();
                VehicleProperties ap = GameData.GetVehicle(_local.VehicleID);
                _gmh.BuyFuel.Show(ft.tankCapacity, ft.currentFuel, _local.FuelPrice, _local.AdValue, true, OnBuyFuelCallback, OnAdsFuelCallback, OnCancelFuelCallback);
            });
        }
    }

    /// <summary>
    /// args is the amount chosen in the dialog.
    /// </summary>
    private void OnBuyFuelCallback(object args)
    {
        _vim.CameraScript.enabled = true;
        BuyFuel(true, (int)args);
    }

    /// <summary>
    /// The fuel request, with funds false, is sent only when the callback stored in
    /// MFADManager.ShowVideo is invoked.
    /// </summary>
    private void OnAdsFuelCallback(object args)
    {
        _vim.CameraScript.enabled = true;
        Debug.LogError("这里加激励");
        MFADManager.ShowVideo = (() =>
        {
            BuyFuel(false, (int)args);
        });
    }

    private void OnCancelFuelCallback()
    {
        _vim.CameraScript.enabled = true;
    }

    private void CruiseCallaback(object arg)
    {
        // arg is the new cruise state; the button is blue while it is on.
        bool enabled = (bool)arg;

        _gmh.CruiseControl.defaultColor = enabled ? Color.blue : Color.white;
    }

    public void OnCruiseControl()
    {
        if (_localVehicle == null)
            return;

        _vim.SetCruiseControl(CruiseCallaback);
    }

    public void OnHelp() // to respawn the vehicle and add fuel / minute
    {
        OverlayManager.Instance.DoCycle(() =>
        {
            _gmh.QuitConfirm.SetActive(false);
            VehicleProperties prop = GameData.GetVehicle(_local.VehicleID);

            // Ground is tested before the origin shift; the state is serialised after it so it
            // matches the new origin.
            bool ground = Physics.Raycast(_vim.transform.position, Vector3.down, 20.0f, 4096);

            UpdateWorldOrigin();

            if (ground)
                prop.State = _vim.SerializeState();
            else
                prop.State = new Dictionary<string, object>();

            _gmh.Help.Show(_local.AdValue, true, OnHelpPay, OnHelpAd, OnHelpCancel);
        });
    }

    private void OnHelpPay()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("id", _local.ActiveProfile.ID);
        data.Add("token", _local.Token);
        // Help costs AdValue funds.
        data.Add("amount", _local.AdValue);
        _api.SendRequest("/pay/", data, OnHelpPayCompleted);
    }

    /// <summary>
    /// If _checkFuel is still set, the vehicle is moved to a road of its cell and gets 20 fuel;
    /// after the out-of-fuel message it only gets fuel and the check is re-armed. OnQuit_No closes
    /// the dialog and unpauses, and funds sync in the cycle's second callback.
    /// </summary>
    private void OnHelpPayCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);

            OverlayManager.Instance.DoCycle(() =>
            {
                if (_checkFuel)
                {
                    HelpResetVehicle();
                    _vim.AddFuel(20);
                }
                else
                {
                    _vim.AddFuel(20.0f);
                    _checkFuel = true;
                }

                OnQuit_No();
            },
            () =>
            {
                int funds = SSTools.GetDictInt("funds", r.Dict);
                UpdateFunds(funds - _local.Funds);
            });
        }
        else if (r.Error == "errNoFunds")
            Notification.Add("钱不够", true);
        else
            HandleResponseError(r);
    }

    /// <summary>
    /// The ad request is sent only when the stored ShowVideo callback runs.
    /// </summary>
    private void OnHelpAd()
    {
        _vim.CameraScript.enabled = true;
        Debug.LogError("这里加激励");
        MFADManager.ShowVideo = (() =>
        {
            Dictionary<string, object> data = new Dictionary<string, object>() { { "id", _local.ActiveProfile.ID }, { "token", _local.Token }, { "consume", true } };
            _api.SendRequest("/ad/", data, OnHelpAdCompleted);
        });
    }

    /// <summary>
    /// Like OnHelpPayCompleted without a funds change; the refuel-only branch also recentres the
    /// world.
    /// </summary>
    private void OnHelpAdCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);

            OverlayManager.Instance.DoCycle(() =>
            {
                if (_checkFuel)
                {
                    HelpResetVehicle();
                    _vim.AddFuel(20);
                }
                else
                {
                    UpdateWorldOrigin();
                    _checkFuel = true;
                    _vim.AddFuel(20.0f);
                }

                OnQuit_No();
            });
        }
        else
            HandleResponseError(r);
    }

    private void OnHelpCancel()
    {
        _vim.CameraScript.enabled = true;
        OnQuit_No();
    }

    /// <summary>
    /// Clears traffic, picks the cell's road entry on the side the vehicle came in from or else the
    /// first entry, follows first destinations past waypoints tagged NoTruckSpawn, and places the
    /// vehicle there.
    /// </summary>
    private void HelpResetVehicle()
    {
        TrafficSystem ts = TrafficSystem.Instance();

        if (ts)
            ts.Clear();

        IWCell cell = IWPlayer.Instance.Cell;
        BetterList<IWRoadData> entries = new BetterList<IWRoadData>();   // road connection points
        BetterList<IWRoadData> exits = new BetterList<IWRoadData>();     // road inbound waypoints

        cell.GetAllTrafficEntries(entries, exits);

        IWRoadData road = null;

        foreach(IWRoadData entry in entries)
        {
            if (entry.direction == _activeCellEntry)
            {
                road = entry;
                break;
            }
        }

        if (road == null)
            road = entries[0];

        TrafficWaypoint wp = road.waypoint;

        while (wp.tag == "NoTruckSpawn")
            wp = wp.Destinations[0];

        ResetVehiclePosition(wp.Transf);
    }

    /// <summary>
    /// Takes the waypoint's rotation and puts the vehicle 0.8 above the ground hit by a ray up to
    /// 10 m down from the waypoint.
    /// </summary>
    private void ResetVehiclePosition(Transform location)
    {
        Transform vehicle = _vim.transform;

        vehicle.rotation = location.rotation;

        GameObject hitPos = new GameObject("helpspawnpoint");
        RaycastHit hit;

        if (Physics.Raycast(location.position, Vector3.down, out hit, 10.0f, 4096))
        {
            hitPos.transform.position = hit.point;
            hitPos.transform.Translate(0.8f * Vector3.up);
        }

        vehicle.position = hitPos.transform.position;
        DestroyImmediate(hitPos);
    }

    /// <summary>
    /// Closes the reward screen: restores the camera and vehicle control turned off in
    /// OnPatientResponse and the hospital button, and adds the reward through the resource queue.
    /// </summary>
    private void OnRewardOk(object arg)
    {
        Debug.LogError("这里加原生");
        MFADManager.ShowADOnPlay();
        _vim.CameraScript.enabled = true;
        _vim.enabled = true;
        _gmh.HospitalBtn.gameObject.SetActive(_enterHospitalBtn);
        int amount = (int)arg;
        UpdateFunds(amount);
    }

    /// <summary>
    /// Once the ShowVideo callback runs, an ad request with consume false is sent and the reward
    /// screen marked pending; OnRewardAdCompleted marks it done.
    /// </summary>
    private void OnRewardBonus()
    {
        Debug.LogError("这里加激励");
        MFADManager.ShowVideo = (() =>
        {
            Dictionary<string, object> data = new Dictionary<string, object>() { { "id", _local.ActiveProfile.ID }, { "token", _local.Token }, { "consume", false } };
            _api.SendRequest("/ad/", data, OnRewardAdCompleted);

            _gmh.Reward.UpdateAdStatus(true, _local.AdValue, false);
        });
    }

    private void OnRewardAdCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);
            _gmh.Reward.UpdateAdStatus(true, _local.AdValue, true);
        }
        else
            HandleResponseError(r);
    }

    /// <summary>
    /// Returns true only for the asset matching _emergency once the world is ready, storing it in
    /// _loadedPatients and reusing a slot whose patient is inactive. enablepickup is false while an
    /// ambulance already carries a patient.
    /// </summary>
    public bool OnPatientAssetLoaded(IWPatient p, ref bool enablepickup)
    {
        if (!_iwready)
            return false;

        if (_emergency == null)
            return false;

        AmbulanceVehicle ambulance = _vim as AmbulanceVehicle;

        if (ambulance != null)
            enablepickup = !ambulance.IsPatient();
        else
            enablepickup = true;

        if (_emergency.Number == p.Number)
        {
            for (int i = 0; i < _loadedPatients.Count; i++)
            {
                if (!_loadedPatients[i].isActiveAndEnabled)
                {
                    _loadedPatients[i] = p;
                    return true;
                }
            }

            _loadedPatients.Add(p);
            return true;
        }

        return false;
    }

    public void ShowFireButton(bool show)
    {
    }

    public void ShowPatientButton(bool show)
    {
        _gmh.PatientBtn.gameObject.SetActive(show);
    }

    /// <summary>
    /// Requires speed at most 1; hands the current patient to the ambulance, then during the
    /// overlay cycle hides driving UI, recentres, suspends traffic and starts loading, which
    /// OnPatientLoaded completes.
    /// </summary>
    public void OnPatientBtn()
    {
        if (_vim.Drivetrain.velo > 1.0f)
        {
            Notification.Add("你要停下来", true);
            return;
        }

        StartEmergency(IWPatient.current);

        OverlayManager.Instance.DoCycle(() =>
        {
            _gmh.PatientBtn.gameObject.SetActive(false);
            ShowAmbulanceGameplayUI(false);
            UpdateWorldOrigin();

            IWPatient p = IWPatient.current;
            TrafficSystem ts = TrafficSystem.Instance();

            if (ts)
                ts.Suspend();

            (_vim as AmbulanceVehicle).StartPatientLoading();
        }, () =>
        {
        });
    }

    private void StartEmergency(IWPatient p)
    {
        (_vim as AmbulanceVehicle).LoadPatient(p, _gmh.PatientUI, OnPatientLoaded);
    }

    /// <summary>
    /// The patient's data becomes the emergency and gains life support for its distance; the
    /// overlay cycle then restores driving UI and traffic, and its second callback routes to the
    /// depot and queues the life-support redraw.
    /// </summary>
    private void OnPatientLoaded(object arg)
    {
        IWPatient p = arg as IWPatient;
        _emergency = GameData.GetPatientObjectDataNum(p.Number);

        // calculate further longer lifesupport based on distance traveled.
        int inc = Mathf.RoundToInt((GameData.GetVehicle(_local.VehicleID).GetLifeSupport() + 100f) * _emergency.LastGPSDistance * (11 - _emergency.Category) / 100f);

        // Increment is round((vehicle life support + 100) × LastGPSDistance × (11 − Category) /
        // 100), e.g. 20, 5 cells, category 3 gives 120×5×8/100 = 48 s added to both max and
        // current.
        _emergency.MaxLifeSupport += inc;
        _emergency.LifeSupport += inc;

        AchievementManager.Instance.Report("patient_on_board", true);

        OverlayManager.Instance.DoCycle(() =>
        {
            ShowAmbulanceGameplayUI(true);

            TrafficSystem ts = TrafficSystem.Instance();

            if (ts)
                ts.Resume();

            (_vim as AmbulanceVehicle).FinishPatientLoading();
        },

        () =>
        {
            OnNavigateToDepot();
            UpdateResources(false, () => { UpdateLifeSupport(_emergency.LifeSupport, _emergency.MaxLifeSupport, false); });
        });
    }

    /// <summary>
    /// Acts only with a patient on board; above 5 km/h a slow-down notice appears, and Update
    /// unloads once speed is below 1.
    /// </summary>
    public void OnPatientCompleted()
    {
        if (_emergency != null && (_vim as AmbulanceVehicle).IsPatient())
        {
            if (_vim.Drivetrain.FakeVeloKmh > 5)
            {
                Notification.Add("请减速!", true);
            }

            _canunload = true;
        }
    }

    /// <summary>
    /// _emergency goes as the request context and is cleared at once, so OnPatientResponse works
    /// from the context.
    /// </summary>
    private void ActivatePatientInHospital()
    {
        if (_emergency != null)
        {
            PatientObjectData pod = GameData.GetPatientObjectDataNum(_emergency.Number);
            Dictionary<string, object> data = new Dictionary<string, object>();

            data.Add("id", _local.ActiveProfile.ID);
            data.Add("vid", _local.VehicleID);
            data.Add("nr", _emergency.Number);
            _api.SendRequest("/patient/", data, OnPatientResponse, _emergency);
            _emergency = null;
        }
    }

    /// <summary>
    /// Stores vehicle and total delivery counts, clears the route, starts the patient's ResetTime
    /// cooldown and resets life support. In the overlay a next patient is drawn with its distance,
    /// new items are counted as chests, and vehicle control stays off until OnRewardOk. The offered
    /// ad value doubles when any booster is reported.
    /// </summary>
    private void OnPatientResponse(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            PatientObjectData pod = r.Context as PatientObjectData;
            int patients = SSTools.GetDictInt("patients", r.Dict);
            GameData.GetVehicle(_local.VehicleID).Patients = patients;
            _local.Patients = SSTools.GetDictInt("total_patients", r.Dict);
            int funds = SSTools.GetDictInt("funds", r.Dict);
            int bonus = SSTools.GetDictInt("bonus", r.Dict);   // exp
            int nbooster = SSTools.GetDictInt("nbooster", r.Dict);   // new booster
            int booster = SSTools.GetDictInt("booster", r.Dict);   // booster level
            _iw.ClearRoute();
            _iw.HideDirectionArrows();
            _gmh.RouteDistance.gameObject.SetActive(false);
            pod.ResetTime = SSTools.Seconds() + ResetTime;
            _expatients.Add(pod.Number, pod);
            (_vim as AmbulanceVehicle).ShowPatient(false);
            UpdateLifeSupport(0, 1, true);
            AchievementManager.Instance.Report("booster", nbooster);
            AchievementManager.Instance.Report("time_remaining", pod.LifeSupport);
            AchievementManager.Instance.Report("patient_on_board", false);

            OverlayManager.Instance.DoCycle(() =>
            {
                AchievementManager.Instance.Report("total_patients", _local.Patients);

                PatientObjectData newpod = GetAvailablePatientData((EmergencyCategory)UnityEngine.Random.Range(1, 4));

                if (newpod != null)
                {
                    IWManager.IWRouteData rd = _iw.FindRouteToCell(newpod.X, newpod.Y, (IWDirection)newpod.AccessFrom, IWPlayer.Instance.Waypoint, IWDestinationType.IWDestination1, false);

                    if (rd != null && rd.path.Count > 0)
                        newpod.LastGPSDistance = rd.path.Count - 1;
                }

                int avail = GameData.AvailableItemCount(funds, _local.Patients);
                int chests = avail - _depotItems;
                _depotItems = avail;
                _vim.CameraScript.enabled = false;
                _vim.enabled = false;
                int adv = (booster <= 0 && nbooster <= 0) ? _local.AdValue : (_local.AdValue * 2);
                // Funds gained are server funds minus local funds; OnRewardOk adds them.
                _gmh.Reward.Show(adv, true, funds - _local.Funds, chests, bonus, booster, nbooster, newpod, OnRewardOk, OnRewardBonus);
            });
        }
        else
            HandleResponseError(r);
    }

    /// <summary>
    /// Shows or hides the driving widgets, the input and the vehicle camera together; hiding also
    /// closes the minimap and the beam button, and showing restores the beam button from the
    /// headlamp state.
    /// </summary>
    private void ShowAmbulanceGameplayUI(bool show)
    {
        _gmh.BeaconsBtn.gameObject.SetActive(show);
        _gmh.Headlights.gameObject.SetActive(show);
        _gmh.MinimapBtn.gameObject.SetActive(show);
        _gmh.Wipers.gameObject.SetActive(show);
        _gmh.CruiseControl.gameObject.SetActive(show);
        _gmh.Speed.gameObject.SetActive(show);
        _gmh.GPS.gameObject.SetActive(show);
        _gmh.Fuel.transform.parent.gameObject.SetActive(show);
        _gmh.DriverCamera.gameObject.SetActive(show);
        _gmh.RouteDistance.gameObject.SetActive(show);

        if (show)
            _gmh.HeadlightBeam.gameObject.SetActive(_vim.IsHeadlamps());
        else
        {
            _gmh.HeadlightBeam.gameObject.SetActive(false);
            IWMinimap.Instance.Show(false);
            _gmh.MinimapBtn.defaultColor = Color.white;
        }

        PlayerInput[(int)_local.InputMode].gameObject.SetActive(show);
        _vim.CameraScript.enabled = show;
        _vim.CameraScript.GetComponent<Camera>().enabled = show;
    }

    /// <summary>
    /// Reschedules itself every second; while the GPS panel is closed, expired cooldowns are reset
    /// and removed in a second loop, since the dictionary cannot change while enumerated.
    /// </summary>
    private void OnPatientUpdate()
    {
        _patientUpdateTimer = vp_Timer.In(1.0f, OnPatientUpdate);

        if (!_gmh.SimpleGPS.isActiveAndEnabled)
        {
            int now = SSTools.Seconds();
            BetterList<PatientObjectData> resets = new BetterList<PatientObjectData>();

            foreach(int number in _expatients.Keys)
            {
                PatientObjectData pod = _expatients[number];

                if (pod.ResetTime < now)
                {
                    pod.Reset();
                    resets.Add(pod);
                }
            }

            for (int i = 0; i < resets.Count; i++)
            {
                _expatients.Remove(resets[i].Number);
            }
        }
    }

    private PatientObjectData GetAvailablePatientData(EmergencyCategory cat)
    {
        PatientObjectData pod = null;
        int count = 0;

        // The draw is repeated until it gives a patient that is available and whose cell is not
        // currently visible. It gives null when the catalogue has none or 100 draws found none.
        do
        {
            if (++count > 100)
                return null;

            pod = GameData.GetPatientObjectData(cat);
        }
        while (pod != null && (!pod.IsAvailable() || _iw.IsCellVisible(pod.Key)));

        return pod;
    }

    /// <summary>
    /// The button shows only while no patient model is active on the ambulance; hiding it also
    /// cancels a pending unload.
    /// </summary>
    public void ShowHospitalButton(bool show)
    {
        _enterHospitalBtn = show;

        if (!(_vim as AmbulanceVehicle).Patient.activeInHierarchy)
            _gmh.HospitalBtn.gameObject.SetActive(show);

        if (!show)
            _canunload = false;
    }

    public void OnHospitalButton()
    {
        Debug.LogError("这里加原生");
        MFADManager.ShowADOnPlay();
        GameData.GetVehicle(_local.VehicleID).InDepot = true; // avoid respawing in depot after exit
        StartExit();
    }

    /// <summary>
    /// Queues callback to run once the panel selected by funds is on screen.
    /// </summary>
    private void UpdateResources(bool funds, SSTools.Callback callback)
    {
        ResourceUpdateData data = new ResourceUpdateData();

        data.callback = callback;
        data.funds = funds;
        _resourceUpdates.Add(data);
    }

    /// <summary>
    /// Takes the oldest entry. If its panel already shows, the callback runs now; otherwise the
    /// visible panel shrinks to 0.1, the other grows to full size, and UpdateCurrentResource runs
    /// the callback. Example: with life support showing, a funds entry shrinks TWPatient, grows
    /// TWFunds, then sets _resourcesFunds to true.
    /// </summary>
    private void TickResourceUpdates()
    {
        if (_resourceUpdates.Count == 0 || _currentResourceUpdate != null)
            return;

        ResourceUpdateData data = _resourceUpdates[0];

        _resourceUpdates.RemoveAt(0);

        if (data.funds == _resourcesFunds)
        {
            data.callback();
            return;
        }
        
        _currentResourceUpdate = data;

        if (data.funds)
        {
            _gmh.TWPatient.to = new Vector3(0.1f, 0.1f, 0.1f);
            _gmh.TWPatient.onFinished.Clear();
            _gmh.TWPatient.onFinished.Add(new EventDelegate(ShowFundsResource));
            _gmh.TWPatient.SetStartToCurrentValue();
            _gmh.TWPatient.ResetToBeginning();
            _gmh.TWPatient.PlayForward();
        }
        else
        {
            _gmh.TWFunds.to = new Vector3(0.1f, 0.1f, 0.1f);
            _gmh.TWFunds.onFinished.Clear();
            _gmh.TWFunds.onFinished.Add(new EventDelegate(ShowPatientResource));
            _gmh.TWFunds.SetStartToCurrentValue();
            _gmh.TWFunds.ResetToBeginning();
            _gmh.TWFunds.PlayForward();
        }
    }

    private void ShowFundsResource()
    {
        _gmh.TWPatient.gameObject.SetActive(false);
        _gmh.TWFunds.gameObject.SetActive(true);
        _gmh.TWFunds.to = Vector3.one;
        _gmh.TWFunds.onFinished.Clear();
        _gmh.TWFunds.onFinished.Add(new EventDelegate(UpdateCurrentResource));
        _gmh.TWFunds.SetStartToCurrentValue();
        _gmh.TWFunds.ResetToBeginning();
        _gmh.TWFunds.PlayForward();
    }

    private void ShowPatientResource()
    {
        _gmh.TWFunds.gameObject.SetActive(false);
        _gmh.TWPatient.gameObject.SetActive(true);
        _gmh.TWPatient.to = Vector3.one;
        _gmh.TWPatient.onFinished.Clear();
        _gmh.TWPatient.onFinished.Add(new EventDelegate(UpdateCurrentResource));
        _gmh.TWPatient.SetStartToCurrentValue();
        _gmh.TWPatient.ResetToBeginning();
        _gmh.TWPatient.PlayForward();
    }

    /// <summary>
    /// Records the panel now shown, runs the waiting callback and unblocks the queue.
    /// </summary>
    private void UpdateCurrentResource()
    {
        _resourcesFunds = _currentResourceUpdate.funds;
        _currentResourceUpdate.callback();
        _currentResourceUpdate = null;
    }

    /// <summary>
    /// Every 10 s while idle, queues a swap to the other panel with an empty callback.
    /// </summary>
    private void OnResourceTimer()
    {
        _resourceTimer = vp_Timer.In(10.0f, OnResourceTimer);

        if (_emergency == null)
            UpdateResources(!_resourcesFunds, () => {});
    }

    /// <summary>
    /// Unforced calls redraw at most once per second and only when current changed; force bypasses
    /// both. Example: 30 at t=1.0 draws, 29 at t=1.5 is skipped, 29 at t=2.0 draws. Drawing is
    /// direct or queued as in UpdateFunds.
    /// </summary>
    public void UpdateLifeSupport(int current, int max, bool force = false)
    {
        if ((_lifesupportUpdateTime <= Time.time || force) && (_prevLifeSupport != current || force))
        {
            _prevLifeSupport = current;
            _lifesupportUpdateTime = Time.time + 1.0f;

            if (_resourcesFunds == false && _currentResourceUpdate == null)
                DoUpdateLifeSupport(current, max);
            else
                UpdateResources(false, () => { DoUpdateLifeSupport(current, max); });
        }
    }

    private void DoUpdateLifeSupport(int current, int max)
    {
        _gmh.LifeSupportAmount.text = current.ToString() + "s";
        TweenScale ts = _gmh.LifeSupportAmount.GetComponent<TweenScale>();
        ts.ResetToBeginning();
        ts.PlayForward();
        // Bar fill is current over max, e.g. 30 of 60 gives 0.5.
        _gmh.LifeSupport.value = (float)current / (float)max;
    }

    public void OnWaterHydrant(bool entered)
    {
    }

    public void OnWaterHydrantBtn()
    {
    }

    public void OnBeaconsBtn()
    {
        if (_vim)
        {
            AlarmBeacons beacons = _vim.Beacons;
            bool lights = !beacons.IsActive;

            beacons.Activate(lights);
            // UIButton.current is the button that was pressed; it turns dark green while beacons
            // are on.
            UIButton.current.defaultColor = lights ? SSTools.darkgreen : Color.white;
        }
    }

    /// <summary>
    /// With beacons on, true for positions within 50 m of the player (squared distance under 2500).
    /// </summary>
    public bool NeedFreeRoad(Vector3 pos)
    {
        if (IWPlayer.Instance == null)
            return false;

        if (_vim.Beacons.IsActive)
            return (IWPlayer.Instance.Transf.position - pos).sqrMagnitude < 2500.0f;
        else
            return false;
    }

    /// <summary>
    /// Entering or leaving the wash also queues a swap to the funds panel.
    /// </summary>
    public void OnCarwash(bool enable)
    {
        UpdateResources(true, () => { });
        _gmh.CarwashBtn.gameObject.SetActive(enable);
    }

    private void OnCarwashBtn()
    {
        OverlayManager.Instance.DoCycle(() =>
        {
            _gmh.CarwashBtn.gameObject.SetActive(false);
            UpdateWorldOrigin();

            _gmh.Carwash.Show(_local.AdValue, true, OnCarwashPay, OnCarwashAd, OnCarwashCancel);
        });
    }

    private void OnCarwashPay()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> data = new Dictionary<string, object>();

        data.Add("id", _local.ActiveProfile.ID);
        data.Add("token", _local.Token);
        data.Add("amount", _local.AdValue);
        _api.SendRequest("/pay/", data, OnCarwashPayCompleted);
    }

    /// <summary>
    /// Dirt is set to 1.0 on both the saved properties and the live vehicle; funds sync and the
    /// notice follow in the cycle's second callback.
    /// </summary>
    private void OnCarwashPayCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);

            OverlayManager.Instance.DoCycle(() =>
            {
                GameData.GetVehicle(_local.VehicleID).Dirt = 1.0f;
                _vim.Dirt = 1.0f;
                AchievementManager.Instance.Report("washed", true);
            },
            () =>
            {
                int funds = SSTools.GetDictInt("funds", r.Dict);
                UpdateFunds(funds - _local.Funds);
                Notification.Add("你的车很干净", true);
            });
            
        }
        else if (r.Error == "errNoFunds")
            Notification.Add("钱不够！", true);
        else
            HandleResponseError(r);
    }

    private void OnCarwashAd()
    {
        _vim.CameraScript.enabled = true;
        Dictionary<string, object> data = new Dictionary<string, object>() { { "id", _local.ActiveProfile.ID }, { "token", _local.Token }, { "consume", true } };

        _api.SendRequest("/ad/", data, OnCarwashAdCompleted);
    }

    /// <summary>
    /// Like OnCarwashPayCompleted without a funds change.
    /// </summary>
    private void OnCarwashAdCompleted(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Token = SSTools.GetDictString("token", r.Dict);

            OverlayManager.Instance.DoCycle(() =>
            {
                GameData.GetVehicle(_local.VehicleID).Dirt = 1.0f;
                _vim.Dirt = 1.0f;
                AchievementManager.Instance.Report("washed", true);
            },
            null);
        }
        else
            HandleResponseError(r);
    }

    private void OnCarwashCancel()
    {
        _vim.CameraScript.enabled = true;
    }

    public void EnterDepot(bool show)
    {
        _gmh.DepotBtn.gameObject.SetActive(show);
    }

    /// <summary>
    /// Freezes the body and marks the vehicle in the depot, so the next spawn uses the depot point
    /// with an empty state, then exits.
    /// </summary>
    private void OnDepotBtn()
    {
        _vim.GetComponent<Rigidbody>().isKinematic = true;
        GameData.GetVehicle(_local.VehicleID).InDepot = true;
        StartExit();
    }

    /// <summary>
    /// Cancels the pending timers so their callbacks cannot run on a destroyed manager.
    /// </summary>
    private void OnDestroy()
    {
        if (_patientUpdateTimer != null)
        {
            _patientUpdateTimer.Cancel();
            _patientUpdateTimer = null;
        }

        if (_resourceTimer != null)
        {
            _resourceTimer.Cancel();
            _resourceTimer = null;
        }

        if (_fadeInTimer != null)
        {
            _fadeInTimer.Cancel();
            _fadeInTimer = null;
        }
    }

    public void OnWipersButton()
    {
        if (_vim)
        {
            // Level 1 shows dark green, 2 blue, anything else white.
            int level = _vim.OnWipers();
            UIButton btn = UIButton.current;

            if (level == 1)
                btn.defaultColor = SSTools.darkgreen;
            else if (level == 2)
                btn.defaultColor = Color.blue;
            else
                btn.defaultColor = Color.white;
        }
    }

    public void OnStartRain()
    {
        if (_vim)
        {
            IWClimate.Instance.SwitchRain();
        }
    }

    /// <summary>
    /// arg holds the raining and active flags; rain starts on the vehicle and is resumed or paused
    /// by active, or stopped when not raining.
    /// </summary>
    private void OnRainStateChanged(object arg)
    {
        if (_vim == null)
            return;

        object[] args = (object[])arg;
        bool raining = (bool)args[0];
        bool active = (bool)args[1];

        if (raining)
        {
            _vim.StartRain(true);

            if (active)
                _vim.ResumeRain();
            else
                _vim.PauseRain();
        }
        else
            _vim.StartRain(false);
    }

    /// <summary>
    /// Traffic check callback: false when the waypoint is within 15 m of an active loaded patient.
    /// </summary>
    private bool IsSafeForTraffic(object args)
    {
        TrafficWaypoint wp = args as TrafficWaypoint;

        if (wp)
        {
            for (int i = 0; i < _loadedPatients.Count; i++)
            {
                IWPatient p = _loadedPatients[i];

                if (p != null && p.isActiveAndEnabled)
                {
                    Vector3 pos = wp.Transf.position;

                    if ((pos - p.Transf.position).sqrMagnitude < 15.0f * 15.0f)
                        return false;
                }
            }
        }

        return true;
    }

    /// <summary>
    /// Only on pausing: shows the quit dialog, which freezes time, and saves vehicle state, spawn
    /// cell, climate and map as StartLevelLoad does, without leaving the scene and regardless of
    /// InDepot.
    /// </summary>
    void OnApplicationPause(bool pauseStatus)
    {
        if (!pauseStatus)
            return;

        OnExitButton();

        if (_vim)
        {
            VehicleProperties prop = GameData.GetVehicle(_local.VehicleID);
            RaycastHit hit;

            if (Physics.Raycast(_vim.transform.position, Vector3.down, out hit, 20.0f, 4096))
            {
                IWCell cell = hit.collider.GetComponentInParent<IWCell>();

                UpdateWorldOrigin(cell);
                prop.State = _vim.SerializeState();

                if (cell != null )
                {
                    if (!string.IsNullOrEmpty(prop.SpawnCell) && !prop.SpawnCell.StartsWith(cell.GetKey()))
                        prop.SpawnCell = cell.GetKey();
                }
            }
            else
                prop.State = new Dictionary<string, object>();

            prop.SetClimate(IWClimate.Instance.Snow, IWClimate.Instance.Outside);
            prop.WorldMap = _iw.MapName;
            _local.Save(GameData);
        }
    }
}
