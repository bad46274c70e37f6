/*
 * Tracks which world cell holds the player's vehicle and reports each change to
 * IWManager.Instance.UpdatePlayerCell. Update reads the player's waypoint from the CarGameManager
 * each frame and finds its cell among the waypoint's parents. Initialize seeds both values at
 * spawn, and Reset clears them so the next waypoint counts as new.
 */
using UnityEngine;

public class IWPlayer : MonoBehaviour
{
	private bool _updated = true;
	private IWCell _cell;
	
	private TrafficWaypoint _waypoint;
	public IWCell Cell { get { return _cell; } }
	public TrafficWaypoint Waypoint { get { return _waypoint; } }
	
	private CarGameManager _cgm;
	
	private Transform _transf;
	public Transform Transf {
		get { 
			if (_transf == null) _transf = transform;
			return _transf;
		}
	}
	
	private static IWPlayer _instance;
	public static IWPlayer Instance { get { return _instance; } }
	
	
	void Awake()
	{
		_instance = this;
	}
	
	void Start()
	{
		_cgm = GameManager.Instance() as CarGameManager;
	}
	
	void Update()
	{
		if (_cgm == null)
			return;
		
		// False means a new cell was reached while it was still loading; its report waits in the
		// else branch until loading ends.
		if (_updated)
		{
			if (_waypoint == _cgm.GetPlayerVehicleWaypoint())
				return;
			
			_waypoint = _cgm.GetPlayerVehicleWaypoint();
			if (_waypoint == null)
				return;
			
			IWCell c = _waypoint.GetComponentInParent<IWCell>();
			if (c != _cell)
			{
				_cell = c;
				if (!c.IsLoading)
				{
					IWManager.Instance.UpdatePlayerCell(c, _waypoint);
				}
				else _updated = false;
				
				
			}
		}
		else
		{
			if (_cell == null)
				return;
			
			if (_cell.IsLoading)
				return;
			
			_updated = true;
			IWManager.Instance.UpdatePlayerCell(_cell, _waypoint);
		}
	}
	
	public void Initialize(IWCell cell, TrafficWaypoint spawnWaypoint)
	{
		// Only empty fields are filled, so a cell or waypoint already tracked is kept, but the
		// manager is notified either way.
		if (_cell == null)
			_cell = cell;
		if (_waypoint == null)
			_waypoint = spawnWaypoint;
		
		IWManager.Instance.UpdatePlayerCell(_cell, _waypoint);
			
	}
	
	public void Reset()
	{
		_cell = null;
		_waypoint = null;
	}
	
	void OnEnable()
	{
		_instance = this;
	}
	
	void OnDisable()
	{
		if (_instance == this)
			_instance = null;
	}
}
