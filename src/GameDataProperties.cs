/*
 * Holds the game's catalogue: the vehicles and depot mods found among this object's children, plus
 * patient object data loaded from a JSON resource and sorted by category. Awake keeps the object
 * across scene loads and runs Initialize. Initialize numbers the vehicles, builds an ID-to-index
 * table, and fills the patient map and the three category lists, and Vehicles and DepotMods rerun
 * it whenever their arrays are empty. Price, item and unlock lookups walk the same order each
 * time: depot mods first, then for each vehicle its paints, wheels, upgrades, life support, and
 * the accessories on its prefab's VehicleInputManager. Data converts vehicle state and the POD
 * dictionary to and from plain dictionaries.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class GameDataProperties : MonoBehaviour
{
	private VehicleProperties[] _vehicles;
	/// <summary>
	/// Indexed by vehicle ID, each slot holds that vehicle's position in _vehicles; Initialize
	/// fills it.
	/// </summary>
	private int[] _vehicleidmap;

	private DepotProperties[] _depotmods;

	/// <summary>
	/// Kept as given, and written back out by Data under the POD key only when it has entries.
	/// </summary>
	private IDictionary _poddata;

	private Dictionary<int, PatientObjectData> _podmap = new Dictionary<int, PatientObjectData>();

	/// <summary>
	/// These lists hold patient entries whose Category is 1, 2 or 3; an entry with any other
	/// category sits only in _podmap.
	/// </summary>
	private BetterList<PatientObjectData> _cat1pod = new BetterList<PatientObjectData>();
	private BetterList<PatientObjectData> _cat2pod = new BetterList<PatientObjectData>();
	private BetterList<PatientObjectData> _cat3pod = new BetterList<PatientObjectData>();


	public VehicleProperties[] Vehicles
	{
	    get
		{
			if (_vehicles == null || _vehicles.Length == 0)
			{
				Initialize();
		    }

			return _vehicles;
		}
	}

  	public DepotProperties[] DepotMods
  	{
  	    get
  		{
  			if (_depotmods == null || _depotmods.Length == 0)
  			{
  				Initialize();
  		    }

  			return _depotmods;
  		}
  	}

	public IDictionary PodData
	{
		get { return _poddata; }
		set { _poddata = value;  }
	}

	public object Data
	{
		get
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();

			List<object> vehicles = new List<object>();
			foreach(VehicleProperties v in Vehicles)
			{
				object o = v.Data;

				// Other wise don't save vehichles that are not in database for server
				if ((o as IDictionary).Keys.Count > 1)
					vehicles.Add(o);
			}

			dict.Add("Vehicles", vehicles);

			if (_poddata != null && _poddata.Count > 0)
			{
				dict.Add("POD", _poddata);
			}

			return dict;
		}
		set
		{
			Dictionary<string, object> dict = value as Dictionary<string, object>;

			// dict must contain a Vehicles list. Each entry's id is mapped through the ID table:
			// an id past the table's end throws, and an unused slot holds 0, which sends the data
			// to the first vehicle.
			foreach(object obj in dict["Vehicles"] as IList)
			{
				IDictionary data = obj as IDictionary;
				int id = SSTools.GetDictInt("id", data);

				Vehicles[_vehicleidmap[id]].Data = obj;
			}

			// A missing POD key leaves the current pod data in place.
			if (dict.ContainsKey("POD"))
			{
				_poddata = dict["POD"] as IDictionary;
			}
		}
	}

	public void Initialize()
	{
        _vehicles = gameObject.GetComponentsInChildren<VehicleProperties>();
		// The table is sized one past the vehicle count, so IDs 0 through Length fit. Three
		// vehicles with IDs 1, 2 and 3 need four slots, and any larger ID throws
		// IndexOutOfRangeException.
		_vehicleidmap = new int[_vehicles.Length + 1];

		for (int i = 0; i < _vehicles.Length; i++)
		{
			_vehicles[i].DataIdx = i;
			_vehicleidmap[_vehicles[i].ID] = i;
		}

        _depotmods = gameObject.GetComponentsInChildren<DepotProperties>();

        string filename = "EASData.json";
        // Resources.Load takes a path without an extension, so EASData.json becomes EASData. If no
        // TextAsset loads, the cast gives null and reading text throws.
        filename = filename.Substring(0, filename.LastIndexOf("."));
        string filedata = (Resources.Load(filename) as TextAsset).text;

		// Clearing first lets Initialize run again without adding duplicate keys to _podmap.
		_podmap.Clear();
        _cat1pod.Clear();
        _cat2pod.Clear();
        _cat3pod.Clear();

        IDictionary dict = (MiniJSONSS.Json.Deserialize(filedata) as IDictionary);
        foreach (string key in dict.Keys)
        {
            IList list = dict[key] as IList;

            // Each top-level key must be an integer string, or int.Parse throws; the value list is
            // handed to PatientObjectData.
            int idx = int.Parse(key);
			PatientObjectData data = new PatientObjectData(idx, list);
			_podmap.Add(idx, data);

            if (data.Category == 1) _cat1pod.Add(data);
	        if (data.Category == 2) _cat2pod.Add(data);
	        if (data.Category == 3) _cat3pod.Add(data);
        }
	}

	public PatientObjectData GetPatientObjectData(EmergencyCategory cat)
	{
		switch (cat)
		{
			case EmergencyCategory.eSimple:
				// Random.Range with int bounds excludes the upper bound, so every entry in the
				// list can be picked.
				return _cat1pod [Random.Range(0, _cat1pod.Count)];

			case EmergencyCategory.eNormal:
				return _cat2pod [Random.Range(0, _cat2pod.Count)];

			case EmergencyCategory.eDifficult:
				return _cat3pod [Random.Range(0, _cat3pod.Count)];
		}

		// Any category not named above falls back to the category 1 list.
		return _cat1pod[Random.Range(0, _cat1pod.Count)];
	}

	public PatientObjectData GetPatientObjectDataNum(int num)
	{
		if (_podmap.ContainsKey(num))
		{
			return _podmap[num];
		}

		return null;
	}

	public VehicleProperties GetVehicle(int id)
	{
		if (id < 0)
			return null;

		// Reads the stored arrays directly, so Initialize must already have run. Negative IDs give
		// null.
		return _vehicles[_vehicleidmap[id]];
	}

	public DepotProperties GetDepotMod(int id)
	{
		foreach (DepotProperties d in DepotMods)
		{
			if (d.ID == id)
				return d;
		}

		return null;
	}

	/// <summary>
	/// Resets to 0 each active paint, wheel and accessory that the local player no longer holds as
	/// an item, and reports whether any slot changed.
	/// </summary>
	public bool UpdateActiveItems()
	{
		LocalPlayer local = LocalPlayer.Instance();
    	bool changed = false;

    	foreach (VehicleProperties v in Vehicles)
    	{
    		if (v.ActivePaint != 0 && !local.IsItem(v.ActivePaint))
    		{
    			v.ActivePaint = 0;
    			changed = true;
    		}
    		if (v.ActiveWheel != 0 && !local.IsItem(v.ActiveWheel))
    		{
    			v.ActiveWheel = 0;
    			changed = true;
    		}

    		// Accessory slots are addressed by casting the loop index to AccessoryType, one slot
    		// per entry in Accessories.
    		for (int i = 0; i < v.Accessories.Length; i++)
    		{
    			int id = v.GetAccessory((AccessoryType)i);

    			if (id != 0 && !local.IsItem(id))
    			{
    				v.SetAccessory((AccessoryType)i, 0);
    				changed = true;
    			}
    		}
    	}

    	return changed;

	}

	/// <summary>
	/// The first match in the search order wins, so an ID shared by two items returns the earlier
	/// item's price. Unknown IDs cost 0.
	/// </summary>
	public int GetItemPrice(int id)
	{
		foreach (DepotProperties d in DepotMods)
		{
			if (d.ID == id)
				return d.Price;
		}

		foreach (VehicleProperties v in Vehicles)
		{
			foreach (PaintProperties p in v.Paints)
			{
				if (p.ID == id)
					return p.Price;
			}
			foreach (WheelProperties w in v.Wheels)
			{
				if (w.ID == id)
					return w.Price;
			}

			foreach (UpgradeProperties u in v.Upgrades)
			{
				if (u.ID == id)
					return u.Price;
			}

			foreach (LifeSupportProperties l in v.LifeSupportArray)
			{
				if (l.ID == id)
					return l.Price;
			}

            VehicleInputManager vim = v.Prefab.GetComponent<VehicleInputManager>();
            foreach (AccessoryProperties a in vim.Accessories)
			{
				if (a.ID == id)
					return a.Price;
			}
		}

		return 0;
	}

	/// <summary>
	/// A vehicle counts when fires reaches its UnlockValue and funds cover its Price. Its paints,
	/// wheels, upgrades, life support and accessories count only if the vehicle is owned, and are
	/// judged on that vehicle's Patients count and funds. For example, with funds of 500, a paint
	/// priced 300 that needs 10 patients counts for a vehicle with 12 patients.
	/// </summary>
	public int AvailableItemCount(int funds, int fires)
	{
		int count = 0;

		foreach (VehicleProperties v in Vehicles)
		{
			// Check if car can be bought
			if (v.UnlockValue <= fires && v.Price <= funds)
    		{
				count++;
			}

			// check if customizations available
    		if (v.Owned)
    		{
    			foreach (PaintProperties p in v.Paints)
    			{
    				if (p.UnlockValue <= v.Patients && p.Price <= funds)
    				{
    					count++;
    				}
    			}

    			foreach (WheelProperties w in v.Wheels)
    			{
    				if (w.UnlockValue <= v.Patients && w.Price <= funds)
    				{
    					count++;
    				}
    			}

    			foreach (UpgradeProperties u in v.Upgrades)
    			{
    				if (u.UnlockValue <= v.Patients && u.Price <= funds)
    				{
    					count++;
    				}
    			}

    			foreach (LifeSupportProperties l in v.LifeSupportArray)
    			{
    			    if (l.UnlockValue <= v.Patients && l.Price <= funds)
    				{
    					count++;
    				}
    			}

                VehicleInputManager vim = v.Prefab.GetComponent<VehicleInputManager>();
                foreach (AccessoryProperties a in vim.Accessories)
    			{
    				if (a.UnlockValue <= v.Patients && a.Price <= funds)
    				{
    					count++;
    				}
    			}

    		}

		}

		return count;
	}

	public object GetItem(int id)
	{
		foreach (DepotProperties d in DepotMods)
		{
			if (d.ID == id)
				return d;
		}

		foreach (VehicleProperties v in Vehicles)
		{
			foreach (PaintProperties p in v.Paints)
			{
				if (p.ID == id)
					return p;
			}
			foreach (WheelProperties w in v.Wheels)
			{
				if (w.ID == id)
					return w;
			}
			foreach (UpgradeProperties u in v.Upgrades)
			{
				if (u.ID == id)
					return u;
			}
			foreach (LifeSupportProperties l in v.LifeSupportArray)
			{
				if (l.ID == id)
					return l;
			}

            VehicleInputManager vim = v.Prefab.GetComponent<VehicleInputManager>();
            foreach (AccessoryProperties a in vim.Accessories)
			{
				if (a.ID == id)
					return a;
			}
		}

		// An unknown ID returns a boxed 0, not null.
		return 0;
	}

    void Awake()
    {
        // The object survives scene loads, and GameManager finds it by the name _GameData_ before
        // creating another.
        DontDestroyOnLoad(gameObject);

        Initialize();
    }

    #region IapUnlockables

    /// <summary>
    /// Every item whose IAPId matches is granted, so one purchase ID can unlock several items
    /// across vehicles. Matching vehicles are marked owned, and other matching items are added to
    /// the local inventory.
    /// </summary>
    public void UnlockLocalIap(string id, LocalPlayer local)
    {
        foreach (VehicleProperties v in Vehicles)
        {
            if (v.IAPId == id)
            {
                v.Owned = true;
            }

            foreach (PaintProperties p in v.Paints)
            {
                if (p.IAPId == id)
                {
                    local.AddItem(p.ID);
                }
            }
            foreach (UpgradeProperties u in v.Upgrades)
            {
                if (u.IAPId == id)
                {
                    local.AddItem(u.ID);
                }
            }
            foreach (WheelProperties w in v.Wheels)
            {
                if (w.IAPId == id)
                {
                    local.AddItem(w.ID);
                }
            }
            foreach (LifeSupportProperties l in v.LifeSupportArray)
			{
				if (l.IAPId == id)
				{
    				local.AddItem(l.ID);
    			}
			}

            VehicleInputManager vim = v.Prefab.GetComponent<VehicleInputManager>();
            foreach (AccessoryProperties a in vim.Accessories)
            {
                if (a.IAPId == id)
                {
                    local.AddItem(a.ID);
                }
            }
        }
    }

    /// <summary>
    /// Undoes UnlockLocalIap item for item: matching vehicles lose ownership, and matching items
    /// are removed from the local inventory.
    /// </summary>
    public void LockLocalIap(string id, LocalPlayer local)
    {
        foreach (VehicleProperties v in Vehicles)
        {
            if (v.IAPId == id)
            {
                v.Owned = false;
            }

            foreach (PaintProperties p in v.Paints)
            {
                if (p.IAPId == id)
                {
                    local.RemoveItem(p.ID);
                }
            }
            foreach (UpgradeProperties u in v.Upgrades)
            {
                if (u.IAPId == id)
                {
                    local.RemoveItem(u.ID);
                }
            }
            foreach (WheelProperties w in v.Wheels)
            {
                if (w.IAPId == id)
                {
                    local.RemoveItem(w.ID);
                }
            }
            foreach (LifeSupportProperties l in v.LifeSupportArray)
			{
				if (l.IAPId == id)
				{
    				local.RemoveItem(l.ID);
    			}
			}

            VehicleInputManager vim = v.Prefab.GetComponent<VehicleInputManager>();
            foreach (AccessoryProperties a in vim.Accessories)
            {
                if (a.IAPId == id)
                {
                    local.RemoveItem(a.ID);
                }
            }
        }
    }

    #endregion
}
