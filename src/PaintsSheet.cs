using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Garage sheet listing the active vehicle's paints. The centred paint is previewed on the garage
/// vehicle; an owned one is equipped at once, others are bought with `/buyitem/` or in the store.
/// The custom paint takes a colour picked with the colour buttons, and each new colour is bought
/// again.
/// </summary>
public class PaintsSheet : SSMenuSheet
{
	public GameObject MenuItemPrefab;
	public UIGrid Grid;
	public UICenterOnChild CoC;
	public UIButton BuySellBtn;
	public Color CenteredColor;
	public Color DefaultColor;
	public UILabel ItemPrice;

	bool _init;
	Transform _initialCenterOn;
	PaintProperties _current;
	Color _customColor;

	VehicleProperties _vehicle;

	VehicleInputManager _vim;

	/// <summary>
	/// A different input manager drops the selection, so the next fade-in starts from the vehicle's
	/// own paint.
	/// </summary>
	public VehicleInputManager VIM
	{
		set
		{
			if (_vim != value)
				_current = null;

			_vim = value;
		}
	}

	protected override void Awake()
	{
		base.Awake();

		CoC.onFinished += OnCenterFinished;
	}

	/// <summary>
	/// Layout runs one Update after the items were built, as centring needs the final positions.
	/// </summary>
	protected override void Update()
	{
		base.Update();

		if (_init)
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

		// DestroyImmediate so the grid lists only the new items.
		foreach (Transform child in Grid.GetChildList())
			DestroyImmediate(child.gameObject);

		if (_current == null)
			_current = _vehicle.GetPaint();

		_customColor = _vehicle.CustomColor;

		List<PaintProperties> sorted = new List<PaintProperties>(_vehicle.Paints);

		// Order: unlock value, then price, then name.
		sorted.Sort((x, y) =>
		{
			if (x.UnlockValue == y.UnlockValue)
			{
				if (x.Price == y.Price)
					return string.Compare(x.Name, y.Name);

				return x.Price - y.Price;
			}

			return x.UnlockValue - y.UnlockValue;
		});

		foreach (PaintProperties prop in sorted)
		{
			GameObject item = NGUITools.AddChild(Grid.gameObject, MenuItemPrefab);
			item.GetComponentInChildren<UILabel>().text = prop.Name;
			item.GetComponent<Tag>().ObjectValue = prop;

			if (_current.ID == prop.ID)
				_initialCenterOn = item.transform;
		}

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

		if (_data)
			_local.Save(_data);
	}

	/// <summary>
	/// Runs each time scrolling settles: highlights the centred label, refreshes the buy info and
	/// makes that paint current.
	/// </summary>
	void OnCenterFinished()
	{
		GameObject go = CoC.centeredObject;
		if (go == null)
			return;

		Tag tag = go.GetComponent<Tag>();
		if (tag == null)
			return;

		for (int i = 0; i < Grid.transform.childCount; i++)
			Grid.transform.GetChild(i).GetComponentInChildren<UILabel>().color = DefaultColor;

		go.GetComponentInChildren<UILabel>().color = CenteredColor;

		PaintProperties item = tag.ObjectValue as PaintProperties;
		UpdateBuySellInfo(item);
		_current = item;
	}

	/// <summary>
	/// Click of a colour button: its colour becomes the custom paint's colour.
	/// </summary>
	public void OnCustomColor()
	{
		_customColor = UIButton.current.defaultColor;

		if (_current != null && _current.Custom)
			UpdateBuySellInfo(_current);
	}

	/// <summary>
	/// The custom paint counts as owned only in the colour it was bought in.
	/// </summary>
	bool IsOwned(PaintProperties p)
	{
		return p.Owned && (!p.Custom || _customColor == _vehicle.CustomColor);
	}

	void UpdateBuySellInfo(PaintProperties p)
	{
		// A negative price marks a paint sold only in the store.
		bool locked = p.Price > _local.Funds || p.Price < 0;
		bool owned = IsOwned(p);
		UILabel buySellLbl = BuySellBtn.GetComponentInChildren<UILabel>();

		// An owned paint becomes the vehicle's paint just by being centred.
		if (owned)
		{
			_vehicle.ActivePaint = p.ID;
			buySellLbl.text = "拥有";
			buySellLbl.color = DefaultColor;
			ItemPrice.text = string.Empty;
		}
		else
		{
			buySellLbl.text = "买";
			buySellLbl.color = Color.green;

			if (p.Price > 0)
				ItemPrice.text = "$" + p.Price.ToString();
			else
				ItemPrice.text = string.Empty;

			WidgetHelper helper = Locked.GetComponent<WidgetHelper>();

			if (p.Price > _local.Funds)
			{
				(helper.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " 需要";
			}
			else if (p.Price < 0)
			{
				if (!string.IsNullOrEmpty(p.IAPId))
				{
					UnityEngine.Purchasing.Product product = IAPManager.Instance.GetProduct(p.IAPId);
					(helper.Widgets[0] as UILabel).text = product.metadata.localizedDescription;
				}
				else
				{
					(helper.Widgets[0] as UILabel).text = string.Empty;
				}
			}
			else
			{
				(helper.Widgets[0] as UILabel).text = string.Empty;
			}
		}

		BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !owned);
		Locked.SetActive(locked && !owned);
		BuySellBtn.isEnabled = !owned && !locked;
		BuySellBtn.UpdateColor(true);

		// The centred paint is always previewed, even when it is not owned.
		if (p.Custom)
			p.Mat.color = _customColor;

		_vim.SetPaint(p);
	}

	public void OnBuySellButton()
	{
		// Stays disabled while the request is pending, so it cannot be sent twice.
		BuySellBtn.isEnabled = false;

		Dictionary<string, object> dict = new Dictionary<string, object>();
		dict.Add("itemid", _current.ID);
		dict.Add("id", _local.ActiveProfile.ID);
		_api.SendRequest("/buyitem/", dict, BuyItemCallback, null);
	}

	/// <summary>
	/// Funds and item come from the server reply. A custom paint takes the colour picked when it
	/// was bought.
	/// </summary>
	void BuyItemCallback(APIResponse r)
	{
		if (r.IsResponseSuccess())
		{
			_local.Funds = SSTools.GetDictInt("funds", r.Dict);

			int itemId = SSTools.GetDictInt("itemid", r.Dict);
			PaintProperties prop = _vehicle.GetPaint(itemId);
			prop.Owned = true;

			if (prop.Custom)
				_vehicle.CustomColor = _customColor;

			if (_current == prop)
			{
				_vehicle.ActivePaint = _current.ID;
				_local.Save(_data);
				UpdateBuySellInfo(prop);
			}

			_manager.Notification.Add("You bought '" + prop.Name + "'", true);
			UpdateFunds();
		}
		else if (r.Error == "errNoFunds")
		{
			_manager.Notification.Add("Not enough funds!", false);
		}
		else
		{
			_manager.Notification.Add("Transaction failed, please try again later!", false);
		}
	}

	public void OnBuyIAP()
	{
		DoBuyIAP(_current.IAPId);
	}

	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);

		if (r.IsResponseSuccess())
			UpdateBuySellInfo(_current);
	}

	protected override string GetActiveIAPItem()
	{
		if (_current != null && !string.IsNullOrEmpty(_current.IAPId))
			return _current.IAPId;

		return base.GetActiveIAPItem();
	}
}
