// Stand-in for the vp_Timer scheduling library: timers run by the stand-in engine's frame step (EngineLoop.Tick) on scaled game time.
using System.Collections.Generic;
using UnityEngine;

public class vp_Timer
{
	public delegate void Callback();
	public delegate void ArgCallback(object args);

	private static List<vp_Timer> _active = new List<vp_Timer>();

	private Callback _callback;
	private ArgCallback _argCallback;
	private object _args;
	private float _due;
	private int _iterations;
	private float _interval;
	private bool _isActive;

	static vp_Timer()
	{
		EngineLoop.Tick += Step;
	}

	private vp_Timer(float delay, int iterations, float interval)
	{
		_due = Time.time + delay;
		_iterations = iterations;
		_interval = interval;
		_isActive = true;
		_active.Add(this);
	}

	public static vp_Timer In(float delay, Callback callback)
	{
		return In(delay, callback, 1, 0f);
	}

	/// <summary>
	/// Runs callback after delay, then again every interval until iterations runs are done
	/// (0 repeats until cancelled).
	/// </summary>
	public static vp_Timer In(float delay, Callback callback, int iterations, float interval)
	{
		vp_Timer t = new vp_Timer(delay, iterations, interval);
		t._callback = callback;
		return t;
	}

	public static vp_Timer In(float delay, ArgCallback callback, object args)
	{
		vp_Timer t = new vp_Timer(delay, 1, 0f);
		t._argCallback = callback;
		t._args = args;
		return t;
	}

	public void Cancel()
	{
		_isActive = false;
		_active.Remove(this);
	}

	// True while the timer is still due to run.
	public static implicit operator bool(vp_Timer t)
	{
		return (object)t != null && t._isActive;
	}

	private static void Step()
	{
		vp_Timer[] timers = _active.ToArray();

		foreach (vp_Timer t in timers)
		{
			if (!t._isActive || Time.time < t._due)
				continue;

			if (t._iterations == 1)
				t.Cancel();
			else
			{
				if (t._iterations > 1)
					t._iterations--;
				t._due += t._interval;
			}

			if (t._callback != null)
				t._callback();
			else
				t._argCallback(t._args);
		}
	}
}
