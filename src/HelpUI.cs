/*
 * Fade-in dialog that offers paid or ad-funded help and reports the player's choice through the
 * callbacks given to Show. The _done flag lets only the first of buy, ad or cancel act until the
 * next Show.
 */
using UnityEngine;


public class HelpUI : MonoBehaviour
{
    public UILabel PayLbl;
    public UILabel AdLbl;

	private bool _done = false;
    private SSTools.Callback _onBuyCallback;
    private SSTools.Callback _onAdsCallback;
    private SSTools.Callback _onCancelCallback;

    public void OnBuyMoney()
    {
		if (!_done) {
			if (_onBuyCallback != null) {
				_onBuyCallback ();
			}
			Hide ();
		}
	}
	public void OnBuyAds()
	{
		Debug.LogError ("这里加激励");
		// Only registers a handler on MFADManager.ShowVideo. The ad callback and Hide run when
		// that delegate is invoked, and are skipped if another choice has already closed the
		// dialog.
		MFADManager.ShowVideo = () =>
		{
			if (!_done) {
				if (_onAdsCallback != null) {
					_onAdsCallback ();
				}

				Hide ();
			}
		};

    }

	private void Hide()
	{
		_done = true;

		TweenAlpha tween = this.GetComponent <TweenAlpha>();
		// The object is deactivated only after the fade-out finishes.
		tween.SetOnFinished( () => { gameObject.SetActive(false); } );
		tween.PlayReverse();

		UIHelper.Instance.RemoveAll(transform);

	}

	public void OnBuyCancel()
	{
		if (!_done) {
			Hide ();

			if (_onCancelCallback != null) {
				_onCancelCallback ();
			}
		}
	}

    public void Show(int adValue, bool ads, SSTools.Callback buyMoneyCallback,SSTools.Callback buyAdsCallback, SSTools.Callback cancelCallback)
    {
		_done = false;
		_onBuyCallback = buyMoneyCallback;
		_onAdsCallback = buyAdsCallback;
		_onCancelCallback = cancelCallback;

        gameObject.SetActive(true);

        AdLbl.text = !ads ? "Free help not available!" : "Free Help!";
        PayLbl.text = "Pay $" + adValue;

        AdLbl.GetComponentInParent<UIButton>().isEnabled = ads;

        TweenAlpha tween = this.GetComponent<TweenAlpha>();
        // Clears the deactivate handler added by an earlier Hide; without this, the end of the
        // fade-in would hide the dialog again.
        tween.onFinished.Clear();
        tween.value = 0;
        tween.PlayForward();

     	UIHelper.Instance.AddAll(transform);
    }
}
