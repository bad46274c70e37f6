/*
 * Shows a roundabout cell's direction arrow for a route from one entry side to one exit side. The
 * entry side sets a Y rotation of 0, 90, 180 or 270 degrees, and the exit picks one of four arrow
 * objects. Rotating those four objects covers all sixteen entry and exit pairs.
 */
using UnityEngine;


public class IWRoundabout : IWCell {
	
	
	public GameObject[] Arrows;
	
	
	public override void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
	{
		// direction arrow rotations Y
		float rotY = 0f;
		GameObject arrow = null;
		
		// south -> (east, north, west, south)
		if (cellentry == IWDirection.IWSouth)
		{
			// The Arrows index counts exits going round from the entry in the order of the comment
			// above, and 3 means leaving by the side entered. Arrows must hold at least four
			// entries.
			switch (cellexit)
			{
			case IWDirection.IWEast:
				arrow = Arrows [0];
				break;
			case IWDirection.IWNorth:
				arrow = Arrows [1];
				break;
			case IWDirection.IWWest:
				arrow = Arrows [2];
				break;
			case IWDirection.IWSouth:
				arrow = Arrows [3];
				break;
			}
		}
		
		
		// west -> (south, east, north, west)
		if (cellentry == IWDirection.IWWest)
		{
			rotY = 90f;
			switch (cellexit)
			{
			case IWDirection.IWSouth:
				arrow = Arrows [0];
				break;
				
			case IWDirection.IWEast:
				arrow = Arrows [1];
				break;
				
			case IWDirection.IWNorth:
				arrow = Arrows [2];
				break;
				
			case IWDirection.IWWest:
				arrow = Arrows [3];
				break;
			}
		}
		
		
		// north -> (west, south, east, north)
		if (cellentry == IWDirection.IWNorth)
		{
			rotY = 180f;
			switch (cellexit)
			{
			case IWDirection.IWWest:
				arrow = Arrows [0];
				break;
				
			case IWDirection.IWSouth:
				arrow = Arrows [1];
				break;
				
			case IWDirection.IWEast:
				arrow = Arrows [2];
				break;
				
			case IWDirection.IWNorth:
				arrow = Arrows [3];
				break;
			}
		}
		
		
		
		// east -> (north, west, south, east)
		if (cellentry == IWDirection.IWEast)
		{
			rotY = 270f;
			
			switch (cellexit)
			{
			case IWDirection.IWNorth:
				arrow = Arrows [0];
				break;
				
			case IWDirection.IWWest:
				arrow = Arrows [1];
				break;
				
			case IWDirection.IWSouth:
				arrow = Arrows [2];
				break;
				
			case IWDirection.IWEast:
				arrow = Arrows [3];
				break;
			}
		}
		
		// assign arrow
		if (arrow != null) {
			
			if (_activeDirectionArrow)
				_activeDirectionArrow.SetActive(false);
			
			// The same object serves every entry side, so it is moved under this cell's transform
			// at its origin before being rotated. An entry side that matches no case leaves the
			// current arrow shown.
			arrow.transform.parent = Transf;
			arrow.transform.localPosition = Vector3.zero;
			arrow.transform.localEulerAngles = new Vector3 (0f, rotY, 0f);
			arrow.SetActive (true);
			
			_activeDirectionArrow = arrow;
		}
	}
}
