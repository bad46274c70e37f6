/*
 * Builds the loading scene under one root: a LevelLoader wired to its progress and hint labels,
 * three hint texts, a light and a crash scene, and then the root is activated. BuildCrash
 * assembles the crash as an IWPatient with sets of colour choices and two renderers, and Paint
 * supplies each material as a bare named one.
 */
using System;
using UnityEngine;

/// <summary>
/// Scene "LevelLoader": the loading screen between the menu and the world, with its progress label,
/// a hint, the loading light and the crash scene shown behind it (an IWPatient with its colours).
/// </summary>
public static class LevelLoaderScene
{
	public static void Build()
	{
		Console.WriteLine("== scene LevelLoader ==");
		GameObject root = SceneKit.Root("LevelLoader");
		LevelLoader loader = SceneKit.Add<LevelLoader>(root);

		GameObject ui = SceneKit.Child(root, "UI Root");
		loader.ProgressLabel = SceneKit.Label(ui, "Progress");
		loader.Hint = SceneKit.Label(ui, "Hint");
		loader.HintTexts = new string[]
		{
			"Hint: keep an eye on the fuel gauge.",
			"Hint: the GPS shows the way to the next patient.",
			"Hint: better life support gives patients more time."
		};
		loader.LoadingLight = SceneKit.Child<Light>(root, "LoadingLight");

		// The crash is built under the same root before activation, so the loader's Emergency
		// field points at an object of this scene.
		loader.Emergency = BuildCrash(root);

		SceneKit.Activate(root);
	}

	private static IWPatient BuildCrash(GameObject root)
	{
		GameObject crash = SceneKit.Child(root, "Emergency");
		IWPatient patient = SceneKit.Add<IWPatient>(crash);
		patient.Name = "Crash";

		AccidentColorData colors = ScriptableObject.CreateInstance<AccidentColorData>();
		// Three vehicle, two clothes and two skin materials form the colour sets, while the
		// renderers below get their own separate materials.
		colors.VehicleMaterials = new Material[] { Paint("Red"), Paint("Blue"), Paint("Silver") };
		colors.Clothes = new Material[] { Paint("Jeans"), Paint("Jacket") };
		colors.Skins = new Material[] { Paint("Skin1"), Paint("Skin2") };
		patient.ColorData = colors;

		patient.Patient = SceneKit.Child(crash, "Patient");
		patient.PatientRenderer = SceneKit.Add<SkinnedMeshRenderer>(patient.Patient);
		patient.PatientRenderer.sharedMaterials = new Material[] { Paint("Skin"), Paint("Clothes") };

		MeshRenderer car = SceneKit.Child<MeshRenderer>(crash, "CrashedCar");
		car.sharedMaterials = new Material[] { Paint("Glass"), Paint("Body") };
		patient.Vehicles = new Renderer[] { car };
		return patient;
	}

	private static Material Paint(string name)
	{
		// Each call creates a new material, so no two slots ever share one instance, even when
		// their names match.
		Material m = new Material();
		m.name = name;
		return m;
	}
}
