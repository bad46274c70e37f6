/*
 * A menu sheet that shows the current vehicle's wheels in a centred grid, previews the centred
 * wheel and buys it. ActivateSheet loads the vehicle. OnFadeInStarted rebuilds the items, and the
 * next Update lays them out and centres on the current wheel. When centring finishes, the
 * highlight, the buy controls and the preview are refreshed. A purchase sends a request whose
 * callback updates funds and ownership.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class WheelsSheet : SSMenuSheet {
	public GameObject MenuItemPrefab;
	public UIGrid Grid;
	public UICenterOnChild CoC;
	public UIButton BuySellBtn;
	public Color CenteredColor;
	public Color DefaultColor;
	public UILabel ItemPrice;
	public GarageSheet Garage;
	public Camera cam;

	bool _init;
	Transform _initialCenterOn;
	WheelProperties _current;

	VehicleProperties _vehicle;

	VehicleInputManager _vim;
    public VehicleInputManager VIM
    {
        set {
			// A different input manager clears the selection, so the next fade-in starts from the
			// vehicle's wheel.
			if (_vim != value) {
				_current = null;
			}

			_vim = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

		CoC.onFinished += OnCenterFinished;
    }



	protected override void Update()
	{
		base.Update();

		// Layout waits for the Update after a rebuild. Anchors and grid positions are refreshed
		// before centring, so centring targets the final item position.
		if (_init) {
			_init = false;
			var panel = NGUITools.FindInParents<UIPanel>(Grid.gameObject);

			panel.UpdateAnchors();
			Grid.Reposition();
			CoC.CenterOn(_initialCenterOn);
		}
	}

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();

		foreach (var child in Grid.GetChildList()) {
			// Old items are destroyed at once, so the grid holds only the new list.
			DestroyImmediate(child.gameObject);
		}

		if (_current == null) {
			_current = _vehicle.GetWheel();
		}

		// The sort works on a copy. It orders by UnlockValue, then Price, then Name; for example,
		// prices 100 and 50 put 50 first, and equal prices fall back to alphabetical order.
		var sorted = new List<WheelProperties>(_vehicle.Wheels);

		sorted.Sort((x, y) =>
		{
			if (x.UnlockValue == y.UnlockValue) {
				if (x.Price == y.Price) {
					return x.Name.CompareTo(y.Name);
				}
				else {
					return x.Price - y.Price;
				}
			}
			else {
				return x.UnlockValue - y.UnlockValue;
			}
		});

		foreach (var prop in sorted) 
		{
			var item = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
			item.GetComponentInChildren<UILabel>().text = prop.Name;
			item.GetComponent<Tag>().ObjectValue = prop;

			if (_current.ID == prop.ID) {
				_initialCenterOn = item.transform;
			}
		}

		// A vehicle with no wheels leaves the button disabled.
		BuySellBtn.isEnabled = sorted.Count > 0;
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

		if (_data) {
			_local.Save(_data);
		}
	}

	void OnCenterFinished() {
		var go = CoC.centeredObject;
		if (go == null) {
			return;
		}

		var tag = go.GetComponent<Tag>();
		if (tag == null) {
			return;
		}

		// Every label is reset before the centred one is highlighted.
		for (var i = 0; i < Grid.transform.childCount; i++) {
			Grid.transform.GetChild(i).GetComponentInChildren<UILabel>().color = DefaultColor;
		}

		go.GetComponentInChildren<UILabel>().color = CenteredColor;

		var item = tag.ObjectValue as WheelProperties;
		UpdateBuySellInfo(item);
		_current = item;
	}

	void UpdateBuySellInfo(WheelProperties p)
	{
		// A wheel is locked when it costs more than the funds or has a negative price. For
		// example, price 300 with funds 200 is locked and shows a $100 shortfall.
		bool locked = p.Price > _local.Funds || p.Price < 0;
		var buySellLbl = BuySellBtn.GetComponentInChildren<UILabel>();

		if (p.Owned) {
			// Centring an owned wheel makes it the vehicle's active wheel at once.
			_vehicle.ActiveWheel = p.ID;
			buySellLbl.text = "拥有";
			buySellLbl.color = DefaultColor;
			ItemPrice.text = string.Empty;
		}
		else {
			buySellLbl.text = "买";
			buySellLbl.color = Color.green;
			if (p.Price > 0) {
				ItemPrice.text = "$" + p.Price.ToString();
			}
			else {
				ItemPrice.text = string.Empty;
			}

			var helper = Locked.GetComponent<WidgetHelper>();

			if (p.Price > _local.Funds) {
				(helper.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " 需要";
			}
			else if (p.Price < 0) {
				// For negative prices, the in-app product's description is shown when the wheel
				// has an IAP id.
				if (!string.IsNullOrEmpty(p.IAPId)) {
					var product = IAPManager.Instance.GetProduct(p.IAPId);
					(helper.Widgets[0] as UILabel).text = product.metadata.localizedDescription;
				}
				else {
					(helper.Widgets[0] as UILabel).text = string.Empty;
				}
			}
			else {
				(helper.Widgets[0] as UILabel).text = string.Empty;
			}
		}

		// The IAP button, the lock panel and the buy button are shown only for wheels that are not
		// owned.
		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		Locked.SetActive(locked && !p.Owned);
		BuySellBtn.isEnabled = !p.Owned && !locked;

		BuySellBtn.UpdateColor(true);

		// The preview is applied for both owned and unowned wheels.
		_vim.SetWheels(p);
	} 

	public void OnBuySellButton() {
		// The button stays disabled until the callback refreshes the buy info.
		BuySellBtn.isEnabled = false;

		var dict = new Dictionary<string, object>();
		dict.Add("itemid", _current.ID);
		dict.Add("id", _local.ActiveProfile.ID);
		_api.SendRequest("/buyitem/", dict, BuyItemCallback, null);

		return;
	}

	void BuyItemCallback(APIResponse r) {
		if (r.IsResponseSuccess()) {
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);

			// The wheel is looked up by the id in the response, not by the current selection.
			var itemId = SSTools.GetDictInt("itemid", r.Dict);
			var prop = _vehicle.GetWheel(itemId);
			prop.Owned = true;

			// Activating and saving happen only if that wheel is still centred.
			if (_current == prop) {
				_vehicle.ActiveWheel = _current.ID;
				_local.Save(_data);
				UpdateBuySellInfo(prop);
			}

			_manager.Notification.Add("You bought '" + prop.Name + "'", true);
			UpdateFunds();
		}
		else if (r.Error == "errNoFunds") {
			_manager.Notification.Add("Not enough funds!", false);
			// Refreshing the current wheel re-enables its button after a failed purchase.
			UpdateBuySellInfo(_current);
		}
		else {
			_manager.Notification.Add("Transaction failed, please try again later!", false);
			UpdateBuySellInfo(_current);
		}
	}

	void SellItemCallback(APIResponse r) {
		if (r.IsResponseSuccess()) {
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);

			var itemId = SSTools.GetDictInt("itemid", r.Dict);
			var prop = _vehicle.GetWheel(itemId);
			prop.Owned = false;

			if (_current == prop) {
				// Selling the centred wheel falls back to ID 0, which WheelProperties always
				// treats as owned.
				_vehicle.ActiveWheel = 0;
			}

			_local.Save(_data);
			_manager.Notification.Add("You sell your '" + prop.Name + "'", true);
			UpdateBuySellInfo(prop);
			UpdateFunds();
		}
		else if (r.Error == "errNoItem") {
			_manager.Notification.Add("You don't own this vehicle!", false);
		}
		else {
			_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}


	public void OnBuyIAP() {
		DoBuyIAP(_current.IAPId);
	}

	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);

		if (r.IsResponseSuccess()) {
			UpdateBuySellInfo(_current);
		}
	}

	protected override string GetActiveIAPItem()
	{
		if (_current != null && !string.IsNullOrEmpty(_current.IAPId)) {
			return _current.IAPId;
		}

		return base.GetActiveIAPItem();        
	}

    public override void OnPrevButton()
    {
        base.OnPrevButton();

		// Resets the camera yaw after the previous-sheet transition.
		StartCoroutine(SetCameraRotationAfterDelay());
    }

    private IEnumerator SetCameraRotationAfterDelay()
    {
        // 等待 1.3 秒
        yield return new WaitForSeconds(1.3f);

        cam.transform.rotation = Quaternion.Euler(new Vector3(0, -80, 0));
        Debug.Log("协程已经执行");
    }
}
