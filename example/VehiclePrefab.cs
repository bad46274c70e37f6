using UnityEngine;

/// <summary>
/// The prefab of an ambulance, as the garage shows it and the world drives it: body with paint
/// renderer, four wheels on two axles, drivetrain and tank, rear doors, the patient inside, the
/// life support kit (a nested path named after the catalogue's items), the accessories (standard
/// and bought beacons and exhausts, ids from the catalogue) and the trigger collider tagged
/// "IWTrigger" that the world's triggers answer to.
/// </summary>
public static class VehiclePrefab
{
	public static GameObject Build(string name, int item)
	{
		GameObject root = SceneKit.Prefab(name);
		AmbulanceVehicle vim = SceneKit.Add<AmbulanceVehicle>(root);
		SceneKit.Add<Rigidbody>(root).mass = 2500f;
		Drivetrain drivetrain = SceneKit.Add<Drivetrain>(root);
		SceneKit.Add<FuelTank>(root);
		Axles axles = SceneKit.Add<Axles>(root);

		GameObject body = SceneKit.Child(root, "Body");
		MeshRenderer paint = SceneKit.Add<MeshRenderer>(body);
		paint.sharedMaterials = new Material[] { Blank("Paint") };
		vim.PaintDirtTargets = new Renderer[] { paint };
		// Outside parts that the driver's camera and the garage hide; the painted body stays seen.
		vim.ExteriorObjects = new GameObject[] { SceneKit.Child(root, "Exterior") };

		axles.frontAxle.wheels = new Wheel[] { Wheel(root, "WheelFL"), Wheel(root, "WheelFR") };
		axles.rearAxle.wheels = new Wheel[] { Wheel(root, "WheelRL"), Wheel(root, "WheelRR") };

		GameObject interior = SceneKit.Child(root, "Interior");
		vim.InteriorObjects = new GameObject[] { interior };
		vim.DoorHinges = new HingeJoint[] { SceneKit.Child<HingeJoint>(root, "DoorLeft"), SceneKit.Child<HingeJoint>(root, "DoorRight") };
		vim.Patient = SceneKit.Child(root, "Patient", false);
		SceneKit.Add<Animator>(vim.Patient);
		SceneKit.Add<SkinnedMeshRenderer>(vim.Patient);
		GameObject kit = SceneKit.Child(interior, "Stretcher");
		kit = SceneKit.Child(kit, "Oxygen");
		SceneKit.Child(kit, "Defibrillator");

		vim.AccessoryRoot = SceneKit.Child(root, "Accessories");
		Accessory(vim.AccessoryRoot, 0, "Standard beacons", 0, AccessoryType.eBeacons);
		Accessory(vim.AccessoryRoot, item + 41, "LED beacons", 400, AccessoryType.eBeacons);
		Accessory(vim.AccessoryRoot, 0, "Standard exhaust", 0, AccessoryType.eExhaust);
		Accessory(vim.AccessoryRoot, item + 42, "Sport exhaust", 650, AccessoryType.eExhaust);

		BoxCollider trigger = SceneKit.Child<BoxCollider>(root, "Trigger");
		trigger.isTrigger = true;
		trigger.gameObject.tag = "IWTrigger";

		SceneKit.Fill(root);
		return root;
	}

	private static Wheel Wheel(GameObject root, string name)
	{
		Wheel wheel = SceneKit.Child<Wheel>(root, name);
		wheel.model = SceneKit.Child(wheel.gameObject, "Model");
		SceneKit.Add<MeshFilter>(wheel.model);
		SceneKit.Add<MeshRenderer>(wheel.model).sharedMaterials = new Material[] { Blank("Tyre") };
		return wheel;
	}

	/// <summary>
	/// Beacons carry their flashing lights; an exhaust its smoke.
	/// </summary>
	private static void Accessory(GameObject root, int id, string name, int price, AccessoryType type)
	{
		AccessoryProperties ap = SceneKit.Child<AccessoryProperties>(root, name);
		ap.ID = id;
		ap.Name = name;
		ap.Price = price;
		ap.Type = type;

		if (type == AccessoryType.eBeacons)
			SceneKit.Add<AlarmBeacons>(ap.gameObject);
		else
			SceneKit.Child<ParticleSystem>(ap.gameObject, "Smoke");
	}

	private static Material Blank(string name)
	{
		Material m = new Material();
		m.name = name;
		return m;
	}
}
