/*
 * Drives a toll or ferry dialog that offers paying money, a free ad ticket, or cancelling. Show
 * stores the gate and three callbacks, fills the labels and fades the panel in. Hide fades it out
 * and deactivates it when the tween ends. It also sets _done, so further clicks do nothing until
 * the next Show.
 */
using UnityEngine;

using static SSTools;
using MFAds;

public class TollUI : MonoBehaviour {

	public UILabel PayLbl;
	public UILabel AdLbl;
	public UILabel DescLbl;

	bool _done = false;
	IWTollGate _tg;
	SSTools.Callback _onBuyCallback;
	SSTools.Callback _onAdsCallback;
	SSTools.Callback _onCancelCallback;
	public void OnBuyMoney(){
		if (!_done) {
			if (_onBuyCallback != null) {
				_onBuyCallback ();
			}
			Hide ();
		}
	}

	public void OnBuyAds(){

		Debug.LogError ("这里加激励");
		// This assigns a delegate rather than running one. The ad callback and Hide happen only
		// when ShowVideo is later invoked.
		MFADManager.ShowVideo =() => {
			if (!_done) {
				if (_onAdsCallback != null) {
					_onAdsCallback ();
				}
				Hide ();
			}

		};

	}

	void Hide(){
		var ta = GetComponent<TweenAlpha> ();
		ta.SetOnFinished (()=>{
			gameObject.SetActive (false);
		});
		ta.PlayReverse ();
		_done = true;
		UIHelper.Instance.RemoveAll (transform);
	}

	public void OnBuyCancel(){
		if (!_done) {
			// Cancel hides before invoking its callback, so _done is already true when the
			// callback runs.
			Hide ();
			if (_onCancelCallback != null) {
				_onCancelCallback ();
			}
		}
	}

	public void Show(int adValue , IWTollGate tg,bool ads ,
					SSTools.Callback buyMoneyCallback,SSTools.Callback buyAdsCallback,SSTools.Callback cancelCallback){
		_done = false;

		_tg = tg;
		_onBuyCallback = buyMoneyCallback;
		_onAdsCallback = buyAdsCallback;
		_onCancelCallback = cancelCallback;

		gameObject.SetActive (true);
		AdLbl.text = ads ? "Free ticket!" : "Free ticket not available!";
		// The price is rounded, so adValue 3 with PriceInAdValue 1.4 gives 4.2, shown as "Pay $4".
		PayLbl.text = "Pay $" + Mathf.RoundToInt((adValue*tg.PriceInAdValue)).ToString();
		if (tg.Ferry) {
			DescLbl.text = "To continue on ferry you have to pay ticket fee!";
		} else {
			DescLbl.text = "To continue on highway you have to pay toll fee!";
		}

		AdLbl.GetComponentInParent<UIButton>().isEnabled = ads;

		var ta = GetComponent<TweenAlpha> ();
		// This drops the deactivate handler left by Hide; otherwise the end of the fade-in would
		// disable the panel.
		ta.onFinished.Clear ();
		ta.value = 0;
		ta.PlayForward ();
		UIHelper.Instance.AddAll (transform);
	}
}
