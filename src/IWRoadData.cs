/*
 * Pairs a direction with a traffic waypoint as a plain data holder.
 */
using UnityEngine;

public class IWRoadData {
	
	public IWDirection direction;
	public TrafficWaypoint waypoint;
}
