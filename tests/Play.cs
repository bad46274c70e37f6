using System;
using System.IO;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Runs the game as the example does: the same scene builders and the same input lines. Each test
/// starts a new device (an empty data folder) or restarts the app on the same one.
/// </summary>
public static class Play
{
	private static bool _registered;

	/// <summary>
	/// A first start on a new device, up to the main menu.
	/// </summary>
	public static void NewDevice()
	{
		string folder = Path.Combine(Path.GetTempPath(), "game-tests", Guid.NewGuid().ToString("N"));
		Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", folder);
		Restart();
	}

	/// <summary>
	/// Quits the app and starts it again on the same device, up to the main menu.
	/// </summary>
	public static void Restart()
	{
		EngineLoop.Reset();
		// The game's static state lives as long as the process does; a new start begins without it.
		typeof(LocalPlayer).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(IAPManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		typeof(AchievementManager).GetField("_instance", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, null);
		Globals.BillerReady = false;
		WelcomeSheet.gbFirstTime = true;
		if (!_registered)
		{
			Program.Register();
			_registered = true;
		}
		UnityEngine.SceneManagement.SceneManager.LoadScene("Intro");
		if (!Program.RunToMainMenu())
			throw new InvalidOperationException("the main menu did not come up");
	}

	/// <summary>
	/// One line of input, as the example reads it ("click Start", "frames 30", ...).
	/// </summary>
	public static void Do(params string[] lines)
	{
		foreach (string line in lines)
			Program.Do(line);
	}

	public static string Label(string path)
	{
		GameObject go = Program.Find(path);
		return go == null ? null : go.GetComponent<UILabel>().text;
	}
}
