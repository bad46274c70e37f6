/// <summary>
/// Accessory slot of a vehicle; the value indexes VehicleProperties' five-slot accessory array, so
/// values stay within 0 to 4.
/// </summary>
public enum AccessoryType
{
	eBeacons = 0,
	eExhaust = 1
}
