using UnityEngine;

/// <summary>
/// Prompt asking the player to rate the game for a reward. Ok lets the caller send `/rate/`; each
/// Show takes one answer.
/// </summary>
public class RateUI : MonoBehaviour
{
	public UILabel Description;

	private bool _done;
	private SSTools.Callback _okCallback;
	private SSTools.Callback _cancelCallback;

	private void Hide()
	{
		_done = true;

		TweenAlpha tween = GetComponent<TweenAlpha>();
		tween.SetOnFinished(() => { gameObject.SetActive(false); });
		tween.PlayReverse();
	}

	public void OnOk()
	{
		if (!_done)
		{
			if (_okCallback != null)
				_okCallback();

			Hide();
		}
	}

	public void OnCancel()
	{
		if (!_done)
		{
			if (_cancelCallback != null)
				_cancelCallback();

			Hide();
		}
	}

	/// <summary>
	/// The server pays five times the ad value for a rating.
	/// </summary>
	public void Show(int adValue, SSTools.Callback okCallback, SSTools.Callback cancelCallback)
	{
		_done = false;
		_okCallback = okCallback;
		_cancelCallback = cancelCallback;

		Description.text = "Enjoying the game? Rate it and get [FFFF00]$" + (adValue * 5).ToString() + "[-] in game funds!";

		gameObject.SetActive(true);

		TweenAlpha tween = GetComponent<TweenAlpha>();
		// Drops a pending deactivate from an earlier Hide.
		tween.onFinished.Clear();
		tween.value = 0f;
		tween.PlayForward();
	}
}
