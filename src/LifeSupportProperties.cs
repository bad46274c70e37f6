/*
 * Data for one life-support item. Its Owned flag reads and writes the local player's item list by
 * ID.
 */
using UnityEngine;

public class LifeSupportProperties : MonoBehaviour {
	
	public string Name;

	public string IAPId;
    
	public int ID = -1;

	public float LifeSupport;

	public int Price;

	public string SpriteName;

	public LifeSupportProperties DependsOn;

	private LocalPlayer _local;

	public int UnlockValue
	{
		get
		{
			return 0;
		}
	}

	public bool Owned
	{
		get
		{
			if (this._local == null)
			{
				this._local = LocalPlayer.Instance();
			}
			// ID 0 counts as owned without a lookup, and the setter changes only IDs above 0, so
			// setting Owned has no effect for ID 0 or the default -1.
			return this.ID == 0 || this._local.IsItem(this.ID);
		}
		set
		{
			if (this._local == null)
			{
				this._local = LocalPlayer.Instance();
			}
			if (this.ID > 0)
			{
				if (value)
				{
					this._local.AddItem(this.ID);
				}
				else
				{
					this._local.RemoveItem(this.ID);
				}
			}
		}
	}
}
