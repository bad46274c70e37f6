using UnityEngine;

/// <summary>
/// Reward screen after a patient was delivered: money earned, life-support bonus, new items, booster
/// and the next patient. A video can add the ad value once; Ok hands the whole amount back.
/// </summary>
public class RewardUI : MonoBehaviour
{
	public UILabel FundsLbl;
	public UILabel BonusLbl;
	public UILabel ChestsLbl;
	public UILabel BoosterLbl;
	public UILabel NextLbl;
	public UILabel AdLbl;

	private static readonly string[] Categories = { string.Empty, "Simple", "Normal", "Difficult" };

	private bool _done;
	private int _funds;
	private int _adReward;
	private bool _boosted;
	private SSTools.CallbackArg _okCallback;
	private SSTools.Callback _bonusCallback;

	/// <summary>
	/// The caller adds the argument to the local funds, so it holds the delivery money plus the
	/// video money the server has confirmed.
	/// </summary>
	public void OnOk()
	{
		if (!_done)
		{
			if (_okCallback != null)
				_okCallback(_funds + _adReward);

			Hide();
		}
	}

	public void OnBonus()
	{
		if (!_done && _bonusCallback != null)
			_bonusCallback();
	}

	private void Hide()
	{
		_done = true;

		TweenAlpha tween = GetComponent<TweenAlpha>();
		tween.SetOnFinished(() => { gameObject.SetActive(false); });
		tween.PlayReverse();

		UIHelper.Instance.RemoveAll(transform);
	}

	/// <summary>
	/// funds is the change of the server's balance for this delivery, bonus the part of it paid
	/// for life support left, booster the end of the running booster (seconds on the SSTools clock)
	/// and nbooster the minutes of a booster just won.
	/// </summary>
	public void Show(int adValue, bool ads, int funds, int chests, int bonus, int booster, int nbooster, PatientObjectData nextPod,
		SSTools.CallbackArg okCallback, SSTools.Callback bonusCallback)
	{
		_done = false;
		_funds = funds;
		_adReward = 0;
		// Same rule as the server: with a booster the video pays double.
		_boosted = booster > 0 || nbooster > 0;
		_okCallback = okCallback;
		_bonusCallback = bonusCallback;

		FundsLbl.text = "$" + funds.ToString();
		BonusLbl.text = "$" + bonus.ToString();
		ChestsLbl.text = chests > 0 ? chests.ToString() + " new items available!" : string.Empty;

		int boosterMinutes = (booster - SSTools.Seconds()) / 60;

		if (nbooster > 0)
			BoosterLbl.text = "Booster x2 for " + nbooster.ToString() + " min!";
		else if (boosterMinutes > 0)
			BoosterLbl.text = "Booster x2, " + boosterMinutes.ToString() + " min left";
		else
			BoosterLbl.text = string.Empty;

		if (nextPod != null)
			NextLbl.text = "Next patient: " + Categories[nextPod.Category] + ", " + nextPod.LastGPSDistance.ToString() + "km";
		else
			NextLbl.text = string.Empty;

		// Active first: the button is found only on an active object.
		gameObject.SetActive(true);

		AdLbl.text = ads ? "Watch video for $" + adValue.ToString() + " more!" : "Bonus video not available!";
		AdLbl.GetComponentInParent<UIButton>().isEnabled = ads;

		TweenAlpha tween = GetComponent<TweenAlpha>();
		// Drops a pending deactivate from an earlier Hide.
		tween.onFinished.Clear();
		tween.value = 0;
		tween.PlayForward();

		UIHelper.Instance.AddAll(transform);
	}

	/// <summary>
	/// Called once the video was watched: first while the server is asked (completed false), then
	/// when it has paid (completed true). adValue is the base value; the booster doubles it.
	/// </summary>
	public void UpdateAdStatus(bool ads, int adValue, bool completed)
	{
		// One video per reward.
		AdLbl.GetComponentInParent<UIButton>().isEnabled = false;

		if (!ads)
		{
			AdLbl.text = "Bonus video not available!";
		}
		else if (!completed)
		{
			AdLbl.text = "Please wait...";
		}
		else
		{
			_adReward = _boosted ? adValue * 2 : adValue;
			AdLbl.text = "+$" + _adReward.ToString();
			FundsLbl.text = "$" + (_funds + _adReward).ToString();
		}
	}
}
