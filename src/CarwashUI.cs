using UnityEngine;

/// <summary>
/// Car wash dialog: pay the wash, or watch a video for a free wash, or leave. Each Show takes one
/// answer.
/// </summary>
public class CarwashUI : MonoBehaviour
{
	public UILabel PayLbl;
	public UILabel AdLbl;

	private bool _done = false;
	private SSTools.Callback _onBuyCallback;
	private SSTools.Callback _onAdsCallback;
	private SSTools.Callback _onCancelCallback;

	public void OnBuyMoney()
	{
		if (!_done)
		{
			if (_onBuyCallback != null)
				_onBuyCallback();

			Hide();
		}
	}

	public void OnBuyAds()
	{
		// The free wash is granted only when the video completes while the dialog is still open.
		MFADManager.ShowVideo = () =>
		{
			if (!_done)
			{
				if (_onAdsCallback != null)
					_onAdsCallback();

				Hide();
			}
		};
	}

	public void OnBuyCancel()
	{
		if (!_done)
		{
			Hide();

			if (_onCancelCallback != null)
				_onCancelCallback();
		}
	}

	private void Hide()
	{
		_done = true;

		TweenAlpha tween = GetComponent<TweenAlpha>();
		tween.SetOnFinished(() => { gameObject.SetActive(false); });
		tween.PlayReverse();

		UIHelper.Instance.RemoveAll(transform);
	}

	public void Show(int adValue, bool ads, SSTools.Callback buyMoneyCallback, SSTools.Callback buyAdsCallback, SSTools.Callback cancelCallback)
	{
		_done = false;
		_onBuyCallback = buyMoneyCallback;
		_onAdsCallback = buyAdsCallback;
		_onCancelCallback = cancelCallback;

		gameObject.SetActive(true);

		AdLbl.text = ads ? "Free wash!" : "Free wash not available!";
		PayLbl.text = "Pay $" + adValue;

		AdLbl.GetComponentInParent<UIButton>().isEnabled = ads;

		TweenAlpha tween = GetComponent<TweenAlpha>();
		// Drops a pending deactivate from an earlier Hide.
		tween.onFinished.Clear();
		tween.value = 0;
		tween.PlayForward();

		UIHelper.Instance.AddAll(transform);
	}
}
