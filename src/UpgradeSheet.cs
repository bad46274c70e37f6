/*
 * Shows a vehicle's upgrades as toggle buttons, shows the price and ownership state of the chosen
 * one, and buys it through a server request. ActivateSheet links each button to its upgrade and
 * slot index, then selects the first slot. OnUpgradeModSelected then switches _current as the
 * player picks other toggles. UpdateBuySellInfo refreshes the labels, the locked panel, the store
 * button and the LCD preview. OnBuySellButton posts the purchase, and BuyItemCallback applies the
 * funds and ownership that the server returns. _vehicle and _current are set in ActivateSheet, and
 * every later handler reads them.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Purchasing;


public class UpgradeSheet : SSMenuSheet
{
    /// <summary>
    /// Button i shows _vehicle.Upgrades[i], and GetOwnedColor tints it by that same index, so the
    /// order of this array matters.
    /// </summary>
    public GameObject[] UpgradeMods;
    public UILabel	    ItemPrice;
    public UIButton	    BuySellBtn;



    public Color	    OwnedPwrColor;
    public Color	    OwnedEcoColor;
    public Color	    OwnedEcuColor;
    public Color	    DefaultColor;

    public LCDUpgrade       Upgrade;
    public GarageSheet      Garage;

    /// <summary>
    /// The upgrade whose details are on screen. The purchase callbacks compare it by reference with
    /// the upgrade the server reports.
    /// </summary>
    UpgradeProperties	    _current;
    VehicleProperties       _vehicle;


    public override void ActivateSheet()
    {
        base.ActivateSheet();

        _vehicle = _data.GetVehicle(_local.VehicleID);


        for (int i = 0; i < UpgradeMods.Length; ++i)
        {
            GameObject go    = UpgradeMods[i];
            Tag        t     = go.GetComponent<Tag>();
            var        upg   = _vehicle.Upgrades[i];
            // The Tag carries the upgrade and its slot index, so handlers can get them back from
            // the clicked object without searching.
            t.ObjectValue    = upg;
            t.IntValue       = i;

            UpdateButtonSprite(go, upg);
        }

        // Turning on the first toggle fires OnUpgradeModSelected only when it was off, so the
        // first upgrade of this vehicle fills _current and the price panel here as well.
        UpgradeMods[0].GetComponent<UIToggle>().value = true;
        _current = _vehicle.Upgrades[0];
        UpdateBuySellInfo(_current);
        Upgrade.Set(_current, _vehicle);
    }


    /// <summary>
    /// Picks the icon. An owned upgrade shows its sprite tinted by slot. An unowned upgrade whose
    /// prerequisite is also unowned shows a padlock. Anything else shows its own sprite in white.
    /// </summary>
    void            UpdateButtonSprite(GameObject go, UpgradeProperties p)
    {
        WidgetHelper w = go.GetComponent<WidgetHelper>();
        UISprite sprite = w.Widgets[0] as UISprite;

        if (p.Owned)
        {
            sprite.spriteName = p.SpriteName;
            sprite.color = GetOwnedColor(go.GetComponent<Tag>());

        }
        else if (p.DependsOn != null)
        {
            if (p.DependsOn.Owned)
            {
                sprite.spriteName = p.SpriteName;
                sprite.color = Color.white;
            }
            else
            {
                sprite.spriteName = "Padlock";
                sprite.color = Color.white;
            }
        }
        else
        {
            sprite.spriteName = p.SpriteName;
            sprite.color = Color.white;
        }
    }


    Color GetOwnedColor(Tag t)
    {
         // Slot 0 returns OwnedEcuColor, slots 1 to 3 return OwnedPwrColor, and slot 4 and later
         // return OwnedEcoColor. For example, slot 2 gives OwnedPwrColor.
         if (t.IntValue == 0)
            return OwnedEcuColor;
        if (t.IntValue < 4)
            return OwnedPwrColor;

        return OwnedEcoColor;
    }


    void    UpdateUpgradeButtons()
    {
        foreach (var o in UpgradeMods)
        {
            var t = o.GetComponent<Tag>();
            var r = t.ObjectValue as UpgradeProperties;

             UpdateButtonSprite(o, r); 
        }
    }


    public void     OnUpgradeModSelected()
    {
        UIToggle        tog = UIToggle.current;

        // Toggles in a group also fire when they switch off, so only the toggle being switched on
        // updates _current.
        if (tog.value == true)
        {
            Tag             t = tog.GetComponent<Tag>();

            _current = t.ObjectValue as UpgradeProperties;

            UpdateBuySellInfo(_current);
            Upgrade.Set(_current, _vehicle);
        }
    }


    public override void DeactivateSheet()
    {
        base.DeactivateSheet();

        if (_data)
            _local.Save(_data);
    }


    void            UpdateBuySellInfo(UpgradeProperties p)
    {
        // The upgrade counts as locked when the player can't afford it or its price is negative.
        // For example, price 500 with funds 300 is locked, and the label shows the 200 still
        // needed.
        bool            locked = p.Price > _local.Funds || p.Price < 0;
        WidgetHelper    w = Locked.GetComponent<WidgetHelper>();
        UILabel         l = BuySellBtn.GetComponentInChildren<UILabel>();

        if (p.Owned)
        {
            l.text = "拥有"; 
            l.color = DefaultColor;
            ItemPrice.text = string.Empty;
        }
        else
        {
            l.text = "买";
            l.color = Color.green;

            // A price of zero or less shows no price text.
            if (p.Price > 0)
                ItemPrice.text = "$" + p.Price.ToString();
            else
                ItemPrice.text = string.Empty;

            if (p.Price > _local.Funds)
            {
                (w.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " 需要";
            }
            else if (p.Price < 0)
            {
                if (string.IsNullOrEmpty(p.IAPId) == false)
                {
                    Product product = IAPManager.Instance.GetProduct(p.IAPId);
                    (w.Widgets[0] as UILabel).text = product.metadata.localizedDescription;
                }
                else
                    (w.Widgets[0] as UILabel).text = string.Empty;
            }
            else
            {
                (w.Widgets[0] as UILabel).text = string.Empty;
            }
        }

        // The store button depends only on having a store id and not being owned, whatever the
        // funds.
        BuyIAP.SetActive(!string.IsNullOrEmpty(p.IAPId) && !p.Owned);

        Locked.SetActive(locked && !p.Owned);
        // The button can be used only for an affordable, unowned upgrade. UpdateColor(true)
        // applies the new tint at once.
        BuySellBtn.isEnabled = !p.Owned && !locked;
        BuySellBtn.UpdateColor(true);

        Upgrade.Set(p, _vehicle);
    }


    public void     OnBuySellButton()
    {
        // The button is disabled before sending, so repeated taps can't post the same purchase
        // twice. Its state is worked out again when the callback calls UpdateBuySellInfo.
        BuySellBtn.isEnabled = false;

        Dictionary<string, object>      args = new Dictionary<string, object>();

        args.Add("itemid", _current.ID);
        args.Add("id", _local.ActiveProfile.ID);
        _api.SendRequest("/buyitem/", args, BuyItemCallback, null);
    }

    void    BuyItemCallback(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            // The funds are taken from the server's reply rather than subtracted locally.
            _local.Funds    = SSTools.GetDictInt("funds", r.Dict);
            int     id      = SSTools.GetDictInt("itemid", r.Dict);
            var     upg     = _vehicle.GetUpgrade(id);

            upg.Owned = true;

            // The panel is refreshed only if the player is still viewing the bought upgrade, since
            // they may have switched slots while the request was in flight.
            if (_current == upg)
            {
                _local.Save(_data);
                UpdateBuySellInfo(_current);
            }

            _manager.Notification.Add("You bought '" + upg.Name + "'", true);
            UpdateFunds();

            UpdateUpgradeButtons();

            // Owned items are counted across both upgrades and life support. With 6 upgrades and 2
            // life-support items, 8 owned items reports the "max" achievement.
            int upg_count = 0;

            foreach (var u in _vehicle.Upgrades)
            {
                if (u.Owned)
                    ++upg_count;
            }

            foreach (var u in _vehicle.LifeSupportArray)
            {
                if (u.Owned)
                    ++upg_count;
            }

            if (upg_count == (_vehicle.Upgrades.Length + _vehicle.LifeSupportArray.Length))
            {
                AchievementManager.Instance.Report("max", true);
            }

        }
        else
        {
            if (r.Error == "errNoFunds")
                _manager.Notification.Add("Not enough funds!", false);
            else
            {
                _manager.Notification.Add("Transaction failed, please try again later!", false);
            }
            // After a failed purchase, this restores the button and labels that were disabled when
            // the request was sent.
            UpdateBuySellInfo(_current);
        }
    }


    void    SellItemCallback(APIResponse r)
    {
        if (r.IsResponseSuccess())
        {
            _local.Funds    = SSTools.GetDictInt("funds", r.Dict);
            int     id      = SSTools.GetDictInt("itemid", r.Dict);
            var     upg     = _vehicle.GetUpgrade(id);

            upg.Owned = false;

            if (_current == upg)
                UpdateBuySellInfo(_current);

            _local.Save(_data);

            _manager.Notification.Add("You sell your '" + upg.Name + "'", true);
            UpdateFunds();
        }
        else
        {
            if (r.Error == "errNoItem")
                _manager.Notification.Add("You don't own this vehicle!", false);
            else
            {
                _manager.Notification.Add("Transaction failed, please try again later!", false);
            }
        }
    }


    public void OnBuyIAP()
    {
        DoBuyIAP(_current.IAPId);
    }


    public override void OnBuyIAPCompleted(APIResponse r)
    {
        base.OnBuyIAPCompleted(r);

        UpdateBuySellInfo(_current);
    }


    /// <summary>
    /// Offers the current upgrade's store id when it has one, and otherwise falls back to the base
    /// sheet's item.
    /// </summary>
    protected override string GetActiveIAPItem()
    {
        if (_current != null)
        {
            if (string.IsNullOrEmpty(_current.IAPId) == false)
                return _current.IAPId;
        }

        return base.GetActiveIAPItem();
    }
}
