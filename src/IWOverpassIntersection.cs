/*
 * Picks the direction arrow an overpass intersection shows for a route that enters on one side and
 * leaves on another, based on which remaining side is also an exit. Six groups of four checks map
 * an entry, an exit and a third-side exit to one arrow; when several checks match, the last one
 * wins. The chosen arrow replaces the arrow shown before it.
 */
using UnityEngine;

public class IWOverpassIntersection : IWCell
{
    public GameObject ArrowRightOff;
    public GameObject ArrowRightOn;
	public GameObject ArrowLeftOn;
	public GameObject ArrowLeftOff;

	public GameObject ArrowStraightL;
	public GameObject ArrowStraightR;
   
	public override void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
	{
        // Stays null when no check matches, for example when the exit equals the entry or the
        // tested third side is not an exit; the current arrow then stays as it is.
        GameObject newarrow = null;

        // left on entry 
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWNorth))
		{
			// In this group the exit is a quarter-turn from the entry and the third side tested is
			// opposite the exit. The four checks apply the same rule rotated through the four
			// entry sides.
			newarrow = ArrowLeftOn;
		}
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWSouth))
		{ 
			newarrow = ArrowLeftOn;
		}
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWWest))
		{ 
			newarrow = ArrowLeftOn;
		}
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWEast))
		{ 
			newarrow = ArrowLeftOn;
		}

		// left off entry
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWWest))
		{
			// Uses the same entry and exit pairs as the group above, but tests the side opposite
			// the entry, so it overrides that group when both sides are exits. Entering East and
			// leaving South with exits North and West shows ArrowLeftOff.
			newarrow = ArrowLeftOff;
		}
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWEast))
		{ 
			newarrow = ArrowLeftOff;
		}
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWSouth))
		{ 
	        newarrow = ArrowLeftOff;
		}
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWNorth))
		{ 
			newarrow = ArrowLeftOff;
		} 

        //on right entry
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWSouth))
		{
			// These entry and exit pairs turn the other way. Again the opposite-exit test comes
			// first and the opposite-entry test after it, so ArrowRightOff wins when both sides
			// are exits.
			newarrow = ArrowRightOn;
		}
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWNorth))
		{ 
			newarrow = ArrowRightOn;
		}
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWEast))
		{ 
			newarrow = ArrowRightOn;
		}
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWWest))
		{ 
			newarrow = ArrowRightOn;
		}

        //on right off entry
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWWest))
		{
			newarrow = ArrowRightOff;
		}
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWEast))
		{ 
			newarrow = ArrowRightOff;
		}
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWSouth))
		{ 
			newarrow = ArrowRightOff;
		}
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWNorth))
		{ 
			newarrow = ArrowRightOff;
		}

        // right entry straight hit
        if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWEast))
		{
			// Straight-through pairs. The two straight groups test different third sides, and
			// ArrowStraightL, checked later, wins when both sides are exits.
			newarrow = ArrowStraightR;
		}

		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWNorth))
		{ 
			newarrow = ArrowStraightR;
		}
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWWest))
		{ 
			newarrow = ArrowStraightR;
		}
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWSouth))
		{ 
			newarrow = ArrowStraightR;
		} 

		// left off entry straight hit
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWWest))
		{
			newarrow = ArrowStraightL;
		}
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWSouth))
		{ 
			newarrow = ArrowStraightL;
		}
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWEast))
		{ 
			newarrow = ArrowStraightL;
		}
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWNorth))
		{ 
			newarrow = ArrowStraightL;
		} 

        // The old arrow is hidden before the new one is shown, so picking the same arrow again
        // leaves it shown.
        if (newarrow != null)
        {
            // Hiding the old arrow before showing the new one avoids two arrows being shown at
            // once.
            if (_activeDirectionArrow)
            {
                _activeDirectionArrow.SetActive(false);
            }
            newarrow.SetActive(true);
            _activeDirectionArrow = newarrow;
        }
   }
}
