// Stand-in for the NGUI UI library (UIProgressBar): a 0..1 value whose onChange list runs when it changes.
using System.Collections.Generic;
using UnityEngine;

public class UIProgressBar : MonoBehaviour
{
	/// <summary>
	/// The bar whose onChange list is running, null otherwise.
	/// </summary>
	public static UIProgressBar current;

	public List<EventDelegate> onChange = new List<EventDelegate>();

	private float _value = 1f;

	/// <summary>
	/// Kept within 0..1. A change runs onChange while the bar is active and enabled.
	/// </summary>
	public float value
	{
		get { return _value; }
		set
		{
			float clamped = Mathf.Clamp01(value);
			if (clamped == _value)
			{
				return;
			}
			_value = clamped;
			if (isActiveAndEnabled)
			{
				NotifyChange();
			}
		}
	}

	private void Start()
	{
		// Listeners hear the starting value once.
		NotifyChange();
	}

	private void NotifyChange()
	{
		UIProgressBar previous = current;
		current = this;
		try
		{
			EventDelegate.Execute(onChange);
		}
		finally
		{
			current = previous;
		}
	}
}
