/*
 * Menu sheet for buying the current vehicle's life-support items. ActivateSheet binds each slot in
 * Mods to the item at the same index through its Tag. OnModSelected reads that Tag back into
 * _current, which drives the price, the buy button and the LCD panel through UpdateBuySellInfo. A
 * purchase goes to the server API, and BuyItemCallback applies the returned funds and ownership,
 * refreshes the vehicle and the buttons, and reports achievements. Closing the sheet saves the
 * player data and closes the vehicle doors.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;

public class LifeSupportSheet : SSMenuSheet
{
	public Camera cam;
	public GameObject[] Mods;

	public UILabel ItemPrice;

	public UIButton BuySellBtn;

	public Color OwnedColor;

	public Color DefaultColor;

	public LCDLifeSupport LifeSupport;

	public GarageSheet Garage;

	private LifeSupportProperties _current;

	private VehicleProperties _vehicle;

	public override void ActivateSheet()
	{
		base.ActivateSheet();
		this._vehicle = this._data.GetVehicle(_local.VehicleID);
		// Slots are indexed into LifeSupportArray, so the array needs at least as many entries as
		// Mods.
		for (int i = 0; i < this.Mods.Length; i++)
		{
			GameObject go = this.Mods[i];
			Tag tag = go.GetComponent<Tag>();
			LifeSupportProperties lifeSupportProperties = this._vehicle.LifeSupportArray[i];
			tag.ObjectValue = lifeSupportProperties;
			this.UpdateButtonSprite(go, lifeSupportProperties);
		}
		// Selecting the first slot shows its buy panel; it fires OnModSelected only when it was off,
		// so the panel is filled here as well. Mods must not be empty.
		this.Mods[0].GetComponent<UIToggle>().value = true;
		this._current = this._vehicle.LifeSupportArray[0];
		this.UpdateBuySellInfo(this._current);

		((AmbulanceVehicle)this.Garage.VIM).OpenDoors();
	}

	/// <summary>
	/// Owned items get OwnedColor; an unowned item whose prerequisite is not owned shows a padlock;
	/// any other unowned item shows its own sprite in white.
	/// </summary>
	private void UpdateButtonSprite(GameObject go, LifeSupportProperties p)
	{
		UISprite uisprite = go.GetComponent<WidgetHelper>().Widgets[0] as UISprite;
		if (p.Owned)
		{
			uisprite.spriteName = p.SpriteName;
			uisprite.color = this.OwnedColor;
			return;
		}
		if (p.DependsOn != null)
		{
			if (p.DependsOn.Owned)
			{
				uisprite.spriteName = p.SpriteName;
				uisprite.color = Color.white;
				return;
			}
			uisprite.spriteName = "Padlock";
			uisprite.color = Color.white;
			return;
		}
		else
		{
			uisprite.spriteName = p.SpriteName;
			uisprite.color = Color.white;
		}
	}

	/// <summary>
	/// Re-applies the sprites after a purchase, because buying one item can unlock the padlocked
	/// items that depend on it.
	/// </summary>
	private void UpdateUpgradeButtons()
	{
		GameObject[] mods = this.Mods;
		for (int i = 0; i < mods.Length; i++)
		{
			GameObject go = mods[i];
			Tag tag = go.GetComponent<Tag>();
			this.UpdateButtonSprite(go, tag.ObjectValue as LifeSupportProperties);
		}
	}

	public void OnModSelected()
	{
		UIToggle current = UIToggle.current;
		// Toggles in a group also fire when they switch off; only the one turning on changes the
		// selection.
		if (current.value)
		{
			Tag tag = current.GetComponent<Tag>();
			this._current = (tag.ObjectValue as LifeSupportProperties);
			this.UpdateBuySellInfo(this._current);
		}
	}

	public override void DeactivateSheet()
	{
		base.DeactivateSheet();
		// Ownership changes from purchases are written out here when the sheet closes.
		if (this._data)
		{
			this._local.Save(this._data);
		}
		if (Garage.VIM)
		{
			((AmbulanceVehicle)this.Garage.VIM).CloseDoors();
		}
	}

	private void UpdateBuySellInfo(LifeSupportProperties p)
	{
		// A price above the funds, or a negative price, locks the item; e.g. price 500 with funds
		// 300 is locked, and the lock label reads "$200 需要".
		bool locked = p.Price > this._local.Funds || p.Price < 0;
		UILabel label = this.BuySellBtn.GetComponentInChildren<UILabel>();
		if (p.Owned)
		{
			label.text = "拥有";
			label.color = this.DefaultColor;
			this.ItemPrice.text = string.Empty;
		}
		else
		{
			label.text = "买";
			label.color = Color.green;
			if (p.Price > 0)
			{
				this.ItemPrice.text = "$" + p.Price.ToString();
			}
			else
			{
				this.ItemPrice.text = string.Empty;
			}
			WidgetHelper helper = this.Locked.GetComponent<WidgetHelper>();
			if (p.Price > this._local.Funds)
			{
				(helper.Widgets[0] as UILabel).text = "$" + (p.Price - this._local.Funds).ToString() + " 需要";
			}
			else
			{
				// For a negative price, the lock label shows the store product's localized
				// description when the item has an IAP id.
				if (p.Price < 0)
				{
					if (!string.IsNullOrEmpty(p.IAPId))
					{
						Product product = IAPManager.Instance.GetProduct(p.IAPId);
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
		}
		this.BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);
		this.Locked.SetActive(locked && !p.Owned);
		this.BuySellBtn.isEnabled = (!p.Owned && !locked);
		this.BuySellBtn.UpdateColor(true);
		this.LifeSupport.Set(p);
	}

	public void OnBuySellButton()
	{
		// The button stays disabled while the request is pending, which blocks repeated requests.
		this.BuySellBtn.isEnabled = false;
		Dictionary<string, object> dictionary = new Dictionary<string, object>();
		dictionary.Add("itemid", this._current.ID);
		dictionary.Add("id", this._local.ActiveProfile.ID);
		this._api.SendRequest("/buyitem/", dictionary, this.BuyItemCallback, null);
	}

	private void BuyItemCallback(APIResponse r)
	{
		if (r.IsResponseSuccess())
		{
			this._local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int itemId = SSTools.GetDictInt("itemid", r.Dict);
			// Ownership goes to the item the server names in its reply; the panel is refreshed
			// only if that item is still selected.
			LifeSupportProperties lifeSupport = this._vehicle.GetLifeSupport(itemId);
			lifeSupport.Owned = true;
			if (this._current == lifeSupport)
			{
				this.UpdateBuySellInfo(this._current);
			}
			this.Garage.VIM.SetLifeSupport(this._vehicle.LifeSupportArray);
			this._manager.Notification.Add("You bought '" + lifeSupport.Name + "'", true);
			this.UpdateFunds();
			this.UpdateUpgradeButtons();
			// ownedCount is not reset, so the upgrade loop adds to the life-support count; e.g. 3
			// of 3 life-support items plus 2 of 2 upgrades gives 5 and reports "max".
			int ownedCount = 0;
			foreach (LifeSupportProperties lifeSupportProperties in this._vehicle.LifeSupportArray)
			{
				if (lifeSupportProperties.Owned)
				{
					ownedCount++;
				}
			}
			if (ownedCount == this._vehicle.LifeSupportArray.Length)
			{
				AchievementManager.Instance.Report("life_support", true);
			}
			UpgradeProperties[] upgrades = this._vehicle.Upgrades;
			for (int i = 0; i < upgrades.Length; i++)
			{
				UpgradeProperties upgradeProperties = upgrades[i];
				if (upgradeProperties.Owned)
				{
					ownedCount++;
				}
			}
			if (ownedCount == this._vehicle.Upgrades.Length + this._vehicle.LifeSupportArray.Length)
			{
				AchievementManager.Instance.Report("max", true);
			}
		}
		else
		{
			if (r.Error == "errNoFunds")
			{
				this._manager.Notification.Add("Not enough funds!", false);
			}
			else
			{
				this._manager.Notification.Add("Transaction failed, please try again later!", false);
			}
		}
	}

	/// <summary>
	/// Handles a sale like BuyItemCallback handles a purchase, but saves the player data
	/// immediately.
	/// </summary>
	private void SellItemCallback(APIResponse r)
	{
		if (r.IsResponseSuccess())
		{
			this._local.Funds = SSTools.GetDictInt("funds", r.Dict);
			int itemId = SSTools.GetDictInt("itemid", r.Dict);
			LifeSupportProperties lifeSupport = this._vehicle.GetLifeSupport(itemId);
			lifeSupport.Owned = false;
			if (this._current == lifeSupport)
			{
				this.UpdateBuySellInfo(this._current);
			}
			this.Garage.VIM.SetLifeSupport(this._vehicle.LifeSupportArray);
			this._local.Save(this._data);
			this._manager.Notification.Add("You sell your '" + lifeSupport.Name + "'", true);
			this.UpdateFunds();
		}
		else
		{
			if (r.Error == "errNoItem")
			{
				this._manager.Notification.Add("You don't own this vehicle!", false);
			}
			else
			{
				this._manager.Notification.Add("Transaction failed, please try again later!", false);
			}
		}
	}

	public void OnBuyIAP()
	{
		this.DoBuyIAP(this._current.IAPId);
	}

	public override void OnBuyIAPCompleted(APIResponse r)
	{
		base.OnBuyIAPCompleted(r);
		this.UpdateBuySellInfo(this._current);
	}

	/// <summary>
	/// The selected item's IAP id is preferred; otherwise the base sheet chooses.
	/// </summary>
	protected override string GetActiveIAPItem()
	{
		if (this._current != null && !string.IsNullOrEmpty(this._current.IAPId))
		{
			return this._current.IAPId;
		}
		return base.GetActiveIAPItem();
	}

	public override void OnPrevButton()
	{
		base.OnPrevButton();

		StartCoroutine(SetCameraRotationAfterDelay());
	}

	/// <summary>
	/// Waits 1.3 seconds, then sets the camera to a fixed rotation of -80 degrees about the
	/// vertical axis.
	/// </summary>
	private IEnumerator SetCameraRotationAfterDelay()
	{
		yield return new WaitForSeconds(1.3f);
		cam.transform.rotation = Quaternion.Euler(new Vector3(0f, -80f, 0f));

		Debug.Log("协程已经执行");
	}
}
