/*
 * Describes one upgrade's price, parts and prerequisite, and ties its ownership to the local
 * player's items by ID, fetching that player lazily. Reading Owned treats ID zero as owned;
 * setting it adds or removes the item.
 */
using UnityEngine;

public class UpgradeProperties : MonoBehaviour
{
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
            return this.ID == 0 || this._local.IsItem(this.ID);
        }
        set
        {
            if (this._local == null)
            {
                this._local = LocalPlayer.Instance();
            }
            // Zero and the default -1 are never written to the player, so setting Owned on them
            // does nothing.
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

    public int ID = -1;

    public string Name;

    public string SpriteName;

    public string IAPId;

    public int Price;

    public EngineData Engine;

    public GearboxData Gearbox;

    public float FuelTank;

    public UpgradeProperties DependsOn;

    private LocalPlayer _local;
}
