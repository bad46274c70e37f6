/*
 * Builds a garage menu that lists one type of accessory in a centered NGUI grid, previews the
 * centered one on the vehicle, and buys it through a server request. OnFadeInStarted rebuilds the
 * grid and sets _init, Update then lays it out and centers it, and each finished centering runs
 * OnCenterFinished, which refreshes price and buttons through UpdateBuySellInfo and swaps the
 * shown accessory. OnFadeInStarted reads _vehicle, so ActivateSheet has to have run first.
 * DeactivateSheet saves and restores the equipped accessory.
 */
using UnityEngine;

public class AccessorySheet : SSMenuSheet
{
	public GameObject MenuItemPrefab;
	public UIGrid Grid;
	public UICenterOnChild CoC;
	public UILabel ItemPrice;
	public UIButton BuySellBtn;
	public Color CenteredColor;
	public Color DefaultColor;

	public GarageSheet Garage;
	
	// Accessor
	public VehicleInputManager VIM
	{
		set { _vim = value; }
	}

	public AccessoryType AccessoryType
	{
		get { return _type; }
		set { _type = value; }
	}

	public System.Collections.Generic.List<AccessoryProperties> Accessories
	{
		get { return _accessories; }
		set { _accessories = value; }
	}
	
	// LifeCycle
	protected override void Awake()
	{
		base.Awake();
		// Every finished centering, including the one Update starts after a rebuild, goes through
		// OnCenterFinished.
		CoC.onFinished += OnCenterFinished;
	}

	protected override void Update()
	{
		base.Update();
		// _init is set at the end of OnFadeInStarted, so layout and centering run once, on the
		// first Update after the rebuild.
		if(_init)
		{
			_init = false;
			NGUITools.FindInParents<UIPanel>(Grid.gameObject).UpdateAnchors();
			Grid.Reposition();
			CoC.CenterOn(_initialCenterOn);
		}
	}
	
	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();

		// Old items are destroyed at once so the grid holds only the items built below.
		foreach(Transform t in Grid.GetChildList())
			DestroyImmediate(t.gameObject);

		// A preview of another accessory type is dropped, so the selection starts from the
		// equipped one.
		if(_current != null && _current.Type != _type)
			_current = null;

		int current = _vehicle.GetAccessory(_type);
		// Returning to the same type centers on the last previewed item rather than the equipped
		// one.
		int centerOn = _current != null ? _current.ID : current;

		// Orders by UnlockValue, then Price, then Name: (unlock 0, price 200), (unlock 0, price
		// 100) and (unlock 1, price 0) come out as the 100 item, the 200 item, then the unlock-1
		// item.
		_accessories.Sort((x, y) => {
			return x.UnlockValue == y.UnlockValue ? x.Price == y.Price ? x.Name.CompareTo(y.Name) :
				x.Price - y.Price : x.UnlockValue - y.UnlockValue;
		});

		foreach(AccessoryProperties prop in _accessories)
		{
			GameObject inst = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
			UILabel label = inst.GetComponentInChildren<UILabel>();
			
			if(string.IsNullOrEmpty(prop.Name))
				prop.Name = prop.gameObject.name;

			label.text = prop.Name;

			// The Tag links each grid item back to its accessory for OnCenterFinished.
			inst.GetComponent<Tag>().ObjectValue = prop;

			if(centerOn == prop.ID)
				_initialCenterOn = inst.transform;

			// When the view centers on a previewed item, the equipped one is hidden so only one
			// accessory of this type shows.
			if(centerOn != current && prop.ID == current)
				prop.Show(false);
		}
		
		_init = true;
	}

	public override void ActivateSheet()
	{
		base.ActivateSheet();
		_vehicle = _data.GetVehicle(_local.VehicleID);		
	}

	public override void DeactivateSheet()
	{
		base.DeactivateSheet();

		// Saving keeps anything equipped by UpdateBuySellInfo or a purchase.
		if(_data)
			_local.Save(_data);

		// Reverts any preview: only the accessory whose ID the vehicle has equipped stays visible.
		if(_vehicle)
		{
			int id = _vehicle.GetAccessory(_type);
			
			foreach(AccessoryProperties prop in _accessories)
				prop.Show(prop.ID == id);
		}
	}

	private void OnCenterFinished()
	{
		GameObject centeredObject = CoC.centeredObject;
		
		// Nothing centered or no Tag leaves colors and selection unchanged.
		if(centeredObject == null) return;
		
		Tag tag = centeredObject.GetComponent<Tag>();
		
		if(tag == null) return;

		// Every label is reset first, so only the centered item keeps CenteredColor.
		for(int i = 0; i < Grid.transform.childCount; i++)
			Grid.transform.GetChild(i).GetComponentInChildren<UILabel>().color = DefaultColor;

		centeredObject.GetComponentInChildren<UILabel>().color = CenteredColor;
		
		AccessoryProperties prop = tag.ObjectValue as AccessoryProperties;
		UpdateBuySellInfo(prop);
		
		// _current becomes the item that OnBuySellButton and OnBuyIAP act on.
		if(_current) _current.Show(false);		
		
		_current = prop;
		_current.Show(true);
	}

	private void UpdateBuySellInfo(AccessoryProperties p)
	{
		// A negative price also counts as locked; such items show the in-app product description
		// instead of a shortfall.
		bool locked = p.Price > _local.Funds || p.Price < 0;

		UILabel btntxt = BuySellBtn.GetComponentInChildren<UILabel>();

		if(p.Owned)
		{
			btntxt.text = "拥有";
			btntxt.color = DefaultColor;
			ItemPrice.text = string.Empty;
			// Centering on an owned accessory equips it on the vehicle right away.
			_vehicle.SetAccessory(_type, p.ID);
		}
		else
		{
			btntxt.text = "买";
			btntxt.color = Color.green;
			if(p.Price > 0)
				ItemPrice.text = "$" + p.Price.ToString();
			else
				ItemPrice.text = string.Empty;
			
			// Example: price 500 with funds 300 makes the lock label show a shortfall of 200.
			WidgetHelper lock_helper = Locked.GetComponent<WidgetHelper>();
			
			// How much lacking...
			if(p.Price > _local.Funds)
				(lock_helper.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + "需要";
			else if(p.Price < 0)
			{
				if(!string.IsNullOrEmpty(p.IAPId))
				{
					UnityEngine.Purchasing.Product prod = IAPManager.Instance.GetProduct(p.IAPId);
					(lock_helper.Widgets[0] as UILabel).text = prod.metadata.localizedDescription;
				}
				else
					(lock_helper.Widgets[0] as UILabel).text = string.Empty;
			}
			else
				(lock_helper.Widgets[0] as UILabel).text = string.Empty;
		}

		// The buy button is enabled only for affordable items not owned.
		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		Locked.SetActive(locked && !p.Owned);		
		BuySellBtn.isEnabled = !p.Owned && !locked;
		BuySellBtn.UpdateColor(true);
	}

	public void OnBuySellButton()
	{
		// Stays disabled until a response arrives; both callback branches call UpdateBuySellInfo,
		// which sets it again.
		BuySellBtn.isEnabled = false;

		System.Collections.Generic.Dictionary<string,object> args = new System.Collections.Generic.Dictionary<string, object>();
		
		args.Add("itemid", _current.ID);
		args.Add("id", _local.ActiveProfile.ID);
		
		// Submit buy order
		_api.SendRequest("/buyitem/", args, BuyItemCallback);
	}

	// APIManager callback
	private void BuyItemCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			// Update funds
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			// The item is looked up by the returned ID, since _current may have changed while the
			// request was pending.
			int id = SSTools.GetDictInt("itemid", r.Dict);
			AccessoryProperties prop = FindAccessory(id);
			
			if(prop)
				prop.Owned = true;
			
			// It is equipped and saved only if still centered; otherwise it is just marked owned.
			if(prop && _current == prop)
			{
				_vehicle.SetAccessory(_type, _current.ID);
				_local.Save(_data);
				UpdateBuySellInfo(prop);
			}
			
			if(prop)
				_manager.Notification.Add("You bought '" + prop.Name + "'", true);
			UpdateFunds();
		}
		else
		{
			if(r.Error == "errNoFunds")
				_manager.Notification.Add("Not enough funds!", false);
			else
				_manager.Notification.Add("Transaction failed, please try again later!", false);
			UpdateBuySellInfo(_current);
		}
	}

	// APIManager callback
	private void SellItemCallback(APIResponse r)
	{
		if(r.IsResponseSuccess())
		{
			// Update funds
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int id = SSTools.GetDictInt("itemid", r.Dict);
			AccessoryProperties prop = FindAccessory(id);

			prop.Owned = false;
			
			if(_current == prop)
				_vehicle.SetAccessory(_type, 0);

			_local.Save(_data);
			_manager.Notification.Add("You sell your '" + prop.Name + "'", true);
			
			// Update funds gfx
			Funds.text = "$" + _local.Funds.ToString();
		}
		else
		{
			if(r.Error == "errNoItem")
				_manager.Notification.Add("You don't own this vehicle!", false);
			else
				_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}

	private AccessoryProperties FindAccessory(int id)
	{
		foreach(AccessoryProperties prop in _accessories)
		{
			if(prop.ID == id)
				return prop;
		}

		return null;
	}

	public void OnBuyIAP()
	{
		DoBuyIAP(_current.IAPId);
	}

	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);

		// Refreshes the centered item so its buttons reflect the completed purchase.
		if(r.IsResponseSuccess())
			UpdateBuySellInfo(_current);
	}

	private bool _init;
	private Transform _initialCenterOn;
	private AccessoryProperties _current;
	private VehicleProperties _vehicle;
	private VehicleInputManager _vim;
	private AccessoryType _type;
	private System.Collections.Generic.List<AccessoryProperties> _accessories;
}
