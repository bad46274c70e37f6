/*
 * Maps an entry and exit side pair onto one of twelve route arrow objects and swaps it in for the
 * arrow last shown, which is tracked in _activeDirectionArrow from the base cell type. The arrow
 * fields are serialized but hidden from the default inspector.
 */
using UnityEngine;

public class IWIntersection : IWCell
{
    [SerializeField,HideInInspector]
    public GameObject N2S;
    [SerializeField,HideInInspector]
    public GameObject S2N;
    [SerializeField,HideInInspector]
    public GameObject E2W;
    [SerializeField,HideInInspector]
    public GameObject W2E;
    [SerializeField,HideInInspector]
    public GameObject N2E;
    [SerializeField,HideInInspector]
    public GameObject N2W;
    [SerializeField,HideInInspector]
    public GameObject S2W;
    [SerializeField,HideInInspector]
    public GameObject S2E;
    [SerializeField,HideInInspector]
    public GameObject E2N;
    [SerializeField,HideInInspector]
    public GameObject E2S;
    [SerializeField,HideInInspector]
    public GameObject W2N;
    [SerializeField,HideInInspector]
    public GameObject W2S;

    [HideInInspector]
    public bool ArrowsFoldout;

    /// <summary>
    /// The checks are separate ifs, but each tests a different pair, so at most one of them can
    /// match.
    /// </summary>
    public override void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
    {
        // Same-side pairs such as north to north match no case, leaving arrow null.
        GameObject arrow = null;

        if(cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWSouth)
        {
            arrow = N2S;
        }

        if(cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWWest)
        {
            arrow = N2W;
        }

        if(cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWEast)
        {
            arrow = N2E;
        }


        if(cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWNorth)
        {
            arrow = S2N;
        }

        if(cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWWest)
        {
            arrow = S2W;
        }

        if(cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWEast)
        {
            arrow = S2E;
        }


        if(cellentry == IWDirection.IWEast && cellexit == IWDirection.IWSouth)
        {
            arrow = E2S;
        }

        if(cellentry == IWDirection.IWEast && cellexit == IWDirection.IWWest)
        {
            arrow = E2W;
        }

        if(cellentry == IWDirection.IWEast && cellexit == IWDirection.IWNorth)
        {
            arrow = E2N;
        }


        if(cellentry == IWDirection.IWWest && cellexit == IWDirection.IWSouth)
        {
            arrow = W2S;
        }

        if(cellentry == IWDirection.IWWest && cellexit == IWDirection.IWNorth)
        {
            arrow = W2N;
        }

        if(cellentry == IWDirection.IWWest && cellexit == IWDirection.IWEast)
        {
            arrow = W2E;
        }

        // When no pair matches or the matched field is unassigned, the arrow already showing is
        // left as it is.
        if(arrow != null)
        {
            // If the same arrow is chosen again, it is switched off here and back on below, so it
            // ends active.
            if(_activeDirectionArrow)
            {
                _activeDirectionArrow.SetActive(false);
            }

            arrow.SetActive(true);

            // Recorded so the next call, or the base hiding, can turn this arrow off.
            _activeDirectionArrow = arrow;
        }
    }

}
