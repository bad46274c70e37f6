/*
 * Caches the nearest IWDepot on this object or its parents at start, and receives door open and
 * door closed animation events.
 */
using UnityEngine;


public class DepotDoorHelper : MonoBehaviour {
    private IWDepot _depot;

    private void Start() {
        this._depot = GetComponentInParent<IWDepot>();
    }

    #region Animation Events

    private void OnDoorClosed() {

    }

    private void OnDoorOpen() {

    }

    #endregion
}
