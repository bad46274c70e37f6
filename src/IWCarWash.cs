/*
 * Counts vehicle trigger colliders inside a car wash area and tells the game manager when the
 * first one enters and when the last one leaves.
 */
using UnityEngine;

public class IWCarWash : IWAsset
{
    /// <summary>
    /// Number of overlapping "IWTrigger" colliders under a VehicleInputManager, reset to zero on
    /// enable.
    /// </summary>
    private int _count = 0;
    private IWGameManager _iwgm;
    public IWGameManager IWGM
    {
        get
        {
            if (_iwgm == null)
            {
                // Resolved on first use and cached afterwards.
                _iwgm = GameManager.Instance() as IWGameManager;
            }
            return _iwgm;
        }
    }
    private void OnTriggerEnter(Collider other)
    {
        if (other.tag != "IWTrigger") { return; }
        if (other.GetComponentInParent<VehicleInputManager>() != null)
        {
            if (_count == 0)
            {
                IWGM.OnCarwash(true);
            }
            _count++;
        }
    }

    private void OnTriggerExit(Collider other)
    {
        if (other.tag != "IWTrigger") { return; }
        if (other.GetComponentInParent<VehicleInputManager>() != null)
        {
            _count--;
            if (_count == 0)
            {
                IWGM.OnCarwash(false);
            }
        }
    }

    private void OnEnable()
    {
        _count = 0;
    }
}
