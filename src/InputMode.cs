/// <summary>
/// Steering input chosen in the options; the value indexes IWGameManager.PlayerInput and the option
/// toggles, whose Tag.IntValue gives the other modes.
/// </summary>
public enum InputMode
{
	eTilt = 0
}
