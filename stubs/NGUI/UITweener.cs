// Stand-in for the NGUI UI library (UITweener): moves a value from its start to its end over time, driven by Update, then runs onFinished.
using System.Collections.Generic;
using UnityEngine;

public abstract class UITweener : MonoBehaviour
{
	public enum Style
	{
		Once,
		Loop,
		PingPong,
	}

	/// <summary>
	/// The tween whose onFinished list is running, null otherwise.
	/// </summary>
	public static UITweener current;

	public Style style = Style.Once;
	public float delay = 0f;
	public float duration = 1f;
	public bool ignoreTimeScale = true;
	public List<EventDelegate> onFinished = new List<EventDelegate>();

	private bool _forward = true;
	private bool _started;
	private float _startTime;
	private float _factor;
	private List<EventDelegate> _finishing;

	/// <summary>
	/// How far the tween is, from 0 (start value) to 1 (end value).
	/// </summary>
	public float tweenFactor
	{
		get { return _factor; }
		set { _factor = Mathf.Clamp01(value); }
	}

	private float AmountPerDelta
	{
		get
		{
			float amount = duration > 0f ? 1f / duration : 1000f;
			return _forward ? amount : -amount;
		}
	}

	/// <summary>
	/// Advances the factor by the frame's time (real time unless ignoreTimeScale is off), after the
	/// delay. A Once tween that reaches an end samples it, disables itself and runs onFinished.
	/// </summary>
	private void Update()
	{
		float delta = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float time = ignoreTimeScale ? Time.realtimeSinceStartup : Time.time;
		if (!_started)
		{
			_started = true;
			_startTime = time + delay;
		}
		if (time < _startTime)
		{
			return;
		}

		_factor += AmountPerDelta * delta;
		if (style == Style.Loop)
		{
			if (_factor > 1f)
			{
				_factor -= Mathf.Floor(_factor);
			}
		}
		else if (style == Style.PingPong)
		{
			if (_factor > 1f)
			{
				_factor = 1f - (_factor - Mathf.Floor(_factor));
				_forward = !_forward;
			}
			else if (_factor < 0f)
			{
				_factor = -_factor;
				_factor -= Mathf.Floor(_factor);
				_forward = !_forward;
			}
		}

		if (style == Style.Once && (duration == 0f || _factor > 1f || _factor < 0f))
		{
			_factor = Mathf.Clamp01(_factor);
			Sample(_factor, true);
			enabled = false;
			if (current != this)
			{
				Finish();
			}
		}
		else
		{
			Sample(_factor, false);
		}
	}

	/// <summary>
	/// Runs onFinished. Handlers may remove themselves or set new ones while they run; those still
	/// there afterwards stay for the next finish, after any set meanwhile.
	/// </summary>
	private void Finish()
	{
		UITweener before = current;
		current = this;
		_finishing = onFinished;
		onFinished = new List<EventDelegate>();
		try
		{
			EventDelegate.Execute(_finishing);
		}
		finally
		{
			foreach (EventDelegate del in _finishing)
			{
				if (!onFinished.Contains(del))
				{
					onFinished.Add(del);
				}
			}
			_finishing = null;
			current = before;
		}
	}

	public void SetOnFinished(EventDelegate del)
	{
		EventDelegate.Set(onFinished, del);
	}

	public void SetOnFinished(EventDelegate.Callback callback)
	{
		EventDelegate.Set(onFinished, new EventDelegate(callback));
	}

	public void RemoveOnFinished(EventDelegate del)
	{
		onFinished.Remove(del);
		if (_finishing != null)
		{
			_finishing.Remove(del);
		}
	}

	/// <summary>
	/// Applies the value at the factor (0 start, 1 end).
	/// </summary>
	public void Sample(float factor, bool isFinished)
	{
		OnUpdate(Mathf.Clamp01(factor), isFinished);
	}

	protected abstract void OnUpdate(float factor, bool isFinished);

	public void PlayForward()
	{
		Play(true);
	}

	public void PlayReverse()
	{
		Play(false);
	}

	/// <summary>
	/// Plays towards the end value (forward) or the start value, enabling the tween, and takes the
	/// first step at once.
	/// </summary>
	private void Play(bool forward)
	{
		_forward = forward;
		if (!enabled)
		{
			enabled = true;
			_started = false;
		}
		Update();
	}

	/// <summary>
	/// Goes back to where the current direction starts (the start value when playing forward) and
	/// applies it; the delay counts again.
	/// </summary>
	public void ResetToBeginning()
	{
		_started = false;
		_factor = _forward ? 0f : 1f;
		Sample(_factor, false);
	}
}
