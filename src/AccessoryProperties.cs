using UnityEngine;

/// <summary>
/// An accessory model on a vehicle (beacons, exhaust...), sold in the shop like its wheels and
/// upgrades. Type is the vehicle's slot it fills; only the equipped one of a slot is shown.
/// </summary>
public class AccessoryProperties : MonoBehaviour
{
	public int ID = -1;
	public string Name;
	public string IAPId;
	public int Price;
	public AccessoryType Type;

	private LocalPlayer _local;

	public int UnlockValue
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// ID 0 always counts as owned. The setter stores only positive IDs.
	/// </summary>
	public bool Owned
	{
		get
		{
			if (_local == null)
			{
				_local = LocalPlayer.Instance();
			}
			return ID == 0 || _local.IsItem(ID);
		}
		set
		{
			if (_local == null)
			{
				_local = LocalPlayer.Instance();
			}
			if (ID > 0)
			{
				if (value)
				{
					_local.AddItem(ID);
				}
				else
				{
					_local.RemoveItem(ID);
				}
			}
		}
	}

	/// <summary>
	/// Shows or hides the accessory's model on the vehicle.
	/// </summary>
	public void Show(bool visible)
	{
		gameObject.SetActive(visible);
	}
}
