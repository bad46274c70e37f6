/*
 * Shows the vehicles as a centered scroll of menu items, spawns the centered vehicle in the garage
 * and drives the buy and sell button for it. Each fade-in rebuilds the grid from _data.Vehicles
 * and sets a flag, so that the next Update lays the grid out and centers it on the current
 * vehicle. When centering finishes, OnCenterFinished records _current and refreshes the price and
 * lock display. Buying and selling go to the server, and their callbacks update funds, ownership
 * and the active vehicle.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Purchasing;

public class VehiclesSheet : SSMenuSheet {

	public GameObject VehicleMenuItemPrefab;
	public UIGrid Grid;
	public UICenterOnChild CoC;
	public UILabel ItemPrice;
	public UIButton BuySellBtn;
	public Color CenteredColor;
	public Color DefaultColor;
	public GarageSheet Garage;
	
	private bool _init;
	private Transform _initialCenterOn;
	private VehicleProperties _current;
	
	
	protected override void Awake() 
	{
		base.Awake();
		// OnCenterFinished runs when centering finishes.
		CoC.onFinished += OnCenterFinished;
	}

	protected override void Update() 
	{
		base.Update();
		// Layout waits for the frame after the grid is rebuilt, then repositions the items and
		// centers on the item stored in _initialCenterOn.
		if(_init == true)
		{
			_init = false;
			NGUITools.FindInParents<UIPanel>(Grid.gameObject).UpdateAnchors();
			Grid.Reposition();
			CoC.CenterOn(_initialCenterOn);
		}
	}

	public void OnChangeVehicle()
	{
		
	}	
	
	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();
		
		// After OnPrevButton clears _current, the next fade-in starts from the player's saved
		// VehicleID.
		if(_current == null)
			_current = _data.GetVehicle(_local.VehicleID);
		
		foreach(Transform child in Grid.GetChildList())
		{
			DestroyImmediate(child.gameObject);
		}
		
		foreach(VehicleProperties vp in _data.Vehicles)
		{
			GameObject go = NGUITools.AddChild(Grid.gameObject, VehicleMenuItemPrefab);
			go.GetComponentInChildren<UILabel>().text = vp.Name;
			go.GetComponent<Tag>().ObjectValue = vp;
			
			// Only the item for the current vehicle is kept as the centering target.
			if(_current.ID == vp.ID)
				_initialCenterOn = go.transform;
		}
		
		_init = true;
	}
	
	public override void DeactivateSheet()
	{
		base.DeactivateSheet();
		
		if(_data)
		{
			_local.Save(_data);
		}
	}
	
	private void OnCenterFinished()
	{
		GameObject centeredgo = CoC.centeredObject;
		if(centeredgo == null)
			return;
		
		Tag vehiclecomp = centeredgo.GetComponent<Tag>();
		if(vehiclecomp == null)
			return;
		
		
		for(int i=0; i < Grid.transform.childCount; i++)
		{
			// Every label is reset first, so only the centered item keeps CenteredColor.
			Grid.transform.GetChild(i).GetComponentInChildren<UILabel>().color = DefaultColor;
		}
		
		centeredgo.GetComponentInChildren<UILabel>().color = CenteredColor;
		
		VehicleProperties vehprop = vehiclecomp.ObjectValue as VehicleProperties;
		Garage.SpawnVehicle(vehprop.ID);
		UpdateBuySellInfo(vehprop);
		_current = vehprop;
	}
	
	private void UpdateBuySellInfo(VehicleProperties vp)
	{
		// A vehicle is locked when its UnlockValue exceeds Patients, its price exceeds Funds, or
		// its price is negative; e.g. a price of 500 with 300 funds is locked, and the lock text
		// shows the 200 shortfall.
		bool locked = vp.UnlockValue > _local.Patients || vp.Price > _local.Funds || vp.Price < 0;
		
		UILabel label = BuySellBtn.GetComponentInChildren<UILabel>();
		
		if(vp.Owned == true)
		{
			// Centering an owned vehicle also makes it the player's active vehicle.
			_local.VehicleID = vp.ID;
			label.text = "拥有";
			ItemPrice.text = string.Empty;
			label.color = DefaultColor;
		}
		else
		{
			label.text = "买";
			label.color = Color.green;
			
			if(vp.Price > 0)
				ItemPrice.text = "$" + vp.Price;
			else
				ItemPrice.text = string.Empty;
			
			WidgetHelper locktext = Locked.GetComponent<WidgetHelper>();
			
			if(vp.UnlockValue > _local.Patients)
			{
				(locktext.Widgets[0] as UILabel).text = (vp.UnlockValue - _local.Patients) + " 火， $" + vp.Price;
			}
			else if(vp.Price > _local.Funds)
			{
				(locktext.Widgets[0] as UILabel).text = "$" + (vp.Price - _local.Funds) + " 需要";
			}
			else if(vp.Price < 0)
			{
				// For a negative price the lock text is the in-app product's localized
				// description, or empty when there is no IAPId.
				if(!string.IsNullOrEmpty(vp.IAPId))
				{
					Product prod = IAPManager.Instance.GetProduct(vp.IAPId);
					(locktext.Widgets[0] as UILabel).text = prod.metadata.localizedDescription;
				}
				else
				{
					(locktext.Widgets[0] as UILabel).text = string.Empty;
				}
			}
			else
			{
				(locktext.Widgets[0] as UILabel).text = string.Empty;
			}
		}
		
		// The in-app buy control shows for any unowned vehicle with an IAPId, whatever its lock
		// state.
		BuyIAP.SetActive(!string.IsNullOrEmpty(vp.IAPId) && !vp.Owned);
		Locked.SetActive(locked == true && !vp.Owned);
		BuySellBtn.isEnabled = (vp.Owned == false && locked == false);
		BuySellBtn.UpdateColor(true);
	}
	
	public void OnBuySellButton()
	{
		if(_current.Owned == true)
		{
			Dictionary<string, object> data = new Dictionary<string, object>();	
			data.Add("itemid", _current.ID);
			data.Add("id", _local.ActiveProfile.ID);
			_api.SendRequest ("/sellvehicle/", data, SellVehicleCallback, null);
		}
		else
		{
			// Disabled while the request is pending; UpdateBuySellInfo sets the state again after
			// a successful purchase of the current vehicle or a failed one.
			BuySellBtn.isEnabled = false;
			
			Dictionary<string, object> data = new Dictionary<string, object>();	
			data.Add("itemid", _current.ID);
			data.Add("id", _local.ActiveProfile.ID);
			_api.SendRequest ("/buyvehicle/", data, BuyVehicleCallback, null);
		}
	}
	
	private void BuyVehicleCallback(APIResponse r)
	{
		if(r.IsResponseSuccess() == true)
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int itemid = SSTools.GetDictInt("itemid", r.Dict);
			VehicleProperties vp = _data.GetVehicle(itemid);
			vp.Owned = true;
			// A new vehicle starts with its base Tank, not the upgraded capacity.
			vp.Fuel = vp.Tank;
			
			// Only buying the vehicle that is still centered switches the active vehicle and saves
			// here.
			if(_current == vp)
			{
				_local.VehicleID = _current.ID;
				_local.Save(_data);
				UpdateBuySellInfo(_current);
			}
			
			_manager.Notification.Add ("You bought '" + vp.Name + "'", true);
			UpdateFunds();
		}
		else if(r.Error == "errNoFunds")
		{
			_manager.Notification.Add ("Not enough funds!", false);
			UpdateBuySellInfo(_current);
		}
		else
		{
			_manager.Notification.Add ("Transaction failed, please try again later!", false);
			UpdateBuySellInfo(_current);
		}
	}
	
	private void SellVehicleCallback(APIResponse r)
	{
		if(r.IsResponseSuccess() == true)
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int itemid = SSTools.GetDictInt("itemid", r.Dict);
			VehicleProperties vp = _data.GetVehicle(itemid);
			vp.Owned = false;
			if(_current == vp)
			{
				// Selling the current vehicle picks the first owned vehicle in _data.Vehicles
				// order, or -1 when none is left.
				_local.VehicleID = -1;
				foreach(VehicleProperties v in _data.Vehicles)
				{
					if(v.Owned == true)
					{
						_local.VehicleID = v.ID;
						break;
					}
				}
				
				UpdateBuySellInfo(_current);
			}
			_local.Save(_data);
			_manager.Notification.Add ("You sell your '" + vp.Name + "'", true);
			UpdateFunds();
		}
		else if(r.Error == "errNoItem")
		{
			_manager.Notification.Add ("You don't own this vehicle!", false);
		}
		else
		{
			_manager.Notification.Add ("Transaction failed, please try again later!", false);
		}
	}
	
	public void OnBuyIAP()
	{
		DoBuyIAP(_current.IAPId);
	}
	
	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);
		if(r.IsResponseSuccess() == true)
			UpdateBuySellInfo(_current);
		
		
	}
	
	public override void OnPrevButton()
	{
		_current = null;
		base.OnPrevButton();
	}
	
	protected override string GetActiveIAPItem()
	{
		// Report the centered vehicle's product when it has one; otherwise use the base choice.
		if(_current != null && string.IsNullOrEmpty(_current.IAPId) == false)
		{
			return _current.IAPId;
		}
		
		return base.GetActiveIAPItem();
	}
}
