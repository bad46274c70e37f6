using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Accessory categories of the garage vehicle. Choosing one fills the AccessorySheet with the
/// vehicle's accessories of that type and opens it. Each category button's Tag IntValue is an
/// AccessoryType; a type the vehicle has none of is disabled.
/// </summary>
public class AccessoriesSheet : SSMenuSheet
{
	public AccessorySheet Items;
	public UIButton[] Types;

	private VehicleInputManager _vim;

	public VehicleInputManager VIM
	{
		set { _vim = value; }
	}

	public override void OnFadeInStarted()
	{
		base.OnFadeInStarted();

		foreach (UIButton btn in Types)
		{
			btn.isEnabled = GetAccessories((AccessoryType)btn.GetComponent<Tag>().IntValue).Count > 0;
			btn.UpdateColor(true);
		}
	}

	// Click of a category button.
	public void OnAccessoryType()
	{
		AccessoryType type = (AccessoryType)UIButton.current.GetComponent<Tag>().IntValue;

		// The accessories are the garage vehicle's own objects, so the item sheet previews on it.
		Items.VIM = _vim;
		Items.AccessoryType = type;
		Items.Accessories = GetAccessories(type);

		_manager.ActivateSheet(Items, false, 0f);
	}

	private List<AccessoryProperties> GetAccessories(AccessoryType type)
	{
		List<AccessoryProperties> list = new List<AccessoryProperties>();

		foreach (AccessoryProperties ap in _vim.Accessories)
		{
			if (ap.Type == type)
				list.Add(ap);
		}

		return list;
	}
}
