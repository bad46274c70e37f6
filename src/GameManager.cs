/*
 * Scene-level manager kept as a static instance set in Awake, giving access to the local player,
 * the performance stats and the shared game data object. GameData finds the persistent data object
 * by name, or instantiates it from a prefab on first use. While high quality is on, Update watches
 * the frame rate and switches once to the lowest quality level after a sustained drop. The class
 * also holds bit rotation and recursive child lookup helpers.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameManager : MonoBehaviour
{
	public GameObject GameDataPrefab;

	private PerformanceStats _stats;

	protected GameObject _localPlayer;
	protected int _lastReceiveTime;

	protected string _onscreenText;
	protected vp_Timer _onscreenTextTimer;
    protected LocalPlayer _local;

    private GameDataProperties _gamedata;


    private static GameManager _instance;

	public PerformanceStats PerfStats
	{
		get { return _stats; }
	}

	public GameObject LocalPlayer
    {
        get { return _localPlayer; }
    }

    public LocalPlayer Local
    {
        get { return _local; }
    }

    public GameDataProperties GameData
    {
        // The result is cached after the first call, and a newly created object is renamed so
        // later lookups find it.
        get { if (_gamedata == null) {
        	GameObject data = GameObject.Find("_GameData_");
        	if (data == null)
        	{
        		data = Instantiate(GameDataPrefab);
        		data.name = "_GameData_";
        	}

        	_gamedata = data.GetComponent<GameDataProperties>();
        } return _gamedata; }
    }

	public static GameManager Instance()
	{
        // Null until some GameManager has run Awake; any later Awake replaces it.
        return _instance;
	}

    protected GamepadPlayerInput _gamepadInput;

    public bool IsGamepad()
    {
        return _gamepadInput != null;
    }


    #region Core

    protected virtual void Awake()
    {
        _local = global::LocalPlayer.Instance();
        _instance = this;

        // Ignore input when focus lost
        Application.runInBackground = false;
    }

    #endregion
    #region Helpers

    public static uint RotateLeft(uint value, int count)
    {
        // C# masks shift counts to five bits, so a count of 0 returns the value unchanged.
        // RotateLeft(0x80000001, 1) gives 0x00000003.
        return (value << count) | (value >> (32 - count));
    }

    public static uint RotateRight(uint value, int count)
    {
        return (value >> count) | (value << (32 - count));
    }

    #endregion
    #region Unity Events

    void OnDestroy()
    {
        if (_onscreenTextTimer)
        {
            _onscreenTextTimer.Cancel();
            _onscreenTextTimer = null;
        }
    }

    protected virtual void Start()
    {
        _stats = GetComponent<PerformanceStats>();
    }

    protected bool _autoLowQuality;

	protected float _lowPerfStartTime;

    protected virtual void Update()
    {
        // A _lowPerfStartTime of 0 means no slow streak is running. An FPS above 0 and below 20
        // held for over 3 seconds triggers the switch, and a reading of 0, or of 20 and above,
        // resets the streak. _autoLowQuality makes the switch fire only once.
        if (!_autoLowQuality && _local.GameQuality == Quality.eHigh)
        {
            if (PerfStats.FPS > 0 && PerfStats.FPS < 20)
            {
                if (_lowPerfStartTime > 0)
                {
                    if (Time.time - _lowPerfStartTime > 3)
                    {
                        _autoLowQuality = true;
                        OnAutoLowQuality();
                    }
                }
                else
                {
                    _lowPerfStartTime = Time.time;
                }
            }
            else
            {
                _lowPerfStartTime = 0;
            }
        }
    }

	public virtual void OnAutoLowQuality()
	{
		_local.GameQuality = Quality.eLow;
		QualitySettings.SetQualityLevel(0, true);
	}

    #endregion
    #region Game Management

    public GameObject GetLocalSpawnPoint()
    {
		return null;
    }

    #endregion
    #region Application Events

    void OnApplicationQuit()
    {
    }

    #endregion
    #region Utility Functions

    public static Transform FindChildTransform(string name, Transform parent)
    {
        // The search is depth-first: each child's subtree is searched before its next sibling, and
        // the first match in that order is returned. The parent itself is never compared.
        for (int i = 0; i < parent.childCount; i++)
        {
			Transform child = parent.GetChild(i);

            if (child.name == name)
            {
				return child;
            }
            if (child.childCount > 0)
            {
                Transform t = FindChildTransform(name, child);

                if (t != null)
                {
                    return t;
                }
            }
        }

        return null;
    }

    #endregion


    public virtual void EnableCharacter(bool enable, bool input = false)
    {

    }

}
