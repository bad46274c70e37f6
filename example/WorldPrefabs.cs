using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The world's prefabs on the shelf: the map's cells (a road cell for each set of open sides, the
/// hospital cell and the fuel station cell), each with its ground on the layer the game's rays look
/// for, its traffic lanes and a destination; the assets the map places (hospital, fuel station, toll
/// gate, car wash, depot, patient, street light, sign, weather zones, house); the turn arrows; the
/// pedestrian and its walk's target; the driving parts of a vehicle; and, for the scene, the
/// traffic cars and a visitor.
/// </summary>
public static class WorldPrefabs
{
	// Layer of the ground the game's rays look for (mask 4096).
	public const int GroundLayer = 12;

	public const int HospitalCell = 20;
	public const int FuelStationCell = 21;

	// Open sides of the road cells of the map; a road cell's prefab id is its set of open sides.
	private static readonly int[] RoadCells = { 5, 6, 7, 9, 10, 11, 13, 14, 15 };

	private static readonly IWDirection[] Sides = { IWDirection.IWNorth, IWDirection.IWSouth, IWDirection.IWWest, IWDirection.IWEast };
	private const IWDirection AllSides = IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWWest | IWDirection.IWEast;

	private static GameObject[] _cells;
	private static GameObject[] _assets;
	private static GameObject[] _arrows;
	private static GameObject _pedestrianTarget;
	private static GameObject _pedestrian;
	private static readonly Material LampGlass = new Material();

	public static GameObject[] Cells
	{
		get
		{
			if (_cells == null || _cells[0] == null)
			{
				List<GameObject> cells = new List<GameObject>();
				foreach (int exits in RoadCells)
					cells.Add(Cell<IWCell>("Road " + exits, exits, (IWDirection)exits, IWDestinationType.IWDestination1).gameObject);

				cells.Add(Cell<IWHospitalCell>("Hospital cell", HospitalCell, IWDirection.IWNorth | IWDirection.IWSouth | IWDirection.IWWest, IWDestinationType.IWDestination3).gameObject);
				cells.Add(Cell<IWFuelStationCell>("Fuel station cell", FuelStationCell, AllSides, IWDestinationType.IWDestination4).gameObject);
				_cells = cells.ToArray();
			}
			return _cells;
		}
	}

	/// <summary>
	/// Asset prefab ids: 1 hospital, 2 fuel station, 3 toll gate, 4 car wash, 5 depot, 6 patient,
	/// 11 street light, 12 sign, 13 rain zone, 14 snow zone, 15 house (the fire asset).
	/// </summary>
	public static GameObject[] Assets
	{
		get
		{
			if (_assets == null || _assets[0] == null)
				_assets = new GameObject[] { Hospital(), Asset<IWFuelStation>("Fuel station", 2).gameObject, TollGate(), Asset<IWCarWash>("Car wash", 4).gameObject, Depot(), Patient(), StreetLight(), Sign(), Weather("Rain zone", 13), Weather("Snow zone", 14), Fire() };
			return _assets;
		}
	}

	/// <summary>
	/// The turn arrows of a junction: left, right, straight on.
	/// </summary>
	public static GameObject[] Arrows
	{
		get
		{
			if (_arrows == null || _arrows[0] == null)
				_arrows = new GameObject[] { SceneKit.Prefab("Arrow left"), SceneKit.Prefab("Arrow right"), SceneKit.Prefab("Arrow straight") };
			return _arrows;
		}
	}

	/// <summary>
	/// A point of a pedestrians' walk; a marker seen only in the editor.
	/// </summary>
	public static GameObject PedestrianTarget
	{
		get
		{
			if (_pedestrianTarget == null)
			{
				_pedestrianTarget = SceneKit.Prefab("Pedestrian target");
				SceneKit.Add<MeshRenderer>(_pedestrianTarget);
				SceneKit.Add<IWNPCTarget>(_pedestrianTarget);
				SceneKit.Fill(_pedestrianTarget);
			}
			return _pedestrianTarget;
		}
	}

	/// <summary>
	/// A pedestrian: walks by the locomotion animator, waves at the camera when it stands, is hit
	/// through its trigger and falls as a ragdoll of its skeleton.
	/// </summary>
	public static GameObject Pedestrian
	{
		get
		{
			if (_pedestrian == null)
			{
				_pedestrian = SceneKit.Prefab("Pedestrian");
				SceneKit.Add<Animator>(_pedestrian);
				SceneKit.Add<CharacterController>(_pedestrian);
				IWNPCMovement npc = SceneKit.Add<IWNPCMovement>(_pedestrian);
				npc.Visible = true;
				npc.Wave = true;
				npc.HitTrigger = Trigger(SceneKit.Child(_pedestrian, "HitTrigger"), new Vector3(1f, 2f, 1f));
				SceneKit.Child<SkinnedMeshRenderer>(_pedestrian, "Body");
				Skeleton(_pedestrian);
				SceneKit.Fill(_pedestrian);
			}
			return _pedestrian;
		}
	}

	/// <summary>
	/// A character's skeleton with a bone the ragdoll moves, and the helper that switches it.
	/// </summary>
	private static void Skeleton(GameObject character)
	{
		GameObject skeleton = SceneKit.Child(character, "Skeleton");
		skeleton.tag = "Skeleton";
		GameObject bone = SceneKit.Child(skeleton, "Spine");
		SceneKit.Add<Rigidbody>(bone).isKinematic = true;
		SceneKit.Add<BoxCollider>(bone).enabled = false;
		SceneKit.Add<RagdollHelper>(character).SkeletonRoot = skeleton;
	}

	/// <summary>
	/// What a vehicle needs on the road besides what the garage shows: the camera mounts (follow,
	/// driver's seat, top), low and high beam, horn, rain with wipers, turn signals, the dashboard and
	/// the mirror. A vehicle that has its camera mounts already is left as it is.
	/// </summary>
	public static void DrivingParts(GameObject vehicle)
	{
		VehicleInputManager vim = vehicle.GetComponent<VehicleInputManager>();
		if (vim.DrivingCameras.Length > 0)
			return;

		vim.DrivingCameras = new Transform[]
		{
			Mount(vehicle, "FollowCamera", new Vector3(0f, 2.5f, -6f), 0f),
			Mount(vehicle, "FirstPersonCamera", new Vector3(-0.4f, 1.6f, 0.8f), 0f),
			Mount(vehicle, "TopCamera", new Vector3(0f, 12f, -4f), 60f)
		};
		vim.Headlamps = new GameObject[] { SceneKit.Child<Light>(vehicle, "Low beam", false).gameObject, SceneKit.Child<Light>(vehicle, "High beam", false).gameObject };
		vim.HornAudio = SceneKit.Child<AudioSource>(vehicle, "Horn");

		Rain rain = SceneKit.Child<Rain>(vehicle, "Rain");
		rain.Wipers = new Transform[] { SceneKit.Child(rain.gameObject, "WiperLeft").transform, SceneKit.Child(rain.gameObject, "WiperRight").transform };

		SceneKit.Add<TurnSignals>(vehicle);
		vim.Dashboard = SceneKit.Child<VehicleDashboard>(vehicle, "Dashboard");
		SceneKit.Child<Camera>(SceneKit.Child<VehicleMirror>(vehicle, "Mirror").gameObject, "MirrorCamera");

		SceneKit.Fill(vehicle);
	}

	private static Transform Mount(GameObject vehicle, string tag, Vector3 position, float pitch)
	{
		GameObject mount = SceneKit.Child(vehicle, tag);
		mount.tag = tag;
		mount.transform.localPosition = position;
		mount.transform.localEulerAngles = new Vector3(pitch, 0f, 0f);
		return mount.transform;
	}

	/// <summary>
	/// A cell of 108 by 108 units centred on its origin; its lanes join the neighbours' through the
	/// open sides, its one destination can be reached from every side.
	/// </summary>
	private static T Cell<T>(string name, int id, IWDirection exits, IWDestinationType type) where T : IWCell
	{
		T cell = SceneKit.Add<T>(SceneKit.Prefab(name));
		cell.PrefabId = id;
		cell.Exits = exits;

		BoxCollider ground = SceneKit.Child<BoxCollider>(cell.gameObject, "Ground");
		ground.gameObject.layer = GroundLayer;
		ground.center = new Vector3(0f, -0.5f, 0f);
		ground.size = new Vector3(108f, 1f, 108f);

		Roads(cell);

		IWDestination destination = SceneKit.Child<IWDestination>(cell.gameObject, "Destination");
		destination.Type = type;
		destination.AccessFrom = AllSides;
		cell.Destinations = new IWDestination[] { destination };
		SceneKit.Fill(cell.gameObject);
		return cell;
	}

	/// <summary>
	/// One lane each way through every open side: an entry at the edge, a turn point that leads to
	/// every other side's exit, and an exit at the edge that the neighbour's entry continues.
	/// </summary>
	private static void Roads(IWCell cell)
	{
		GameObject roads = SceneKit.Child(cell.gameObject, "Roads");
		Dictionary<IWDirection, TrafficWaypoint> exits = new Dictionary<IWDirection, TrafficWaypoint>();

		foreach (IWDirection side in Sides)
		{
			if (cell.IsExit(side))
			{
				exits[side] = Waypoint(roads, "Exit" + Name(side), Outward(side) * 54f, Outward(side));
				Lanes(cell, side, false)[0] = exits[side];
			}
		}

		foreach (IWDirection side in exits.Keys)
		{
			TrafficWaypoint entry = Waypoint(roads, "Entry" + Name(side), Outward(side) * 50f, -Outward(side));
			TrafficWaypoint turn = Waypoint(roads, "Turn" + Name(side), Outward(side) * 40f, -Outward(side));
			List<TrafficWaypoint> ways = new List<TrafficWaypoint>();
			foreach (IWDirection other in exits.Keys)
			{
				if (other != side)
					ways.Add(exits[other]);
			}
			entry.Destinations = new TrafficWaypoint[] { turn };
			turn.Destinations = ways.ToArray();
			Lanes(cell, side, true)[0] = entry;
		}
	}

	private static TrafficWaypoint Waypoint(GameObject parent, string name, Vector3 position, Vector3 heading)
	{
		TrafficWaypoint wp = SceneKit.Child<TrafficWaypoint>(parent, name);
		wp.transform.localPosition = position;
		wp.transform.localRotation = Quaternion.LookRotation(heading);
		wp.Destinations = new TrafficWaypoint[0];
		Trigger(wp.gameObject, new Vector3(8f, 4f, 1f));
		return wp;
	}

	private static TrafficWaypoint[] Lanes(IWCell cell, IWDirection side, bool entries)
	{
		switch (side)
		{
			case IWDirection.IWNorth:
				return entries ? cell.TrafficNorthEntries : cell.TrafficNorthExits;
			case IWDirection.IWSouth:
				return entries ? cell.TrafficSouthEntries : cell.TrafficSouthExits;
			case IWDirection.IWWest:
				return entries ? cell.TrafficWestEntries : cell.TrafficWestExits;
			default:
				return entries ? cell.TrafficEastEntries : cell.TrafficEastExits;
		}
	}

	/// <summary>
	/// The way out of a cell through a side: north is grid y + 1, world +x; west is grid x + 1,
	/// world +z.
	/// </summary>
	private static Vector3 Outward(IWDirection side)
	{
		switch (side)
		{
			case IWDirection.IWNorth:
				return Vector3.right;
			case IWDirection.IWSouth:
				return new Vector3(-1f, 0f, 0f);
			case IWDirection.IWWest:
				return Vector3.forward;
			default:
				return new Vector3(0f, 0f, -1f);
		}
	}

	private static string Name(IWDirection side)
	{
		return side.ToString().Substring(2);
	}

	private static T Asset<T>(string name, int id) where T : IWAsset
	{
		T asset = SceneKit.Add<T>(SceneKit.Prefab(name));
		asset.PrefabId = id;
		Trigger(asset.gameObject, new Vector3(10f, 4f, 10f));
		return asset;
	}

	private static BoxCollider Trigger(GameObject go, Vector3 size)
	{
		BoxCollider trigger = SceneKit.Add<BoxCollider>(go);
		trigger.isTrigger = true;
		trigger.size = size;
		return trigger;
	}

	/// <summary>
	/// The hospital: the ambulance starts at its spawn facing south, and a patient is delivered at
	/// its entrance.
	/// </summary>
	private static GameObject Hospital()
	{
		GameObject go = SceneKit.Prefab("Hospital");
		IWHospital hospital = SceneKit.Add<IWHospital>(go);
		hospital.PrefabId = 1;
		hospital.Interior = SceneKit.Child(go, "Interior", false);
		hospital.HospitalParticle = Marker(go);
		hospital.DoorAnimator = SceneKit.Child<Animator>(go, "Door");
		hospital.Spawn = SceneKit.Child(go, "Spawn").transform;
		hospital.Spawn.localRotation = Quaternion.LookRotation(new Vector3(-1f, 0f, 0f));

		GameObject entrance = SceneKit.Child(go, "Entrance");
		Trigger(entrance, new Vector3(10f, 4f, 10f));
		SceneKit.Add<HospitalTriggerHelper>(entrance);
		GameObject door = SceneKit.Child(go, "DoorTrigger");
		Trigger(door, new Vector3(20f, 4f, 20f));
		SceneKit.Add<HospitalDoorHelper>(door);
		return go;
	}

	/// <summary>
	/// A visitor in the scene, by the hospital where the world starts, who walks between two spots
	/// on the navigation mesh, dressed from the skins and clothes of its (idle) pedestrian script.
	/// </summary>
	public static void Visitor(GameObject world)
	{
		GameObject go = SceneKit.Child(world, "Visitor");
		go.transform.localPosition = new Vector3(12f, 0f, 12f);
		SceneKit.Add<Animator>(go);
		SceneKit.Add<UnityEngine.AI.NavMeshAgent>(go);
		NPCMovement looks = SceneKit.Add<NPCMovement>(go);
		looks.enabled = false;
		looks.Skins = new Material[] { new Material() };
		looks.Clothes = new Material[] { new Material() };
		SceneKit.Child<SkinnedMeshRenderer>(go, "Body").sharedMaterials = new Material[] { new Material(), new Material() };
		Skeleton(go);
		SceneKit.Add<NPCAgent>(go).Destinations = new Transform[] { Spot(world, "Bench", new Vector3(12f, 0f, 12f)), Spot(world, "Kiosk", new Vector3(12f, 0f, 24f)) };
	}

	private static Transform Spot(GameObject parent, string name, Vector3 position)
	{
		NPCAgentTarget spot = SceneKit.Child<NPCAgentTarget>(parent, name);
		spot.transform.localPosition = position;
		return spot.transform;
	}

	/// <summary>
	/// The particle marker of a site, hidden by render mode and mesh.
	/// </summary>
	private static GameObject Marker(GameObject parent)
	{
		GameObject marker = SceneKit.Child(parent, "Marker");
		SceneKit.Add<ParticleSystem>(marker);
		SceneKit.Add<ParticleSystemRenderer>(marker);
		SceneKit.Child<MeshRenderer>(marker, "Beam");
		return marker;
	}

	private static GameObject TollGate()
	{
		IWTollGate toll = Asset<IWTollGate>("Toll gate", 3);
		toll.Gate = SceneKit.Child(toll.gameObject, "Gate").transform;
		TweenRotation lift = SceneKit.Tween<TweenRotation>(toll.Gate.gameObject, 1f);
		lift.to = new Vector3(0f, 0f, 80f);
		lift.enabled = false;
		toll.GateCollider = SceneKit.Child<BoxCollider>(toll.Gate.gameObject, "Barrier");
		return toll.gameObject;
	}

	/// <summary>
	/// The depot: its door, the workshop with the depot parts that are shown once bought, and the
	/// ground inside tagged "DepotGround".
	/// </summary>
	private static GameObject Depot()
	{
		GameObject go = SceneKit.Prefab("Depot");
		IWDepot depot = SceneKit.Add<IWDepot>(go);
		depot.PrefabId = 5;
		depot.DrawDistance = IWDrawDistance.Medium;
		depot.Door = SceneKit.Child<Animator>(go, "Door");
		depot.InternalObjects = new GameObject[] { SceneKit.Child(go, "Interior", false) };
		depot.OutsideObjects = new GameObject[] { SceneKit.Child(go, "Outside") };
		depot.DepConf = SceneKit.Child<DepotConfigurator>(go, "Workshop");
		depot.DepConf.DepotAudios = new AudioSource[] { SceneKit.Child<AudioSource>(depot.DepConf.gameObject, "WorkshopAudio") };
		foreach (string part in Catalogue.DepotObjects)
			SceneKit.Child(depot.DepConf.gameObject, part, false);
		depot.DoorAudio = SceneKit.Add<AudioSource>(go);
		BoxCollider ground = SceneKit.Child<BoxCollider>(go, "DepotGround");
		ground.gameObject.tag = "DepotGround";
		ground.size = new Vector3(20f, 1f, 20f);
		return go;
	}

	/// <summary>
	/// A patient at a crash: the pick-up trigger with its marker, the patient and the crashed car,
	/// coloured from the accident colours.
	/// </summary>
	private static GameObject Patient()
	{
		GameObject go = SceneKit.Prefab("Patient");
		IWPatient patient = SceneKit.Add<IWPatient>(go);
		patient.PrefabId = 6;

		GameObject pickUp = Marker(go);
		pickUp.name = "PickUp";
		Trigger(pickUp, new Vector3(10f, 4f, 10f));
		SceneKit.Add<PatientTriggerHelper>(pickUp);

		patient.Patient = SceneKit.Child(go, "Patient");
		patient.PatientRenderer = SceneKit.Add<SkinnedMeshRenderer>(patient.Patient);
		patient.PatientRenderer.sharedMaterials = new Material[] { new Material(), new Material() };
		MeshRenderer car = SceneKit.Child<MeshRenderer>(go, "CrashedCar");
		car.sharedMaterials = new Material[] { new Material(), new Material() };
		patient.Vehicles = new Renderer[] { car };

		AccidentColorData colors = ScriptableObject.CreateInstance<AccidentColorData>();
		colors.VehicleMaterials = new Material[] { new Material(), new Material() };
		colors.Clothes = new Material[] { new Material() };
		colors.Skins = new Material[] { new Material() };
		patient.ColorData = colors;
		return go;
	}

	/// <summary>
	/// A street light, shown within medium distance; its lamp is lit at night and its glass is the
	/// material the climate swaps at night.
	/// </summary>
	private static GameObject StreetLight()
	{
		IWStreetLight light = SceneKit.Add<IWStreetLight>(SceneKit.Prefab("Street light"));
		light.PrefabId = 11;
		light.DrawDistance = IWDrawDistance.Medium;
		SceneKit.Child<Light>(light.gameObject, "Lamp");
		SceneKit.Child<MeshRenderer>(light.gameObject, "Glass").sharedMaterials = new Material[] { LampGlass };
		return light.gameObject;
	}

	/// <summary>
	/// The climate's night materials: the street lamps' glass glows.
	/// </summary>
	public static MaterialMap[] NightMaterials
	{
		get
		{
			MaterialMap glass = new MaterialMap();
			glass.Target = LampGlass;
			glass.Active = new Material();
			glass.Active.color = Color.yellow;
			glass.Inactive = new Material();
			glass.Inactive.color = Color.black;
			return new MaterialMap[] { glass };
		}
	}

	/// <summary>
	/// A sign board whose text the map gives; the text manager renders it onto the board.
	/// </summary>
	private static GameObject Sign()
	{
		IWText sign = SceneKit.Add<IWText>(SceneKit.Prefab("Sign"));
		sign.PrefabId = 12;
		SceneKit.Add<MeshRenderer>(sign.gameObject);
		sign.BaseMaterial = new Material();
		return sign.gameObject;
	}

	/// <summary>
	/// Where the weather changes: driving in sets rain or snow (the map says which) outdoors.
	/// </summary>
	private static GameObject Weather(string name, int id)
	{
		return Asset<IWEffectTrigger>(name, id).gameObject;
	}

	/// <summary>
	/// A house that can burn: its plain model, a small fire (one blaze) and a big one (two), each
	/// blaze with its flames and the collider its water hits, the hose with its water jet, the
	/// steam and the trigger at the fire.
	/// </summary>
	private static GameObject Fire()
	{
		IWFire fire = SceneKit.Add<IWFire>(SceneKit.Prefab("House"));
		fire.PrefabId = 15;
		fire.DefaultObject = SceneKit.Child(fire.gameObject, "Model");
		fire.Steam = SceneKit.Child<ParticleSystem>(fire.gameObject, "Steam");
		fire.Hose = SceneKit.Child(fire.gameObject, "Hose", false);
		SceneKit.Add<UnityStandardAssets.Effects.Hose>(fire.Hose);
		SceneKit.Add<ParticleSystem>(fire.Hose);
		Trigger(SceneKit.Child(fire.gameObject, "FireTrigger"), new Vector3(20f, 4f, 20f)).gameObject.AddComponent<FireTriggerHelper>();
		fire.Lods = new IWFire.FireLod[] { FireLod(fire, "Small fire", 1), FireLod(fire, "Big fire", 2) };
		SceneKit.Fill(fire.gameObject);
		return fire.gameObject;
	}

	private static IWFire.FireLod FireLod(IWFire fire, string name, int blazes)
	{
		IWFire.FireLod lod = new IWFire.FireLod();
		lod.LodObject = SceneKit.Child(fire.gameObject, name, false);
		lod.Fires = new IWFire.Fire[blazes];
		for (int i = 0; i < blazes; i++)
		{
			IWFire.Fire blaze = new IWFire.Fire();
			blaze.MinHealth = 80f;
			blaze.MaxHealth = 120f;
			GameObject flames = SceneKit.Child(lod.LodObject, "Flames " + i);
			SceneKit.Add<ParticleSystemRenderer>(flames);
			blaze.Particles = new ParticleSystem[] { SceneKit.Add<ParticleSystem>(flames) };
			blaze.FireCollider = SceneKit.Child<WaterParticles>(flames, "Collider");
			SceneKit.Add<AudioSource>(blaze.FireCollider.gameObject);
			lod.Fires[i] = blaze;
		}
		return lod;
	}

	/// <summary>
	/// The traffic's cars, kept in the scene under the traffic system, which pools them: one that
	/// drives the lanes with TrafficLogic and a plain SimpleTraffic one that toll gates open for.
	/// </summary>
	public static GameObject[] TrafficCars(GameObject traffic)
	{
		return new GameObject[] { Car<TrafficLogic>(traffic, "Traffic car").gameObject, Car<SimpleTraffic>(traffic, "Traffic van").gameObject };
	}

	private static T Car<T>(GameObject traffic, string name) where T : Component
	{
		GameObject car = SceneKit.Child(traffic, name);
		SceneKit.Add<Rigidbody>(car);
		BoxCollider body = SceneKit.Add<BoxCollider>(car);
		body.center = new Vector3(0f, 0.75f, 0f);
		body.size = new Vector3(2f, 1.5f, 4f);
		return SceneKit.Add<T>(car);
	}
}
