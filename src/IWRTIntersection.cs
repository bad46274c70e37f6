/*
 * Picks which direction arrow an intersection cell shows for a route through it. Straight-through
 * routes and the four turns marked as right turns use the base IWCell arrow. The other four turns
 * show ArrowOff or ArrowOn, depending on which further exits the cell has.
 */
using UnityEngine;

public class IWRTIntersection : IWCell {
	
	public GameObject ArrowOff;
	public GameObject ArrowOn;
	
	public override void ShowDirectionArrow(IWDirection cellentry, IWDirection cellexit)
	{
		
		if (cellentry == IWManager.GetOppositeDirection(cellexit))
		{
			base.ShowDirectionArrow(cellentry, cellexit);
			return;
		}
		
		// direct right turns
		if ((cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWEast) 
			|| (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWWest)
			|| (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWNorth)
			|| (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWSouth))
		{
			base.ShowDirectionArrow(cellentry, cellexit);
			return;
		}
		
		// off arrows
		GameObject arrow = null;
		// These tests run in order, so ArrowOn overrides ArrowOff when both tested exits exist:
		// south to east with exits north and west shows ArrowOn. If no test matches, the arrow
		// shown earlier stays.
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWNorth))
			arrow = ArrowOff;
		
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWSouth))
			arrow = ArrowOff;
		
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWEast))
			arrow = ArrowOff;
		
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWWest))
			arrow = ArrowOff;
		
		// left turn arrows
		if (cellentry == IWDirection.IWSouth && cellexit == IWDirection.IWEast && IsExit(IWDirection.IWWest))
			arrow = ArrowOn;
		
		if (cellentry == IWDirection.IWNorth && cellexit == IWDirection.IWWest && IsExit(IWDirection.IWEast))
			arrow = ArrowOn;
		
		if (cellentry == IWDirection.IWWest && cellexit == IWDirection.IWSouth && IsExit(IWDirection.IWNorth))
			arrow = ArrowOn;
		
		if (cellentry == IWDirection.IWEast && cellexit == IWDirection.IWNorth && IsExit(IWDirection.IWSouth))
			arrow = ArrowOn;
		
		
		// assign arrow
		if (arrow != null) {
			// The arrow from an earlier call is hidden first so only one stays visible;
			// _activeDirectionArrow is inherited from IWCell.
			if (_activeDirectionArrow)
				_activeDirectionArrow.SetActive(false);
			
			arrow.SetActive(true);
			_activeDirectionArrow = arrow;
		}
	}
}
