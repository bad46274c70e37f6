/*
 * Describes one depot upgrade: its price, modifiers, scene object names, dependency and in-app
 * purchase id. It maps ownership onto the local player's item list by ID.
 */
using UnityEngine;


public class DepotProperties : MonoBehaviour {
    /// <summary>
    /// Defaults to -1, so an unset ID is never added to or removed from the player's items.
    /// </summary>
    public int ID = -1;
    public string Name;
    public string[] ObjectName;
    public float BurnModifier;
    public float CapacityModifier;
    public int Price;
    public int UnlockValue;
    public DepotProperties DependsOn;
    public string SpriteName;
    public string IAPId;

    private LocalPlayer _local;

    /// <summary>
    /// The player instance is fetched lazily on first use. ID 0 always reads as owned.
    /// </summary>
    public bool Owned {
        get {
            if (_local == null)
                _local = LocalPlayer.Instance();
            if (this.ID == 0)
                return true;
            return _local.IsItem(this.ID);
        }
        set {
            if (_local == null)
                _local = LocalPlayer.Instance();
            // Only positive IDs change the item list, so writes for 0 or -1 are ignored.
            if (this.ID > 0) {
                if (value) {
                    _local.AddItem(this.ID);
                } else {
                    _local.RemoveItem(this.ID);
                }
            }
        }
    }
}
