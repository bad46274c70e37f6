/*
 * Holds one vehicle's catalogue values and the player's state for that vehicle, and turns that
 * state into a dictionary and back through Data. Wheels, paints, upgrades and life-support modules
 * are child components, found on first use and cached. The Get methods combine the base Engine,
 * Gearbox, Tank and LifeSupport values with owned upgrades: gearbox values are replaced by the
 * last owned upgrade that has one, while fuel consumption, tank capacity, life support and torque
 * are summed. GetWheel and GetPaint also repair an active choice that matches no child.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class VehicleProperties : MonoBehaviour 
{
	public int ID;
	public string Name;
	public string IAPId;
	public int Price;
	public GameObject Prefab;
	public EngineData Engine;
	public GearboxData Gearbox;
	public float Tank;
	public float LifeSupport;
	
	private float _fuellevel = 100.0f;
	private int _dataIdx;
	private bool _owned;
	private int _activewheel;
	private int _activepaint;
	private int _mileage;
	/// <summary>
	/// One id per AccessoryType, indexed by its integer value; Data writes the array only when some
	/// slot is nonzero.
	/// </summary>
	private int[] _accessories = new int[5];
	private WheelProperties[] _wheels;
	private PaintProperties[] _paints;
	private UpgradeProperties[] _upgrades;
	private LifeSupportProperties[] _lifesupport;
	private int _patients;
	private float _dirt = 1.0f;
	private bool _indepot = true;
	private Color _customColor = Color.white;
	
	private string _spawncell;
	private string _map;
	private int _climate; // bit 0 = indoor/outdoor, bit 1 = summer/winter
	
	private bool _ticket = false;
	
	private IDictionary _state;
	
	public int UnlockValue {
		get {
			return 0;
		}
	}
	
	public Color CustomColor {
		get { return _customColor; }
		set { _customColor = value; }
	}
	
	public bool Snow
	{
		get 
		{
			return (_climate & 2) > 0;
		}
	}
	
	public bool Outside
	{
		get 
		{ 
			// A clear bit 0 means outdoors, so a climate of zero is outdoors without snow.
			return (_climate & 1) == 0;
		}
	}
		
	public string SpawnCell {
		get {
			return _spawncell;
		}
		
		set {
			_spawncell = value;
		}
	}
	
	public float Dirt {
		get {
			return _dirt;
		}
		set {
			_dirt = value;
		}
	}
	
	public string WorldMap {
		get {
			return _map;
		}
		set {
			_map = value;
		}
	}
	
	public bool Ticket {
		get {
			return _ticket;
		}
		set {
			_ticket = value;
		}
	}
	
	public IDictionary State {
		get {
			return _state;
		}
		set {
			_state = value;
		}
	}
	
	public int Mileage
	{
		get { return _mileage; }
		set { _mileage = value; }
	}

	public int Patients
	{
		get { return _patients; }
		set { _patients = value; }
	}
	
	public bool InDepot
	{
		get
		{
			return _indepot;
		}
		set
		{
			_indepot = value;
		}
	}
	
	public int[] Accessories {
		get{ return _accessories; }
	}
	
	public int DataIdx
	{
		get { return _dataIdx; }
		set { _dataIdx = value; }
	}
	
	public float Fuel
	{
		get { return _fuellevel; }
		set 
		{ 
			// NaN fuel is stored as 0 so it never reaches the saved data.
			if(float.IsNaN(value) == true)
			{
				_fuellevel = 0;
				return;
			}
			_fuellevel = value; 
		}
	}
	
	public bool Owned 
	{
		get { return _owned; }
		set { _owned = value; }
	}
	
	public int ActivePaint
	{
		get { return _activepaint; }
		set { _activepaint = value; }
	}
	
	public int ActiveWheel
	{
		get { return _activewheel; }
		set { _activewheel = value; }
	}
	
	public UpgradeProperties[] Upgrades
	{
		get
		{
			// The cache is queried again while it is empty, so a vehicle with no upgrade children
			// searches its hierarchy on every access.
			if(_upgrades == null || _upgrades.Length == 0)
			{
				_upgrades = GetComponentsInChildren<UpgradeProperties>();
			}
			return _upgrades;
		}
	}
	
	public LifeSupportProperties[] LifeSupportArray
	{
		get
		{
			if(_lifesupport == null || _lifesupport.Length == 0)
			{
				_lifesupport = GetComponentsInChildren<LifeSupportProperties>();
			}
			return _lifesupport;
		}
	}
	
	public WheelProperties[] Wheels 
	{
		get 
		{
			if(_wheels == null || _wheels.Length == 0)
			{
				_wheels = GetComponentsInChildren<WheelProperties>();
			}
			return _wheels;
		}
	}
	
	public PaintProperties[] Paints 
	{
		get 
		{
			if(_paints == null || _paints.Length == 0)
			{
				_paints = GetComponentsInChildren<PaintProperties>();
			}
			return _paints;
		}
	}
	
	public object Data
	{
		get
		{
			// Only values that differ from their defaults are written, e.g. fuel only when it is
			// not 100 and dirt only below 1, so the saved dictionary stays small.
			Dictionary<string, object> data = new Dictionary<string, object>();
			
			data.Add("id", ID);
			
			if(_activewheel > 0)
				data.Add("Wheel", _activewheel);
			
			if(_activepaint > 0)
				data.Add("Paint", _activepaint);
				
			if(_fuellevel != 100.0f)
				data.Add("Fuel", _fuellevel);
			
			if(string.IsNullOrEmpty(_spawncell) == false)
				data.Add("Spawn", _spawncell);
			
			if(string.IsNullOrEmpty(_map) == false)
				data.Add("Map", _map);
			
			if(_ticket == true)
				data.Add("ticket", 1);
			
			if(_climate > 0)
				data.Add("Climate", _climate);
			
			if(_dirt < 1.0f)
				data.Add("Dirt", (float)Math.Round(_dirt, 2));
			
			if(_customColor != Color.white)
				data.Add("CustomColor", NGUIText.EncodeColor(_customColor));
			
			if(_indepot == false)
				data.Add("InDepot", _indepot);
			
			if(_state != null)
				data.Add("State", _state);
			
			if(_accessories[0] != 0 || _accessories[1] != 0 || _accessories[2] != 0 || _accessories[3] != 0 || _accessories[4] != 0)
				data.Add("Accessories", _accessories);
			
			return data;
		}
		set
		{
			// Keys other than id, Wheel and Paint are read only when present, so a missing key
			// keeps the field's current value.
			IDictionary obj = value as IDictionary;
			ID = SSTools.GetDictInt("id", obj);	
			
			_activewheel = SSTools.GetDictInt("Wheel", obj);
			_activepaint = SSTools.GetDictInt("Paint", obj);
			
			if(obj.Contains("Fuel") == true)
				_fuellevel = SSTools.GetDictFloat("Fuel", obj);
			
			if(obj.Contains("Climate") == true)
				_climate = SSTools.GetDictInt("Climate", obj);
			
			if(obj.Contains("State") == true)
				_state = obj["State"] as IDictionary;
			
			if(obj.Contains("Spawn") == true)
				_spawncell = obj["Spawn"] as string;
			
			if(obj.Contains("Map") == true)
				_map = obj["Map"] as string;
			
			if(obj.Contains("ticket") == true)
				_ticket = SSTools.GetDictInt("ticket", obj) == 1;
				
			if(obj.Contains("Dirt") == true)
				_dirt = SSTools.GetDictFloat("Dirt", obj);
				
			if(obj.Contains("CustomColor") == true)
				_customColor = NGUIText.ParseColor(SSTools.GetDictString("CustomColor", obj), 0);
			
			if(obj.Contains("InDepot") == true)
				_indepot = SSTools.GetDictBool("InDepot", obj);
			
			if(obj.Contains("Accessories") == true)
			{
				IList list = obj["Accessories"] as IList;
				// Copies at most five entries; a shorter list leaves the later slots as they were.
				for(int i=0; i < _accessories.Length && i < list.Count; ++i)
				{
					// Each entry is unboxed as a long before narrowing, so the list must hold
					// boxed long values or the cast throws.
					_accessories[i] = (int)(long)list[i];
				}
			}
		}
	}
	
	public int GetAccessory(AccessoryType t)
	{
		// A type whose integer value falls outside 0 to 4 throws IndexOutOfRangeException.
		return _accessories[(int)t];
	}
	
	public void SetAccessory(AccessoryType t, int id)
	{
		_accessories[(int)t] = id;
	}
	
	public UpgradeProperties GetUpgrade(int id)
	{	
		UpgradeProperties[] upgrades = Upgrades;
		for(int i=0; i < upgrades.Length; ++i)
		{
			if(upgrades[i].ID == id)
				return upgrades[i];
		}
		return null;
	}
	
	public LifeSupportProperties GetLifeSupport(int id)
	{	
		LifeSupportProperties[] lifesupport = LifeSupportArray;
		for(int i=0; i < lifesupport.Length; ++i)
		{
			if(lifesupport[i].ID == id)
				return lifesupport[i];
		}
		return null;
	}
	
	public float GetLifeSupport()
	{
		// Starts from the base LifeSupport and adds each owned module, so a base of 50 with owned
		// modules of 10 and 15 gives 75.
		float lifesupport = LifeSupport;
		LifeSupportProperties[] lifesuppportarray = LifeSupportArray;
		for(int i=0; i < lifesuppportarray.Length; ++i)
		{
			LifeSupportProperties p = lifesuppportarray[i];
			if (p.Owned == true) {
				lifesupport += p.LifeSupport;
			}
		}
		return lifesupport;
	}
	
	public WheelProperties GetWheel(int id)
	{
		WheelProperties[] wheels = Wheels;
		for(int i=0; i < wheels.Length; ++i)
		{
			if(wheels[i].ID == id)
				return wheels[i];
		}
			
		// An id that no wheel matches resets the active wheel to 0 and retries with 0; e.g. an
		// active wheel of 7 with no such child falls back to wheel 0, or to null if no child has
		// id 0.
		if(id != 0)
		{
			_activewheel = 0;
			return GetWheel(0);
		}
		return null;
	}
	
	public WheelProperties GetWheel()
	{
		return GetWheel(_activewheel);
	}
	
	public PaintProperties GetPaint()
	{
		return GetPaint(_activepaint);
	}
	
	public PaintProperties GetPaint(int id)
	{
		PaintProperties[] paints = Paints;
		for(int i=0; i < paints.Length; ++i)
		{
			if(paints[i].ID == id)
				return paints[i];
		}
		
		// Same fallback as GetWheel: an unmatched id clears the active paint and returns paint 0,
		// or null.
		if(id != 0)
		{
			_activepaint = 0;
			return GetPaint(0);
		}
		return null;
	}
	
	
    // Upgrade overrides
	public float GetShiftTime()
	{
		float shifttime = Gearbox.ShiftTime;
		// Owned gearbox upgrades replace rather than add, so the last one in child order wins.
		for(int i=0; i < Upgrades.Length; ++i)
		{
			UpgradeProperties p = Upgrades[i];
			if( p.Owned == true && p.Gearbox != null )
			{
				shifttime = p.Gearbox.ShiftTime;
			}
		}
		return shifttime;
	}
	
	public float GetFinalDrive()
	{
		float finaldrive = Gearbox.FinalDrive;
		for(int i=0; i < Upgrades.Length; ++i)
		{
			UpgradeProperties p = Upgrades[i];
			if( p.Owned == true && p.Gearbox != null )
			{
				finaldrive = p.Gearbox.FinalDrive;
			}
		}
		return finaldrive;
	}
	
	public float[] GetGears()
	{
		float[] gears = Gearbox.Gears;
		for(int i=0; i < Upgrades.Length; ++i)
		{
			UpgradeProperties p = Upgrades[i];
			// Only gear sets with more than two entries replace the base gears; the returned array
			// is the stored one, not a copy.
			if( p.Owned == true && p.Gearbox != null && p.Gearbox.Gears.Length > 2)
			{
				gears = p.Gearbox.Gears;
			}
		}
		return gears;
	}
	
	public float GetFuelConsumption()
	{
		float consumption = Engine.FuelConsumption;
		for(int i=0; i < Upgrades.Length; ++i)
		{
			UpgradeProperties p = Upgrades[i];
			if( p.Owned == true && p.Engine != null )
			{
				// Consumption adds up: a base of 1.0 with an owned engine upgrade of 0.2 gives
				// 1.2.
				consumption += p.Engine.FuelConsumption;
			}
		}
		return consumption;
	}
	
	public float GetTankCapacity()
	{
		float tankcapacity = Tank;
		for(int i=0; i < Upgrades.Length; ++i)
		{
			UpgradeProperties p = Upgrades[i];
			// Every owned upgrade adds its FuelTank, whether or not it carries engine or gearbox
			// data.
			if(p.Owned == true)
			{
				tankcapacity += p.FuelTank;
			}
		}
		return tankcapacity;
	}
	
	public TorqueCurveData[] GetTorqueCurve()
	{
		
		// New point objects are built, so adding upgrade torque leaves the engine's own curve
		// unchanged.
		TorqueCurveData[] torque = new TorqueCurveData[Engine.TorqueCurve.Length];
		
		for(int i=0; i < torque.Length; i++)
		{
			torque[i] = new TorqueCurveData();
			torque[i].rpm = Engine.TorqueCurve[i].rpm;
			torque[i].torque = Engine.TorqueCurve[i].torque;
		}
		
		for(int i=0; i < Upgrades.Length; ++i)
		{
			UpgradeProperties p = Upgrades[i];
			
			if( p.Owned == true && p.Engine != null )
			{
				for(int j=0; j < torque.Length; j++)
				{
					// Upgrade torque is sampled at the base curve's rpm points: 200 at 3000 rpm
					// plus an upgrade giving 20 there yields 220.
					torque[j].torque += p.Engine.GetTorqueAtRpm(torque[j].rpm);
				}
			}
		}
		
		return torque;
	}
	
    public void SetClimate(bool snow, bool outside)
    {
    	// Bit 0 set means indoors and bit 1 means snow, so snow outdoors gives 2 and indoors
    	// without snow gives 1.
    	_climate = 0;
    	
    	if(outside == false)
    		_climate += 1;
    	
    	if(snow == true)
    		_climate += 2;
    }
    
    public void CopyUnlocks()
    {
    }
}
