using UnityEngine;

/// <summary>
/// A paint of a vehicle, sold in the shop like its wheels and upgrades. Mat is the paint material
/// the vehicle puts on its body; a Custom paint takes the player's chosen colour and can be bought
/// again for a new colour.
/// </summary>
public class PaintProperties : MonoBehaviour
{
	public int ID = -1;
	public string Name;
	public string IAPId;
	public int Price;
	public bool Custom;
	public Material Mat;

	private LocalPlayer _local;

	public int UnlockValue
	{
		get
		{
			return 0;
		}
	}

	/// <summary>
	/// ID 0 (the vehicle's own paint) always counts as owned. The setter stores only positive IDs.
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
}
