using UnityEngine;

/// <summary>
/// Shown instead of the level load until the first patient is delivered: the player picks how to
/// drive, and the world is loaded. Each control button's Tag IntValue is an InputMode.
/// </summary>
public class ControlsSheet : MenuSheet
{
	public MenuSheet Loadlevel;
	public AudioClip StartEngine;

	public void OnControlsSelected()
	{
		Tag tag = UIButton.current.GetComponent<Tag>();

		_local.InputMode = (InputMode)tag.IntValue;
		_local.Save(_data);

		NGUITools.PlaySound(StartEngine, 0.5f);
		Globals.NextLevelName = "IW_World";
		_manager.ActivateSheet(Loadlevel, false, 0f);
	}
}
