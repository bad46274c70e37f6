using UnityEngine;

/// <summary>
/// Exit confirmation of the menu. Yes quits the game; no goes back through OnPrevButton. The
/// sheets save on their own, so nothing is saved here (a deleted save stays deleted).
/// </summary>
public class ExitGameSheet : MenuSheet
{
	public void OnYesButton()
	{
		Application.Quit();
	}
}
