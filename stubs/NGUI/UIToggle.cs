// Stand-in for the NGUI UI library (UIToggle): a checkbox or, with a group, a radio button, whose onChange list runs when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIToggle : MonoBehaviour
{
	/// <summary>
	/// The toggle whose onChange list is running, null otherwise.
	/// </summary>
	public static UIToggle current;

	private static List<UIToggle> _enabledToggles = new List<UIToggle>();

	/// <summary>
	/// Toggles sharing a non-zero group are radio buttons: one on turns the others off.
	/// </summary>
	public int group = 0;
	public bool startsActive = false;
	public List<EventDelegate> onChange = new List<EventDelegate>();

	private bool _isActive;
	private bool _started;

	/// <summary>
	/// Before Start it only sets the starting state. A radio button is not turned off by setting it;
	/// another of its group has to be turned on.
	/// </summary>
	public bool value
	{
		get { return _started ? _isActive : startsActive; }
		set
		{
			if (!_started || group == 0 || value)
			{
				Set(value);
			}
		}
	}

	private void OnEnable()
	{
		_enabledToggles.Add(this);
	}

	private void OnDisable()
	{
		_enabledToggles.Remove(this);
	}

	private void Start()
	{
		// Starts from the opposite state so that setting the starting one runs onChange.
		_isActive = !startsActive;
		_started = true;
		Set(startsActive);
	}

	private void OnClick()
	{
		if (enabled)
		{
			value = !value;
		}
	}

	private void Set(bool state)
	{
		if (!_started)
		{
			startsActive = state;
			return;
		}
		if (_isActive == state)
		{
			return;
		}
		if (state && group != 0)
		{
			foreach (UIToggle other in _enabledToggles.ToArray())
			{
				if (other != this && other.group == group)
				{
					other.Set(false);
				}
			}
		}
		_isActive = state;

		// A change made by an onChange handler does not run the lists again.
		if (current == null)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onChange);
			}
			finally
			{
				current = null;
			}
		}
	}
}
