/*
 * Menu sheet where the player picks and buys depot upgrades. ActivateSheet links each toggle
 * button to its DepotProperties through a Tag and selects the first one. Selecting a toggle sets
 * _current and refreshes the price and buy-button state. Buying sends a request to the server, and
 * the callback updates funds, ownership, depot visuals and button sprites.
 */
using UnityEngine;
using System.Collections.Generic;


public class DepotSheet : SSMenuSheet {
    public DepotConfigurator DepConf;

    public GameObject[] DepotMods;

    public UIButton BuySellBtn;
    public UILabel ItemPrice;
    public Color DefaultColor;
    public Color OwnedColor;

    public UIButton BurnerBtn;

    private DepotProperties _current;

    public override void ActivateSheet() {
        base.ActivateSheet();
        foreach (GameObject o in DepotMods) {
            Tag t = o.GetComponent<Tag>();
            // The tag's integer picks the mod, which is then stored back on the tag for later
            // lookups.
            DepotProperties depotProperties = _data.GetDepotMod(t.IntValue);
            t.ObjectValue = depotProperties;
            UpdateButtonSprite(o, depotProperties);
        }
        // Turning on the first toggle fires its selection handler, so _current and the price panel
        // get filled in.
        DepotMods[0].GetComponent<UIToggle>().value = true;
        DepConf.SetSoundVolume(_local.SoundFxVolume);
    }

    private void UpdateButtonSprite(GameObject go, DepotProperties p) {
        UISprite sprite = go.GetComponent<WidgetHelper>().Widgets[0] as UISprite;
        // Owned mods use OwnedColor. A mod whose dependency is not yet owned shows a padlock. All
        // others show their own sprite in white.
        if (p.Owned) {
            sprite.spriteName = p.SpriteName;
            sprite.color = OwnedColor;
        } else if (p.DependsOn != null) {
            if (p.DependsOn.Owned) {
                sprite.spriteName = p.SpriteName;
                sprite.color = Color.white;
            } else {
                sprite.spriteName = "Padlock";
                sprite.color = Color.white;
            }
        } else {
            sprite.spriteName = p.SpriteName;
            sprite.color = Color.white;
        }
    }

    private void UpdateUpgradeButtons() {
        foreach (GameObject o in DepotMods) {
            Tag t = o.GetComponent<Tag>();
            UpdateButtonSprite(o, t.ObjectValue as DepotProperties);
        }
    }

    public void OnDepotModSelected() {
        UIToggle btn = UIToggle.current;
        // The toggle event also fires on deselection, and only the newly selected toggle is
        // handled.
        if (btn.value) {
            Tag t = btn.GetComponent<Tag>();
            this._current = t.ObjectValue as DepotProperties;
            UpdateBuySellInfo(_current);
        }
    }

    private void UpdateBuySellInfo(DepotProperties p) {
        bool dependsOn = (p.DependsOn != null && !p.DependsOn.Owned);
        // A mod is locked when it costs more than the funds, has a negative price, or depends on
        // an unowned mod.
        bool locked = ((p.Price > _local.Funds || p.Price < 0) || dependsOn);
        UILabel label = BuySellBtn.GetComponentInChildren<UILabel>();
        if (p.Owned) {
            label.text = "拥有";
            label.color = DefaultColor;
            ItemPrice.text = string.Empty;
        } else {
            label.text = "买";
            label.color = Color.green;
            if (p.Price > 0)
                ItemPrice.text = "$" + p.Price.ToString();
            else
                ItemPrice.text = string.Empty;
            
            WidgetHelper helper = Locked.GetComponent<WidgetHelper>();
            // Shows the shortfall: a price of 500 with 320 in funds shows "$180" followed by the
            // label text.
            if (p.Price > _local.Funds) {
                (helper.Widgets[0] as UILabel).text = "$" + (p.Price - _local.Funds).ToString() + " 需要";
            } else if (p.Price < 0) {
                // For a negative price, the store product's localized description is shown when an
                // IAP id exists.
                if (!string.IsNullOrEmpty(p.IAPId)) {
                    UnityEngine.Purchasing.Product product = IAPManager.Instance.GetProduct(p.IAPId);
                    (helper.Widgets[0] as UILabel).text = product.metadata.localizedDescription;
                } else {
                    (helper.Widgets[0] as UILabel).text = string.Empty;
                }
            } else {
                (helper.Widgets[0] as UILabel).text = string.Empty;
            }
        }
        BuyIAP.SetActive((!string.IsNullOrEmpty(p.IAPId) && !p.Owned));
        Locked.SetActive(locked && !p.Owned);
        // Buying is possible only when the mod is not owned and not locked.
        BuySellBtn.isEnabled = !p.Owned && !locked;
        BuySellBtn.UpdateColor(true);
    }

    public void OnBuySellButton() {
        // Disabled at once so the button can't send a second request while this one is pending.
        BuySellBtn.isEnabled = false;
        Dictionary<string, object> data = new Dictionary<string, object>();
        data.Add("itemid", this._current.ID);
        data.Add("id", _local.ActiveProfile.ID);
        _api.SendRequest("/buyitem/", data, BuyItemCallback, null);
    }

    private void BuyItemCallback(APIResponse r) {
        if (r.IsResponseSuccess() == true) {
            // Funds come from the server response and replace the local value.
            _local.Funds = SSTools.GetDictInt("funds", r.Dict);
            int itemid = SSTools.GetDictInt("itemid", r.Dict);
            DepotProperties dp = _data.GetDepotMod(itemid);
            if (dp)
                dp.Owned = true;

            // The depot visuals, saved data and buttons are refreshed only if the bought mod is
            // still the one selected.
            if (dp == _current) {
                DepConf.SetProperties(_data.DepotMods);
                this._local.Save(_data);
                UpdateBuySellInfo(dp);
                UpdateUpgradeButtons();
            }

            _manager.Notification.Add("You bought '" + dp.Name + "'", true);
            UpdateFunds();
        } else {
            // "errNoFunds" gets its own message. Every other error gets a generic retry message.
            if (r.Error == "errNoFunds")
                _manager.Notification.Add("Not enough funds!", false);
            else
                _manager.Notification.Add("Transaction failed, please try again later!", false);
        }
    }

    private void SellItemCallback(APIResponse r) {
    }
}
