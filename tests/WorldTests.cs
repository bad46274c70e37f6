/*
 * Drives the loaded world through simulated input and checks loading progress, driving, steering,
 * HUD buttons, a gamepad, GPS routing, quitting with a saved position, and the quality drop on
 * slow frames. StartGame is the shared way in: it leaves the menu, waits for the game manager and
 * its vehicle, and returns the loading texts it saw. Game and Patient read state from the running
 * world's manager. The route test also calls the route search directly, and the overpass test
 * needs no world at all.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

/// <summary>
/// Jobs 19 to 21, 28 and 35: the world loaded from the shipped map, driving, the GPS, quitting and
/// saving, slow frames; then the route search's rules. The ambulance starts at the hospital in cell
/// 0_2, facing south (into 0_1).
/// </summary>
public class WorldTests
{
	/// <summary>
	/// Null until the world's game manager is loaded, because the as cast gives null for any other
	/// manager.
	/// </summary>
	private static IWGameManager Game
	{
		get { return GameManager.Instance() as IWGameManager; }
	}

	/// <summary>
	/// From the main menu into the world until the vehicle is on the road and the screen faded in;
	/// returns the overlay texts seen while loading.
	/// </summary>
	private static List<string> StartGame(string controls = "Tilt")
	{
		// Begins by closing the first notice, so it expects the welcome sheet as it is after
		// NewDevice.
		Play.Do("click Ok", "click Start", "frames 60", "click " + controls);
		List<string> texts = new List<string>();
		// Allows up to 2000 frames for the game and its vehicle to exist, keeping each distinct
		// non-empty overlay text once, in the order first seen.
		for (int i = 0; i < 2000 && (Game == null || Game.VIM == null); i++)
		{
			Play.Do("frames 1");
			string text = Play.Label("Overlay/Text");
			if (!string.IsNullOrEmpty(text) && !texts.Contains(text))
				texts.Add(text);
		}
		// 60 more frames let the fade-in finish.
		Play.Do("frames 60");
		return texts;
	}

	private static void NewGame()
	{
		Play.NewDevice();
		StartGame();
	}

	private static PatientObjectData Patient(int number)
	{
		return Game.GameData.GetPatientObjectDataNum(number);
	}

	[Fact]
	public void TheWorldLoadsFromTheMapWhileTheMapIsPreparedAndTheAmbulanceStartsAtTheHospital()
	{
		Play.NewDevice();
		List<string> texts = StartGame();

		Assert.Equal(16, IWManager.Instance.Cells.Count);
		// The map has 16 cells; the preparing texts are checked at the first, ninth and sixteenth
		// distinct entries, so at least 16 distinct texts must appear.
		Assert.Equal(new[] { "Preparing...0%", "Preparing...50%", "Preparing...94%" }, new[] { texts[0], texts[8], texts[15] });
		// Once loading ends, the overlay text is empty, its animation has stopped and its value is
		// back at 0.
		Assert.Equal("", Play.Label("Overlay/Text"));
		Assert.False(OverlayManager.Instance.IsPlaying());
		Assert.Equal(0f, OverlayManager.Instance.Overlay.value);
		Assert.Equal("0_2", IWPlayer.Instance.Cell.GetKey());
		// The vehicle stands within 1 unit of the spawn point of the hospital, which is the first
		// asset of cell 0_2.
		Assert.True((Game.VIM.transform.position - (IWPlayer.Instance.Cell.Assets[0] as IWHospital).Spawn.position).magnitude < 1f);
		// Cell 0_1, which the ambulance faces, and cell 1_2 are loaded around the start cell.
		Assert.True(IWManager.Instance.IsCellVisible("0_1") && IWManager.Instance.IsCellVisible("1_2"));
	}

	[Fact]
	public void ThrottleDrivesTheAmbulanceWhichBurnsFuelAndCountsItsDistance()
	{
		NewGame();
		Vector3 start = Game.VIM.transform.position;
		Play.Do("press Tilt/Accelerator", "frames 90");

		Assert.True(int.Parse(Play.Label("HUD/Speed")) > 20);
		// From the southward start, driving straight on moves toward lower world x.
		Assert.True(Game.VIM.transform.position.x < start.x - 10f);
		Assert.True(Game.VIM.TravelDistance > 100);
		// Fuel falls under 100 and the HUD gauge under a fill of 1.
		Assert.True(Game.VIM.GetFuelLevel() < 100f);
		Assert.True(GameMenuHelper.Instance.Fuel.fillAmount < 1f);
	}

	[Fact]
	public void TheWheelControlSteersEachWayAndCentresWhenLetGo()
	{
		Play.NewDevice();
		StartGame("Wheel");
		Transform wheel = Program.Find("Wheel/SteeringWheel").transform;
		float heading = Game.VIM.transform.eulerAngles.y;
		// The two drags turn the wheel model to 270 degrees about z, compared to one decimal
		// place, and raise the heading by more than 5 degrees.
		Play.Do("press Wheel/Accelerator", "frames 60", "drag Wheel/SteeringWheel 0 0.5", "drag Wheel/SteeringWheel 0.5 0", "frames 30");
		Assert.Equal(270f, wheel.eulerAngles.z, 1);
		Assert.True(Game.VIM.transform.eulerAngles.y > heading + 5f);

		// Letting go returns the wheel to 0 degrees.
		Play.Do("release Wheel/SteeringWheel", "frames 30");
		Assert.Equal(0f, wheel.eulerAngles.z, 1);
		heading = Game.VIM.transform.eulerAngles.y;
		// The mirrored drag to -0.5 steers the other way and lowers the heading.
		Play.Do("drag Wheel/SteeringWheel 0 0.5", "drag Wheel/SteeringWheel -0.5 0", "frames 30");
		Assert.True(Game.VIM.transform.eulerAngles.y < heading - 5f);
	}

	[Fact]
	public void TheHudButtonsSwitchCruiseLightsCameraWipersAndBeacons()
	{
		NewGame();
		// Cruise control is switched on while moving and the throttle released; the vehicle must
		// stay above 5 after 60 frames.
		Play.Do("press Tilt/Accelerator", "frames 120", "click CruiseControl", "release Tilt/Accelerator", "frames 60");
		Assert.Equal(Color.blue, GameMenuHelper.Instance.CruiseControl.defaultColor);
		Assert.True(Game.VIM.Velocity > 5f);

		Play.Do("click Headlights", "click HeadlightBeam", "click DriverCamera", "click Wipers", "click BeaconsBtn", "frames 5");
		// Headlights plus the beam button leave the second lamp set on and the first off, and the
		// label reads HIGH.
		Assert.True(Game.VIM.Headlamps[1].activeSelf && !Game.VIM.Headlamps[0].activeSelf);
		Assert.Equal("HIGH", Play.Label("HeadlightBeam/Label"));
		Assert.Equal("2", Play.Label("DriverCamera/Label"));
		Assert.True(Game.VIM.Dashboard.enabled);
		Assert.Equal(SSTools.darkgreen, GameMenuHelper.Instance.Wipers.defaultColor);
		Assert.True(Game.VIM.Beacons.IsActive);
	}

	[Fact]
	public void AGamepadDrivesTheAmbulanceAndItsButtonsSignalAndHonk()
	{
		Play.NewDevice();
		// The pad is connected before the game starts, so it is in place when the world loads.
		Input.SetJoysticks("Pad");
		StartGame();
		Input.SetAxis("ThrottleAxis", 1f);
		Input.PressButton("DirLeft");
		Play.Do("frames 60");
		Assert.True(Game.VIM.Velocity > 5f);
		Assert.True(Game.VIM.GetComponent<TurnSignals>().Left);

		// The horn plays for one frame per press: playing after the first frame, stopped after the
		// next.
		Input.PressButton("Horn");
		Play.Do("frames 1");
		Assert.True(Game.VIM.HornAudio.isPlaying);
		Play.Do("frames 1");
		Assert.False(Game.VIM.HornAudio.isPlaying);
	}

	[Fact]
	public void TheGpsListsPatientsAndRoutesToTheChosenOneUntilItIsReached()
	{
		Play.NewDevice();
		// The hospital cell's depot entry from the north is left unassigned; a pointer on its west
		// exit faces north, away from the ambulance.
		IWHospitalCell prefab = WorldPrefabs.Cells[9].GetComponent<IWHospitalCell>();
		prefab.EnterFromNorth = null;
		new GameObject("Pointer").transform.parent = prefab.ExitToWest.transform;
		StartGame();
		// Patients in the cells in sight (101, 146, 202) are not offered; with 302 resting, the
		// difficult one left is 301.
		Patient(302).ResetTime = SSTools.Seconds() + 3600;
		Play.Do("click GPS", "frames 20");
		UILabel[] items = GameMenuHelper.Instance.SimpleGPS.Grid.GetComponentsInChildren<UILabel>();
		Assert.Equal(new[] { "Simple - 5km", "Simple - 5km", "Normal - 5km", "Difficult - 4km" }, System.Array.ConvertAll(items, l => l.text));
		// Choosing the first offer routes 5km out through the west exit, while the Pointer under
		// that exit stays hidden.
		Play.Do("click GPSPatient(Clone)", "frames 20");
		IWHospitalCell hospital = IWPlayer.Instance.Cell as IWHospitalCell;
		Assert.Equal("5km", Play.Label("HUD/RouteDistance"));
		Assert.True(hospital.ExitToWest.activeSelf);
		Assert.False(hospital.ExitToWest.transform.Find("Pointer").gameObject.activeSelf);

		// The patient in the next cell to the south, the way the ambulance faces.
		Game.OnNavigateToEmergency(Patient(101));
		Assert.Equal("1km", Play.Label("HUD/RouteDistance"));
		Assert.True(hospital.ExitToSouth.activeSelf && !hospital.ExitToWest.activeSelf);
		// Entering 0_1 through its north entry reaches the patient's cell, which clears the route
		// distance and the route target.
		Play.Do("press Tilt/Accelerator", "frames 200", "enter 0_1/Roads/EntryNorth", "frames 60");

		Assert.Equal("0_1", IWPlayer.Instance.Cell.GetKey());
		Assert.Null(Program.Find("HUD/RouteDistance"));
		Assert.Null(IWManager.Instance.RouteTarget);
	}

	[Fact]
	public void QuittingSavesTheVehicleAndTheNextGameStartsWhereItStopped()
	{
		Play.NewDevice();
		// Patient 101 is held out for an hour, as a long id and a long expiry time, before the
		// world loads.
		MenuGameManager.Instance.GameData.PodData = new Dictionary<string, object> { { "expatients", new List<object> { new List<object> { 101L, (long)SSTools.Seconds() + 3600 } } } };
		StartGame();
		Play.Do("press Tilt/Accelerator", "frames 200", "enter 0_1/Roads/EntryNorth", "frames 60", "click ExitButton", "frames 5");
		// The exit button stops the game clock while it asks whether to quit.
		Assert.Equal(0f, Time.timeScale);
		// Fuel is read here; the saved value may be up to 0.01 lower, as the range below allows.
		float fuel = Game.VIM.GetFuelLevel();

		Play.Do("click QuitYes", "frames 300");
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		Play.Restart();
		VehicleProperties vp = MenuGameManager.Instance.GameData.GetVehicle(0);
		// The spawn is stored as the cell key followed by the side the vehicle entered from.
		Assert.Equal("0_1 IWNorth", vp.SpawnCell);
		Assert.False(vp.InDepot);
		Assert.True(vp.Mileage > 0);
		Assert.InRange(vp.Fuel, fuel - 0.01f, fuel);

		StartGame();
		Assert.Equal("0_1", IWPlayer.Instance.Cell.GetKey());
		// The next game starts in 0_1 with the saved fuel, and patient 101 is still unavailable.
		Assert.Equal(vp.Fuel, Game.VIM.GetFuelLevel());
		Assert.False(Patient(101).IsAvailable());
	}

	[Fact]
	public void QuittingWhileTheWorldLoadsGoesBackToTheMenu()
	{
		Play.NewDevice();
		Play.Do("click Ok", "click Start", "frames 60", "click Tilt");
		// Waits up to 2000 frames for the 50% text, so the quit comes mid-load.
		for (int i = 0; i < 2000 && Play.Label("Overlay/Text") != "Preparing...50%"; i++)
			Play.Do("frames 1");
		Play.Do("key Escape", "frames 2", "click QuitYes", "frames 300");
		Assert.Equal("Menu", SceneManager.GetActiveScene().name);
		// After quitting from the paused loader, the clock is back at 1 in the menu.
		Assert.Equal(1f, Time.timeScale);
	}

	[Fact]
	public void SlowFramesLowerTheQualityOnceAfterThreeSeconds()
	{
		NewGame();
		Assert.Equal(Quality.eHigh, LocalPlayer.Instance().GameQuality);
		// At 0.1 s a frame, 25 frames are 2.5 s and quality stays high; 20 more make 4.5 s, past
		// three seconds, and quality drops.
		EngineLoop.FrameTime = 1f / 10f;
		try
		{
			Play.Do("frames 25");
			Assert.Equal(Quality.eHigh, LocalPlayer.Instance().GameQuality);
			Play.Do("frames 20");
			Assert.Equal(Quality.eLow, LocalPlayer.Instance().GameQuality);
			Assert.Equal(0, QualitySettings.GetQualityLevel());
			// The drop also sets the engine quality level to 0 and the asset quality to 1, and
			// removes the traffic system.
			Assert.Equal(1, IWManager.Instance.AssetQuality);
			Assert.Null(TrafficSystem.Instance());

			// Raised again by hand, the quality holds through 60 more slow frames (6 s), so the
			// drop happens only once.
			LocalPlayer.Instance().GameQuality = Quality.eHigh;
			Play.Do("frames 60");
			Assert.Equal(Quality.eHigh, LocalPlayer.Instance().GameQuality);
		}
		finally
		{
			// The frame time is static, so it is put back to 1/30 even when an assertion fails.
			EngineLoop.FrameTime = 1f / 30f;
		}
	}

	[Fact]
	public void TheRouteSearchCrossesCellsThroughTheTargetsSideAndFindsNoneToAnUnreachableSide()
	{
		NewGame();
		IWManager iw = IWManager.Instance;
		TrafficWaypoint here = IWPlayer.Instance.Waypoint;

		// Patient 102 waits in 1_0, reached from its east side, so from 0_0.
		IWManager.IWRouteData route = iw.FindRouteToCell(1, 0, IWDirection.IWEast, here);
		List<string> keys = new List<string>();
		foreach (IWManager.IWPathData step in route.path)
			keys.Add(step.key);
		Assert.Equal(new[] { "0_2", "1_2", "1_1", "0_1", "0_0", "1_0" }, keys);
		Assert.Equal(IWDirection.IWEast, route.path[5].entry);

		// Patient 202 in 0_3 is reached from its west side; its east side is the edge of the map.
		Assert.Equal("0_3", iw.FindRouteToCell(0, 3, IWDirection.IWWest, here).path[^1].key);
		// With these extra arguments, a side at the map's edge yields an empty path, while the
		// default call to the start cell's north side yields null.
		Assert.Equal(0, iw.FindRouteToCell(0, 3, IWDirection.IWEast, here, IWDestinationType.IWDestination1, false).path.Count);
		Assert.Null(iw.FindRouteToCell(0, 2, IWDirection.IWNorth, here));

		// Pointing 202's access at its unreachable east side makes navigation fail with a notice.
		Patient(202).AccessFrom = (int)IWDirection.IWEast;
		Game.OnNavigateToEmergency(Patient(202));
		Play.Do("frames 5");
		Assert.Equal("Unable to find patient!", Play.Label("Notification/Text"));

		// A drive built from the spawn passes over a cell whose data lists more destination slots
		// than its prefab has.
		iw.Cells["0_1"].destassets[0] = -1;
		iw.Cells["0_1"].destassets.Add(0);
		// No assertion follows: the test passes if building the route over the altered 0_1 data
		// does not throw.
		iw.BuildRoute(1);
	}

	[Fact]
	public void AnOverpassShowsTheArrowOfARouteShownAgain()
	{
		// Built on a bare GameObject, with no world loaded.
		IWOverpassIntersection overpass = new GameObject("Overpass").AddComponent<IWOverpassIntersection>();
		overpass.Exits = IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWEast;
		overpass.ArrowStraightR = new GameObject("ArrowStraightR");
		overpass.ShowDirectionArrow(IWDirection.IWSouth, IWDirection.IWNorth);
		// A second call for the same turn must leave the straight arrow on.
		overpass.ShowDirectionArrow(IWDirection.IWSouth, IWDirection.IWNorth);
		Assert.True(overpass.ArrowStraightR.activeSelf);
	}
}
