/*
 * Drives a fuel-purchase dialog. Show stores the tank state and callbacks, resets the slider to
 * the current fill and fades the panel in. Slider moves update the litre and price labels. The
 * money button or the two-step ad flow reports the purchase through a callback, and Hide fades the
 * panel out. The _done flag makes the first purchase or cancel the only one acted on until Show is
 * called again.
 */
using System;
using static SSTools;
using UnityEngine;

public class BuyFuelUI : MonoBehaviour
{
    public UILabel Liters;
    public UILabel Price;
    public UISlider Tank;
    public UILabel PayAdsLbl;

    private float _tankCapacity;
    private float _currentAmount;
    private float _fuelPrice = 1.012f;

    private int _adValue;
    private bool _adValuesActive;

    /// <summary>
    /// Set by Hide and cleared only by Show, so later button presses or a late ad callback do
    /// nothing.
    /// </summary>
    private bool _done;

    private CallbackArg _onBuyCallback;
    private CallbackArg _onAdsCallback;
    private Callback _onCancelCallback;

    public void OnBuyMoney()
    {
        if (_done)
            return;

        // Converts the slider position to thousandths of a litre above the current fill. For
        // example, capacity 50, current 20 and slider 0.8 give (40 - 20) * 1000 = 20000.
        int toBuy = Mathf.RoundToInt((Tank.value * _tankCapacity - _currentAmount) * 1000);

        if (toBuy == 0)
            return;
        
        _onBuyCallback?.Invoke(toBuy);
        
        Hide();
    }


    private void OnBuyAds()
    {
        Debug.Log("这里加激励");
        // Only stores the delegate; the purchase runs when MFADManager invokes it, and it re-reads
        // the slider at that time.
        MFADManager.ShowVideo = new Action(() =>
        {
            if (_done)
                return;

            int toBuy = Mathf.RoundToInt((Tank.value * _tankCapacity - _currentAmount) * 1000);

            if (toBuy == 0)
                return;
        
            _onAdsCallback?.Invoke(toBuy);
        
            Hide();
        });
    }

    public void SetAdsValues()
    {
        // The first press previews the ad-funded fill and sets this flag. A second press with no
        // slider move in between starts the ad purchase.
        if (_adValuesActive)
        {
            OnBuyAds();
            return;
        }

        // Litres the ad value buys; for example, 10 / 2.0 gives 5 litres on top of the current
        // amount.
        var newLiters = _adValue / _fuelPrice;

        var toFill = _currentAmount + newLiters;

        // Setting the slider here may fire OnFuelAmountChanged, which clears _adValuesActive; the
        // flag is set only after this.
        Tank.value = toFill / _tankCapacity;

        Liters.text = Math.Round(_tankCapacity * Tank.value - _currentAmount, 2).ToString();
        Price.text = "$" + Math.Round((_tankCapacity * Tank.value - _currentAmount) * _fuelPrice, 2);

        _adValuesActive = true;

        PayAdsLbl.text = "Watch Ad & Add Fuel";
    }
   
    private void Hide()
    {
        var tween = GetComponent<TweenAlpha>();
        
        // Deactivates the panel only after the reverse fade finishes.
        tween.SetOnFinished(() => gameObject.SetActive(false));
        tween.PlayReverse();

        UIHelper.Instance.RemoveAll(transform);
        
        _done = true;
    }

    public void OnBuyCancel()
    {
        if (_done) return;
   
        Hide();
        
        // Hide runs first, so _done is already true when the cancel callback executes.
        _onCancelCallback?.Invoke();
    }

    public void Show(float tankCapacity, float currentAmount, float fuelPrice, int adValue, bool ads, CallbackArg buyMoneyCallback, CallbackArg buyAdsCallback,
        Callback cancelCallback)
    {
        _done = false;

        _tankCapacity = tankCapacity;
        _currentAmount = currentAmount;
        _fuelPrice = fuelPrice;
        _adValue = adValue;
        
        _onBuyCallback = buyMoneyCallback;
        _onAdsCallback = buyAdsCallback;
        _onCancelCallback = cancelCallback;

        _adValuesActive = false;
        
        Tank.value = currentAmount / tankCapacity;

        Liters.text = "0.00";
        Price.text = "$0.00";
        
        gameObject.SetActive(true);

        PayAdsLbl.text = !ads ? "Free fuel not available!" : "Free Fuel!";

        PayAdsLbl.GetComponentInParent<UIButton>().isEnabled = ads;

        var tween = GetComponent<TweenAlpha>();
        
        // Clears the deactivate handler from an earlier Hide, so the fade-in does not switch the
        // panel off.
        tween.onFinished.Clear();
        
        tween.value = 0;
        tween.PlayForward();
        
        UIHelper.Instance.AddAll(transform);
    }

    public void OnFuelAmountChanged()
    {
        var value = UIProgressBar.current.value * _tankCapacity;
        var litersToBuy = value - _currentAmount;

        if (_adValuesActive)
        {
            _adValuesActive = false;
            
            PayAdsLbl.text = "Ad";
        }
        
        // Dragging below the existing fuel snaps the slider back to the current level, so the
        // amount to buy never goes negative.
        if (value < _currentAmount)
        {
            // return back
            UIProgressBar.current.value = _currentAmount / _tankCapacity;
            return;
        }
        
        Liters.text = Math.Round(litersToBuy, 2).ToString();
        Price.text = "$" + Math.Round(litersToBuy * _fuelPrice, 2);
    }
}
