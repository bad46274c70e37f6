/*
 * Drives the shipped game through Play's input lines and then reads world state directly: traffic
 * cars and toll gates, pedestrians and their pool, the day clock and weather, the minimap cache,
 * signs and the fire asset. Each test here calls NewGame, which gives it an empty data folder, or
 * starts the game itself after a new device. StartGame waits for the game manager and its vehicle
 * before letting the world run on. Asset and Running then look up components in a named cell or
 * anywhere in the scene. Several tests call component methods or SendMessage directly to reach
 * cases that input lines can't.
 */
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// Jobs 29 to 34 in the world of the shipped map: traffic, pedestrians, climate, minimap, signs
/// and the fire asset; then the rules they rest on: the pedestrians' pool, the day clock, the
/// weather switch and the fire's health. The ambulance starts at the hospital in cell 0_2, facing
/// south (into 0_1).
/// </summary>
public class LifeTests
{
	/// <summary>
	/// Cast on each read, so it is null until a manager exists and is an IWGameManager; StartGame's
	/// wait loop relies on that.
	/// </summary>
	private static IWGameManager Game
	{
		get { return GameManager.Instance() as IWGameManager; }
	}

	private static void StartGame()
	{
		Play.Do("click Ok", "click Start", "frames 60", "click Tilt");
		// Polls one frame at a time, at most 2000 frames, until both the manager and its vehicle
		// exist; if they never appear the loop just ends and later asserts fail instead of the
		// test hanging.
		for (int i = 0; i < 2000 && (Game == null || Game.VIM == null); i++)
			Play.Do("frames 1");
		// After the vehicle appears, 60 more frames pass before the test reads any cells or
		// assets.
		Play.Do("frames 60");
	}

	private static void NewGame()
	{
		Play.NewDevice();
		StartGame();
	}

	private static T Asset<T>(string cell) where T : IWAsset
	{
		// Looks in the loaded cell keyed by a name such as "1_2"; passing true includes inactive
		// children, so an asset its cell has hidden is still found.
		return IWManager.Instance.Cells[cell].cell.GetComponentInChildren<T>(true);
	}

	/// <summary>
	/// A traffic car of the kind once the traffic system runs one.
	/// </summary>
	private static T Running<T>() where T : Component
	{
		T car = null;
		// Waits up to 300 frames for an active object of that type and returns null if none
		// appears, which makes the caller fail on first use.
		for (int i = 0; i < 300 && car == null; i++)
		{
			Play.Do("frames 1");
			car = Object.FindObjectOfType<T>();
		}
		return car;
	}

	[Fact]
	public void TrafficCarsDriveTheLanesAheadAreRemovedFarAwayAndTollGatesOpenForThem()
	{
		NewGame();
		TrafficLogic car = Running<TrafficLogic>();
		Vector3 start = car.transform.position;
		// The car must have spawned more than 10 units from the ambulance.
		Assert.True((start - Game.VIM.transform.position).magnitude > 10f);
		Play.Do("frames 60");
		// Next is the point the car is heading for, and it must belong to a cell.
		Assert.NotNull(car.Next.GetComponentInParent<IWCell>());
		Assert.True((car.transform.position - start).magnitude > 1f && car.Speed > 0f);

		// Shifting the car 500 units along z puts it far outside the loaded area; within 20 frames
		// the traffic system must have deactivated it.
		car.transform.position += new Vector3(0f, 0f, 500f);
		Play.Do("frames 20");
		Assert.False(car.gameObject.activeSelf);

		// The drive through 0_1 brings cell 1_1 and its toll gate into range, so a SimpleTraffic
		// van can be found next.
		Play.Do("press Tilt/Accelerator", "frames 200", "enter 0_1/Roads/EntryNorth", "release Tilt/Accelerator", "frames 150");
		IWTollGate toll = Asset<IWTollGate>("1_1");
		SimpleTraffic van = Running<SimpleTraffic>();
		// SendMessage calls the gate's trigger handler directly with the van's collider, as a
		// physics overlap would; a disabled GateCollider means the barrier is open.
		toll.SendMessage("OnTriggerEnter", van.GetComponent<Collider>());
		Assert.False(toll.GateCollider.enabled);
		// Switched off with the van inside and on again, the gate still opens for it.
		toll.gameObject.SetActive(false);
		toll.gameObject.SetActive(true);
		toll.SendMessage("OnTriggerEnter", van.GetComponent<Collider>());
		Assert.False(toll.GateCollider.enabled);
		// Once the van leaves, the gate closes again by re-enabling its collider.
		toll.SendMessage("OnTriggerExit", van.GetComponent<Collider>());
		Assert.True(toll.GateCollider.enabled);
	}

	[Fact]
	public void PedestriansWalkTheirChainsWaveAtTheAmbulanceAndAVisitorHoldsASpot()
	{
		NewGame();
		// NPCTPs[0] is the cell's first pedestrian slot, and its NPC walks a chain of targets.
		IWNPCMovement walker = IWManager.Instance.Cells["0_2"].cell.NPCTPs[0].NPC;
		HashSet<int> reached = new HashSet<int>();
		for (int i = 0; i < 60; i++)
		{
			Play.Do("frames 1");
			reached.Add((walker.LastTarget as IWNPCTarget).Id);
		}
		// The set of target ids seen over 60 frames must be exactly {1, 2}: the walker reached its
		// second target and no other.
		Assert.Equal(new HashSet<int> { 1, 2 }, reached);

		// The one in 0_1 stands at the end of its chain and, while the ambulance stops near, waves
		// for a quarter of a second at a time with at least half a second between.
		Play.Do("press Tilt/Accelerator", "frames 200", "release Tilt/Accelerator", "press Tilt/Brake");
		// Brakes until the speed is at most 0.3 or 200 frames pass, so the ambulance stands near
		// the pedestrian in 0_1.
		for (int i = 0; i < 200 && Mathf.Abs(Game.VIM.Velocity) > 0.3f; i++)
			Play.Do("frames 1");
		Play.Do("release Tilt/Brake");
		Animator waver = IWManager.Instance.Cells["0_1"].cell.NPCTPs[0].NPC.Animator;
		int waves = 0;
		// still counts frames since the last frame with Wave set; starting at 99 lets the first
		// wave pass the gap check.
		int still = 99;
		for (int i = 0; i < 240; i++)
		{
			Play.Do("frames 1");
			bool waving = waver.GetBool("Wave");
			// A wave counts only on the frame it begins (still > 0); it must follow at least 15
			// still frames, half a second at the 30 frames per second that Hose also assumes.
			if (waving && still > 0)
			{
				Assert.True(still >= 15);
				waves++;
			}
			still = waving ? 0 : still + 1;
		}
		// 240 frames are eight seconds, and at least two separate waves must begin in them.
		Assert.True(waves >= 2);

		// The hospital's visitor has set off for one of its spots, which it then holds.
		NPCAgentTarget spot = Object.FindObjectOfType<NPCAgent>().Target;
		// The spot must count exactly one agent, the visitor that headed for it.
		Assert.Equal(1, spot.GetAgentCount());
	}

	[Fact]
	public void APedestrianGoesBackToThePoolWithItsCellAndComesBackAliveFromIt()
	{
		NewGame();
		Play.Do("press Tilt/Accelerator", "frames 150", "release Tilt/Accelerator");
		IWManager iw = IWManager.Instance;
		IWCell cell = iw.Cells["0_1"].cell;
		IWNPCMovement waver = cell.NPCTPs[0].NPC;
		RagdollHelper ragdoll = waver.RH;

		// SetDead(true) turns the pedestrian into a ragdoll: animator and hit trigger off, bones
		// under non-kinematic physics, skeleton moved to layer 14.
		waver.SetDead(true);
		Assert.True(ragdoll.Ragdolled && !waver.Animator.enabled && !waver.HitTrigger.enabled);
		Assert.False(ragdoll.SkeletonRoot.GetComponentInChildren<Rigidbody>().isKinematic);
		Assert.Equal(14, ragdoll.SkeletonRoot.layer);

		// Released as the minimap and a depot visit release cells, then shown again.
		iw.ReleaseCell(cell);
		// Releasing the cell deactivates and unparents the pedestrian, returning it to the pool
		// instead of destroying it.
		Assert.False(waver.gameObject.activeSelf);
		Assert.Null(waver.transform.parent);
		// GetCell builds cell 0_1 again and fills its one slot from the pool; Assert.Same below
		// proves the pooled object was reused.
		cell = iw.GetCell(0, 1, 0, -1, IWDirection.IWEast);
		Assert.Equal(1, cell.NPCTPs.Count);
		Play.Do("frames 20");
		Assert.Same(waver, cell.NPCTPs[0].NPC);
		// Back from the pool, the pedestrian is out of ragdoll, with its animator and trigger on
		// and its skeleton on layer 10.
		Assert.True(!ragdoll.Ragdolled && waver.Animator.enabled && waver.HitTrigger.enabled);
		Assert.Equal(10, ragdoll.SkeletonRoot.layer);
	}

	[Fact]
	public void ANightGameLightsTheStreetAndTheHeadlamps()
	{
		Play.NewDevice();
		// DayNight is clicked twice before going back; the assertions that follow expect the game
		// to start at night.
		Play.Do("click Ok", "click Options", "frames 60", "click Options/Panel/Advanced", "frames 60", "click AdvOptions/Panel/DayNight",
			"click AdvOptions/Panel/DayNight", "click AdvOptions/Panel/Back", "frames 60", "click Options/Panel/Back", "frames 60");
		StartGame();
		IWClimate climate = IWClimate.Instance;
		Assert.True(climate.Night);
		Assert.True(Asset<IWStreetLight>("0_2").GetComponentInChildren<Light>().enabled);
		Assert.Equal(Color.yellow, climate.NightMatMaps[0].Target.color);
		Assert.True(Game.VIM.IsHeadlamps());
		Assert.Equal(0.1f, climate.SunLight.intensity, 3);
		Assert.Equal(160f, RenderSettings.fogEndDistance, 3);

		// A level's own glass copied over the lamps' keeps them lit at night.
		IWMaterialSwap swap = new IWMaterialSwap { Base = climate.NightMatMaps[0].Target, Override = new Material { color = Color.white } };
		IWManager.Instance.LevelMaterials = new[] { new IWLevelMaterial { LevelName = "map", Swap = new[] { swap } } };
		IWManager.Instance.SetLevelMaterials("map");
		Assert.Equal(Color.yellow, swap.Base.color);
	}

	[Fact]
	public void TheDayClockTicksEverySecondSwapsTheNightMaterialsAndStopsWhilePaused()
	{
		NewGame();
		IWClimate climate = IWClimate.Instance;
		Material glass = climate.NightMatMaps[0].Target;
		// A 10-second day makes each one-second tick add 0.1, which the later checks on the clock
		// rely on.
		climate.DayLength = 10f;
		climate.SetTime(0.7f);
		for (int i = 0; i < 40 && climate.TimeOfDay < 0.75f; i++)
			Play.Do("frames 1");
		// From 0.7 the first tick lands on exactly 0.8, one step of 0.1 instead of a smooth
		// advance.
		Assert.Equal(0.8f, climate.TimeOfDay, 3);
		Assert.True(climate.Night);
		Assert.Equal(Color.yellow, glass.color);
		Assert.True(climate.SunLight.intensity < 0.5f);

		// Past midnight the clock wraps, and from 0.2 on it is day again.
		for (int i = 0; i < 200 && climate.TimeOfDay > 0.5f; i++)
			Play.Do("frames 1");
		// After wrapping from 1 back to near 0 the clock still counts as night below 0.15.
		Assert.True(climate.TimeOfDay < 0.15f && climate.Night);
		for (int i = 0; i < 100 && climate.Night; i++)
			Play.Do("frames 1");
		// Night ends at 0.2; with 0.1 steps the first day reading is 0.2 or 0.3, hence the range
		// up to 0.31.
		Assert.InRange(climate.TimeOfDay, 0.2f, 0.31f);
		Assert.Equal(Color.black, glass.color);

		float time = climate.TimeOfDay;
		climate.Pause();
		// While paused, 90 frames (three seconds) leave the time unchanged.
		Play.Do("frames 90");
		Assert.Equal(time, climate.TimeOfDay);
		climate.Resume();
		// Resume applies one tick at once: the time is already 0.1 ahead right after the call.
		Assert.Equal(time + 0.1f, climate.TimeOfDay, 3);
		// 45 frames, a second and a half, add exactly one more tick.
		Play.Do("frames 45");
		Assert.Equal(time + 0.2f, climate.TimeOfDay, 3);

		// With a 100001-second day each tick adds about 0.00001, so three seconds move the clock
		// by under 0.001 and it still reads time + 0.2 to three decimals.
		climate.DayLength = 100001f;
		Play.Do("frames 90");
		Assert.Equal(time + 0.2f, climate.TimeOfDay, 3);
	}

	[Fact]
	public void TheWeatherSwitchesByChanceOnItsTimerTheWipersSweepAndTheZonesChooseRainOrSnow()
	{
		NewGame();
		IWClimate climate = IWClimate.Instance;
		Rain rain = Game.VIM.GetComponentInChildren<Rain>();
		// Effects[0] is the snow particles and Effects[1] the rain, as the zone checks below
		// confirm.
		ParticleSystem snowing = IWEffectManager.Instance.Effects[0].GetComponent<ParticleSystem>();
		ParticleSystem raining = IWEffectManager.Instance.Effects[1].GetComponent<ParticleSystem>();
		// With probability 1 a weather roll starts rain; the loop checks every 30 frames, up to 80
		// times, for the vehicle's rain.
		climate.RainProbability = 1f;
		for (int i = 0; i < 80 && !rain.RainParticles.isPlaying; i++)
			Play.Do("frames 30");
		Assert.True(rain.RainParticles.isPlaying);
		Play.Do("click Wipers", "frames 60");
		Assert.True(raining.isPlaying);
		// Within 60 frames of the Wipers click, the first wiper has turned away from its rest
		// rotation.
		Assert.NotEqual(Quaternion.identity, rain.Wipers[0].localRotation);

		// The snow zone stops the vehicle's rain and switches the scene effect to snow; the rain
		// zone switches both back.
		Play.Do("enter 0_1/Snow zone(Clone)", "frames 60");
		Assert.False(rain.RainParticles.isPlaying);
		Assert.True(snowing.isPlaying && !raining.isPlaying);
		Play.Do("enter 0_2/Rain zone(Clone)", "frames 60");
		Assert.True(rain.RainParticles.isPlaying);
		Assert.True(raining.isPlaying && !snowing.isPlaying);

		// Twice as likely to end as to start: with 0.5 it ends on the next roll.
		climate.RainProbability = 0.5f;
		// Rolls come on the weather timer, so the loop waits up to 100 checks of 30 frames for the
		// rain to stop.
		for (int i = 0; i < 100 && rain.RainParticles.isPlaying; i++)
			Play.Do("frames 30");
		Assert.False(rain.RainParticles.isPlaying);
	}

	[Fact]
	public void TheMinimapIsRenderedOnceIntoTheCacheShowsWithItsButtonAndFollowsThePlayer()
	{
		NewGame();
		// One cached tile; its write time is kept to prove that a later start reads the cache
		// instead of rendering again.
		string tile = Path.Combine(Application.persistentDataPath, "map0_2-1.jpg");
		// A first start has already rendered 16 tile files into the data folder before the minimap
		// is ever shown.
		Assert.Equal(16, Directory.GetFiles(Application.persistentDataPath, "map*.jpg").Length);
		System.DateTime written = File.GetLastWriteTimeUtc(tile);
		IWMinimap map = IWMinimap.Instance;
		Assert.False(map.IsVisible());

		Play.Do("click MinimapBtn", "frames 2");
		Assert.True(map.IsVisible() && map.MinimapArrow.activeSelf);
		Transform tiles = map.MinimapParent;
		// The first tile's local position must change after 90 frames of driving, so the map
		// scrolls with the player.
		Vector3 before = tiles.GetChild(0).localPosition;
		Play.Do("press Tilt/Accelerator", "frames 90");
		Assert.NotEqual(before, tiles.GetChild(0).localPosition);
		Assert.NotNull(tiles.GetChild(0).GetComponent<UITexture>().mainTexture);
		Play.Do("click MinimapBtn", "frames 2");
		Assert.False(map.IsVisible());

		// Quitting and restarting on the same device keeps the data folder, so the tile must keep
		// its write time and the minimap be ready.
		Play.Do("click ExitButton", "click QuitYes", "frames 300");
		Play.Restart();
		StartGame();
		Assert.Equal(written, File.GetLastWriteTimeUtc(tile));
		Assert.True(IWMinimap.Instance.IsReady());
	}

	[Fact]
	public void ASignShowsItsTextInItsSizeAndColour()
	{
		NewGame();
		IWText sign = Asset<IWText>("0_2");
		IWTextManager text = IWTextManager.Instance;
		// The hospital sign's text and size go onto the shared text manager's label and its colour
		// onto the text camera's background; the result is a Texture2D in the sign's own material,
		// at a scale of 1.5.
		Assert.Equal("City Hospital", text.TextLabel.text);
		Assert.Equal(32, text.TextLabel.fontSize);
		Assert.Equal(new Color(0.2f, 0.4f, 0.8f, 1f), text.TextCamera.backgroundColor);
		Assert.Same(sign.Mat, sign.GetComponent<Renderer>().material);
		Assert.IsType<Texture2D>(sign.Mat.mainTexture);
		Assert.Equal(new Vector3(1.5f, 1.5f, 1.5f), sign.transform.localScale);

		// A second sign from a base material with a texture renders into a texture of its own.
		sign.BaseMaterial.mainTexture = new Texture2D(256, 64, TextureFormat.ARGB32, false);
		// GetCellAsset(12) makes a new sign; DeSerializeCustom gives it its text, font size, a
		// colour as four numbers and one further number.
		IWText ward = IWManager.Instance.GetCellAsset(12) as IWText;
		ward.DeSerializeCustom(new List<object> { "Ward", 24, new List<object> { 1.0, 1.0, 1.0, 1.0 }, 1.0 });
		Play.Do("frames 3");
		Assert.IsType<Texture2D>(ward.Mat.mainTexture);
		// The new sign's texture must differ from the base material's, so it isn't drawn into the
		// texture the base material holds.
		Assert.NotSame(sign.BaseMaterial.mainTexture, ward.Mat.mainTexture);
	}

	/// <summary>
	/// Sprays for seconds * 30 frames: each frame every active fire's collider receives a water
	/// collision from the hose, then UpdateFires advances burning by the frame's deltaTime before
	/// the frame runs.
	/// </summary>
	private static void Hose(IWFire fire, float seconds)
	{
		ParticleSystem water = fire.Hose.GetComponent<ParticleSystem>();
		// The int counter is compared with a float product: 5 seconds gives 150 frames.
		for (int i = 0; i < seconds * 30; i++)
		{
			foreach (IWFire.Fire blaze in fire.ActiveLod.Fires)
				water.Collide(blaze.FireCollider.gameObject, blaze.FireCollider.transform.position, blaze.FireCollider.transform.position);
			fire.ActiveLod.UpdateFires(Time.deltaTime);
			Play.Do("frames 1");
		}
	}

	[Fact]
	public void TheHouseOfTheMapBurnsAtItsLevelIsPutOutWithWaterAndIsResetToItsModel()
	{
		NewGame();
		IWFire fire = Asset<IWFire>("1_2");
		// Before Initialize the fire shows its unburnt model and has no fire data.
		Assert.True(fire.DefaultObject.activeSelf);
		Assert.Null(fire.FOD);

		FireObjectData fod = new FireObjectData();
		// FireLod 1 picks the second level: only Lods[1] shows, the default model hides, and the
		// component and its trigger helper are turned on.
		fod.FireLod = 1;
		fod.FireTime = 60;
		fire.Initialize(fod);
		Assert.True(fire.Lods[1].LodObject.activeSelf && !fire.Lods[0].LodObject.activeSelf && !fire.DefaultObject.activeSelf);
		Assert.True(fire.enabled && fire.GetComponentInChildren<FireTriggerHelper>().gameObject.activeSelf);

		FireUI ui = GameMenuHelper.Instance.transform.parent.Find("FireUI").GetComponent<FireUI>();
		// Shown again after Hide, the joystick moves once per drag and centres when let go.
		ui.Show(null);
		ui.Hide();
		ui.Show(null);
		Play.Do("frames 1");
		ui.JoyKnob.SendMessage("OnDragStart");
		ui.JoyKnob.SendMessage("OnDrag", new Vector2(50f, 0f));
		// A 50-unit drag reads 0.25 on the X axis; letting go puts it back to 0.
		Assert.Equal(0.25f, ui.ValueX, 3);
		ui.JoyKnob.SendMessage("OnDragEnd");
		Assert.Equal(0f, ui.ValueX);

		// Water power 20 for five seconds of hosing must put out the level's fires, and a fire
		// that is out has a silent audio source.
		fire.ActiveLod.SetWaterPower(20f, ui);
		Hose(fire, 5f);
		Assert.True(fire.Extinguished);
		Assert.Equal(0f, fire.ActiveLod.Fires[1].FireCollider.GetComponent<AudioSource>().volume);

		// Reset shows the model again and hides the level; the trigger helper is found only
		// because true includes inactive children.
		fire.Reset();
		Assert.True(fire.DefaultObject.activeSelf && !fire.Lods[1].LodObject.activeSelf);
		Assert.False(fire.GetComponentInChildren<FireTriggerHelper>(true).gameObject.activeSelf);
	}

	[Fact]
	public void AFireGrowsTenPerSecondUpToItsMaxAndABurnedOneStaysOut()
	{
		NewGame();
		IWFire fire = Asset<IWFire>("1_2");
		FireObjectData fod = new FireObjectData();
		// Data with no fields set starts every fire at half a maximum that lies between 80 and
		// 120, and the component stays disabled.
		fire.Initialize(fod);
		IWFire.Fire blaze = fire.ActiveLod.Fires[0];
		ParticleSystem flames = blaze.Particles[0];
		Assert.InRange(blaze.ActiveMaxHealth, 80f, 120f);
		Assert.Equal(blaze.ActiveMaxHealth / 2f, blaze.ActiveHealth, 3);
		Assert.False(fire.enabled);

		// Health grows 10 per second: for a maximum of 100 it goes from 50 to 60, and the flame
		// size follows health over maximum, 0.6.
		fire.ActiveLod.UpdateFires(1f);
		Assert.Equal(blaze.ActiveMaxHealth / 2f + 10f, blaze.ActiveHealth, 3);
		Assert.Equal(blaze.ActiveHealth / blaze.ActiveMaxHealth, flames.main.startSizeMultiplier, 3);
		// Ten more seconds would add 100, but health stops at the maximum.
		fire.ActiveLod.UpdateFires(10f);
		Assert.Equal(blaze.ActiveMaxHealth, blaze.ActiveHealth, 3);

		fod.Burned = true;
		// A burned fire starts at zero health with flames at half lifetime, and further updates
		// leave it at zero.
		fire.Initialize(fod);
		Assert.Equal(0f, blaze.ActiveHealth);
		Assert.Equal(0.5f, flames.main.startLifetimeMultiplier, 3);
		fire.ActiveLod.UpdateFires(5f);
		Assert.Equal(0f, blaze.ActiveHealth);
	}
}
