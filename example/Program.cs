using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// The start: does the Unity player's part and no more. It registers one builder per scene the game
/// names, loads "Intro", runs frames until the main menu is up and, with standard input, plays one
/// line per thing a player or the world does.
/// </summary>
public static class Program
{
	private const int MaxStartFrames = 3000;

	/// <summary>
	/// The widget a finger is on since a "drag" line, until "release".
	/// </summary>
	private static GameObject _touched;

	public static int Main(string[] args)
	{
		UILabel.PrintChanges = true;

		Register();
		SceneManager.LoadScene("Intro");
		if (!RunToMainMenu())
		{
			Console.WriteLine("== the main menu did not come up ==");
			Show();
			return 1;
		}

		Console.WriteLine("== main menu up ==");
		Show();

		// Standard input redirected from an empty source (CI's </dev/null) gives no line, the same
		// as no input at all.
		if (!Console.IsInputRedirected)
			return 0;

		string line;
		while ((line = Console.ReadLine()) != null)
		{
			line = line.Trim();
			if (line.Length == 0 || line.StartsWith("#"))
				continue;

			Console.WriteLine("> " + line);
			if (!Do(line))
				break;

			// The game asked to quit (Application.Quit): the frame that sends OnApplicationQuit is
			// its last.
			if (EngineLoop.QuitRequested)
			{
				EngineLoop.Step();
				Console.WriteLine("== the game quit ==");
				break;
			}
		}
		return 0;
	}

	/// <summary>
	/// One builder per scene the game names.
	/// </summary>
	public static void Register()
	{
		SceneManager.RegisterBuilder("Intro", IntroScene.Build);
		SceneManager.RegisterBuilder("LevelLoader", LevelLoaderScene.Build);
		SceneManager.RegisterBuilder("Menu", MenuScene.Build);
		SceneManager.RegisterBuilder("IW_World", WorldScene.Build);
	}

	/// <summary>
	/// Runs frames until the welcome sheet is shown and the login answered, then a second more so
	/// the fade and notifications settle.
	/// </summary>
	public static bool RunToMainMenu()
	{
		for (int i = 0; i < MaxStartFrames; i++)
		{
			EngineLoop.Step();
			if (IsMainMenuUp())
			{
				EngineLoop.Run(30);
				return true;
			}
		}
		return false;
	}

	private static bool IsMainMenuUp()
	{
		MenuGameManager menu = MenuGameManager.Instance;
		if (menu == null || menu.SheetManager == null)
			return false;

		return menu.SheetManager.ActiveSheet == menu.WelcomeSheet && LocalPlayer.Instance().Online;
	}

	public static bool Do(string line)
	{
		int space = line.IndexOf(' ');
		string cmd = (space < 0 ? line : line.Substring(0, space)).ToLowerInvariant();
		string arg = space < 0 ? string.Empty : line.Substring(space + 1).Trim();

		switch (cmd)
		{
			case "quit":
				return false;
			case "frames":
				EngineLoop.Run(int.Parse(arg));
				break;
			case "click":
				Click(arg);
				break;
			case "center":
				Center(arg);
				break;
			case "slide":
				Slide(arg);
				break;
			case "select":
				Select(arg);
				break;
			case "press":
			case "release":
				Press(arg, cmd == "press");
				break;
			case "drag":
				Drag(arg);
				break;
			case "key":
				Input.PressKey((KeyCode)Enum.Parse(typeof(KeyCode), arg, true));
				break;
			case "tilt":
				// The device tilted sideways (-1 to 1), as the tilt steering reads it.
				Input.SetAcceleration(new Vector3(float.Parse(arg, System.Globalization.CultureInfo.InvariantCulture), 0f, 0f));
				break;
			case "enter":
				Trigger(arg, "OnTriggerEnter");
				break;
			case "exit":
				Trigger(arg, "OnTriggerExit");
				break;
			case "show":
				Show();
				break;
			default:
				Console.WriteLine("unknown: " + line + " (click PATH, center PATH, slide PATH VALUE, select PATH ITEM, frames N, press PATH, release PATH, drag PATH X Y, key NAME, tilt X, enter NAME, exit NAME, show, quit)");
				break;
		}
		return true;
	}

	/// <summary>
	/// What NGUI's UICamera does when a finger touches a widget and when it lifts: the OnPress
	/// message, true then false, as on a pedal held down.
	/// </summary>
	private static void Press(string path, bool pressed)
	{
		GameObject go = Find(path);
		if (go == null)
		{
			Console.WriteLine("no active object '" + path + "'");
			return;
		}
		if (go == _touched)
			_touched = null;
		go.SendMessage("OnPress", pressed, SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// A finger on a widget at (X, Y) in the UI's world units ("drag Wheel/SteeringWheel 0.5 0"), as
	/// NGUI's UICamera sends it: OnPress on the first touch, then OnDrag as it moves; "release PATH"
	/// lifts it.
	/// </summary>
	private static void Drag(string arg)
	{
		string[] parts = arg.Split(' ');
		GameObject go = parts.Length == 3 ? Find(parts[0]) : null;
		if (go == null)
		{
			Console.WriteLine("no active object '" + arg + "'");
			return;
		}
		Vector3 point = new Vector3(float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture),
			float.Parse(parts[2], System.Globalization.CultureInfo.InvariantCulture), 0f);
		UICamera.lastHit.point = point;
		if (go != _touched)
		{
			// A new touch lands here: it has not moved yet.
			_touched = go;
			UICamera.lastWorldPosition = point;
			go.SendMessage("OnPress", true, SendMessageOptions.DontRequireReceiver);
		}
		Vector3 delta = point - UICamera.lastWorldPosition;
		UICamera.lastWorldPosition = point;
		go.SendMessage("OnDrag", new Vector2(delta.x, delta.y), SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// What NGUI's UICamera does for a tap on a widget: the OnClick message to the object hit.
	/// </summary>
	private static void Click(string path)
	{
		GameObject go = Find(path);
		if (go == null)
		{
			Console.WriteLine("no active object '" + path + "'");
			return;
		}
		go.SendMessage("OnClick", SendMessageOptions.DontRequireReceiver);
	}

	/// <summary>
	/// What a player's drag of a scrolled list does when it lets go: the list ("Vehicles/Panel/Grid")
	/// centres on the item named by the last part of the path, its object name or the text of its
	/// label ("Vehicles/Panel/Grid/Rescue Van"), and its UICenterOnChild tells the sheet.
	/// </summary>
	private static void Center(string path)
	{
		int slash = path.LastIndexOf('/');
		GameObject list = slash < 0 ? null : Find(path.Substring(0, slash));
		UICenterOnChild centre = list == null ? null : list.GetComponent<UICenterOnChild>();
		string item = path.Substring(slash + 1);
		if (centre != null)
		{
			foreach (Transform child in centre.transform)
			{
				UILabel label = child.GetComponentInChildren<UILabel>();
				if (child.name == item || (label != null && label.text == item))
				{
					centre.CenterOn(child);
					return;
				}
			}
		}
		Console.WriteLine("no list item '" + path + "'");
	}

	/// <summary>
	/// A player's drag of a slider to a value from 0 to 1 ("slide Options/Panel/Music 0.8").
	/// </summary>
	private static void Slide(string arg)
	{
		int space = arg.LastIndexOf(' ');
		GameObject go = space < 0 ? null : Find(arg.Substring(0, space));
		UISlider slider = go == null ? null : go.GetComponent<UISlider>();
		if (slider == null)
		{
			Console.WriteLine("no slider '" + arg + "'");
			return;
		}
		slider.value = float.Parse(arg.Substring(space + 1), System.Globalization.CultureInfo.InvariantCulture);
	}

	/// <summary>
	/// A player's pick of an item in a popup list ("select Options/Panel/Language Chinese").
	/// </summary>
	private static void Select(string arg)
	{
		int space = arg.LastIndexOf(' ');
		GameObject go = space < 0 ? null : Find(arg.Substring(0, space));
		UIPopupList list = go == null ? null : go.GetComponent<UIPopupList>();
		string item = space < 0 ? null : arg.Substring(space + 1);
		if (list == null || !list.items.Contains(item))
		{
			Console.WriteLine("no popup item '" + arg + "'");
			return;
		}
		list.value = item;
	}

	/// <summary>
	/// The trigger message a collider sends when the player's vehicle drives into or out of it: the
	/// vehicle's trigger collider is the one tagged "IWTrigger".
	/// </summary>
	private static void Trigger(string path, string message)
	{
		GameObject go = Find(path);
		Collider player = PlayerTrigger();
		if (go == null || player == null)
		{
			Console.WriteLine(go == null ? "no active object '" + path + "'" : "no player vehicle");
			return;
		}
		go.SendMessage(message, player, SendMessageOptions.DontRequireReceiver);

		// The vehicle gets the same touch with the other's collider: a road waypoint tells it where
		// it is.
		Collider other = go.GetComponent<Collider>();
		if (other != null)
			player.attachedRigidbody.SendMessage(message, other, SendMessageOptions.DontRequireReceiver);
	}

	private static Collider PlayerTrigger()
	{
		foreach (VehicleInputManager vim in UnityEngine.Object.FindObjectsOfType<VehicleInputManager>())
		{
			if (!vim.enabled)
				continue;

			foreach (Collider col in vim.GetComponentsInChildren<Collider>())
			{
				if (col.CompareTag("IWTrigger"))
					return col;
			}
		}
		return null;
	}

	/// <summary>
	/// An active object by its name, its full path, or the end of its path ("Welcome/Start"); of
	/// several, the first that takes clicks (a button or toggle).
	/// </summary>
	public static GameObject Find(string path)
	{
		GameObject first = null;
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
		{
			string full = PathOf(t);
			if (full != path && !full.EndsWith("/" + path))
				continue;

			if (t.GetComponent<UIButton>() != null || t.GetComponent<UIToggle>() != null)
				return t.gameObject;
			if (first == null)
				first = t.gameObject;
		}
		return first;
	}

	/// <summary>
	/// The street around the vehicle: the sky and the weather, the traffic cars, the pedestrians
	/// and the minimap while it is shown.
	/// </summary>
	private static void ShowStreet()
	{
		IWClimate climate = IWClimate.Instance;
		if (climate == null)
			return;

		ParticleSystem snow = IWEffectManager.Instance.Effects[0].GetComponent<ParticleSystem>();
		ParticleSystem rain = IWEffectManager.Instance.Effects[1].GetComponent<ParticleSystem>();
		Console.WriteLine("[screen] sky: " + (climate.Night ? "night" : "day") + ", sun " + Round(climate.SunLight.enabled ? climate.SunLight.intensity : 0f)
			+ ", fog from " + Mathf.RoundToInt(RenderSettings.fogStartDistance) + " m, " + (snow.isPlaying ? "snowing" : rain.isPlaying ? "raining" : "dry"));
		Collider player = PlayerTrigger();
		if (player != null)
			Console.WriteLine("[screen] vehicle at " + Ground(player.attachedRigidbody.transform.position) + ", heading " + Mathf.RoundToInt(player.attachedRigidbody.transform.eulerAngles.y));
		foreach (WheelPlayerInput wheel in UnityEngine.Object.FindObjectsOfType<WheelPlayerInput>())
		{
			float turned = wheel.WheelObject.transform.eulerAngles.z;
			Console.WriteLine("[screen] steering wheel turned " + Mathf.RoundToInt(turned > 180f ? turned - 360f : turned));
		}
		foreach (IWStreetLight light in UnityEngine.Object.FindObjectsOfType<IWStreetLight>())
			Console.WriteLine("[screen] street light in " + light.transform.parent.name + ": " + (light.GetComponentInChildren<Light>().enabled ? "on" : "off"));
		foreach (TrafficLogic car in UnityEngine.Object.FindObjectsOfType<TrafficLogic>())
			Console.WriteLine("[screen] " + car.name + " at " + Ground(car.transform.position) + ", " + Mathf.RoundToInt(car.Speed) + " km/h");
		foreach (SimpleTraffic car in UnityEngine.Object.FindObjectsOfType<SimpleTraffic>())
			Console.WriteLine("[screen] " + car.name + " at " + Ground(car.transform.position));
		foreach (IWNPCMovement walker in UnityEngine.Object.FindObjectsOfType<IWNPCMovement>())
			Console.WriteLine("[screen] pedestrian in " + walker.transform.parent.name + " at " + Ground(walker.transform.position) + (walker.Animator.GetBool("Wave") ? ", waving" : ""));
		foreach (NPCAgent visitor in UnityEngine.Object.FindObjectsOfType<NPCAgent>())
			Console.WriteLine("[screen] " + visitor.name + (visitor.Target != null ? " heading for the " + visitor.Target.name : " waiting"));
		IWMinimap map = IWMinimap.Instance;
		if (map != null && map.IsVisible() && map.MinimapParent.childCount > 0)
		{
			Vector3 tile = map.MinimapParent.GetChild(0).localPosition;
			Console.WriteLine("[screen] minimap: " + map.MinimapParent.childCount + " tiles, the first at (" + Mathf.RoundToInt(tile.x) + ", " + Mathf.RoundToInt(tile.y) + "), turned " + Mathf.RoundToInt(map.MinimapParent.localEulerAngles.z));
		}
	}

	private static string Ground(Vector3 p)
	{
		return "(" + Mathf.RoundToInt(p.x) + ", " + Mathf.RoundToInt(p.z) + ")";
	}

	private static string Round(float f)
	{
		return f.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture);
	}

	public static string PathOf(Transform t)
	{
		string path = t.name;
		for (Transform p = t.parent; p != null; p = p.parent)
			path = p.name + "/" + path;
		return path;
	}

	/// <summary>
	/// Prints what the screen shows: the scene, the active menu sheet, every visible label and the
	/// buttons that can be clicked.
	/// </summary>
	private static void Show()
	{
		Console.WriteLine("[screen] scene " + SceneManager.GetActiveScene().name);
		MenuGameManager menu = MenuGameManager.Instance;
		if (menu != null && menu.SheetManager != null && menu.SheetManager.ActiveSheet != null)
			Console.WriteLine("[screen] sheet " + menu.SheetManager.ActiveSheet.name);
		if (menu != null && menu.GarageSheet != null && menu.GarageSheet.VIM != null)
		{
			foreach (Renderer paint in menu.GarageSheet.VIM.PaintDirtTargets)
			{
				if (paint.gameObject.activeInHierarchy)
					Console.WriteLine("[screen] garage vehicle's " + paint.name + ": " + paint.sharedMaterials[0].name);
			}
		}

		// In the world: the light of the time of day, the fuel gauge, the depot's workshop while the
		// vehicle is inside.
		if (IWClimate.Instance != null)
			Console.WriteLine("[screen] time of day " + IWClimate.Instance.TimeOfDay.ToString("0.000", System.Globalization.CultureInfo.InvariantCulture));
		if (GameMenuHelper.Instance != null && GameMenuHelper.Instance.Fuel.gameObject.activeInHierarchy)
			Console.WriteLine("[screen] fuel gauge " + GameMenuHelper.Instance.Fuel.fillAmount.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		foreach (IWDepot depot in UnityEngine.Object.FindObjectsOfType<IWDepot>())
		{
			List<string> parts = new List<string>();
			foreach (Transform part in depot.DepConf.transform)
			{
				if (part.gameObject.activeSelf && part.GetComponent<AudioSource>() == null)
					parts.Add(part.name);
			}
			if (depot.InternalObjects[0].activeSelf)
				Console.WriteLine("[screen] depot interior, workshop: " + (parts.Count > 0 ? string.Join(", ", parts) : "empty"));
		}
		ShowStreet();

		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			if (!string.IsNullOrEmpty(label.text))
				Console.WriteLine("[screen] " + PathOf(label.transform) + ": " + label.text.Replace("\n", " | "));
		}

		List<string> buttons = new List<string>();
		foreach (UIButton button in UnityEngine.Object.FindObjectsOfType<UIButton>())
		{
			if (button.isEnabled && button.onClick.Count > 0)
				buttons.Add(button.name + (string.IsNullOrEmpty(button.normalSprite) ? "" : "(" + button.normalSprite + ")"));
		}
		foreach (UIToggle toggle in UnityEngine.Object.FindObjectsOfType<UIToggle>())
			buttons.Add(toggle.name + (toggle.value ? "[x]" : "[ ]"));
		Console.WriteLine("[screen] buttons: " + string.Join(", ", buttons));

		foreach (UIProgressBar bar in UnityEngine.Object.FindObjectsOfType<UIProgressBar>())
			Console.WriteLine("[screen] " + PathOf(bar.transform) + ": " + bar.value.ToString("0.00", System.Globalization.CultureInfo.InvariantCulture));
		foreach (UIPopupList list in UnityEngine.Object.FindObjectsOfType<UIPopupList>())
			Console.WriteLine("[screen] " + PathOf(list.transform) + ": " + list.value);
	}
}
