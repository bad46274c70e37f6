/*
 * Builds the menu scene: camera, light, a garage with its vehicle spawn point and patient, a depot
 * with one child per depot part, the game manager with its music and fade, and a UI root holding
 * the sheet manager, fifteen sheets, a message box, dialogs and offer buttons. Build creates every
 * sheet through Sheet before wiring any of them, because the wiring links sheets to each other.
 * Each sheet's panel, taken from Panel, then gets labels, buttons, toggles and sliders bound to
 * that sheet's handlers. The six roots are activated together in one final call.
 */
using System;
using UnityEngine;

/// <summary>
/// Scene "Menu": the garage and depot behind the menu, the `_GameManager_` with its music, and the
/// UI: the sheets under their manager with their widgets, the notification line, the message box
/// and the dialogs. Buttons, toggles and sliders call what the inspector would have them call.
/// </summary>
public static class MenuScene
{
	public static void Build()
	{
		Console.WriteLine("== scene Menu ==");
		GameObject cameraRoot = SceneKit.Root("Main Camera");
		Camera cam = SceneKit.Add<Camera>(cameraRoot);
		cameraRoot.tag = "MainCamera";
		SceneKit.Add<AudioListener>(cameraRoot);

		GameObject lightRoot = SceneKit.Root("Directional Light");
		Light mainLight = SceneKit.Add<Light>(lightRoot);

		GameObject garage = SceneKit.Root("Garage");
		Transform spawn = SceneKit.Child(garage, "VehicleSpawn").transform;
		Animator patient = SceneKit.Child<Animator>(garage, "Patient");

		GameObject depot = SceneKit.Root("Depot");
		DepotConfigurator depConf = SceneKit.Add<DepotConfigurator>(depot);
		depConf.DepotAudios = new AudioSource[] { SceneKit.Child<AudioSource>(depot, "DepotAudio") };
		// Each name in Catalogue.DepotObjects becomes a child of the depot, passing false. The
		// depot sheet's toggles further down are built from the same array, so parts and toggles
		// line up by index.
		foreach (string part in Catalogue.DepotObjects)
			SceneKit.Child(depot, part, false);

		GameObject gmRoot = SceneKit.Root("_GameManager_");
		MenuGameManager gm = SceneKit.Add<MenuGameManager>(gmRoot);
		AudioSource music = SceneKit.Add<AudioSource>(gmRoot);
		// musicFade is the only reference kept to the music tween, and the LoadLevel sheet
		// receives it as MenuVolume further down.
		TweenVolume musicFade = SceneKit.Tween<TweenVolume>(gmRoot, 1f);
		// The music fades in from silence, and back to it when a game is loaded.
		musicFade.from = 0f;
		// Catalogue builds GameData on its first read and caches it. The first menu build
		// therefore creates the catalogue prefab, and later builds reuse the same object.
		gm.GameDataPrefab = Catalogue.GameData;
		gm.MainLight = mainLight;
		gm.MenuAudio = music;
		gm.RadioChatter = SceneKit.Child<AudioSource>(gmRoot, "RadioChatter");
		gm.Patients = new Animator[] { patient };

		GameObject ui = SceneKit.Root("UI Root");
		SceneKit.Add<UIPanel>(ui);
		gm.UIBase = SceneKit.Child<UIWidget>(ui, "UIBase");

		// The sheets and their manager, with the two fades and the notification line.
		GameObject sheets = SceneKit.Child(ui, "Sheets");
		MenuSheetManager manager = SceneKit.Add<MenuSheetManager>(sheets);
		// Both overlays come from Fade: a sprite whose alpha tween runs from 1 to 0 over one
		// second and is left disabled.
		manager.Overlay = Fade(sheets, "Overlay");
		manager.BlackOverlay = Fade(sheets, "BlackOverlay");
		// The notification sits directly under the UI root rather than under Sheets, yet the sheet
		// manager holds the reference. Its label gets a 0.3 s alpha tween and starts inactive.
		manager.Notification = SceneKit.Child<SSNotification>(ui, "Notification");
		manager.Notification.Label = SceneKit.Label(manager.Notification.gameObject, "Text");
		SceneKit.Tween<TweenAlpha>(manager.Notification.Label.gameObject, 0.3f);
		manager.Notification.Label.gameObject.SetActive(false);
		gm.SheetManager = manager;
		gm.Sheets = sheets;

		MessageManager messages = SceneKit.Child<MessageManager>(ui, "Messages");
		// This message box is the one handed to the welcome sheet as its Message.
		messages.Message = SceneKit.MessageBox(messages.gameObject);

		// All fifteen sheets exist before any wiring, since wiring cross-links them, for example
		// Welcome to Options, Garage, Depot, LoadLevel, Exit and Controls. Sheet adds Funds and
		// Locked only for sheets that derive from SSMenuSheet.
		WelcomeSheet welcome = Sheet<WelcomeSheet>(sheets, "Welcome");
		GarageSheet garageSheet = Sheet<GarageSheet>(sheets, "GarageSheet");
		VehiclesSheet vehicles = Sheet<VehiclesSheet>(sheets, "Vehicles");
		UpgradeSheet upgrades = Sheet<UpgradeSheet>(sheets, "Upgrades");
		WheelsSheet wheels = Sheet<WheelsSheet>(sheets, "Wheels");
		PaintsSheet paints = Sheet<PaintsSheet>(sheets, "Paints");
		AccessoriesSheet accessories = Sheet<AccessoriesSheet>(sheets, "Accessories");
		AccessorySheet accessoryItems = Sheet<AccessorySheet>(sheets, "AccessoryItems");
		LifeSupportSheet lifeSupport = Sheet<LifeSupportSheet>(sheets, "LifeSupport");
		DepotSheet depotSheet = Sheet<DepotSheet>(sheets, "DepotSheet");
		OptionsSheet options = Sheet<OptionsSheet>(sheets, "Options");
		AdvOptionsSheet advOptions = Sheet<AdvOptionsSheet>(sheets, "AdvOptions");
		ExitGameSheet exit = Sheet<ExitGameSheet>(sheets, "Exit");
		ControlsSheet controls = Sheet<ControlsSheet>(sheets, "Controls");
		LoadLevelSheet loadLevel = Sheet<LoadLevelSheet>(sheets, "LoadLevel");
		gm.WelcomeSheet = welcome;
		gm.GarageSheet = garageSheet;

		// Main menu.
		GameObject p = Panel(welcome);
		// Panel returns Objs[0], the Panel child that Sheet created, so every widget below sits on
		// a path such as Welcome/Panel/Start.
		welcome.cam = cam;
		welcome.DepConf = depConf;
		welcome.OptionsSheet = options;
		welcome.Garage = garageSheet;
		welcome.Depot = depotSheet;
		welcome.Loadlevel = loadLevel;
		welcome.ExitGame = exit;
		welcome.Controls = controls;
		welcome.Message = messages.Message;
		welcome.Version = SceneKit.Label(p, "Version");
		welcome.FuelLevel = SceneKit.Label(p, "FuelLevel");
		welcome.FuelFace = SceneKit.Child<UISprite>(p, "FuelFace");
		// Of these buttons, only the fuel button is kept as a UIButton. The others are bound to
		// their handlers and not stored.
		welcome.FuelBtn = SceneKit.Button(p, "Fuel", welcome.OnBuyFuel);
		SceneKit.Button(p, "Start", welcome.OnStartGame);
		SceneKit.Button(p, "Garage", welcome.OnGarage);
		SceneKit.Button(p, "Depot", welcome.OnDepot);
		SceneKit.Button(p, "Options", welcome.OnOptions);
		SceneKit.Button(p, "Shop", welcome.OnShop);
		SceneKit.Button(p, "Facebook", welcome.OnFacebook);
		SceneKit.Button(p, "Exit", welcome.OnExitGame);
		// For the achievements button the sheet stores only its game object, not the UIButton.
		welcome.AchievementsBtn = SceneKit.Button(p, "Achievements", welcome.OnAchievements).gameObject;
		// Both dialogs hang from the UI root, not from the welcome panel, and are reached only
		// through the sheet's fields.
		welcome.BuyFuel = BuyFuelDialog(ui);
		welcome.Rate = RateDialog(ui);

		// Garage and its shop sheets.
		p = Panel(garageSheet);
		garageSheet.cam = cam;
		// Back returns to Welcome through PrevSheet. Each shop sheet below sets PrevSheet to the
		// garage in the same way, which gives a two-level menu.
		garageSheet.PrevSheet = welcome;
		garageSheet.VehicleSpawnLocation = spawn;
		garageSheet.VehiclesSheet = vehicles;
		garageSheet.LifeSupport = lifeSupport;
		garageSheet.Upgrades = upgrades;
		garageSheet.Wheels = wheels;
		garageSheet.Paints = paints;
		garageSheet.Accessories = accessories;
		garageSheet.LCD = SceneKit.Child<LCDVehicle>(p, "LCD");
		SceneKit.Button(p, "Vehicles", garageSheet.OnVehicles);
		SceneKit.Button(p, "Upgrades", garageSheet.OnUpgrades);
		SceneKit.Button(p, "Wheels", garageSheet.OnWheels);
		SceneKit.Button(p, "Paints", garageSheet.OnPaints);
		SceneKit.Button(p, "AccessoryTypes", garageSheet.OnAccessories);
		SceneKit.Button(p, "LifeSupportBtn", garageSheet.OnLifeSupport);
		SceneKit.Button(p, "Back", garageSheet.OnPrevButton);

		p = Panel(vehicles);
		vehicles.PrevSheet = garageSheet;
		vehicles.Garage = garageSheet;
		vehicles.VehicleMenuItemPrefab = Catalogue.MenuItem;
		// List returns the grid and hands back its UICenterOnChild through the out parameter, so
		// the sheet's CoC field is filled in the same call.
		vehicles.Grid = List(p, out vehicles.CoC);
		vehicles.ItemPrice = SceneKit.Label(p, "ItemPrice");
		vehicles.BuySellBtn = SceneKit.Button(p, "Buy", vehicles.OnBuySellButton);
		vehicles.BuyIAP = SceneKit.Button(p, "BuyIAP", vehicles.OnBuyIAP).gameObject;
		SceneKit.Button(p, "Back", vehicles.OnPrevButton);

		p = Panel(upgrades);
		upgrades.PrevSheet = garageSheet;
		upgrades.Garage = garageSheet;
		// Upgrade toggles are named Upgrade1 to Upgrade5 from Catalogue.UpgradeCount, in radio
		// group 1. Life support uses group 2, the depot 3 and the option enums 4 to 6, so each set
		// is exclusive only within itself.
		upgrades.UpgradeMods = Choices(p, Numbered("Upgrade", Catalogue.UpgradeCount), 1, upgrades.OnUpgradeModSelected);
		upgrades.Upgrade = SceneKit.Child<LCDUpgrade>(p, "LCD");
		upgrades.ItemPrice = SceneKit.Label(p, "ItemPrice");
		upgrades.BuySellBtn = SceneKit.Button(p, "Buy", upgrades.OnBuySellButton);
		upgrades.BuyIAP = SceneKit.Button(p, "BuyIAP", upgrades.OnBuyIAP).gameObject;
		SceneKit.Button(p, "Back", upgrades.OnPrevButton);

		p = Panel(wheels);
		wheels.PrevSheet = garageSheet;
		wheels.Garage = garageSheet;
		wheels.cam = cam;
		wheels.MenuItemPrefab = Catalogue.MenuItem;
		wheels.Grid = List(p, out wheels.CoC);
		wheels.ItemPrice = SceneKit.Label(p, "ItemPrice");
		wheels.BuySellBtn = SceneKit.Button(p, "Buy", wheels.OnBuySellButton);
		wheels.BuyIAP = SceneKit.Button(p, "BuyIAP", wheels.OnBuyIAP).gameObject;
		SceneKit.Button(p, "Back", wheels.OnPrevButton);

		p = Panel(paints);
		paints.PrevSheet = garageSheet;
		paints.MenuItemPrefab = Catalogue.MenuItem;
		paints.Grid = List(p, out paints.CoC);
		paints.ItemPrice = SceneKit.Label(p, "ItemPrice");
		paints.BuySellBtn = SceneKit.Button(p, "Buy", paints.OnBuySellButton);
		paints.BuyIAP = SceneKit.Button(p, "BuyIAP", paints.OnBuyIAP).gameObject;
		// The two arrays are read by the same index, so they must keep the same length and order.
		// Each button is named Color plus the name, such as ColorRed, and carries its colour as
		// defaultColor. All four call the same OnCustomColor.
		string[] colorNames = { "Red", "Yellow", "Green", "Blue" };
		Color[] colors = { Color.red, Color.yellow, Color.green, Color.blue };
		for (int i = 0; i < colors.Length; i++)
			SceneKit.Button(p, "Color" + colorNames[i], paints.OnCustomColor).defaultColor = colors[i];
		SceneKit.Button(p, "Back", paints.OnPrevButton);

		p = Panel(accessories);
		accessories.PrevSheet = garageSheet;
		accessories.Items = accessoryItems;
		Array types = Enum.GetValues(typeof(AccessoryType));
		accessories.Types = new UIButton[types.Length];
		for (int i = 0; i < types.Length; i++)
		{
			// Substring(1) drops the first character of the enum name, so a value named eX gives a
			// button named X. The Tag's IntValue stores the value's integer, which is the only
			// thing that differs between buttons sharing OnAccessoryType.
			accessories.Types[i] = SceneKit.Button(p, types.GetValue(i).ToString().Substring(1), accessories.OnAccessoryType);
			SceneKit.Add<Tag>(accessories.Types[i].gameObject).IntValue = (int)types.GetValue(i);
		}
		SceneKit.Button(p, "Back", accessories.OnPrevButton);

		p = Panel(accessoryItems);
		accessoryItems.PrevSheet = accessories;
		accessoryItems.Garage = garageSheet;
		accessoryItems.MenuItemPrefab = Catalogue.MenuItem;
		accessoryItems.Grid = List(p, out accessoryItems.CoC);
		accessoryItems.ItemPrice = SceneKit.Label(p, "ItemPrice");
		accessoryItems.BuySellBtn = SceneKit.Button(p, "Buy", accessoryItems.OnBuySellButton);
		accessoryItems.BuyIAP = SceneKit.Button(p, "BuyIAP", accessoryItems.OnBuyIAP).gameObject;
		SceneKit.Button(p, "Back", accessoryItems.OnPrevButton);

		p = Panel(lifeSupport);
		lifeSupport.PrevSheet = garageSheet;
		lifeSupport.Garage = garageSheet;
		lifeSupport.cam = cam;
		lifeSupport.Mods = Choices(p, Numbered("Mod", Catalogue.LifeSupportCount), 2, lifeSupport.OnModSelected);
		lifeSupport.LifeSupport = SceneKit.Child<LCDLifeSupport>(p, "LCD");
		lifeSupport.ItemPrice = SceneKit.Label(p, "ItemPrice");
		lifeSupport.BuySellBtn = SceneKit.Button(p, "Buy", lifeSupport.OnBuySellButton);
		lifeSupport.BuyIAP = SceneKit.Button(p, "BuyIAP", lifeSupport.OnBuyIAP).gameObject;
		SceneKit.Button(p, "Back", lifeSupport.OnPrevButton);

		// Depot: one toggle per depot part, its Tag holding the part's id.
		p = Panel(depotSheet);
		depotSheet.PrevSheet = welcome;
		depotSheet.DepConf = depConf;
		// Choices builds the toggles from the DepotObjects names, and the loop then writes
		// DepotIds into their Tags by index. The two arrays must therefore stay the same length:
		// Burner gets 11, Workbench 12 and CarLift 13.
		depotSheet.DepotMods = Choices(p, Catalogue.DepotObjects, 3, depotSheet.OnDepotModSelected);
		for (int i = 0; i < Catalogue.DepotIds.Length; i++)
			depotSheet.DepotMods[i].GetComponent<Tag>().IntValue = Catalogue.DepotIds[i];
		depotSheet.ItemPrice = SceneKit.Label(p, "ItemPrice");
		depotSheet.BuySellBtn = SceneKit.Button(p, "Buy", depotSheet.OnBuySellButton);
		SceneKit.Button(p, "Back", depotSheet.OnPrevButton);

		// Options: the toggles' Tags hold the enum value and the notice they show.
		p = Panel(options);
		options.cam = cam;
		options.PrevSheet = welcome;
		options.NextSheet = advOptions;
		options.DepConf = depConf;
		options.SelectedColor = Color.green;
		options.DeSelectedColor = Color.white;
		options.Music = Slider(p, "Music", options.OnMusicVolumeChanged);
		options.SoundFx = Slider(p, "SoundFx", options.OnSoundFXVolumeChanged);
		// EnumToggles names each toggle after its value without the first character, and stores
		// the value's integer together with the notice prefix joined to that name.
		options.PlayerInput = EnumToggles(p, Enum.GetValues(typeof(InputMode)), 4, options.OnPlayerInputChanged, "Controls: ");
		options.Quality = EnumToggles(p, Enum.GetValues(typeof(Quality)), 5, options.OnGameQualityChanged, "Quality: ");
		// The game has a gearbox toggle for these two only; eNone shows on the first.
		options.Gearbox = EnumToggles(p, new GearboxType[] { GearboxType.eFront, GearboxType.eAutomatic }, 6, options.OnGearboxChanged, "Gearbox: ");
		// The traffic toggle belongs to no group and gets no Tag, only the Icon recolouring.
		options.Traffic = SceneKit.Toggle(p, "TrafficOff", options.OnTrafficChanged);
		Recolourable(options.Traffic.gameObject);
		// The Language popup carries a LanguageSelection component but no callback from this
		// builder.
		SceneKit.Add<LanguageSelection>(SceneKit.Child<UIPopupList>(p, "Language").gameObject);
		SceneKit.Button(p, "Advanced", options.OnNextButton);
		SceneKit.Button(p, "Back", options.OnPrevButton);

		p = Panel(advOptions);
		advOptions.PrevSheet = options;
		advOptions.MainLight = mainLight;
		advOptions.ExitGame = exit;
		advOptions.SteeringSensitivity = Slider(p, "Sensitivity", advOptions.OnSensitivityChanged);
		advOptions.SensitivityLbl = SceneKit.Label(p, "SensitivityValue");
		advOptions.DayNightBtn = SceneKit.Button(p, "DayNight", advOptions.OnDayNightButton);
		advOptions.RainBtn = SceneKit.Button(p, "Rain", advOptions.OnRainButton);
		advOptions.ShadowsBtn = SceneKit.Button(p, "Shadows", advOptions.OnShadowButton);
		advOptions.MirrorsBtn = SceneKit.Button(p, "Mirrors", advOptions.OnMirrorsButton);
		advOptions.DeleteCloudSave = SceneKit.Button(p, "DeleteSave", advOptions.OnDeleteCloudButton).gameObject;
		SceneKit.Button(p, "Back", advOptions.OnPrevButton);

		p = Panel(exit);
		exit.PrevSheet = welcome;
		SceneKit.Label(p, "Question", "Exit the game?");
		SceneKit.Button(p, "Yes", exit.OnYesButton);
		SceneKit.Button(p, "No", exit.OnPrevButton);

		// First game: the way to drive is chosen, then the world loads.
		p = Panel(controls);
		controls.PrevSheet = welcome;
		controls.Loadlevel = loadLevel;
		// Control buttons follow the same naming rule as the accessory types, and each Tag holds
		// the mode's integer for the shared OnControlsSelected.
		foreach (InputMode mode in Enum.GetValues(typeof(InputMode)))
			SceneKit.Add<Tag>(SceneKit.Button(p, mode.ToString().Substring(1), controls.OnControlsSelected).gameObject).IntValue = (int)mode;
		SceneKit.Button(p, "Back", controls.OnPrevButton);

		p = Panel(loadLevel);
		// This is the music tween created on the game manager, so the LoadLevel sheet drives the
		// fade of the menu music.
		loadLevel.MenuVolume = musicFade;
		loadLevel.DepConf = depConf;
		SceneKit.Label(p, "Loading", "Loading...");

		// Offer buttons that pop up now and then; their Tags hold the offer type (1 funds, 3 wash).
		GameObject offers = SceneKit.Child(ui, "Offers");
		// OfferButton hides each button and tags it with its type, funds 1 or wash 3. Both buttons
		// call gm.OnOfferBtn.
		gm.OfferBtns = new UIButton[] { OfferButton(offers, "OfferFunds", 1, gm), OfferButton(offers, "OfferWash", 3, gm) };
		gm.Offer = OfferDialog(ui);

		// Activation comes only after every root is built and every reference above is assigned.
		SceneKit.Activate(cameraRoot, lightRoot, garage, depot, gmRoot, ui);
	}

	/// <summary>
	/// A sheet object with its panel (the sheet's Objs) and, for a selling sheet, the funds label,
	/// the Locked panel whose first widget tells what is missing, and the store button.
	/// </summary>
	private static T Sheet<T>(GameObject sheets, string name) where T : MenuSheet
	{
		T sheet = SceneKit.Child<T>(sheets, name);
		GameObject panel = SceneKit.Child(sheet.gameObject, "Panel");
		sheet.Objs = new GameObject[] { panel };

		// The as-cast yields null for sheets that are not SSMenuSheet, and those sheets get only
		// the panel.
		SSMenuSheet selling = sheet as SSMenuSheet;
		if (selling != null)
		{
			selling.Funds = SceneKit.Label(panel, "Funds");
			selling.Locked = SceneKit.Child(panel, "Locked");
			// The Locked panel's WidgetHelper lists a single widget, its Text label.
			SceneKit.Add<WidgetHelper>(selling.Locked).Widgets = new UIWidget[] { SceneKit.Label(selling.Locked, "Text") };
		}
		return sheet;
	}

	private static GameObject Panel(MenuSheet sheet)
	{
		// This works only for sheets made by Sheet, which put the panel at Objs[0]. Any other
		// sheet could have no entry there.
		return sheet.Objs[0];
	}

	private static TweenAlpha Fade(GameObject parent, string name)
	{
		GameObject go = SceneKit.Child(parent, name);
		SceneKit.Add<UISprite>(go);
		TweenAlpha fade = SceneKit.Tween<TweenAlpha>(go, 1f);
		fade.from = 1f;
		fade.to = 0f;
		fade.enabled = false;
		return fade;
	}

	/// <summary>
	/// A scrolled list of items: a grid centred on one child.
	/// </summary>
	private static UIGrid List(GameObject panel, out UICenterOnChild centre)
	{
		UIGrid grid = SceneKit.Child<UIGrid>(panel, "Grid");
		centre = SceneKit.Add<UICenterOnChild>(grid.gameObject);
		return grid;
	}

	/// <summary>
	/// Radio buttons of a sheet: each with its Tag and, as first widget, the sprite it colours.
	/// </summary>
	private static GameObject[] Choices(GameObject panel, string[] names, int group, EventDelegate.Callback onChange)
	{
		// Unlike EnumToggles, this returns game objects and leaves each Tag at its default. The
		// depot sheet fills its Tags afterwards, while the upgrade and life support toggles get no
		// value here.
		GameObject[] choices = new GameObject[names.Length];
		for (int i = 0; i < names.Length; i++)
		{
			UIToggle toggle = SceneKit.Toggle(panel, names[i], onChange, group);
			SceneKit.Add<Tag>(toggle.gameObject);
			Recolourable(toggle.gameObject);
			choices[i] = toggle.gameObject;
		}
		return choices;
	}

	private static string[] Numbered(string name, int count)
	{
		// Names are 1-based: Numbered("Mod", 3) gives Mod1, Mod2 and Mod3, and a count of 0 gives
		// an empty array.
		string[] names = new string[count];
		for (int i = 0; i < count; i++)
			names[i] = name + (i + 1);
		return names;
	}

	private static UIToggle[] EnumToggles(GameObject panel, Array values, int group, EventDelegate.Callback onChange, string notice)
	{
		UIToggle[] toggles = new UIToggle[values.Length];
		for (int i = 0; i < values.Length; i++)
		{
			string name = values.GetValue(i).ToString().Substring(1);
			toggles[i] = SceneKit.Toggle(panel, name, onChange, group);
			Tag tag = SceneKit.Add<Tag>(toggles[i].gameObject);
			tag.IntValue = (int)values.GetValue(i);
			// The notice joins the prefix and the short name, so "Quality: " with a value named eX
			// gives "Quality: X".
			tag.StringValue = notice + name;
			Recolourable(toggles[i].gameObject);
		}
		return toggles;
	}

	private static void Recolourable(GameObject go)
	{
		// Adds an Icon sprite child and makes it the WidgetHelper's only widget. Choices,
		// EnumToggles and the traffic toggle all go through here.
		SceneKit.Add<WidgetHelper>(go).Widgets = new UIWidget[] { SceneKit.Child<UISprite>(go, "Icon") };
	}

	private static UISlider Slider(GameObject panel, string name, EventDelegate.Callback onChange)
	{
		UISlider slider = SceneKit.Child<UISlider>(panel, name);
		// The callback is added to onChange, not assigned, so it joins any delegates the slider
		// already has.
		slider.onChange.Add(new EventDelegate(onChange));
		return slider;
	}

	private static BuyFuelUI BuyFuelDialog(GameObject ui)
	{
		BuyFuelUI dialog = SceneKit.Dialog<BuyFuelUI>(ui, "BuyFuel");
		dialog.Liters = SceneKit.Label(dialog.gameObject, "Liters");
		dialog.Price = SceneKit.Label(dialog.gameObject, "Price");
		// The tank slider is built by Slider, so value changes reach OnFuelAmountChanged.
		dialog.Tank = Slider(dialog.gameObject, "Tank", dialog.OnFuelAmountChanged);
		SceneKit.Button(dialog.gameObject, "BuyMoney", dialog.OnBuyMoney, "Buy");
		// Only the ad button's label is kept. GetComponentInChildren with true also searches
		// inactive children.
		dialog.PayAdsLbl = SceneKit.Button(dialog.gameObject, "BuyAds", dialog.SetAdsValues, "Ad").GetComponentInChildren<UILabel>(true);
		SceneKit.Button(dialog.gameObject, "Cancel", dialog.OnBuyCancel);
		return dialog;
	}

	private static RateUI RateDialog(GameObject ui)
	{
		RateUI dialog = SceneKit.Dialog<RateUI>(ui, "Rate");
		dialog.Description = SceneKit.Label(dialog.gameObject, "Description");
		// The rate and offer dialogs share one shape: a description label and two buttons wired to
		// OnOk and OnCancel.
		SceneKit.Button(dialog.gameObject, "RateOk", dialog.OnOk, "Rate");
		SceneKit.Button(dialog.gameObject, "RateLater", dialog.OnCancel, "Later");
		return dialog;
	}

	private static OfferUI OfferDialog(GameObject ui)
	{
		OfferUI dialog = SceneKit.Dialog<OfferUI>(ui, "Offer");
		dialog.Description = SceneKit.Label(dialog.gameObject, "Description");
		SceneKit.Button(dialog.gameObject, "OfferOk", dialog.OnOk, "Watch");
		SceneKit.Button(dialog.gameObject, "OfferCancel", dialog.OnCancel, "No thanks");
		return dialog;
	}

	private static UIButton OfferButton(GameObject parent, string name, int type, MenuGameManager gm)
	{
		UIButton button = SceneKit.Button(parent, name, gm.OnOfferBtn);
		SceneKit.Add<Tag>(button.gameObject).IntValue = type;
		SceneKit.Add<TweenScale>(button.gameObject);
		// Offer buttons start inactive, and only their references in gm.OfferBtns remain to show
		// them.
		button.gameObject.SetActive(false);
		return button;
	}
}
