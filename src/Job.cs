/*
 * Holds a delivery job parsed from a list of values, with its possible destinations and a list of
 * target strings. The constructor reads fixed positions from the list, and destinations are added
 * later through AddDestination. The properties derive destination, port, map and international
 * status from TargetDestination.
 */
using System;
using System.Collections;
using System.Collections.Generic;

public class Job
{
	/// <summary>
	/// The raw list the job was built from; it is null when that list was empty.
	/// </summary>
	private IList _lst;
	public IList Data { get { return _lst; } }
	
	private int _id;
	private string _name;
	private bool _lightTruck;
	private int _trailer;
	private int _cargotype;
	private int _cargoid;
	private int _weight;
	
	private BetterList<JobDestination> _destinations = new BetterList<JobDestination>();
	public BetterList<JobDestination> Destinations  { get { return _destinations; } }
	private List<string> _targetes;
	private int _progress;
	
	public int Weight { get { return _weight; } }
	
	private string _pickup;
	public string Pickup { get { return _pickup; } set { _pickup = value; } }
	
	public string Destination { 
		get { 
			
			if (_targetes.Count > 0)
			{
				// The last space and what follows are dropped: "North Dock 12" gives "North Dock".
				// Text without a space is returned whole, and an empty list gives an empty string.
				int idx = _targetes[0].LastIndexOf(" ");
				if (idx >= 0)
				{
					return _targetes[0].Substring(0, idx);
				}
				return _targetes[0];
			}
			return string.Empty;
		} 
		
	}
	
	/// <summary>
	/// True with more than one target entry, which is the only case where DeliveryPort can be
	/// non-empty. It is the only property here that allows TargetDestination to be null.
	/// </summary>
	public bool International { get { return (_targetes != null && _targetes.Count > 1); } }
	
	public string PickupPort { 
		get { 
			
			if (_targetes.Count > 0)
			{
				int idx = _targetes[0].LastIndexOf(" ");
				if (idx >= 0)
				{
					return _targetes[0].Substring(0, idx);
				}
				return _targetes[0];
			}
			return string.Empty;
		} 
		
	}
	
	// format goes: port_id|target_port_id|target_destination_id|target_map_id
	public string DeliveryPort { 
		get { 
			if (_targetes.Count > 1)
				return _targetes[1];
			return string.Empty;
		} 
		
	}
	
	// format goes: port_id|target_port_id|target_destination_id|target_map_id
	public string DeliveryDestination { 
		get { 
			if (_targetes.Count > 2)
				return _targetes[2];
			return string.Empty;
		} 
		
	}
	
	// format goes: port_id|target_port_id|target_destination_id|target_map_id
	public string DeliveryMap { 
		get { 
			if (_targetes.Count > 3)
				return _targetes[3];
			return string.Empty;
		} 
		
	}
	
	public List<string> TargetDestination { get { return _targetes; } set { _targetes = value; } }
	
	public int Progress { get { return _progress; } set { _progress = value; } }
	
	public int TrailerType { get { return _trailer; } }
	public int CargoType { get { return _cargotype; } }
	public bool LightTruck { get { return _lightTruck; } }
	public string Name { get { return _name; } }
	public int ID { get { return _id; } }
	public int CargoID { get { return _cargoid; } }
	
	
	public string DestinationCompanyIcon {get;set;}
	public string DestinationCompany {get;set;}
	
	
	public Job(IList data)
	{
		if (data.Count > 0)
		{
			_lst = data;
			// Positions 0 to 6 hold id, cargo id, name, weight, light-truck flag, trailer and
			// cargo type. Numbers must be boxed longs, and any non-zero value at position 4 means
			// a light truck.
			_id = (int)((long)data[0]); 
			_cargoid = (int)((long)data[1]);
			_name = data[2] as string;
			_weight = (int)((long)data[3]);
			_lightTruck = (int)((long)data[4]) != 0;
			_trailer = (int)((long)data[5]);
			_cargotype = (int)((long)data[6]);
		}
	}
	
	public void AddDestination(JobDestination jd)
	{
		_destinations.Add(jd);
	}
	
	public JobDestination GetDestination(int idx)
	{
		// Returns null for an index at or beyond the count.
		if (_destinations.Count > idx)
			return _destinations[idx];
		return null;
	}
	
	public void ClearDestinations()
	{
		_destinations.Clear();
	}
}


public class JobDestination
{
	private int _idx;
	public int Idx { get { return _idx; } }
	private int _simpledistance;
	public int Simpledistance { get { return _simpledistance; } }
	private int _reward;
	public int Reward { get { return _reward; } }
	private string _name;
	public string Name { get { return _name; } }
	public JobDestination(IList data)
	{
		if (data.Count > 0)
		{
			// Positions 0 to 3 hold index, simple distance, reward and name, with numbers again as
			// boxed longs; an empty list leaves all defaults.
			_idx = (int)((long)data[0]); 
			_simpledistance = (int)((long)data[1]);
			_reward = (int)((long)data[2]);
			_name = data[3] as string;
		}
	}
}
