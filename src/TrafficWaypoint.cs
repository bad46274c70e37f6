/*
 * Graph node for traffic routes: each waypoint links to its Destinations and an optional Opposite,
 * carries a speed limit, and keeps lazily created registries of priority vehicles, simple vehicles
 * and characters that are currently on it. GetNextWaypoint picks a random destination for the next
 * leg. FindPath runs a breadth-first search over Destinations and returns the waypoints from start
 * to end.
 */
using UnityEngine;
using System.Collections.Generic;

[ExecuteInEditMode]
public class TrafficWaypoint : MonoBehaviour {

	public TrafficWaypoint[]	Destinations;			
	public TrafficWaypoint[]	AdditionalPriorities;	
	public TrafficWaypoint		Opposite;				
	public float				SpeedLimit = 50;
	public TurnDirection		Turn;

	private List<TrafficLogic>	_priorityVehicles;
	private List<SimpleTraffic> _simpleVehicles;
	private HashSet<NPCAgent>	_characters;

	private bool				_stop;
	private Transform			_transf;

	/// <summary>
	/// Caches transform on first access.
	/// </summary>
	public Transform	Transf
	{
		get
		{
			if (_transf == null)
				_transf = transform;

			return _transf;
		}
	}

	public bool Stop
	{
		get { return _stop; }
		set { _stop = value; }
	}

	/// <summary>
	/// Created on first access, so callers always get a list even before any vehicle registers.
	/// </summary>
	public List<TrafficLogic> Vehicles
	{
		get
		{
			if (_priorityVehicles == null) _priorityVehicles = new List<TrafficLogic>();
			return _priorityVehicles;
		}
	}

	public List<SimpleTraffic> SimpleVehicles
	{
		get
		{
			if (_simpleVehicles == null) _simpleVehicles = new List<SimpleTraffic>();
			return _simpleVehicles;
		}
	}

	public HashSet<NPCAgent> Characters
	{
		get
		{
			if (_characters == null) _characters = new HashSet<NPCAgent>();
			return _characters;
		}
	}

	void	Start ()
	{
	}
	
	public TrafficWaypoint GetNextWaypoint()
	{
		if (Destinations == null) return null;
		
		if (Destinations.Length == 0) return null;

		// Uniform pick; a waypoint with one destination always returns it.
		int rnd = Random.Range(0, Destinations.Length);
		return Destinations[rnd];
	}
	
	//Vehicles
	public void AddPriorityVehicle(TrafficLogic go)
	{
		Vehicles.Add(go);
	}

	public void RemovePriorityVehicle(TrafficLogic go)
	{
		Vehicles.Remove(go);
		
	}
	
	public int GetPriorityVehicleCount()
	{
		return Vehicles.Count;
	}

	
	//Simple vehicles
	public void AddSimpleVehicle(SimpleTraffic go)
	{
		SimpleVehicles.Add(go);
	}
	
	public void RemoveSimpleVehicle(SimpleTraffic go)
	{
		SimpleVehicles.Remove(go);		
	}
	
	public int GetSimpleVehicleCount()
	{
		return SimpleVehicles.Count;
	}

	//NPC Agents
	public void AddCharacter(NPCAgent agent)
	{
		Characters.Add(agent);
	}
	
	public void RemoveCharacter(NPCAgent agent)
	{
		Characters.Remove(agent);
	}
	
	
	
	public bool	Connect()
	{
		return false;
	}

	//pathfinder

	public class PathFinderData
	{	
		public PathFinderData	parent;
		public TrafficWaypoint	wp;
		
		public PathFinderData(PathFinderData p, TrafficWaypoint w)
		{
			parent = p;
			wp	   = w;
		}
	}
	
	/// <summary>
	/// Returns null when start equals end or end cannot be reached; otherwise the path includes
	/// both ends, for example A, B, C for A to B to C.
	/// </summary>
	public static List<TrafficWaypoint>	FindPath(TrafficWaypoint start, TrafficWaypoint end)
	{
		HashSet<TrafficWaypoint> chck = new HashSet<TrafficWaypoint>();
		LinkedList<PathFinderData>	avlb = new LinkedList<PathFinderData>();
		
		chck.Clear();
		avlb.Clear();
		
		//check if not same
		if (start == end)
			return null;
		
		//fill start
		avlb.AddLast(new PathFinderData(null, start));
		
		//search
		return _FindPath(end, chck, avlb);
	}
	
	/// <summary>
	/// _available works as a queue that grows while being walked, so nodes are expanded in order of
	/// hop count and the first match is a path with the fewest hops. A waypoint is marked checked
	/// only when expanded, so it may be queued more than once before that.
	/// </summary>
	static List<TrafficWaypoint> _FindPath(TrafficWaypoint end, HashSet<TrafficWaypoint> _checked, LinkedList<PathFinderData> _available)
	{
		LinkedListNode<PathFinderData> node = _available.First;
		List<TrafficWaypoint> path = new List<TrafficWaypoint>();
				
		while(node != null)
		{				
			PathFinderData dt = node.Value;
			
			if (dt.wp == end)
			{
				// Follows parent links back to the start, then reverses them into start-to-end
				// order.
				while(dt != null)
				{
					path.Add(dt.wp);
					dt = dt.parent;
				}
				
				path.Reverse();
				return path;
			}
			
			_checked.Add(dt.wp);
			
			foreach(TrafficWaypoint wp in dt.wp.Destinations)
			{
				if (!_checked.Contains(wp))
					_available.AddLast(new PathFinderData(dt, wp));
			}
			
			node = node.Next;
		}
		return null;
	}
}
