/// <summary>
/// Gearbox mode handed to VehicleInputManager.Initialize as an int: 0 drives forward and reverses
/// on the brake, 1 keeps the automatic without auto-reverse, 2 and above use the manual shifter.
/// eNone has no toggle of its own in the options (OptionsSheet shows it on the first one).
/// </summary>
public enum GearboxType
{
	eFront = 0,
	eAutomatic = 1,
	eNone = 2
}
