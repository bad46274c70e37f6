/*
 * Builds the IW_World scene in code. Build makes one root object per part (camera, sun, world,
 * climate, traffic, game manager, UI), adds components through SceneKit and fills their fields
 * with prefabs from WorldPrefabs and Catalogue. The private helpers each build one piece under the
 * parent they are given and return the component that Build or Hud stores. The camera and sun are
 * created first because later parts take them as references: the camera goes to the climate and
 * the game manager, and the sun goes to the climate and the minimap. The roots go to
 * SceneKit.Activate only after every field has been set.
 */
using System;
using UnityEngine;

/// <summary>
/// Scene "IW_World": the main camera with its rigs, the sun, the tile world (IWManager with the
/// map's cell, asset and pedestrian prefabs, a visitor and the signs' text renderer), the climate
/// with its weather effects and night materials, traffic with its cars, the minimap, the
/// `_GameManager_` (IWGameManager) and the UI: the HUD of GameMenuHelper with its dialogs, the
/// driving controls, the overlay, the message box, the notification line and the fire panel.
/// </summary>
public static class WorldScene
{
	public static void Build()
	{
		Console.WriteLine("== scene IW_World ==");
		// Passing true to GetComponentsInChildren also finds inactive vehicles, so every vehicle
		// prefab in the game data gets its driving parts before any part of the scene refers to
		// it.
		foreach (VehicleProperties vp in Catalogue.GameData.GetComponentsInChildren<VehicleProperties>(true))
			WorldPrefabs.DrivingParts(vp.Prefab);

		GameObject cameraRoot = SceneKit.Root("Main Camera");
		Camera cam = SceneKit.Add<Camera>(cameraRoot);
		// The tag lets Unity's Camera.main find this camera.
		cameraRoot.tag = "MainCamera";
		SceneKit.Add<AudioListener>(cameraRoot);
		// All three camera behaviours sit on one object and none is given a target here. The
		// smooth and free views return while their Target is null, and the top view acts only once
		// the camera has a parent.
		SceneKit.Add<CameraSmoothFollow>(cameraRoot);
		SceneKit.Add<CameraFreeView>(cameraRoot);
		SceneKit.Add<CameraTopFollow>(cameraRoot);

		GameObject sunRoot = SceneKit.Root("Sun");
		Light sun = SceneKit.Add<Light>(sunRoot);

		GameObject worldRoot = SceneKit.Root("World");
		IWManager iw = SceneKit.Add<IWManager>(worldRoot);
		iw.CellPrefabs = WorldPrefabs.Cells;
		iw.Assets = WorldPrefabs.Assets;
		iw.DirectionPrefabs = WorldPrefabs.Arrows;
		iw.NPCWaypoint = WorldPrefabs.PedestrianTarget;
		// The pedestrian list holds a single prefab.
		iw.NPCPrefabs = new GameObject[] { WorldPrefabs.Pedestrian };
		WorldPrefabs.Visitor(worldRoot);
		SignText(worldRoot);
		// An empty array rather than null, so the level has no extra materials.
		iw.LevelMaterials = new IWLevelMaterial[0];

		GameObject climateRoot = SceneKit.Root("Climate");
		IWClimate climate = SceneKit.Add<IWClimate>(climateRoot);
		climate.SunLight = sun;
		climate.MainCam = cam;
		// Two day presets: night at time 0 with sun 0.1, and noon at time 0.5 with sun 1. Climate
		// turns these into fog from 10 to 160 at night and from 100 to 250 at noon.
		climate.DayClimate = new IWClimateData[] { Climate("Night", 0f, 0.1f), Climate("Noon", 0.5f, 1f) };
		// Rain and snow keep the noon time but dim the sun. Rain at 0.6 gives fog from 60 to 210,
		// and snow at 0.7 gives fog from 70 to 220.
		climate.RainData = Climate("Rain", 0.5f, 0.6f);
		climate.SnowData = Climate("Snow", 0.5f, 0.7f);
		climate.NightMatMaps = WorldPrefabs.NightMaterials;
		IWEffectManager effects = SceneKit.Add<IWEffectManager>(climateRoot);
		// The particle systems are created under the climate root, snow first and then rain, and
		// the effect list keeps that order.
		effects.Effects = new GameObject[] { SceneKit.Child<ParticleSystem>(climateRoot, "Snow").gameObject, SceneKit.Child<ParticleSystem>(climateRoot, "Rain").gameObject };

		GameObject trafficRoot = SceneKit.Root("Traffic");
		TrafficSystem traffic = SceneKit.Add<TrafficSystem>(trafficRoot);
		// A layer mask holding only the ground layer, since layer n is the single bit 1 << n.
		traffic.Ground.value = 1 << WorldPrefabs.GroundLayer;
		traffic.Vehicles = WorldPrefabs.TrafficCars(trafficRoot);

		GameObject gmRoot = SceneKit.Root("_GameManager_");
		IWGameManager gm = SceneKit.Add<IWGameManager>(gmRoot);
		SceneKit.Add<PerformanceStats>(gmRoot);
		// The game manager gets the game data prefab, whose vehicles were prepared at the top of
		// Build.
		gm.GameDataPrefab = Catalogue.GameData;
		gm.MainCamera = cam;

		GameObject ui = SceneKit.Root("UI Root");
		SceneKit.Add<UIPanel>(ui);
		GameMenuHelper hud = Hud(ui);
		// The driving inputs come back in InputMode order, so the game manager can index them by
		// the chosen mode.
		gm.PlayerInput = Controls(ui);
		gm.Notification = SceneKit.Child<SSNotification>(ui, "Notification");
		// The notification text is a label inside the notification object. It fades with a 0.3
		// second alpha tween and starts inactive.
		gm.Notification.Label = SceneKit.Label(gm.Notification.gameObject, "Text");
		SceneKit.Tween<TweenAlpha>(gm.Notification.Label.gameObject, 0.3f);
		gm.Notification.Label.gameObject.SetActive(false);
		// The message manager shows its text through a message box built under the UI root.
		SceneKit.Child<MessageManager>(ui, "Messages").Message = SceneKit.MessageBox(ui);
		Minimap(ui, sun);
		FireUi(ui);

		OverlayManager overlay = SceneKit.Child<OverlayManager>(ui, "Overlay");
		// The sprite comes before the tween so the alpha tween has a widget to fade. Disabling the
		// tween keeps it from playing when the scene starts.
		SceneKit.Add<UISprite>(overlay.gameObject);
		overlay.Overlay = SceneKit.Tween<TweenAlpha>(overlay.gameObject, 0.5f);
		overlay.Overlay.enabled = false;
		overlay.Text = SceneKit.Label(overlay.gameObject, "Text");

		// Activating every root in one call starts the scene with all references already in place.
		SceneKit.Activate(cameraRoot, sunRoot, worldRoot, climateRoot, trafficRoot, gmRoot, ui);
	}

	/// <summary>
	/// Builds one climate preset in which a single value sets the sun's intensity and the grey
	/// level of both the ambient and the sky colour.
	/// </summary>
	private static IWClimateData Climate(string name, float time, float sun)
	{
		IWClimateData c = new IWClimateData();
		c.name = name;
		c.time = time;
		c.SunIntensity = sun;
		c.SunColor = Color.white;
		c.AmbientColor = new Color(sun, sun, sun, 1f);
		c.SkyColor = c.AmbientColor;
		c.FogColor = Color.white;
		// The darker the sky, the closer the fog.
		c.FogStart = 100f * sun;
		// Fog ends 150 units further out than it starts at full sun, and 150 plus 100 times the
		// sun value in general. For example, sun 0.1 gives 10 to 160.
		c.FogEnd = 150f + 100f * sun;
		// The fixed far clip of 260 lies beyond the furthest fog end of these presets, which is
		// 250 at noon.
		c.CameraFarClip = 260f;
		return c;
	}

	/// <summary>
	/// The driving HUD: the buttons IWGameManager wires (the site buttons hidden until a site is
	/// reached), speed, fuel, funds and life support, the route length, the quit question and the
	/// dialogs.
	/// </summary>
	private static GameMenuHelper Hud(GameObject ui)
	{
		GameMenuHelper hud = SceneKit.Child<GameMenuHelper>(ui, "HUD");
		GameObject p = hud.gameObject;
		hud.UIBase = SceneKit.Add<UIWidget>(p);

		hud.ExitButton = SceneKit.Button(p, "ExitButton", null, "Exit");
		hud.HelpButton = SceneKit.Button(p, "HelpButton", null, "Help");
		hud.DriverCamera = SceneKit.Button(p, "DriverCamera", null, "Camera");
		// The camera button's own label is where the current camera's name is shown.
		hud.CameraName = hud.DriverCamera.GetComponentInChildren<UILabel>(true);
		hud.DevCompleteMission = SceneKit.Button(p, "DevCompleteMission", null, "Rain");
		hud.Headlights = SceneKit.Button(p, "Headlights", null, "Lights");
		hud.HeadlightBeam = SceneKit.Button(p, "HeadlightBeam", null, "LOW");
		// The beam button's WidgetHelper holds only its label ("LOW"). The button starts hidden.
		SceneKit.Add<WidgetHelper>(hud.HeadlightBeam.gameObject).Widgets = new UIWidget[] { hud.HeadlightBeam.GetComponentInChildren<UILabel>(true) };
		hud.HeadlightBeam.gameObject.SetActive(false);
		hud.GPS = SceneKit.Button(p, "GPS", null);
		// The GPS button's colour tween is added switched off, so it does not play on start.
		SceneKit.Add<TweenColor>(hud.GPS.gameObject).enabled = false;
		hud.MinimapBtn = SceneKit.Button(p, "MinimapBtn", null, "Map");
		hud.CruiseControl = SceneKit.Button(p, "CruiseControl", null, "Cruise");
		hud.Wipers = SceneKit.Button(p, "Wipers", null);
		hud.BeaconsBtn = SceneKit.Button(p, "BeaconsBtn", null, "Beacons");
		// Hidden returns the same button after deactivating it, so the site buttons can be built,
		// hidden and stored in one line.
		hud.FuelBtn = Hidden(SceneKit.Button(p, "FuelBtn", null, "Fuel"));
		hud.TollBtn = Hidden(SceneKit.Button(p, "TollBtn", null, "Toll"));
		hud.CarwashBtn = Hidden(SceneKit.Button(p, "CarwashBtn", null, "Wash"));
		hud.DepotBtn = Hidden(SceneKit.Button(p, "DepotBtn", null, "Depot"));
		hud.PatientBtn = Hidden(SceneKit.Button(p, "PatientBtn", null, "Patient"));
		hud.HospitalBtn = Hidden(SceneKit.Button(p, "HospitalBtn", null, "Hospital"));

		hud.Debug = SceneKit.Label(p, "Cell");
		hud.Speed = SceneKit.Label(p, "Speed");
		hud.RouteDistance = SceneKit.Label(p, "RouteDistance");
		SceneKit.Add<TweenScale>(hud.RouteDistance.gameObject);
		// The fuel level is the "Fuel" sprite inside the "FuelGauge" child.
		hud.Fuel = SceneKit.Child<UISprite>(SceneKit.Child(p, "FuelGauge"), "Fuel");
		// Passing false here, as for the hidden fire panel, creates the network indicator
		// inactive.
		hud.Network = SceneKit.Child(p, "Network", false);

		// The funds panel scales in over 0.2 seconds, and its "Funds" label carries a scale tween
		// of its own.
		hud.TWFunds = SceneKit.Tween<TweenScale>(SceneKit.Child(p, "FundsPanel", false), 0.2f);
		hud.Funds = SceneKit.Label(hud.TWFunds.gameObject, "Funds");
		SceneKit.Add<TweenScale>(hud.Funds.gameObject);
		// The life support panel works the same way, with its amount label and slider inside the
		// tweened object.
		hud.TWPatient = SceneKit.Tween<TweenScale>(SceneKit.Child(p, "LifeSupportPanel"), 0.2f);
		hud.LifeSupportAmount = SceneKit.Label(hud.TWPatient.gameObject, "LifeSupportAmount");
		SceneKit.Add<TweenScale>(hud.LifeSupportAmount.gameObject);
		hud.LifeSupport = SceneKit.Child<UISlider>(hud.TWPatient.gameObject, "LifeSupport");

		hud.QuitConfirm = SceneKit.Child(p, "QuitConfirm", false);
		// The quit question is a plain label; only the Yes and No buttons are stored.
		SceneKit.Label(hud.QuitConfirm, "Question", "Quit to the menu?");
		hud.QuitYes = SceneKit.Button(hud.QuitConfirm, "QuitYes", null, "Yes");
		hud.QuitNo = SceneKit.Button(hud.QuitConfirm, "QuitNo", null, "No");

		hud.SimpleGPS = Gps(ui);
		hud.PatientUI = SceneKit.Child<PatientUI>(ui, "PatientUI", false);

		hud.BuyFuel = SceneKit.Dialog<BuyFuelUI>(ui, "BuyFuel");
		hud.BuyFuel.Liters = SceneKit.Label(hud.BuyFuel.gameObject, "Liters");
		hud.BuyFuel.Price = SceneKit.Label(hud.BuyFuel.gameObject, "Price");
		hud.BuyFuel.Tank = SceneKit.Child<UISlider>(hud.BuyFuel.gameObject, "Tank");
		// Each move of the tank slider calls OnFuelAmountChanged, which keeps the litres and price
		// labels in step with the amount.
		hud.BuyFuel.Tank.onChange.Add(new EventDelegate(hud.BuyFuel.OnFuelAmountChanged));
		SceneKit.Button(hud.BuyFuel.gameObject, "BuyMoney", hud.BuyFuel.OnBuyMoney, "Buy");
		// The ad button's label is kept so the dialog can write the ad offer on it.
		hud.BuyFuel.PayAdsLbl = SceneKit.Button(hud.BuyFuel.gameObject, "BuyAds", hud.BuyFuel.SetAdsValues, "Ad").GetComponentInChildren<UILabel>(true);
		SceneKit.Button(hud.BuyFuel.gameObject, "Cancel", hud.BuyFuel.OnBuyCancel);

		hud.Help = SceneKit.Dialog<HelpUI>(ui, "Help");
		// The help, toll and carwash dialogs share one pattern: a pay button and an ad button
		// whose labels are stored, and a Cancel button.
		hud.Help.PayLbl = SceneKit.Button(hud.Help.gameObject, "HelpPay", hud.Help.OnBuyMoney).GetComponentInChildren<UILabel>(true);
		hud.Help.AdLbl = SceneKit.Button(hud.Help.gameObject, "HelpAd", hud.Help.OnBuyAds).GetComponentInChildren<UILabel>(true);
		SceneKit.Button(hud.Help.gameObject, "Cancel", hud.Help.OnBuyCancel);

		hud.Toll = SceneKit.Dialog<TollUI>(ui, "Toll");
		hud.Toll.DescLbl = SceneKit.Label(hud.Toll.gameObject, "Description");
		hud.Toll.PayLbl = SceneKit.Button(hud.Toll.gameObject, "TollPay", hud.Toll.OnBuyMoney).GetComponentInChildren<UILabel>(true);
		hud.Toll.AdLbl = SceneKit.Button(hud.Toll.gameObject, "TollAd", hud.Toll.OnBuyAds).GetComponentInChildren<UILabel>(true);
		SceneKit.Button(hud.Toll.gameObject, "Cancel", hud.Toll.OnBuyCancel);

		hud.Carwash = SceneKit.Dialog<CarwashUI>(ui, "Carwash");
		hud.Carwash.PayLbl = SceneKit.Button(hud.Carwash.gameObject, "WashPay", hud.Carwash.OnBuyMoney).GetComponentInChildren<UILabel>(true);
		hud.Carwash.AdLbl = SceneKit.Button(hud.Carwash.gameObject, "WashAd", hud.Carwash.OnBuyAds).GetComponentInChildren<UILabel>(true);
		SceneKit.Button(hud.Carwash.gameObject, "Cancel", hud.Carwash.OnBuyCancel);

		hud.Reward = SceneKit.Dialog<RewardUI>(ui, "Reward");
		hud.Reward.FundsLbl = SceneKit.Label(hud.Reward.gameObject, "Funds");
		hud.Reward.BonusLbl = SceneKit.Label(hud.Reward.gameObject, "Bonus");
		hud.Reward.ChestsLbl = SceneKit.Label(hud.Reward.gameObject, "Chests");
		hud.Reward.BoosterLbl = SceneKit.Label(hud.Reward.gameObject, "Booster");
		hud.Reward.NextLbl = SceneKit.Label(hud.Reward.gameObject, "Next");
		SceneKit.Button(hud.Reward.gameObject, "RewardOk", hud.Reward.OnOk, "OK");
		// The bonus button's label is stored as AdLbl, beside the plain OK button.
		hud.Reward.AdLbl = SceneKit.Button(hud.Reward.gameObject, "RewardBonus", hud.Reward.OnBonus).GetComponentInChildren<UILabel>(true);
		return hud;
	}

	private static UIButton Hidden(UIButton button)
	{
		button.gameObject.SetActive(false);
		return button;
	}

	/// <summary>
	/// The GPS list: an item per patient (made from its prefab), the new items badge, and the ways
	/// to the fuel station and the hospital.
	/// </summary>
	private static SimpleGPSUI Gps(GameObject ui)
	{
		// The GPS list is a dialog whose patient items fill the "Grid" child.
		SimpleGPSUI gps = SceneKit.Dialog<SimpleGPSUI>(ui, "GPSList");
		gps.Grid = SceneKit.Child<UIGrid>(gps.gameObject, "Grid");
		gps.NewItems = SceneKit.Label(gps.gameObject, "NewItems");
		// The item prefab gets a button, a Tag and a "Label" child, which is what each patient
		// entry is cloned from.
		gps.MenuItemPrefab = SceneKit.Prefab("GPSPatient");
		SceneKit.Add<UIButton>(gps.MenuItemPrefab);
		SceneKit.Add<Tag>(gps.MenuItemPrefab);
		SceneKit.Label(gps.MenuItemPrefab, "Label");
		// The fuel station, hospital and cancel buttons call the GPS dialog's own handlers.
		SceneKit.Button(gps.gameObject, "GPSFuel", gps.OnFuelStation, "Fuel station");
		SceneKit.Button(gps.gameObject, "GPSHospital", gps.OnHospital, "Hospital");
		SceneKit.Button(gps.gameObject, "GPSCancel", gps.OnCancel, "Cancel");
		return gps;
	}

	/// <summary>
	/// The ways to drive, in InputMode order: tilt with its pedals, the on-screen wheel with its
	/// pedals. IWGameManager shows the one the options chose.
	/// </summary>
	private static PlayerInput[] Controls(GameObject ui)
	{
		GameObject controls = SceneKit.Child(ui, "Controls");
		// Each input holds its accelerator and brake sprites. The wheel input also holds the
		// steering wheel sprite.
		TiltPlayerInput tilt = SceneKit.Child<TiltPlayerInput>(controls, "Tilt");
		tilt.AccelObject = SceneKit.Child<UISprite>(tilt.gameObject, "Accelerator").gameObject;
		tilt.BrakeObject = SceneKit.Child<UISprite>(tilt.gameObject, "Brake").gameObject;
		WheelPlayerInput wheel = SceneKit.Child<WheelPlayerInput>(controls, "Wheel");
		wheel.WheelObject = SceneKit.Child<UISprite>(wheel.gameObject, "SteeringWheel").gameObject;
		wheel.AccelObject = SceneKit.Child<UISprite>(wheel.gameObject, "Accelerator").gameObject;
		wheel.BrakeObject = SceneKit.Child<UISprite>(wheel.gameObject, "Brake").gameObject;
		return new PlayerInput[] { tilt, wheel };
	}

	/// <summary>
	/// The minimap: its top-down camera, the tile prefab, the panel the tiles move in and the
	/// player's arrow. One map cell per tile, so the loading counts up cell by cell.
	/// </summary>
	private static void Minimap(GameObject ui, Light sun)
	{
		IWMinimap map = SceneKit.Child<IWMinimap>(ui, "Minimap");
		// With Size and MapTexSize both 64, each tile's texture is 64 pixels across.
		map.Size = 64;
		map.MapTexSize = 64;
		map._cam = SceneKit.Child<Camera>(map.gameObject, "MapCamera");
		map.MinimapCellPrefab = SceneKit.Prefab("MinimapTile");
		SceneKit.Add<UITexture>(map.MinimapCellPrefab);
		map.SunLight = sun;
		map.MinimapPanel = SceneKit.Child<UIPanel>(map.gameObject, "MapPanel");
		// Tiles are parented to the "Tiles" child of the map panel, so they move within that
		// panel.
		map.MinimapParent = SceneKit.Child(map.MinimapPanel.gameObject, "Tiles").transform;
		map.MinimapArrow = SceneKit.Child(map.gameObject, "PlayerArrow");
	}

	/// <summary>
	/// What renders the signs' texts: a camera that sees only the label it writes each text on.
	/// </summary>
	private static void SignText(GameObject world)
	{
		IWTextManager text = SceneKit.Child<IWTextManager>(world, "Sign text");
		// The sign text camera and its label live together under one child of the world root.
		text.TextCamera = SceneKit.Child<Camera>(text.gameObject, "TextCamera");
		text.TextLabel = SceneKit.Label(text.gameObject, "TextLabel");
	}

	/// <summary>
	/// The fire panel, hidden: the hose's joystick knob and water button, the progress and a health
	/// text following each blaze of a fire.
	/// </summary>
	private static void FireUi(GameObject ui)
	{
		FireUI fire = SceneKit.Child<FireUI>(ui, "FireUI", false);
		GameObject joystick = SceneKit.Child(fire.gameObject, "Joystick");
		// The joystick widget is 200 units wide, and the knob sprite sits inside it.
		SceneKit.Add<UIWidget>(joystick).width = 200;
		fire.JoyKnob = SceneKit.Child<UISprite>(joystick, "Knob").gameObject;
		fire.WaterBtn = SceneKit.Button(fire.gameObject, "Water", null).gameObject;
		fire.ProgressLbl = SceneKit.Label(fire.gameObject, "Progress");
		// The two health targets are paired by index with the two HUDText components added to them
		// below.
		fire.HealthTarget = new UIFollowTarget[] { SceneKit.Child<UIFollowTarget>(fire.gameObject, "Health 0"), SceneKit.Child<UIFollowTarget>(fire.gameObject, "Health 1") };
		fire.HealthText = new HUDText[] { SceneKit.Add<HUDText>(fire.HealthTarget[0].gameObject), SceneKit.Add<HUDText>(fire.HealthTarget[1].gameObject) };
	}
}
