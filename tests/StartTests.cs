/*
 * Checks the main menu from a first start: the new saved profile, login overriding a saved vehicle
 * the server does not list as owned, the one-time rating reward, the exit sheet, stored settings,
 * queued messages and notices, and the way into the level loader. Tests set profile values such as
 * the job count, save them with LocalPlayer.Save and then restart, so the next start reads them.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstStartReachesTheMainMenuWithANewSavedProfile()
	{
		Play.NewDevice();

		// A new device starts with $500 and a profile saved under the PlayerPrefs key "save".
		Assert.Equal("$500", Play.Label("Welcome/Panel/Funds"));
		Assert.True(UnityEngine.PlayerPrefs.HasKey("save"));
	}

	[Fact]
	public void LoginPutsTheServersFundsItemsAndVehiclesOnScreen()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Depot", "frames 60", "click Burner", "frames 5", "click Buy", "frames 30");
		// The save points at a vehicle the server does not list as owned.
		LocalPlayer.Instance().VehicleID = 1;
		// Save writes the changed id into the stored profile before the restart.
		LocalPlayer.Instance().Save(MenuGameManager.Instance.GameData);

		Play.Restart();

		// The Burner took $300 of the $500, as the $200 after login shows.
		Assert.Equal("$200", Play.Label("Welcome/Panel/Funds"));
		Assert.True(GameObject.Find("Depot/Burner").activeSelf);
		// Login replaces the saved id with 0, the vehicle the server lists, and the garage then
		// shows the Ambulance.
		Assert.Equal(0, LocalPlayer.Instance().VehicleID);
		Play.Do("click Garage", "frames 60");
		Assert.Equal("Ambulance", Play.Label("LCD/VehicleName"));
	}

	[Fact]
	public void RatePromptAfterFivePatientsPaysOnceAndIsNotAskedAgain()
	{
		Play.NewDevice();
		// Five jobs, saved, make the next start ask for a rating.
		APIManager.Instance.Jobs = 5;
		LocalPlayer.Instance().Save(MenuGameManager.Instance.GameData);

		Play.Restart();
		Assert.Contains("$500", Play.Label("Rate/Description"));
		Play.Do("click RateOk", "frames 30");

		// Accepting pays the $500 the prompt names, so funds go from $500 to $1000.
		Assert.Equal("$1000", Play.Label("Welcome/Panel/Funds"));
		Assert.Null(Program.Find("Rate"));
		// The prompt stays away after a further restart as well, so it is asked only once.
		Play.Restart();
		Assert.Null(Program.Find("Rate"));
	}

	[Fact]
	public void ExitSheetGoesBackOnNoAndQuitsOnYes()
	{
		Play.NewDevice();
		// No returns to the welcome sheet without asking the engine to quit.
		Play.Do("click Ok", "click Exit", "frames 60", "click No", "frames 60");
		Assert.Same(MenuGameManager.Instance.WelcomeSheet, MenuGameManager.Instance.SheetManager.ActiveSheet);
		Assert.False(EngineLoop.QuitRequested);

		// Yes sets the quit request within one frame.
		Play.Do("click Exit", "frames 60", "click Yes", "frames 1");
		Assert.True(EngineLoop.QuitRequested);
	}

	[Fact]
	public void SettingsComeBackOnTheNextStart()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Options", "frames 60", "click TrafficOff", "click Back", "frames 60");

		Play.Restart();

		// The setting and the options toggle both come back from the saved profile.
		Assert.False(LocalPlayer.Instance().Traffic);
		Play.Do("click Options", "frames 60");
		Assert.True(Program.Find("TrafficOff").GetComponent<UIToggle>().value);
	}

	[Fact]
	public void MessagesShowOneAfterAnotherAndPauseTheGame()
	{
		Play.NewDevice();
		// The first-start notice is already showing, so the new message waits behind it.
		MessageManager.Instance.AddMessage("Second");
		Assert.Equal("We use device identifiers to personalise your profile and ads.", Play.Label("MessageBox/Message"));
		// The game clock stays at 0 while any message is on screen, and returns to 1 only once the
		// last one is closed and the box is gone.
		Assert.Equal(0f, Time.timeScale);

		Play.Do("click Ok", "frames 30");
		Assert.Equal("Second", Play.Label("MessageBox/Message"));
		Assert.Equal(0f, Time.timeScale);

		Play.Do("click Ok", "frames 30");
		Assert.Null(Program.Find("MessageBox"));
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SheetNoticesShowOneAfterAnother()
	{
		Play.NewDevice();
		// Two taps queue two notices: "Off" is on screen after 80 frames, and "On" replaces it 20
		// frames later.
		Play.Do("click Ok", "click Options", "frames 60", "click TrafficOff", "click TrafficOff", "frames 80");
		Assert.Equal("Traffic 'Off'", Play.Label("Notification/Text"));

		Play.Do("frames 20");
		Assert.Equal("Traffic 'On'", Play.Label("Notification/Text"));
	}

	[Fact]
	public void FirstGameAsksForControlsThenTheLoaderLoadsTheWorld()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Start", "frames 60");
		// With no jobs done yet, Start opens the controls sheet instead of loading.
		Assert.Same(MenuGameManager.Instance.WelcomeSheet.Controls, MenuGameManager.Instance.SheetManager.ActiveSheet);

		AudioSource music = GameObject.Find("_GameManager_").GetComponent<AudioSource>();
		// The menu music plays at the player's volume until loading starts, when it drops to 0.
		Assert.Equal(LocalPlayer.Instance().MusicVolume, music.volume);
		Play.Do("click Tilt");
		// Waits up to 300 frames for the loader scene.
		for (int i = 0; i < 300 && SceneManager.GetActiveScene().name != "LevelLoader"; i++)
			Play.Do("frames 1");

		Assert.Equal("LevelLoader", SceneManager.GetActiveScene().name);
		Assert.Equal(0f, music.volume);
		Assert.Equal("IW_World", Globals.NextLevelName);
	}

	[Fact]
	public void LaterGamesGoStraightToTheLoader()
	{
		Play.NewDevice();
		// With one job saved, Start skips the controls sheet and opens the loading sheet at once.
		APIManager.Instance.Jobs = 1;
		LocalPlayer.Instance().Save(MenuGameManager.Instance.GameData);
		Play.Restart();

		Play.Do("click Start", "frames 1");
		Assert.Same(MenuGameManager.Instance.WelcomeSheet.Loadlevel, MenuGameManager.Instance.SheetManager.ActiveSheet);
		Assert.Equal("IW_World", Globals.NextLevelName);
	}
}
