/// <summary>
/// Turn a traffic waypoint leads into (TrafficWaypoint.Turn); the scene's waypoints set it and the
/// game's code names no value.
/// </summary>
public enum TurnDirection
{
}
