/*
 * Keeps a fixed pool of vehicle objects, spawning them on waypoints ahead of the player's vehicle
 * and despawning those that fall too far away or behind. Awake moves every object in Vehicles into
 * the available pool. A repeating vp_Timer calls OnSpawnTimer, which walks the waypoint graph from
 * the player's waypoint with FindSpawns to fill the shared _spawns list, then places at most one
 * pooled vehicle per tick. FixedUpdate, ReleaseCell and Clear return running vehicles to the pool
 * through RemoveRunning. The static instance is set in Awake and cleared in OnDestroy.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TrafficSystem : MonoBehaviour	
{
	public GameObject[]		Vehicles;
	
	/// <summary>
	/// Cap on running vehicles; OnSpawnTimer derives the number of free slots from it each tick.
	/// </summary>
	public int				VehicleLimit = 5;
	
	public float			TickInterval = 2f;
	
	public float			SpawnDistance = 50f;
	
	/// <summary>
	/// Compared squared against squared distance, so 140 means a vehicle more than 140 units from
	/// the player is removed.
	/// </summary>
	public float			RemoveDistance = 140f;
	
	/// <summary>
	/// Threshold on the dot product of the vehicle-to-player vector with the vehicle's forward;
	/// with -90, a player 100 units straight behind a vehicle gives -100 and the vehicle is
	/// removed.
	/// </summary>
	public float			RemoveOtherDirection = -90f;
	
	public bool				AutoStart;
	
	public bool				CheckSpawnRay;
	
	public LayerMask		SpawnOcclusionMask;
	
	public LayerMask		Ground;
	
	public Material[]		BodyColors;
	
	protected Transform		_vehicle;
	
	protected vp_Timer		_spawnTimer;
	
	protected int			_freeVehicles;
	
	/// <summary>
	/// Time of the next despawn check; FixedUpdate runs its check only every 0.5 seconds.
	/// </summary>
	protected float			_nextRemove;
	
	/// <summary>
	/// Extra test run by IsSafeSpawn; a waypoint is rejected whenever it returns false.
	/// </summary>
	protected SSTools.IsCallbackArg _customSafeCheck;

	/// <summary>
	/// Pooled, inactive vehicles; an object is in exactly one of _available and _running once Awake
	/// has run.
	/// </summary>
	protected BetterList<GameObject>	_available = new BetterList<GameObject>();
	
	protected BetterList<GameObject>	_running = new BetterList<GameObject>();
	
	/// <summary>
	/// Candidate spawn transforms, cleared each tick and filled by FindSpawns, including its
	/// recursive calls.
	/// </summary>
	protected BetterList<Transform>		_spawns = new BetterList<Transform>();

	/// <summary>
	/// Scratch list so vehicles can be removed from _running without changing it while it is
	/// iterated.
	/// </summary>
	protected BetterList<GameObject>	_tempList = new BetterList<GameObject>();

    private static TrafficSystem	_instance;
    
    
    /// <summary>
    /// Lazily cached; stays null until the game manager reports a local vehicle, then keeps that
    /// transform.
    /// </summary>
    protected Transform PlayerVehicle 
    {
	    get
	    {
		    if(_vehicle == null)
		    {
			    CarGameManager gm = GameManager.Instance() as CarGameManager;
			    if(gm.LocalVehicle)
				    _vehicle = gm.LocalVehicle.transform;
		    }
	  
		    return _vehicle;
	    }
    }
    
    void Awake()
    {
        _instance = this;
        
		// The objects in Vehicles are used directly as the pool, deactivated until spawned.
		foreach (GameObject prefab in Vehicles)
		{
			prefab.SetActive(false);
			_available.Add(prefab);
		}
    }

    void Start()
    {
	    if (AutoStart) 
		    _spawnTimer = vp_Timer.In(2.0f, this.OnSpawnTimer);
    }

    public void RemoveRunning(GameObject go)
    {
	    if (go == null)
		    return;
	    
	    // Only a vehicle that was really running goes back to the pool, so a repeated call cannot
	    // add it twice.
	    if (_running.Remove(go))
			_available.Add(go);

	    SimpleTraffic simple = go.GetComponent<SimpleTraffic>();
	    if (simple != null)
		    simple.Reset();

        TrafficLogic logic = go.GetComponent<TrafficLogic>();
	    if (logic != null)
		    logic.Reset();
	    
	    go.SetActive(false);
    }
    
    public void SetCustomSafeCheck(SSTools.IsCallbackArg safeCheck)
    {
	    _customSafeCheck = safeCheck;
    }

    void FixedUpdate()
    {
	    if (_nextRemove <= Time.time)
	    {
		    _nextRemove = Time.time + 0.5f;
		    
		    // At most one vehicle is removed per check: RemoveRunning changes _running, so the
		    // loop must stop right after a removal.
		    foreach(GameObject go in _running)
		    {
			    Vector3 dist = PlayerVehicle.position - go.transform.position;
			    
			    if (dist.sqrMagnitude > RemoveDistance * RemoveDistance)
			    {
				    RemoveRunning(go);
				    break;
			    }
			    
			    if (Vector3.Dot(dist, go.transform.forward) < RemoveOtherDirection)
			    {
				    RemoveRunning(go);
				    break;
			    }
		    }
	    } 
    }
    
     public static TrafficSystem Instance()
    {
        return _instance;
    }

    void OnDestroy()
    {
        if (_spawnTimer)
        {
            _spawnTimer.Cancel();
	        _spawnTimer = null;
        }

        _instance = null;
    }

    void OnSpawnTimer()
    {
	    _spawns.Clear();
	    
	    _spawnTimer = vp_Timer.In(TickInterval, this.OnSpawnTimer);
	    
	    // For example, a limit of 5 with 3 running gives 2, which also bounds how many spawns
	    // FindSpawns collects.
	    _freeVehicles = VehicleLimit - _running.size;
	    
		if (_freeVehicles > 0 && PlayerVehicle)
		{					
			CarGameManager gm = GameManager.Instance() as CarGameManager;
			
			TrafficWaypoint npl = gm.GetPlayerVehicleWaypoint();
			if (npl != null)
				FindSpawns(npl, PlayerVehicle, 0);
		}
		
		//try place
		if (_spawns.size <= 0)
			return;

		Transform spwn = null;

		
		int idx = 0;
		// Each pass either discards one spawn, gives up on one that misses the ground, or places
		// one vehicle and breaks, so a tick places at most one vehicle.
		for (int i = _running.size; i < VehicleLimit && _available.size > 0 && _spawns.size > 0; i++)
		{
			idx = Random.Range(0, _spawns.size);
			spwn = _spawns[idx];
			
			RaycastHit hit;
			
			if (!IsSafeSpawn(spwn.GetComponent<TrafficWaypoint>()))
			{
				_spawns.RemoveAt(idx);
				continue;
			}
			
			idx = Random.Range(0, _available.size);
			
			GameObject go = _available[idx];
			SimpleTraffic simple = go.GetComponent<SimpleTraffic>();
			TrafficLogic logic = go.GetComponent<TrafficLogic>();

			// The spawn is taken out before the ground raycast, so a spawn that misses the ground
			// is not picked again this tick.
			_spawns.Remove(spwn);
			go.transform.position = spwn.position;
			go.transform.rotation = spwn.rotation;

			if (logic != null)
			{
				Transform tr = go.transform;

				logic.steerInput = 0;
				logic.steering = 0;
				logic.brakeInput = 0;

				// Snaps the vehicle onto the ground within 2 units below the spawn, lifts it by
				// its ground offset and tilts it to the surface normal.
				if (Physics.Raycast(tr.position, -tr.up, out hit, 2.0f, Ground.value))
				{
					tr.position = hit.point;
					tr.Translate(tr.up * logic.GroundOffset, Space.World);
					
					tr.rotation = Quaternion.FromToRotation(tr.up, hit.normal) * tr.rotation;
					
					logic.Next = spwn.GetComponent<TrafficWaypoint>();
				}
				else
					continue;
			}

			// The vehicle leaves the pool only after it has passed the ground test.
			_available.RemoveAt(idx);
			
			// Keeps half of any leftover speed, redirected along the new heading; a speed of 10
			// becomes 5 forward.
			go.GetComponent<Rigidbody>().velocity = go.transform.forward * go.GetComponent<Rigidbody>().velocity.magnitude / 2.0f;
			
			if (simple != null)
			{
				simple.Resume();
				
				if (BodyColors.Length > 0)
				{
					// Renderer.materials hands back a copy, so the edited array has to be assigned
					// back to take effect.
					Material[] mats = simple.Body.materials;
					mats[simple.BodyColorSlot] = BodyColors[Random.Range(0, BodyColors.Length)];
					simple.Body.materials = mats;
				}
			}
			
			if (logic != null)
			{
				logic.Resume();
				
				if (BodyColors.Length > 0)
				{
					Material[] mats = logic.Body.materials;
					mats[logic.BodyColorSlot] = BodyColors[Random.Range(0, BodyColors.Length)];
					logic.Body.materials = mats;
				}
			}
			
			go.SetActive(true);
			_running.Add(go);
			
			break;
		}
    }
    
    /// <summary>
    /// Walks the waypoint graph from wp, adding up XZ distance, and appends candidate spawns to
    /// _spawns. Single-destination chains are followed in the loop; branches recurse with each
    /// branch's own distance, and all calls share _spawns.
    /// </summary>
    BetterList<Transform>	FindSpawns(TrafficWaypoint wp, Transform player, float distance)
    {
	    TrafficWaypoint tw = wp;
	    
		if (tw.tag == "NoTraffic")			
			return _spawns;
		
		if (tw.tag == "NoTruckSpawn")			
			return _spawns;

	    if (tw.SpeedLimit < 0)
		    return _spawns;

	    while (true)
	    {
		    // Stops once half the collected spawns reach the free slots; with 2 free slots the
		    // walk ends at 4 candidates.
		    if ((_spawns.size >> 1) >= _freeVehicles)
				return _spawns;
		
		    //unsure distance, check if player is not visible
		    if (distance > SpawnDistance)
		    {
			    if (!CheckSpawnRay)
			    {
				    if (IsSafeSpawn(tw))
					    _spawns.Add(tw.Transf);
						    
				    if (tw.Opposite != null && IsSafeSpawn(tw.Opposite))
					    _spawns.Add(tw.Opposite.Transf);

				    return _spawns;
			    }

			    // Past twice SpawnDistance, a waypoint is used only as a fallback when nothing has
			    // been collected yet.
			    if (distance > SpawnDistance * 2)
			    {
				    if (_spawns.size == 0)
				    {
					    if (IsSafeSpawn(tw))
						    _spawns.Add(tw.Transf);
						
					    if (tw.Opposite != null && IsSafeSpawn(tw.Opposite))
						    _spawns.Add(tw.Opposite.Transf);							
				    }
				
				    return _spawns;
			    }
			
			    // When the player can see this waypoint, nothing is added and the walk goes on to
			    // farther waypoints.
			    if (!IsPlayerVisible(player, tw.Transf))
			    {
				    if (IsSafeSpawn(tw) )
					    _spawns.Add(tw.Transf);
						    
				    if (tw.Opposite != null && IsSafeSpawn(tw.Opposite) && !IsPlayerVisible(player, tw.Opposite.Transf))
					    _spawns.Add(tw.Opposite.Transf);

				    return _spawns;
			    }
		    }
		
		    //no more destinations
		    if (tw.Destinations == null || tw.Destinations.Length == 0 || tw.Destinations[0] == null)		
			    return _spawns;

		
		    //if more destinations, go deeper
		    if (tw.Destinations.Length > 1)
		    {
			    foreach (TrafficWaypoint wpt  in tw.Destinations)
				    FindSpawns(wpt, player, distance + CalcSimpleDistance(wpt.Transf.position, tw.Transf.position));
			
			    return _spawns;
		    }
		
		    //only one destination, continue
		    TrafficWaypoint next = tw.Destinations[0];			
		
		    distance += CalcSimpleDistance(next.Transf.position, tw.Transf.position);

		    tw = next;

		    // Waypoints within 16 units of the start are never used as spawns.
		    if (distance <= 16)
			    continue;

		    // With CheckSpawnRay on, a waypoint past 16 units that the player cannot see is used
		    // even before SpawnDistance.
		    if (!CheckSpawnRay || IsPlayerVisible(player, tw.Transf))
			    continue;
		
		    //add current as spawn
		    if (IsSafeSpawn(tw))
			    _spawns.Add(tw.Transf);

		    if (tw.Opposite != null && IsSafeSpawn(tw.Opposite) && !IsPlayerVisible(player, tw.Opposite.Transf))
			    _spawns.Add(tw.Opposite.Transf);
		    
		    return _spawns;
	    }
    }
    
    /// <summary>
    /// Manhattan distance on the XZ plane; (3,0,4) and (0,0,0) give 7.
    /// </summary>
    float	CalcSimpleDistance(Vector3 p1, Vector3 p2)
    {
	    return Mathf.Abs(p1.x - p2.x) + Mathf.Abs(p1.z - p2.z);
    }
    
    /// <summary>
    /// A waypoint is rejected when it is tagged NoTraffic or NoTruckSpawn, has any vehicle on it
    /// faster than 20, has a running vehicle within 8 units, or fails the custom check. Otherwise
    /// it passes only when it is more than 10 units from the player.
    /// </summary>
    bool	IsSafeSpawn(TrafficWaypoint tw)
    {
	    if (tw.tag == "NoTraffic")			
			return false;
	    
	    if (tw.tag == "NoTruckSpawn")			
			return false;
	    
	    //check vehicles
	    if (tw.GetPriorityVehicleCount() > 0)
	    {	
		    for (int i = 0; i < tw.Vehicles.Count; i++)
		    {
			    if (tw.Vehicles[i].Speed > 20)
				    return false;
		    }
	    }
		    
		foreach (GameObject spawned in _running)
		{
			//check running
			if ((spawned.transform.position - tw.Transf.position).sqrMagnitude < 8 * 8)
				return false;
		}
		
		if (_customSafeCheck != null)
		    if (!_customSafeCheck(tw))
			    return false;

		return (PlayerVehicle.position - tw.Transf.position).sqrMagnitude > 10 * 10;
    } 
    
    bool	IsPlayerVisible(Transform player, Transform spwn)
    {
	    Vector3 vec = player.position - spwn.position;
		    
	    // The ray stops 1 unit short of the player; any occluder hit before that means the player
	    // is hidden. A blue debug line marks a blocked view and a red one a clear view.
	    if (Physics.Raycast(spwn.position, vec, vec.magnitude - 1, SpawnOcclusionMask.value))
	    {
		    Debug.DrawLine(spwn.position, player.position, Color.blue, 1);
		    return false;
	    }

	    Debug.DrawLine(spwn.position, player.position, Color.red, 1);

	    return true;
    }

    public void	 Suspend()
    {
	    if (_spawnTimer != null)
	    {
		    _spawnTimer.Cancel();
		    _spawnTimer = null;
	    }
	    
	    // A vehicle with a TrafficLogic is driven only through it; SimpleTraffic is used only when
	    // no TrafficLogic is present.
	    foreach (GameObject go in _running)
	    {
		    TrafficLogic logic = go.GetComponent<TrafficLogic>();
		    if (logic != null)
			    logic.Suspend();
		    else
		    {
			    SimpleTraffic traffic = go.GetComponent<SimpleTraffic>();
			    if (traffic != null)
				    traffic.Suspend();
		    }
	    }
    }

    public void  Resume()
    {
	    _spawnTimer = vp_Timer.In(TickInterval, this.OnSpawnTimer);
	    
	    foreach (GameObject go in _running)
	    {
		    TrafficLogic logic = go.GetComponent<TrafficLogic>();
		    if (logic != null)
			    logic.Resume();
		    else
		    {
			    SimpleTraffic traffic = go.GetComponent<SimpleTraffic>();
			    if (traffic != null)
				    traffic.Resume();
		    }
	    }	    
    }
	
	public void ReleaseCell(Transform transf)
	{
		_tempList.Clear();

        // A vehicle with both components depending on the cell is listed twice, but RemoveRunning
        // returns it to the pool only once.
        foreach (GameObject go in _running)
	    {
		    SimpleTraffic simp = go.GetComponent<SimpleTraffic>();
		    if (simp != null && simp.IsDepending(transf))
				_tempList.Add(go);

	        TrafficLogic log = go.GetComponent<TrafficLogic>();
	        if (log != null && log.IsDepending(transf))
		        _tempList.Add(go);
		}
		
		for (int i = 0; i < _tempList.size; i++)
			RemoveRunning(_tempList[i]);
	}
	
	public void Clear()
	{
		_tempList.Clear();
		
        foreach (GameObject go in _running)
			_tempList.Add(go);
		
		for (int i = 0; i < _tempList.size; i++)
			RemoveRunning(_tempList[i]);
	}
}
