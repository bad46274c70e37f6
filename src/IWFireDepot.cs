/*
 * Grid cell for a fire depot that shows one entry arrow and one exit arrow for a route. The entry
 * direction is compared with TurnRightEntry and StraightEntry, and any other direction shows the
 * left-turn arrow; exits work the same way. All arrows are hidden when the cell is enabled and
 * when HideDirectionArrow runs. IWFireDepot adds nothing to IWAsset.
 */
using UnityEngine;
public class IWFireDepotCell : IWCell
{
    public Transform Spawn;

    public IWDirection TurnRightEntry;
    public IWDirection TurnRightExit;
    public IWDirection StraightEntry;
    public IWDirection StraightExit;

    public GameObject EnterTurnRight;
    public GameObject EnterTurnLeft;
    public GameObject EnterStraight;

    public GameObject ExitTurnRight;
    public GameObject ExitTurnLeft;
    public GameObject ExitStraight;

    /// <summary>
    /// Each arrow object is optional, so an arrow left unassigned is simply skipped.
    /// </summary>
    public void ResetDirectionArrows()
    {
        if(EnterTurnLeft)
        {
            EnterTurnLeft.SetActive(false);
        }
        if (EnterTurnRight)
        {
            EnterTurnRight.SetActive(false);
        }
        if (ExitTurnLeft)
        {
            ExitTurnLeft.SetActive(false);
        }
        if (ExitTurnRight)
        {
            ExitTurnRight.SetActive(false);
        }           
        if(ExitStraight)
        {
            ExitStraight.SetActive(false);
        }
        if (EnterStraight)
        {
            EnterStraight.SetActive(false);
        }

    }

    /// <summary>
    /// Turns on an arrow without hiding the others, so callers clear the arrows with
    /// ResetDirectionArrows first to avoid showing two.
    /// </summary>
    public void ShowDepotEntryDirection(IWDirection entry)
    {
        if (TurnRightEntry == entry)
        {
            if (EnterTurnRight)
            {
                EnterTurnRight.SetActive(true);
            }
        }
        else if(StraightEntry == entry)
        {
            if(EnterStraight)
            {
                EnterStraight.SetActive(true);
            }
        }
        else
        {
            if (EnterTurnLeft)
            {
                EnterTurnLeft.SetActive(true);
            }
        }
    }

    /// <summary>
    /// Same matching as the entry method, against the exit fields: right, then straight, otherwise
    /// left.
    /// </summary>
    public void ShowDepotExitDirection(IWDirection exit)
    {
        if (TurnRightExit == exit)
        {
            if (ExitTurnRight)
            {
                ExitTurnRight.SetActive(true);
            }
        }
        else if(StraightExit == exit)
        {
            if (ExitStraight)
            {
                ExitStraight.SetActive(true);
            }
        }
        else
        {
            if (ExitTurnLeft)
            {
                ExitTurnLeft.SetActive(true);
            }
        }
    }
    void OnEnable()
    {
        ResetDirectionArrows();
    }

    /// <summary>
    /// Runs the base hide first, then clears this cell's own six arrows as well.
    /// </summary>
    public override void HideDirectionArrow()
    {
        base.HideDirectionArrow();
        ResetDirectionArrows();
    }
}
public class IWFireDepot : IWAsset
{

}
