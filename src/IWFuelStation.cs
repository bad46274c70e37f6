/*
 * Fuel station with a cell that shows left or right arrows, and an asset whose trigger tells the
 * CarGameManager when the first vehicle collider enters and the last one leaves.
 */
using UnityEngine;
public class IWFuelStationCell : IWCell
{
    public IWDirection RightTurnEntry;

    public GameObject EnterRightArrow;
    public GameObject EnterLeftArrow;

    public GameObject ExitRightArrow;
    public GameObject ExitLeftArrow;


    /// <summary>
    /// Adds nothing yet to the base arrow behaviour.
    /// </summary>
    public override void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
    {

        base.ShowDirectionArrow(cellentry, cellexit);


    }

    public void ResetDirectionArrows()
    {
        if (EnterRightArrow)
        {
            EnterRightArrow.SetActive(false);
        }
        if (EnterLeftArrow)
        {
            EnterLeftArrow.SetActive(false);
        }
        if (ExitRightArrow)
        {
            ExitRightArrow.SetActive(false);
        }
        if (ExitLeftArrow)
        {
            ExitLeftArrow.SetActive(false);
        }
    }

    /// <summary>
    /// Any direction other than RightTurnEntry shows the left entry arrow.
    /// </summary>
    public void ShowFuelEntryDirection(IWDirection entry)
    {
        if (RightTurnEntry == entry)
        {            
            if (EnterRightArrow)
            {
                EnterRightArrow.SetActive(true);
            }
        }
        else
        {
            if (EnterLeftArrow)
            {
                EnterLeftArrow.SetActive(true);
            }
        }
    }

    /// <summary>
    /// The exit is also compared with RightTurnEntry, but the result is mirrored: a match shows the
    /// left exit arrow, and any other direction shows the right one.
    /// </summary>
    public void ShowFuelExitDirection(IWDirection exit)
    {
        if (RightTurnEntry == exit)
        {
            if (ExitLeftArrow)
            {
                ExitLeftArrow.SetActive(true);
            }

        }
        else
        {
            if (ExitRightArrow)
            {
                ExitRightArrow.SetActive(true);
            }
        }
    }
    void OnEnable()
    {
        ResetDirectionArrows();
    }

    public override void HideDirectionArrow()
    {
        base.HideDirectionArrow();
        ResetDirectionArrows();
    }

}

public class IWFuelStation : IWAsset
{
    /// <summary>
    /// Number of vehicle colliders inside the trigger. A vehicle with several colliders counts once
    /// for each.
    /// </summary>
    int _counter = 0;

    void OnTriggerEnter(Collider other)
    {
        // Only colliders whose attached rigidbody carries a VehicleInputManager are counted.
        if (other.attachedRigidbody.GetComponent<VehicleInputManager>())
        {
            if (_counter == 0)
            {
                (GameManager.Instance() as CarGameManager).OnFuelStation(true);
            }
            // The manager is told only on the step from zero to one, so further vehicles entering
            // do not repeat the notice.
            ++_counter;
        }


    }

    void OnTriggerExit(Collider other)
    {
        if (other.attachedRigidbody.GetComponent<VehicleInputManager>())
        {
            --_counter;
            // The leaving notice is sent only when the last counted collider exits.
            if (_counter == 0)
            {
                (GameManager.Instance() as CarGameManager).OnFuelStation(false);
            }
        }
    }

    /// <summary>
    /// Resets the count so the station starts from zero when enabled again. No leaving notice is
    /// sent here.
    /// </summary>
    void OnDisable()
    {
        _counter = 0;
    }
}
