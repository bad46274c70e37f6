using UnityEngine;

/// <summary>
/// Cell that shows one turn arrow for a given entry and exit side, keeping at most one lit at a
/// time.
/// </summary>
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

    public override void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
    {
        // Same-side pairs such as north to north match no case, leaving obj null.
        GameObject obj = null;

        if(cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWSouth)
        {
            obj = N2S;
        }

        if(cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWWest)
        {
            obj = N2W;
        }

        if(cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWEast)
        {
            obj = N2E;
        }


        if(cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWNorth)
        {
            obj = S2N;
        }

        if(cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWWest)
        {
            obj = S2W;
        }

        if(cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWEast)
        {
            obj = S2E;
        }


        if(cellentry == IWDirection.IWEast && cellexit == IWDirection.IWSouth)
        {
            obj = E2S;
        }

        if(cellentry == IWDirection.IWEast && cellexit == IWDirection.IWWest)
        {
            obj = E2W;
        }

        if(cellentry == IWDirection.IWEast && cellexit == IWDirection.IWNorth)
        {
            obj = E2N;
        }


        if(cellentry == IWDirection.IWWest && cellexit == IWDirection.IWSouth)
        {
            obj = W2S;
        }

        if(cellentry == IWDirection.IWWest && cellexit == IWDirection.IWNorth)
        {
            obj = W2N;
        }

        if(cellentry == IWDirection.IWWest && cellexit == IWDirection.IWEast)
        {
            obj = W2E;
        }

        // When no arrow matches, the current arrow is left as it is rather than cleared.
        if(obj != null)
        {
            // The previous arrow is hidden before the new one is shown, so exactly one arrow stays
            // lit; picking the same arrow again leaves it shown.
            if(_activeDirectionArrow)
            {
                _activeDirectionArrow.SetActive(false);
            }

            obj.SetActive(true);

            _activeDirectionArrow = obj;
        }
    }

}
