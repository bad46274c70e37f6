/// <summary>
/// Side of a map cell. The values are bits, so a cell's exits and a route target's entry can hold
/// several sides OR-ed together and be tested with &amp;; 0 means no side (or any side where a
/// caller asks for one at random). Each single value stays below 10, because IWCell keys its
/// arrows as entry * 10 + exit. No [Flags]: a combined mask prints as a number (IWManager).
/// The names carry the compass word that IWGameManager.ParseSpawn looks for.
/// </summary>
public enum IWDirection
{
	IWNorth = 1,
	IWSouth = 2,
	IWWest = 4,
	IWEast = 8
}
