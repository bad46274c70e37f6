/*
 * Runs a fire scene asset. Initialize takes saved fire data, switches on one level-of-detail group
 * from Lods and hides the default object. Each FireLod passes Initialize, SetWaterPower and
 * UpdateFires on to its Fire entries. Each Fire keeps a health value that regrows over time and
 * falls with the water hits its collider counts, and it scales its particles and audio by its
 * share of maximum health. Reset shows the default object again and turns off the lod objects,
 * steam, hose and trigger.
 */
using UnityEngine;
public class IWFire : IWAsset
{
    /// <summary>
    /// One burning spot. Its maximum health is rolled between MinHealth and MaxHealth, its collider
    /// counts water hits, and its particle systems are scaled by the cached start multipliers in
    /// PS.
    /// </summary>
    [System.Serializable]
    public class Fire
    {
        public float MinHealth;                 
        public float MaxHealth;                 
        public WaterParticles FireCollider;     
        /// <summary>
        /// Current health, kept between 0 and _activemaxhp after each Update.
        /// </summary>
        private float _activehp;                
        private float _activemaxhp;             
        /// <summary>
        /// Health removed per second for each water hit; it stays zero until SetWaterPower is
        /// called, so water does no damage before then.
        /// </summary>
        private float _waterPower = 0;          
        private HUDText _ht;                    
        private AudioSource _fireAudio;         

        public ParticleSystem[] Particles;      
        /// <summary>
        /// Start size, speed and lifetime multipliers read from Particles on the first Initialize,
        /// in the same order as Particles. Later scaling always starts from these cached values, so
        /// repeated scaling never compounds.
        /// </summary>
        private ParticleSettings[] _settings;   

        public ParticleSettings[] PS
        {
            get { return _settings; }
            set { _settings = value; }
        }

        public float ActiveHealth { get { return _activehp; } }
        public float ActiveMaxHealth { get { return _activemaxhp; } }

        // ---------------------------------
        // water emitter strength
        // ---------------------------------
        public void SetWaterPower(float waterPower,HUDText ht)
        {
            // The HUD text given here receives the health change and the extinguished message in
            // Update.
            _waterPower = waterPower;
            _ht = ht;
        }

        // ---------------------------------
        // read fire settings from particles
        // ---------------------------------
        public void Initialize(FireObjectData fod)
        {            
            // Maximum health is rolled again on every Initialize. An unburned fire starts at half
            // of it (a roll of 80 gives 40) and a burned fire starts at 0.
            _activemaxhp = UnityEngine.Random.Range(MinHealth, MaxHealth);

            if (!fod.Burned)
            {
                _activehp = _activemaxhp * 0.5f;
            }
            else
            {
                _activehp = 0;
            }

            // Only the first call reads the multipliers from the particle systems and turns off
            // their shadows; later calls reuse PS.
            if (PS == null)
            {                
                PS = new ParticleSettings[Particles.Length];
                for (int k = 0; k < Particles.Length; k++)
                {
                    ParticleSystem particles = Particles[k];
                    var ma = particles.main;
                    PS[k] = new ParticleSettings();
                    PS[k]._sizemul = ma.startSizeMultiplier;
                    PS[k]._speedmul = ma.startSpeedMultiplier;
                    PS[k]._lifemul = ma.startLifetimeMultiplier;

                    Renderer r = particles.GetComponent<Renderer>();
                    r.shadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.Off;
                    r.receiveShadows = false;

                }
            }

            // Strength 0 shrinks a burned fire's size and speed to nothing, and strength 1
            // restores the cached values.
            float strength = fod.Burned ? 0 : 1;

            for (int k = 0; k < Particles.Length; k++)
            {                
                var main = Particles[k].main;
                ParticleSettings v = PS[k];                
                main.startSizeMultiplier = v._sizemul * strength;
                main.startSpeedMultiplier = v._speedmul * strength;
                // Lifetime is moved halfway toward 1. At strength 0 it becomes 0.5, and at
                // strength 1 with a cached value of 3 it becomes 2.
                main.startLifetimeMultiplier = Mathf.Lerp(v._lifemul * strength ,1,0.5f);                

           }

            // The audio source is looked up on the collider once, then started at a very low
            // volume.
            if (!_fireAudio)
            {
                _fireAudio = FireCollider.GetComponent<AudioSource>();
            }

            if (_fireAudio)
            {
                _fireAudio.volume = 0.01f;
                _fireAudio.Play();
            }

        }

        // ---------------------------------
        // fire loss based on water hit count
        // ---------------------------------
        public void Update(float deltaTime)
        {
            float healthbefore = _activehp;

            // Health regrows at 10 per second only while it is above 0 and below maximum, so a
            // fire at 0 does not come back here.
            if (_activehp > 0 && _activehp < _activemaxhp)
            {
                _activehp += deltaTime * 10;
            }


            // do damage at fire based on water hits
            if (FireCollider.HitCount > 0 && _activehp > 0)
            {                
                // With 3 hits, a power of 20 and a step of 0.1, health drops by 6.
                _activehp -= deltaTime * FireCollider.HitCount * _waterPower;               
            }

            // boundaries
            if (_activehp < 0)
            {
                _activehp = 0;
                _ht.Add("Extinguished!", SSTools.darkgreen, 1f);
                return;
            }
            else if (_activehp > _activemaxhp)
            {
                _activehp = _activemaxhp;
            }

            if (_ht)
            {
                // A drop in health is shown in blue and a rise in red, for a quarter second.
                float hpgain = _activehp - healthbefore;
                _ht.Add(hpgain, hpgain < 0 ? Color.blue : Color.red, 0.25f);
            }

            // Mathf.Lerp clamps to 0..1, so this is the health fraction. At 30 of 60 it is 0.5,
            // which halves size and speed and sets the volume to 0.25.
            float lerpt = Mathf.Lerp(0, 1, ActiveHealth / ActiveMaxHealth);

            for (int k = 0; k < Particles.Length; k++)
            {               
                var main = Particles[k].main;
                ParticleSettings v = PS[k];                
                main.startSizeMultiplier = v._sizemul * lerpt;
                main.startSpeedMultiplier = v._speedmul * lerpt;
                main.startLifetimeMultiplier = Mathf.Lerp(v._lifemul * lerpt, 1, 0.5f);
            }

            if (_fireAudio)
            {
                _fireAudio.volume = 0.5f * lerpt;
            }

        }


    }

    /// <summary>
    /// Plain holder for the multipliers that Fire.Initialize caches.
    /// </summary>
    public class ParticleSettings
    {
        public float _speedmul;
        public float _sizemul;
        public float _lifemul;
    }

    /// <summary>
    /// One level of detail: its root object, camera, hose spot and fires. Its properties add up the
    /// values of all its fires.
    /// </summary>
    [System.Serializable]
    public class FireLod
    {
        public GameObject LodObject;
        public Camera FireCam;
        public Transform HoseLocation;
        public Fire[] Fires;

        // ---------------------------------
        // combined lod fire health
        // ---------------------------------
        public float MaxFireHealth
        {
            get
            {
                float hp = 0;
                foreach (Fire fire in Fires)
                {
                    hp += fire.ActiveMaxHealth;
                }
                return hp;
            }
        }
        /// <summary>
        /// Sum of current health. Each fire's health is never below zero, so the sum is zero only
        /// when every fire is out.
        /// </summary>
        public float FireHealth
        {
            get
            {
                float hp = 0;
                foreach (Fire fire in Fires)
                {
                    hp += fire.ActiveHealth;
                }
                return hp;
            }
        }

        // ---------------------------------
        // water hit count at combined fire children
        // ---------------------------------
        public int WaterHitCount
        {
            get
            {
                int count = 0;
                foreach (Fire fire in Fires)
                {
                    count += fire.FireCollider.HitCount;
                }
                return count;
            }
        }

        /// <summary>
        /// Average hit location over only those fires whose collider currently counts hits.
        /// </summary>
        public Vector3 WaterHitLocation
        {
            get
            {
                Vector3 pos = Vector3.zero;
                int count = 0;
                foreach (Fire fire in Fires)
                {
                    if (fire.FireCollider.HitCount > 0)
                    {
                        pos += fire.FireCollider.HitLocation;
                        ++count;
                    }
                }

                return pos / count;
            }
        }

        public void UpdateFires(float deltaTime)
        {
            foreach (Fire fire in Fires)
            {
                fire.Update(deltaTime);
            }
        }

        public void Initialize(FireObjectData fod)
        {
            foreach (Fire fire in Fires)
            {
                fire.Initialize(fod);
            }
        }

        /// <summary>
        /// Fire k is paired with UI entry k, so HealthTarget and HealthText need at least as many
        /// entries as Fires. Each health marker follows that fire's first particle system.
        /// </summary>
        public void SetWaterPower(float waterPower,FireUI ui)
        {
            for(int k = 0; k < Fires.Length; k++)
            {                
                ui.HealthTarget[k].target = Fires[k].Particles[0].transform;
                Fires[k].SetWaterPower(waterPower,ui.HealthText[k]);
            }

        }

    }

    
    public int Number;
    public string Name;
    public GameObject DefaultObject;
    public ParticleSystem Steam;
    public GameObject Hose;

    public Transform VehiclePos;
    public FireLod[] Lods;
    public FireCategory FireCat = FireCategory.eNormal;
    public static IWFire current;
    /// <summary>
    /// Set by Initialize. ActiveLod, Extinguished and FireHealth lookups rely on Initialize having
    /// run first.
    /// </summary>
    private FireLod _activelod;

    public FireLod ActiveLod { get { return _activelod; } }
    public FireObjectData FOD { get { return _fod; } }
    public int LodIdx { get { return _lodIdx; } }
    public bool Extinguished { get { return _activelod.FireHealth == 0; } }
    public bool EnableTrigger { set { _firetrigger.gameObject.SetActive(value); } }


    private int _lodIdx;
    private IWGameManager _iwg;
    private FireUI _ui;
    private VehicleInputManager _vim;
    private FireTriggerHelper _firetrigger;
    private FireObjectData _fod;
    private UnityStandardAssets.Effects.Hose _hose;
    private AudioSource _waterAudio;

    /// <summary>
    /// Caches the game manager, the trigger helper in the children, the hose component and the
    /// steam audio. Hose and Steam must be assigned in the inspector.
    /// </summary>
    private void Awake()
    {
        _iwg = GameManager.Instance() as IWGameManager;
        _firetrigger = GetComponentInChildren<FireTriggerHelper>();
        _hose = Hose.GetComponent<UnityStandardAssets.Effects.Hose>();
        _waterAudio = Steam.GetComponent<AudioSource>();        
    }

    // ---------------------------------
    // initialize with fire object data
    // ---------------------------------
    public void Initialize(FireObjectData fod)
    {
        _fod = fod;
        _lodIdx = fod.FireLod;
        _activelod = Lods[fod.FireLod];
        _activelod.Initialize(fod);
        _activelod.LodObject.SetActive(true);
        DefaultObject.SetActive(false);
        _firetrigger.gameObject.SetActive(fod.FireTime != 0);
        enabled = fod.FireTime != 0;
    }

    // ---------------------------------
    // reset
    // ---------------------------------
    public void Reset()
    {        
        DefaultObject.SetActive(true);        
        foreach(FireLod lod in Lods)
        {
            lod.LodObject.SetActive(false);
        }
        if(Steam)
        {
            Steam.Stop(true, ParticleSystemStopBehavior.StopEmitting);
        }        
        Hose.SetActive(false);
        _firetrigger.gameObject.SetActive(false);
        _vim = null;
        _fod = null;
    }

    /// <summary>
    /// Highest valid lod index for FireObjectData.FireLod.
    /// </summary>
    public int GetMaxLod()
    {
        return Lods.Length - 1;
    }
}
