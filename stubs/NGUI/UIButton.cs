// Stand-in for the NGUI UI library (UIButton): runs its onClick list on the OnClick message and colours its target.
using System.Collections.Generic;
using UnityEngine;

public class UIButton : MonoBehaviour
{
	/// <summary>
	/// The button whose onClick list is running, null otherwise.
	/// </summary>
	public static UIButton current;

	/// <summary>
	/// The object whose widget takes the button's colour and sprite; this object when not set.
	/// </summary>
	public GameObject tweenTarget;
	public Color disabledColor = new Color(0.5f, 0.5f, 0.5f, 1f);
	public List<EventDelegate> onClick = new List<EventDelegate>();

	private bool _colorInit;
	private Color _defaultColor;
	private string _normalSprite;

	private UIWidget TargetWidget
	{
		get
		{
			GameObject target = tweenTarget != null ? tweenTarget : gameObject;
			return target.GetComponent<UIWidget>();
		}
	}

	/// <summary>
	/// A button can be clicked while it is enabled and its collider, if it has one, is enabled.
	/// Switching it turns the collider on or off, or the button itself when it has no collider.
	/// </summary>
	public bool isEnabled
	{
		get
		{
			if (!enabled)
			{
				return false;
			}
			Collider col = GetComponent<Collider>();
			return col == null || col.enabled;
		}
		set
		{
			if (isEnabled == value)
			{
				return;
			}
			Collider col = GetComponent<Collider>();
			if (col != null)
			{
				col.enabled = value;
			}
			else
			{
				enabled = value;
			}
			UpdateColor(true);
		}
	}

	/// <summary>
	/// The colour of the enabled button; at first the target widget's colour. Setting it recolours
	/// the target.
	/// </summary>
	public Color defaultColor
	{
		get
		{
			InitColor();
			return _defaultColor;
		}
		set
		{
			InitColor();
			_defaultColor = value;
			UpdateColor(true);
		}
	}

	/// <summary>
	/// The sprite of the enabled button; at first the target sprite's. Setting it changes the target
	/// sprite while the button is enabled.
	/// </summary>
	public string normalSprite
	{
		get
		{
			if (_normalSprite == null)
			{
				UISprite sprite = TargetWidget as UISprite;
				if (sprite != null)
				{
					_normalSprite = sprite.spriteName;
				}
			}
			return _normalSprite;
		}
		set
		{
			_normalSprite = value;
			UISprite sprite = TargetWidget as UISprite;
			if (sprite != null && isEnabled)
			{
				sprite.spriteName = value;
			}
		}
	}

	private void InitColor()
	{
		if (!_colorInit)
		{
			_colorInit = true;
			UIWidget widget = TargetWidget;
			_defaultColor = widget != null ? widget.color : Color.white;
		}
	}

	/// <summary>
	/// Gives the target widget the default colour, or the disabled colour when the button is disabled.
	/// </summary>
	public void UpdateColor(bool instant)
	{
		InitColor();
		UIWidget widget = TargetWidget;
		if (widget != null)
		{
			widget.color = isEnabled ? _defaultColor : disabledColor;
		}
	}

	private void OnClick()
	{
		if (current == null && isEnabled)
		{
			current = this;
			try
			{
				EventDelegate.Execute(onClick);
			}
			finally
			{
				current = null;
			}
		}
	}
}
