using UnityEngine;

/// <summary>
/// The project's prefabs the scenes point at: the `_GameData_` prefab (catalogue of vehicles with
/// their upgrades, wheels, paints and life support, and the depot parts; API manager), the vehicle
/// prefabs with their accessories, and the list item of the shop sheets. Some items cost more than
/// the 500 the player starts with.
/// </summary>
public static class Catalogue
{
	public const int UpgradeCount = 5;
	public const int LifeSupportCount = 3;

	public static readonly int[] DepotIds = { 11, 12, 13 };
	public static readonly string[] DepotObjects = { "Burner", "Workbench", "CarLift" };

	private static GameObject _gameData;
	private static GameObject _menuItem;

	public static GameObject GameData
	{
		get
		{
			if (_gameData == null)
				_gameData = BuildGameData();
			return _gameData;
		}
	}

	/// <summary>
	/// An entry of a shop list: its Tag holds the item, its label the name.
	/// </summary>
	public static GameObject MenuItem
	{
		get
		{
			if (_menuItem == null)
			{
				_menuItem = SceneKit.Prefab("MenuItem");
				SceneKit.Add<Tag>(_menuItem);
				SceneKit.Label(_menuItem, "Name");
			}
			return _menuItem;
		}
	}

	private static GameObject BuildGameData()
	{
		GameObject data = SceneKit.Prefab("GameData");
		SceneKit.Add<GameDataProperties>(data);
		SceneKit.Add<APIManager>(data);

		Vehicle(data, 0, "Ambulance", 0, 100f, 0f, 1.0f);
		Vehicle(data, 1, "Rescue Van", 450, 120f, 10f, 1.2f);
		Vehicle(data, 2, "Mobile ICU", 2500, 150f, 20f, 1.5f);

		DepotProperties burner = Depot(data, 0, "Burner", 300, null);
		DepotProperties bench = Depot(data, 1, "Workbench", 650, null);
		Depot(data, 2, "Car lift", 2000, bench);
		burner.BurnModifier = 0.2f;
		bench.CapacityModifier = 0.1f;

		SceneKit.Fill(data);
		return data;
	}

	/// <summary>
	/// A vehicle of the catalogue. Item ids are unique over the whole catalogue: 1000 + 100 * vehicle
	/// id + a number per kind; id 0 is each vehicle's standard wheel and paint.
	/// </summary>
	private static void Vehicle(GameObject data, int id, string name, int price, float tank, float lifeSupport, float power)
	{
		GameObject go = SceneKit.Child(data, name);
		VehicleProperties vp = SceneKit.Add<VehicleProperties>(go);
		vp.ID = id;
		vp.Name = name;
		vp.Price = price;
		vp.Tank = tank;
		vp.LifeSupport = lifeSupport;
		vp.Engine = Engine(name + " engine", 12f, 260f * power);
		vp.Gearbox = Gearbox(name + " gearbox", new float[] { -3.5f, 0f, 3.8f, 2.2f, 1.5f, 1.1f, 0.85f }, 3.9f, 0.5f);

		int item = 1000 + 100 * id;

		UpgradeProperties ecu = Upgrade(go, item + 1, "ECU tuning", "ecu", 300 * (id + 1));
		ecu.Engine = Engine("ECU", 0.5f, 20f);
		UpgradeProperties turbo = Upgrade(go, item + 2, "Turbo", "turbo", 700 * (id + 1));
		turbo.Engine = Engine("Turbo", 1f, 45f);
		turbo.DependsOn = ecu;
		Upgrade(go, item + 3, "Sport gearbox", "gearbox", 450 * (id + 1)).Gearbox =
			Gearbox("Sport", new float[] { -3.5f, 0f, 4.1f, 2.6f, 1.8f, 1.3f, 1.0f, 0.8f }, 4.1f, 0.3f);
		Upgrade(go, item + 4, "Big tank", "tank", 250 * (id + 1)).FuelTank = 40f;
		UpgradeProperties eco = Upgrade(go, item + 5, "Eco kit", "eco", 900 * (id + 1));
		eco.Engine = Engine("Eco", -2f, 0f);
		// Also sold in the store, with the 30k funds pack.
		eco.IAPId = "com.jallerel.eas.30k";

		Wheel(go, 0, "Standard wheels", 0);
		Wheel(go, item + 11, "Alloy wheels", 350);
		Wheel(go, item + 12, "Off-road wheels", 1200);

		Paint(go, 0, "White", 0, false, Color.white);
		Paint(go, item + 21, "Red", 150, false, Color.red);
		Paint(go, item + 22, "Custom colour", 800, true, Color.white);

		// The life support items' object names are a nested path inside the vehicle prefab.
		LifeSupportProperties stretcher = LifeSupport(go, item + 31, "Stretcher", 10f, 200, null);
		LifeSupportProperties oxygen = LifeSupport(go, item + 32, "Oxygen", 20f, 600, stretcher);
		LifeSupport(go, item + 33, "Defibrillator", 35f, 1500, oxygen);

		vp.Prefab = VehiclePrefab.Build(name, item);
	}

	private static UpgradeProperties Upgrade(GameObject vehicle, int id, string name, string sprite, int price)
	{
		UpgradeProperties p = SceneKit.Child<UpgradeProperties>(vehicle, name);
		p.ID = id;
		p.Name = name;
		p.SpriteName = sprite;
		p.Price = price;
		return p;
	}

	private static void Wheel(GameObject vehicle, int id, string name, int price)
	{
		WheelProperties p = SceneKit.Child<WheelProperties>(vehicle, name);
		p.ID = id;
		p.Name = name;
		p.Price = price;
	}

	private static void Paint(GameObject vehicle, int id, string name, int price, bool custom, Color color)
	{
		PaintProperties p = SceneKit.Child<PaintProperties>(vehicle, name);
		p.ID = id;
		p.Name = name;
		p.Price = price;
		p.Custom = custom;
		p.Mat = new Material();
		p.Mat.name = name;
		p.Mat.color = color;
	}

	private static LifeSupportProperties LifeSupport(GameObject vehicle, int id, string name, float amount, int price, LifeSupportProperties dependsOn)
	{
		LifeSupportProperties p = SceneKit.Child<LifeSupportProperties>(vehicle, name);
		p.ID = id;
		p.Name = name;
		p.LifeSupport = amount;
		p.Price = price;
		p.SpriteName = name.ToLowerInvariant();
		p.DependsOn = dependsOn;
		return p;
	}

	private static DepotProperties Depot(GameObject data, int index, string name, int price, DepotProperties dependsOn)
	{
		DepotProperties p = SceneKit.Child<DepotProperties>(data, name);
		p.ID = DepotIds[index];
		p.Name = name;
		p.ObjectName = new string[] { DepotObjects[index] };
		p.Price = price;
		p.SpriteName = DepotObjects[index].ToLowerInvariant();
		p.DependsOn = dependsOn;
		return p;
	}

	/// <summary>
	/// An engine asset: a torque curve (Nm over rpm) scaled from a peak (none, null, for a peak of 0), and a
	/// fuel consumption.
	/// </summary>
	private static EngineData Engine(string name, float consumption, float peakTorque)
	{
		EngineData e = ScriptableObject.CreateInstance<EngineData>();
		e.name = name;
		e.FuelConsumption = consumption;
		float[] rpm = { 1000f, 2500f, 4000f, 5500f };
		float[] share = { 0.7f, 1f, 0.9f, 0.7f };
		if (peakTorque == 0f)
			return e;
		e.TorqueCurve = new TorqueCurveData[rpm.Length];
		for (int i = 0; i < e.TorqueCurve.Length; i++)
		{
			e.TorqueCurve[i] = new TorqueCurveData();
			e.TorqueCurve[i].rpm = rpm[i];
			e.TorqueCurve[i].torque = peakTorque * share[i];
		}
		return e;
	}

	private static GearboxData Gearbox(string name, float[] gears, float finalDrive, float shiftTime)
	{
		GearboxData g = ScriptableObject.CreateInstance<GearboxData>();
		g.name = name;
		g.Gears = gears;
		g.FinalDrive = finalDrive;
		g.ShiftTime = shiftTime;
		return g;
	}
}
