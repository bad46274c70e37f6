/*
 * Shows a fading dialog that offers purchasable fund packs and a free ad reward, then reports the
 * player's choice through the callbacks passed to Show. Show resets state, fills the labels from
 * the product catalog and fades the panel in. Each handler fires at most one callback per Show,
 * and Hide fades the panel out and deactivates it when the tween finishes.
 */
using UnityEngine;
using static SSTools;

public class AddFundsUI : MonoBehaviour
{
    public GameObject[] BuyFundsBtn;
    public UILabel AdsLbl;

    private int _adValue;
    /// <summary>
    /// Set by Hide and cleared by Show, so a second press during the fade-out cannot fire another
    /// callback.
    /// </summary>
    private bool _done;

    // Callbacks
    private CallbackArg _onBuyCallback;
    private Callback _onAdsCallback;
    private Callback _onCancelCallback;

    void Hide()
    {
        var tween = gameObject.GetComponent<TweenAlpha>();
        // This deactivate handler stays on the tween until Show clears it before fading in;
        // otherwise the finished fade-in would switch the panel off.
        tween.SetOnFinished(() => gameObject.SetActive(false));
        tween.PlayReverse();
        _done = true;
    }

    public void OnBuyCancel()
    {
        if (_done)
            return;

        Hide();

        if (_onCancelCallback != null)
            _onCancelCallback();
    }

    public void BuyFunds()
    {
        if (_done)
            return;

        if (_onBuyCallback != null)
            _onBuyCallback(UIButton.current.name);

        Hide();
    }

    public void BuyAds()
    {
        if (_done)
            return;

        if (_onAdsCallback != null)
            _onAdsCallback();

        Hide();
    }

    public void Show(int adValue, bool ads, CallbackArg buyFundsCallback, Callback buyAdsCallback, Callback cancelCallback)
    {
        _done = false;
        _adValue = adValue;

        // Set callbacks
        _onBuyCallback = buyFundsCallback;
        _onAdsCallback = buyAdsCallback;
        _onCancelCallback = cancelCallback;

        // Start fading
        gameObject.SetActive(true);

        // Show ads state
        if (ads && adValue > 0)
            AdsLbl.text = "Get Free $" + adValue + "!";
        else
            AdsLbl.text = "Sorry, free funds not available!";

        // Enabled only when the label offers free funds.
        AdsLbl.GetComponentInParent<UIButton>().isEnabled = ads && adValue > 0;

        // Get valid funds amounts
        foreach (var btn in BuyFundsBtn)
        {
            var text = btn.GetComponentInChildren<UILabel>();
            var product = IAPManager.Instance.GetProduct(btn.name);

            // A button with no matching product keeps whatever label it already had.
            if (product == null)
                continue;

            if (Globals.BillerReady)
            {
                var amount = product.metadata.localizedPriceString;
                text.text = "Buy " + product.metadata.localizedTitle + " (" + amount + ")";
            }
            else
            {
                text.text = "Buy " + product.metadata.localizedTitle + " (???)";
            }
        }

        // Start fading
        var tweenAlpha = gameObject.GetComponent<TweenAlpha>();
        tweenAlpha.onFinished.Clear();
        tweenAlpha.value = 0.0f;
        tweenAlpha.PlayForward();
    }
}
