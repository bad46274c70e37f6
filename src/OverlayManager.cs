using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Full-screen black overlay of the world scene. It covers the screen (fade out), uncovers it (fade
/// in), or does both around work that must not be seen (cycle). A request made while another is
/// playing waits for it to end.
/// </summary>
public class OverlayManager : MonoBehaviour
{
	public TweenAlpha Overlay;
	public UILabel Text;
	public float FadeTime = 0.5f;

	private static OverlayManager _instance;

	public static OverlayManager Instance
	{
		get { return _instance; }
	}

	private bool _busy;
	private SSTools.Callback _onFaded;
	private List<SSTools.Callback> _pending = new List<SSTools.Callback>();

	void Awake()
	{
		_instance = this;

		// Alpha 0 is uncovered, 1 covered.
		Overlay.from = 0f;
		Overlay.to = 1f;
		Overlay.onFinished.Add(new EventDelegate(OnFaded));
	}

	void OnDestroy()
	{
		if (_instance == this)
			_instance = null;
	}

	/// <summary>
	/// Covers the screen at once, as the world scene starts while it is still loading.
	/// </summary>
	public void SetBlack()
	{
		Overlay.gameObject.SetActive(true);
		Overlay.enabled = false;
		Overlay.tweenFactor = 1f;
		Overlay.value = 1f;
	}

	public void SetText(string text)
	{
		Text.text = text;
	}

	public bool IsPlaying()
	{
		return _busy;
	}

	public void DoFadeIn(SSTools.Callback onFinished)
	{
		Request(() => { Fade(false, () => { Finish(onFinished); }); });
	}

	public void DoFadeOut(SSTools.Callback onFinished)
	{
		Request(() => { Fade(true, () => { Finish(onFinished); }); });
	}

	/// <summary>
	/// Covers the screen, runs covered, uncovers it, then runs after. Requests made inside covered
	/// wait until the cycle ends.
	/// </summary>
	public void DoCycle(SSTools.Callback covered, SSTools.Callback after = null)
	{
		Request(() =>
		{
			Fade(true, () =>
			{
				if (covered != null)
					covered();

				Fade(false, () => { Finish(after); });
			});
		});
	}

	private void Request(SSTools.Callback start)
	{
		if (_busy)
		{
			_pending.Add(start);
			return;
		}

		_busy = true;
		start();
	}

	private void Fade(bool cover, SSTools.Callback onFaded)
	{
		_onFaded = onFaded;

		Overlay.gameObject.SetActive(true);
		Overlay.duration = FadeTime;

		if (cover)
		{
			Overlay.tweenFactor = 0f;
			Overlay.PlayForward();
		}
		else
		{
			Overlay.tweenFactor = 1f;
			Overlay.PlayReverse();
		}
	}

	private void OnFaded()
	{
		SSTools.Callback onFaded = _onFaded;
		_onFaded = null;

		if (onFaded != null)
			onFaded();
	}

	/// <summary>
	/// Ends the request on show and starts the next waiting one, unless the callback made a new
	/// request itself.
	/// </summary>
	private void Finish(SSTools.Callback onFinished)
	{
		_busy = false;

		if (onFinished != null)
			onFinished();

		if (!_busy && _pending.Count > 0)
		{
			SSTools.Callback next = _pending[0];
			_pending.RemoveAt(0);

			_busy = true;
			next();
		}
	}
}
