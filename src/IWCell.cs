/*
 * Streams one square tile of a grid world around the player. Each cell sits 108 units from its
 * neighbours, spawns at most one missing neighbour per half second through IWManager, and hands
 * itself back to the manager when the player is far away. Linking a neighbour through the
 * North/South/West/East setters also wires this cell's traffic exit waypoints to the neighbour's
 * opposite entry waypoints, lane by lane. Reset undoes those links. Update runs half-second timers
 * that stream pooled NPCs in and out by distance and toggle asset visibility by draw distance. The
 * asset checks only start once Initialize has set their timer.
 */
using UnityEngine;
using System.Collections.Generic;

public class IWCell : MonoBehaviour
{
	public int PrefabId = 0;

	/// <summary>
	/// Starts true and is set true again by Reset; SpawnNeighbours clears it once at most one open
	/// side is still missing a neighbour.
	/// </summary>
	private bool _isLoading = true;
	public bool IsLoading { get { return _isLoading; } }
	/// <summary>
	/// Added to Altitude when SpawnNeighbours requests a neighbour, so each new neighbour is placed
	/// this many units higher than this cell, or lower if negative.
	/// </summary>
	public int AltitudeOffset = 0;
	public IWDirection AltitudeExits = 0;

	private bool _pedestrians = false;
	public bool Pedestrians		{ get { return _pedestrians; } set { _pedestrians = value; } }
	private int _minpedestrians = 0;
	/// <summary>
	/// Backed by _maxpedestrians, which starts at 1 while the minimum starts at 0.
	/// </summary>
	public int MaxPedestrians		{ get { return _maxpedestrians; } set { _maxpedestrians = value; } }
	public int MinPedestrians		{ get { return _minpedestrians; } set { _minpedestrians = value; } }


	/// <summary>
	/// Exit waypoints per side, indexed by lane; slot k links to slot k of the neighbour's
	/// opposite-side entries, and a null slot is a lane this side lacks.
	/// </summary>
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficNorthExits = new TrafficWaypoint[4];
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficSouthExits = new TrafficWaypoint[4];
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficWestExits = new TrafficWaypoint[4];
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficEastExits = new TrafficWaypoint[4];
	
	/// <summary>
	/// Entry waypoints per side, indexed by the same lanes as the neighbour's opposite exits.
	/// </summary>
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficNorthEntries = new TrafficWaypoint[4];
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficSouthEntries = new TrafficWaypoint[4];
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficWestEntries = new TrafficWaypoint[4];
	[SerializeField, HideInInspector]
	private TrafficWaypoint[] _trafficEastEntries = new TrafficWaypoint[4];
	
	public TrafficWaypoint[] TrafficNorthExits { get { return _trafficNorthExits; } }
	public TrafficWaypoint[] TrafficSouthExits { get { return _trafficSouthExits; } }
	public TrafficWaypoint[] TrafficWestExits { get { return _trafficWestExits; } }
	public TrafficWaypoint[] TrafficEastExits { get { return _trafficEastExits; } }
	
	public TrafficWaypoint[] TrafficNorthEntries { get { return _trafficNorthEntries; } }
	public TrafficWaypoint[] TrafficSouthEntries { get { return _trafficSouthEntries; } }
	public TrafficWaypoint[] TrafficWestEntries { get { return _trafficWestEntries; } }
	public TrafficWaypoint[] TrafficEastEntries { get { return _trafficEastEntries; } }
	
	private BetterList<IWNPCTarget> _npcTargets = new BetterList<IWNPCTarget>();
	public BetterList<IWNPCTarget> NPCTargets { get { return _npcTargets; } }
	
	private int _altitude = 0;
	public int Altitude { get { return _altitude; } }

	/// <summary>
	/// Created on first use of NPCTPs, so it may be null; Update, SuspendNPCs and ResumeNPCs check
	/// for that.
	/// </summary>
	private BetterList<IWNPCTargetPos> _npcs;
	public BetterList<IWNPCTargetPos> NPCTPs		{ get { if (_npcs == null) _npcs = new BetterList<IWNPCTargetPos>(); return _npcs; } }

	[SerializeField, HideInInspector]
	private bool _enableDestinations = false;
	public bool EnableDestinations { get { return _enableDestinations; } set { _enableDestinations = value; } }
	
	public IWDestination[] Destinations;
	private Transform _transf;
	protected UnityEngine.GameObject _activeDirectionArrow;
	/// <summary>
	/// Falls back to transform if Awake has not yet cached it.
	/// </summary>
	public Transform Transf	{ get	{ if (_transf == null) _transf = transform; return _transf; } }

	// UNIT COORDINATES
	private int _x;
	private int _y;
	
	[SerializeField, HideInInspector]
	private IWDirection _exits = 0;
	public IWDirection Exits		{ get { return _exits; } set { _exits = value; } }

	private uint _randomseed;
	public uint RandomSeed	{ get { return _randomseed; } }
	
	private BetterList<IWAsset> _assets = new BetterList<IWAsset>();
	public BetterList<IWAsset> Assets		{ get { if (_assets == null) _assets = new BetterList<IWAsset>(); return _assets; } }
	
	
	private IWManager _manager;
	
	private IWManager Manager	{ get { if (_manager == null) _manager = IWManager.Instance; return _manager; } }

	/// <summary>
	/// Setting a neighbour makes that neighbour's south entry k the sole destination of each
	/// existing north exit lane k; setting null drops those destinations. The neighbour's entry
	/// array must have a slot for every lane index this array uses.
	/// </summary>
	public IWCell North
	{
		get
		{
			return _neighbors[0];
		}
		set
		{
			_neighbors[0] = value;
			if (value != null)
			{
				for(int k = 0; k < _trafficNorthExits.Length; k++)
				{
					if (_trafficNorthExits[k] != null)
						_trafficNorthExits[k].Destinations = new TrafficWaypoint[] { value._trafficSouthEntries[k] };
				}
			}
			else
			{
				foreach(TrafficWaypoint tw in _trafficNorthExits)
				{
					if (tw != null)
						tw.Destinations = null;
				}
			}
		}
	}

	/// <summary>
	/// Mirrors North: south exit lane k feeds the neighbour's north entry k.
	/// </summary>
	public IWCell South
	{
		get
		{
			return _neighbors[1];
		}
		set
		{
			_neighbors[1] = value;
			if (value != null)
			{
				for(int k = 0; k < _trafficSouthExits.Length; k++)
				{
					if (_trafficSouthExits[k] != null)
						_trafficSouthExits[k].Destinations = new TrafficWaypoint[] { value._trafficNorthEntries[k] };
				}
			}
			else
			{
				foreach(TrafficWaypoint tw in _trafficSouthExits)
				{
					if (tw != null)
						tw.Destinations = null;
				}
			}
		}
	}

	/// <summary>
	/// Mirrors North: west exit lane k feeds the neighbour's east entry k.
	/// </summary>
	public IWCell West
	{
		get
		{
			return _neighbors[2];
		}
		set
		{
			_neighbors[2] = value;
			if (value != null)
			{
				for(int k = 0; k < _trafficWestExits.Length; k++)
				{
					if (_trafficWestExits[k] != null)
						_trafficWestExits[k].Destinations = new TrafficWaypoint[] { value._trafficEastEntries[k] };
				}
			}
			else
			{
				foreach(TrafficWaypoint tw in _trafficWestExits)
				{
					if (tw != null)
						tw.Destinations = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Mirrors North: east exit lane k feeds the neighbour's west entry k.
	/// </summary>
	public IWCell East
	{
		get
		{
			return _neighbors[3];
		}
		set
		{
			_neighbors[3] = value;
			if (value != null)
			{
				for(int k = 0; k < _trafficEastExits.Length; k++)
				{
					if (_trafficEastExits[k] != null)
						_trafficEastExits[k].Destinations = new TrafficWaypoint[] { value._trafficWestEntries[k] };
				}
			}
			else
			{
				foreach(TrafficWaypoint tw in _trafficEastExits)
				{
					if (tw != null)
						tw.Destinations = null;
				}
			}
		}
	}
	
	public int X { get { return _x; } }
	public int Y { get { return _y; } }

	/// <summary>
	/// Refills res with one record per non-null entry waypoint on each open side, in the order
	/// North, South, West, East. Records already in res are first moved into cache, and records are
	/// popped from the end of cache before any new one is allocated, so repeated calls with the
	/// same two lists reuse objects. Example: res holds 2 records, the cache is empty and the open
	/// north side has 3 entry lanes, so both records are recycled and one new record is created.
	/// </summary>
	public BetterList<IWRoadData> GetAllTrafficEntries(BetterList<IWRoadData> res, BetterList<IWRoadData> cache)
	{
		foreach(IWRoadData trd in res)
			cache.Add(trd);
		
		res.Clear();
		
		if (IsExit(IWDirection.IWNorth))
		{
			foreach(TrafficWaypoint c in _trafficNorthEntries)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					// Takes the last pooled record when one is available; the same pop pattern
					// repeats for every side below.
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}
					
					trd.direction = IWDirection.IWNorth;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}
		if (IsExit(IWDirection.IWSouth))
		{
			foreach(TrafficWaypoint c in _trafficSouthEntries)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}

					trd.direction = IWDirection.IWSouth;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}
		
		if (IsExit(IWDirection.IWWest))
		{
			foreach(TrafficWaypoint c in _trafficWestEntries)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}
					
					trd.direction = IWDirection.IWWest;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}	
		if (IsExit(IWDirection.IWEast))
		{
			foreach(TrafficWaypoint c in _trafficEastEntries)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}					
					trd.direction = IWDirection.IWEast;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}
		return res;
	}

	/// <summary>
	/// Uses the same recycling and ordering as GetAllTrafficEntries, but lists the exit waypoints
	/// of each open side.
	/// </summary>
	public BetterList<IWRoadData> GetAllTrafficExits(BetterList<IWRoadData> res, BetterList<IWRoadData> cache)
	{
		foreach(IWRoadData trd in res)
			cache.Add(trd);
		
		res.Clear();
		
		if (IsExit(IWDirection.IWNorth))
		{
			foreach(TrafficWaypoint c in _trafficNorthExits)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}
					
					trd.direction = IWDirection.IWNorth;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}
		
		if (IsExit(IWDirection.IWSouth))
		{
			foreach(TrafficWaypoint c in _trafficSouthExits)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}
					trd.direction = IWDirection.IWSouth;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}
		
		if (IsExit(IWDirection.IWWest))
		{
			foreach(TrafficWaypoint c in _trafficWestExits)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}
					
					trd.direction = IWDirection.IWWest;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}
		
		if (IsExit(IWDirection.IWEast))
		{
			foreach(TrafficWaypoint c in _trafficEastExits)
			{
				if (c != null)
				{
					IWRoadData trd = null;
					if (cache.Count > 0)
					{
						trd = cache[cache.Count - 1];
						cache.Pop();
					}
					else
					{
						trd = new IWRoadData();
					}
					trd.direction = IWDirection.IWEast;
					trd.waypoint = c;
					res.Add(trd);
				}
			}
		}	
		return res;
	}
	
	/// <summary>
	/// Matches w by equality against the north entry slots. Empty slots hold null, so passing null
	/// returns true whenever any north slot is empty. The other seven entry and exit checks work
	/// the same way on their own arrays.
	/// </summary>
	public bool IsNorthEntry(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficNorthEntries)
		{
			if (c == w)
				return true;
		}
		return false;
	}
	
	public bool IsSouthEntry(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficSouthEntries)
		{
			if (c == w)
				return true;
		}
		return false;
	}
	
	public bool IsWestEntry(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficWestEntries)
		{
			if (c == w)
				return true;
		}
		return false;
	}

	public bool IsEastEntry(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficEastEntries)
		{
			if (c == w)
				return true;
		}
		return false;
	}
	
	public bool IsNorthExit(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficNorthExits)
		{
			if (c == w)
				return true;
		}
		return false;
	}

	public bool IsSouthExit(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficSouthExits)
		{
			if (c == w)
				return true;
		}
		return false;
	}

	public bool IsWestExit(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficWestExits)
		{
			if (c == w)
				return true;
		}
		return false;
	}

	public bool IsEastExit(TrafficWaypoint w)
	{
		foreach(TrafficWaypoint c in _trafficEastExits)
		{
			if (c == w)
				return true;
		}
		return false;
	}

	private float _spwnassetTime;
	
	private IWCell[] _neighbors = new IWCell[4];
	
	/// <summary>
	/// Lazily caches the transform. Update measures the player's distance from this, and a subclass
	/// can override it to supply another transform.
	/// </summary>
	protected virtual Transform Origin
	{
		get
		{
			if (_transf == null)
				_transf = transform;
			
			return _transf;
		}
	}

	private int _maxpedestrians = 1;

	/// <summary>
	/// Stores the grid position, altitude and seed, then places the cell relative to the origin
	/// cell (ox, oy). Example: x=3, y=5, ox=2, oy=4, altitude=10 gives position (108, 10, 108). The
	/// first asset visibility pass is scheduled half a second later.
	/// </summary>
	public void Initialize(int x, int y, int ox, int oy, int altitude, uint seed, IWCellData cd)
	{
		_iwcd = cd;
		_randomseed = seed;
		_x = x;
		_y = y;
		_altitude = altitude;
		
		Vector3 pos = new Vector3((_y - oy) * 108f, _altitude * 1f, (_x - ox) * 108f);
		Transf.position = pos;
		_spwnassetTime = Time.time + 0.5f;
	}
	
	/// <summary>
	/// Assets with any draw distance other than Always start hidden; Update's asset pass shows them
	/// when the player comes near.
	/// </summary>
	public void AddAsset(IWAsset a)
	{
		_assets.Add(a);
		if (a.DrawDistance != IWDrawDistance.Always)
			a.gameObject.SetActive(false);
	}
	
	/// <summary>
	/// Recomputes the position against a new origin cell, using the same mapping as Initialize and
	/// keeping altitude as y.
	/// </summary>
	public void ResetOrigin(int x, int y)
	{
		Vector3 pos = new Vector3((_y - y) * 108f, _altitude * 1f, (_x - x) * 108f);
		Transf.position = pos;
	}
	
	/// <summary>
	/// Builds a lookup string such as "-2_3" for x=-2, y=3.
	/// </summary>
	public string GetKey()
	{
		return _x.ToString() + "_" + _y.ToString();
	}
	
	/// <summary>
	/// Returns the cell to its pre-Initialize state. Each neighbour's back link is cleared through
	/// that neighbour's own setter, which also nulls the neighbour's exit destinations on that
	/// side. This cell's own slots are then cleared directly, so its setters do not run, and
	/// ClearDestinations resets its exits instead.
	/// </summary>
	public void Reset()
	{	
		if (North)
		{
			North.South = null;
		}
		
		if (South)
		{
			South.North = null;
		}

		if (West)
		{
			West.East = null;
		}

		if (East)
		{
			East.West = null;
		}

		for(int k = 0; k < _neighbors.Length; k++)
		{
			_neighbors[k] = null;
		}
				
		_x = 0;
		_y = 0;
		_altitude = 0;
		
		Assets.Clear();

		ClearDestinations(_trafficWestExits);
		ClearDestinations(_trafficEastExits);
		ClearDestinations(_trafficNorthExits);
		ClearDestinations(_trafficSouthExits);
		foreach(IWDestination d in Destinations)
		{
			d.Asset = null;
		}

		HideDirectionArrow();
		EnableDestinations = false;
		
		_isLoading = true;

		// Lets Update stream NPCs again the next time this cell is used.
		_npcSuspended = false;
	}
	
	/// <summary>
	/// A single-element destination array, the shape the neighbour setters create, is emptied in
	/// place by nulling its only slot. Any other array is dropped entirely.
	/// </summary>
	private void ClearDestinations(TrafficWaypoint[] dests)
	{
		foreach(TrafficWaypoint tw in dests)
		{
			if (tw != null)
			{
				if (tw.Destinations != null && tw.Destinations.Length == 1)
				{
					tw.Destinations[0] = null;
				}
				else
				{
					tw.Destinations = null;
				}
			}
		}
	}
	
	/// <summary>
	/// Caches the transform early so that SpawnNeighbours, which reads _transf directly, finds it
	/// set.
	/// </summary>
	protected virtual void Awake ()
	{
		_transf = transform;
	}
	
	// Use this for initialization
	protected virtual void Start () 
	{
	}

	private IWCellData _iwcd;
	private float _nextNPCCheck = 0f;
	
	// Update is called once per frame
	protected virtual void Update () 
	{
		// Nothing runs until a player instance exists.
		IWPlayer p = IWPlayer.Instance;
		if (!p)
			return;
		
		// Squared horizontal distance to the player, on x and z only; height is ignored, and the
		// IWManager thresholds are squared to match.
		float xd = Origin.position.x - p.Transf.position.x;
		float x = xd * xd;
		float z = Origin.position.z - p.Transf.position.z;
		z *= z;

		float dist = (x + z);
		
		// At most one neighbour spawn every half second while the player is within spawn range.
		if (dist < IWManager.CellSpawnDistanceSq && _nextCellSpawn < Time.time)
		{
			_nextCellSpawn = Time.time + 0.5f;
			SpawnNeighbours(p.Transf.position);
		}
		
		// Past the unload range, this cell removes itself from each neighbour's slot array and
		// hands itself back to the manager. Remove clears only the slot and leaves that
		// neighbour's traffic links as they were.
		if (dist > IWManager.CellUnloadDistanceSq)
		{
			foreach(IWCell c in _neighbors)
			{
				if (c != null)
				{
					c.Remove(this);
				}
			}
			Manager.ReleaseCell(this);
		}

		// Runs the NPC checks every half second unless NPCs are suspended.
		if (_npcs != null && _npcs.Count > 0 && !_npcSuspended)
		{
			if (_nextNPCCheck < Time.time)
			{
				_nextNPCCheck = Time.time + 0.5f;
				foreach(IWNPCTargetPos ntp in _npcs)
				{
					// Stored positions are local to the cell, so they move with the cell when
					// ResetOrigin shifts it.
					Vector3 pos = this.Transf.TransformPoint(ntp.Pos);
					float d = (p.Transf.position - pos).sqrMagnitude;
					if (ntp.NPC)
					{
						// Beyond 60 units, the NPC's current local position and last target are
						// saved and the NPC goes back to the pool, so it can respawn where it left
						// off. That local position is in this cell's space because spawning
						// parents the NPC to Transf.
						if (d > (60f*60f))
						{
							ntp.Pos = ntp.NPC.Transf.localPosition;
							ntp.Target = ntp.NPC.LastTarget as IWNPCTarget;
							IWManager.Instance.ReleaseNPC(ntp.NPC);
							ntp.NPC = null;
						}
					}
					else
					{
						// Respawns only in the ring between 25 and 60 units, so a pooled NPC never
						// appears within 25 units of the player. A null from GetNPC simply retries
						// on a later check.
						if (d < (60f*60f) && d > (25f * 25f))
						{
							IWNPCMovement n = IWManager.Instance.GetNPC();
							if (n != null)
							{
								Vector3 localpos = ntp.Pos;
								localpos.y += 0.25f;
								n.Transf.parent = Transf;
								n.Transf.localPosition = localpos;
								n.SetTarget(ntp.Target);
								ntp.NPC = n;
							}
						}
					}
				}
			}
		}
		
		// Stays zero until Initialize sets it, so no visibility work happens before the cell is
		// placed.
		if (_spwnassetTime > 0 && _spwnassetTime < Time.time)
		{
			_spwnassetTime = Time.time + 0.5f;
			// Only Medium and Near assets are toggled; Always assets stay as AddAsset left them.
			for(int i = 0; i < _assets.Count; i++)
			{
				IWAsset ass = _assets[i];
				if (ass.DrawDistance == IWDrawDistance.Medium)
				{
					float d = (p.Transf.position - ass.Transf.position).sqrMagnitude;
					ass.Show(d < IWManager.MediumDrawDistanceSq);
				}
				else if (ass.DrawDistance == IWDrawDistance.Near)
				{
					float d = (p.Transf.position - ass.Transf.position).sqrMagnitude;
					ass.Show(d < IWManager.NearDrawDistanceSq);
				}
			}
		}
	}

	/// <summary>
	/// Among open sides that have no neighbour yet, picks the one whose adjacent cell centre scores
	/// lowest by SSTools.cDistanceSq against the player, and spawns only that one. North and South
	/// lie along world x (y±1), and West and East along world z (x±1), matching Initialize.
	/// Example: if three sides are missing, one is spawned and IsLoading stays true; if only one is
	/// missing, it is spawned and IsLoading becomes false.
	/// </summary>
	public void SpawnNeighbours(Vector3 plrpos)
	{
		// Stays 0 when no side is missing, so the switch below matches no case and spawns nothing.
		IWDirection nextDir = (IWDirection)0;
		float nearest = float.MaxValue;
		
		int totneighbours = 0;
		
		if (IsExit(IWDirection.IWNorth) && _neighbors[0] == null)
		{
			totneighbours++;
			{
				float d = SSTools.cDistanceSq(plrpos.x, plrpos.z, _transf.position.x + 108f, _transf.position.z);
				if(d < nearest)
				{
					nearest = d;
					nextDir = IWDirection.IWNorth;
				}
			}
		}
		
		if (IsExit(IWDirection.IWSouth) && _neighbors[1] == null)
		{
			totneighbours++;
			{
				float d = SSTools.cDistanceSq(plrpos.x, plrpos.z, _transf.position.x - 108f, _transf.position.z);
				if(d < nearest)
				{
					nearest = d;
					nextDir = IWDirection.IWSouth;
				}
			}
		}
		
		if (IsExit(IWDirection.IWWest) && _neighbors[2] == null)
		{
			totneighbours++;
			{
				float d = SSTools.cDistanceSq(plrpos.x, plrpos.z, _transf.position.x, _transf.position.z + 108f);
				if(d < nearest)
				{
					nearest = d;
					nextDir = IWDirection.IWWest;
				}
			}
		}
		
		if (IsExit(IWDirection.IWEast) && _neighbors[3] == null)
		{
			totneighbours++;
			{
				float d = SSTools.cDistanceSq(plrpos.x, plrpos.z, _transf.position.x, _transf.position.z - 108f);
				if(d < nearest)
				{
					nearest = d;
					nextDir = IWDirection.IWEast;
				}
			}
		}
		
		_isLoading = totneighbours > 1;

		switch(nextDir)
		{
		case IWDirection.IWNorth:
			// The new cell gets the summed altitude, the lane count of this side's exits and the
			// side it must open toward this cell. Both links are then set, so each side's setter
			// wires its own exits into the other cell's entries.
			IWCell newcell = Manager.GetCell(_x, _y + 1, _altitude + AltitudeOffset, SSTools.GetArrayLength(_trafficNorthExits), IWDirection.IWSouth, null);
			North = newcell;
			newcell.South = this;
			break;
		case IWDirection.IWSouth:
			newcell = Manager.GetCell(_x, _y - 1, _altitude + AltitudeOffset, SSTools.GetArrayLength(_trafficSouthExits), IWDirection.IWNorth, null);
			South = newcell;
			newcell.North = this;
			break;

		case IWDirection.IWWest:
			newcell = Manager.GetCell(_x + 1, _y, _altitude + AltitudeOffset, SSTools.GetArrayLength(_trafficWestExits), IWDirection.IWEast, null);
			West = newcell;
			newcell.East = this;
			break;
				
		case IWDirection.IWEast:
			newcell = Manager.GetCell(_x - 1, _y, _altitude + AltitudeOffset, SSTools.GetArrayLength(_trafficEastExits), IWDirection.IWWest, null);
			East = newcell;
			newcell.West = this;
			break;
		}
	}
	
	/// <summary>
	/// Clears every slot holding cell without touching traffic destinations, unlike the setters.
	/// </summary>
	public void Remove(IWCell cell)
	{
		for(int k = 0; k < _neighbors.Length; k++)
		{
			if (_neighbors[k] == cell)
			{
				_neighbors[k] = null;
			}
		}
	}
	
	/// <summary>
	/// True when any bit of exit is set in Exits, so a combined mask matches if any one of its
	/// sides is open.
	/// </summary>
	public bool IsExit(IWDirection exit)
	{
		return (_exits & exit) > 0;
	}
	
	
	/// <summary>
	/// Holds the arrows instantiated for each entry/exit pair, so they are reused across calls.
	/// </summary>
	protected System.Collections.Generic.Dictionary<int, GameObject> _directionArrows = new System.Collections.Generic.Dictionary<int, GameObject>();
	
	/// <summary>
	/// Only deactivates the arrow; it stays cached for reuse.
	/// </summary>
	public virtual void HideDirectionArrow()
	{
		if (_activeDirectionArrow)
			_activeDirectionArrow.SetActive(false);
		
		_activeDirectionArrow = null;
	}
	
	/// <summary>
	/// Shows a guide arrow only on junctions with three or more open sides and only when both
	/// directions are given. The entry side sets the arrow's yaw, and the exit picks one of three
	/// prefabs relative to it: DirectionPrefabs[2] when the exit is opposite the entry, and [0] or
	/// [1] for the two other sides. Example: entering from North and leaving West uses prefab 1 at
	/// 270 degrees.
	/// </summary>
	public virtual void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
	{
		int exits = 0;
		exits += IsExit(IWDirection.IWNorth) ? 1 : 0;
		exits += IsExit(IWDirection.IWSouth) ? 1 : 0;
		exits += IsExit(IWDirection.IWEast) ? 1 : 0;
		exits += IsExit(IWDirection.IWWest) ? 1 : 0;
		
		if (exits <= 2 || cellentry == 0 || cellexit == 0)
			return;
		
		UnityEngine.GameObject prefab = null;
		float roty = 0;
		switch(cellentry)
		{
		case IWDirection.IWNorth:
			roty = 270f;
			switch(cellexit)
			{
			case IWDirection.IWSouth:
				prefab = Manager.DirectionPrefabs[2];
				break;
			case IWDirection.IWWest:
				prefab = Manager.DirectionPrefabs[1];
				break;
			case IWDirection.IWEast:
				prefab = Manager.DirectionPrefabs[0];
				break;
				
			default:
				prefab = null;
				break;
			}
			break;
		case IWDirection.IWSouth:
			roty = 90f;
			switch(cellexit)
			{
			case IWDirection.IWNorth:
				prefab = Manager.DirectionPrefabs[2];
				break;
			case IWDirection.IWWest:
				prefab = Manager.DirectionPrefabs[0];
				break;
			case IWDirection.IWEast:
				prefab = Manager.DirectionPrefabs[1];
				break;
				
			default:
				prefab = null;
				break;	
			}
			break;
		case IWDirection.IWWest:
			roty = 180f;
			switch(cellexit)
			{
			case IWDirection.IWSouth:
				prefab = Manager.DirectionPrefabs[1];
				break;
			case IWDirection.IWNorth:
				prefab = Manager.DirectionPrefabs[0];
				break;
			case IWDirection.IWEast:
				prefab = Manager.DirectionPrefabs[2];
				break;
				
			default:
				prefab = null;
				break;	
			}
			break;
		case IWDirection.IWEast:
			roty = 0;
			switch(cellexit)
			{
			case IWDirection.IWSouth:
				prefab = Manager.DirectionPrefabs[0];
				break;
			case IWDirection.IWWest:
				prefab = Manager.DirectionPrefabs[2];
				break;
			case IWDirection.IWNorth:
				prefab = Manager.DirectionPrefabs[1];
				break;
				
			default:
				prefab = null;
				break;
			}
			break;
		}
		if (prefab != null)
		{
			GameObject arrow = null;
			// Cache key for the pair: the entry value times ten plus the exit value.
			int key = (int)cellentry * 10 + (int)cellexit;
			
			if (_directionArrows.ContainsKey(key))
				arrow = _directionArrows[key];
			
			// On first use of a key, a fresh instance is created, parented to the cell and raised
			// 2.9 units above its centre.
			if (arrow == null)
			{
				arrow = GameObject.Instantiate(prefab, Vector3.zero, Quaternion.identity) as GameObject;
				arrow.transform.parent = Transf;
				arrow.transform.localEulerAngles = new Vector3(0, roty, 0);
				arrow.transform.localPosition = new Vector3(0f, 2.9f, 0f);
				_directionArrows.Add(key, arrow);
			}
			
			// The previously active arrow is not hidden here; only the reference to it is
			// replaced.
			arrow.SetActive(true);
			_activeDirectionArrow = arrow;
		}
	}
	
	/// <summary>
	/// Linear search that returns the first asset with the given Idx, or null if none matches.
	/// </summary>
	public IWAsset GetAsset(int idx)
	{
		foreach(IWAsset a in Assets)
		{
			if (a.Idx == idx)
				return a;
		}
		return null;
	}
	
	private bool _npcSuspended = false;
	/// <summary>
	/// The flag makes repeated calls harmless; while it is set, Update stops streaming NPCs in or
	/// out.
	/// </summary>
	public void SuspendNPCs()
	{
		if (!_npcSuspended)
		{
			_npcSuspended = true;
			
			if (_npcs != null)
			{
				foreach(IWNPCTargetPos ntp in _npcs)
				{
					if (ntp.NPC)
						ntp.NPC.Suspend();
				}
			}
		}
	}

	/// <summary>
	/// Acts only when suspended, and clears the flag so Update resumes NPC streaming.
	/// </summary>
	public void ResumeNPCs()
	{
		if (_npcSuspended)
		{
			_npcSuspended = false;

			if (_npcs != null)
			{
				foreach(IWNPCTargetPos ntp in _npcs)
				{
					if (ntp.NPC)
						ntp.NPC.Resume();
				}
			}
		}
	}

	private float _nextCellSpawn = 0f;

	/// <summary>
	/// Packs |x| from bit 10 up, |y| from bit 2 up, and the signs of x and y into bits 1 and 0.
	/// Example: x=-3, y=5 gives 3072 + 20 + 2 = 3094. |y| must stay below 256 so its bits stay
	/// below those of x.
	/// </summary>
	public static int SpawnId(int x, int y)
	{
		return (System.Math.Abs(x) << 10) + (System.Math.Abs(y) << 2) + (x < 0 ? 2 : 0) + (y < 0 ? 1 : 0);
	}
}
