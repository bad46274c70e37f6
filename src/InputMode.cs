/// <summary>
/// Steering input chosen in the options; the value indexes IWGameManager.PlayerInput and the option
/// toggles, whose Tag.IntValue gives the mode: tilting the device or the on-screen wheel
/// (TiltPlayerInput, WheelPlayerInput). A gamepad is found by itself.
/// </summary>
public enum InputMode
{
	eTilt = 0,
	eWheel = 1
}
