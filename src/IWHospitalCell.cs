/*
 * Shows route arrows in a depot cell, where the eight arrow objects mark which side the route
 * enters or leaves by. The reset method hides all eight, and it runs from OnEnable and after the
 * base HideDirectionArrow. The entry and exit methods each turn one arrow on without hiding any
 * other, so an entry and an exit arrow can be active together. Start fills an ordered list, and
 * each frame Update takes the first active arrow in it. Update then shows only the children of
 * that arrow that face roughly the same way as the player.
 */
using UnityEngine;

public class IWHospitalCell : IWIntersection
{
    public Transform Spawn;
    public GameObject EnterFromNorth;
    public GameObject EnterFromSouth;
    public GameObject EnterFromWest;
    public GameObject EnterFromEast;
    public GameObject ExitToNorth;
    public GameObject ExitToSouth;
    public GameObject ExitToWest;
    public GameObject ExitToEast;

    /// <summary>
    /// Holds the eight arrows in the order Update scans them; the list is filled in Start.
    /// </summary>
    protected BetterList<GameObject> _arrows = new BetterList<GameObject>();

    /// <summary>
    /// Each null check lets a prefab leave any arrow unassigned; Unity also treats a destroyed
    /// object as false here.
    /// </summary>
    public void ResetDirectionArrows()
    {
        if(EnterFromNorth)
            EnterFromNorth.SetActive(false);
        if(EnterFromSouth)
            EnterFromSouth.SetActive(false);
        if(EnterFromWest)
            EnterFromWest.SetActive(false);
        if(EnterFromEast)
            EnterFromEast.SetActive(false);
        if(ExitToNorth)
            ExitToNorth.SetActive(false);
        if(ExitToSouth)
            ExitToSouth.SetActive(false);
        if(ExitToWest)
            ExitToWest.SetActive(false);
        if(ExitToEast)
            ExitToEast.SetActive(false);
    }

    /// <summary>
    /// Any value outside the four sides falls to the default branch and shows the east entry arrow.
    /// </summary>
    public void ShowDepotEntryDirection(IWDirection entry)
    {
        switch(entry)
        {
            case IWDirection.IWNorth:
                if(EnterFromNorth)
                    EnterFromNorth.SetActive(true);
                return;
            case IWDirection.IWSouth:
                if(EnterFromSouth)
                    EnterFromSouth.SetActive(true);
                return;
            case IWDirection.IWWest:
                if(EnterFromWest)
                    EnterFromWest.SetActive(true);
                return;
            case IWDirection.IWEast:
            default:
                if(EnterFromEast)
                    EnterFromEast.SetActive(true);
                return;
        }
    }

    /// <summary>
    /// Mirrors the entry method for exit arrows, with the same east fallback for other values.
    /// </summary>
    public void ShowDepotExitDirection(IWDirection exit)
    {
        switch(exit)
        {
            case IWDirection.IWNorth:
                if(ExitToNorth)
                    ExitToNorth.SetActive(true);
                return;
            case IWDirection.IWSouth:
                if(ExitToSouth)
                    ExitToSouth.SetActive(true);
                return;
            case IWDirection.IWWest:
                if(ExitToWest)
                    ExitToWest.SetActive(true);
                return;
            case IWDirection.IWEast:
            default:
                if(ExitToEast)
                    ExitToEast.SetActive(true);
                return;
        }
    }

    /// <summary>
    /// Arrows left active before the component was disabled start hidden again when it is
    /// re-enabled.
    /// </summary>
    private void OnEnable()
    {
        ResetDirectionArrows();
    }

    public override void HideDirectionArrow()
    {
        base.HideDirectionArrow();
        // Runs after the base hiding, so the depot arrows are cleared as well as whatever the base
        // clears.
        ResetDirectionArrows();
    }

    /// <summary>
    /// Start is called on the frame when a script is enabled just before
    /// any of the Update methods is called the first time.
    /// </summary>
    protected override void Start()
    {
        base.Start();
        // Order here decides which arrow Update picks when more than one is active: the first
        // active one wins. Unassigned fields are still added, and Update passes over them.
        _arrows.Add(EnterFromNorth);
        _arrows.Add(EnterFromSouth);
        _arrows.Add(EnterFromWest);
        _arrows.Add(EnterFromEast);
        _arrows.Add(ExitToEast);
        _arrows.Add(ExitToNorth);
        _arrows.Add(ExitToSouth);
        _arrows.Add(ExitToWest);
    }

    /// <summary>
    /// Update is called every frame, if the MonoBehaviour is enabled.
    /// </summary>
    protected override void Update()
    {
        base.Update();

        // Without a player there is no heading to compare the arrow children against.
        if (IWPlayer.Instance == null)
        {
            return;
        }

        // The index is used after the loop: it stops at the first assigned, active arrow, or ends
        // at Count when there is none.
        int index = 0;
        for(; index < _arrows.Count; index++)
        {
            if(_arrows[index] && _arrows[index].activeSelf)
            {
                break;
            }
        }
        if(index >= _arrows.Count)
            return;

        // A child counts as one arrow piece and stays active only when the absolute SidedAngle
        // result is under 90: a result of -45 keeps it, while 90 or 135 hides it.
        for(int i = 0; i < _arrows[index].transform.childCount; i++)
        {
            Transform child = _arrows[index].transform.GetChild(i);
            float turn = SSTools.SidedAngle(child.forward, IWPlayer.Instance.Transf.forward);
            // Only the child is toggled, so the parent stays active and is found again next frame,
            // and a hidden child comes back once it faces the player's way again.
            child.gameObject.SetActive(Mathf.Abs(turn) < 90);
        }
    }
}
