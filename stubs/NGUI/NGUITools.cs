// Stand-in for the NGUI UI library (NGUITools): helpers for children, components, layers, cameras and sounds.
using UnityEngine;

public static class NGUITools
{
	/// <summary>
	/// Volume that PlaySound scales every sound by.
	/// </summary>
	public static float soundVolume = 1f;

	/// <summary>
	/// A copy of the prefab as the parent's child, at the parent's origin with no rotation, unit
	/// scale and the parent's layer.
	/// </summary>
	public static GameObject AddChild(GameObject parent, GameObject prefab)
	{
		GameObject go = Object.Instantiate(prefab);
		if (go != null && parent != null)
		{
			Transform t = go.transform;
			t.parent = parent.transform;
			t.localPosition = Vector3.zero;
			t.localRotation = Quaternion.identity;
			t.localScale = Vector3.one;
			go.layer = parent.layer;
		}
		return go;
	}

	/// <summary>
	/// The first T on the object or one of its parents, active or not; null when there is none.
	/// </summary>
	public static T FindInParents<T>(this GameObject go) where T : Component
	{
		if (go == null)
		{
			return null;
		}
		for (Transform t = go.transform; t != null; t = t.parent)
		{
			T comp = t.GetComponent<T>();
			if (comp != null)
			{
				return comp;
			}
		}
		return null;
	}

	public static T AddMissingComponent<T>(this GameObject go) where T : Component
	{
		T comp = go.GetComponent<T>();
		if (comp == null)
		{
			comp = go.AddComponent<T>();
		}
		return comp;
	}

	/// <summary>
	/// Puts the object and all its children on the layer.
	/// </summary>
	public static void SetLayer(GameObject go, int layer)
	{
		go.layer = layer;
		Transform t = go.transform;
		for (int i = 0; i < t.childCount; i++)
		{
			SetLayer(t.GetChild(i).gameObject, layer);
		}
	}

	/// <summary>
	/// The camera that draws the layer, or null. Cameras here have no culling mask, so the one
	/// counted as drawing a layer is a camera whose object is on that layer.
	/// </summary>
	public static Camera FindCameraForLayer(int layer)
	{
		foreach (Camera cam in Object.FindObjectsOfType<Camera>())
		{
			if (cam.gameObject.layer == layer)
			{
				return cam;
			}
		}
		return null;
	}

	/// <summary>
	/// Plays the clip once at volume times soundVolume on an audio source of its own beside the audio
	/// listener (one is put on the main camera when there is none); returns that source, or null
	/// when nothing plays.
	/// </summary>
	public static AudioSource PlaySound(AudioClip clip, float volume)
	{
		volume *= soundVolume;
		if (clip == null || volume <= 0.01f)
		{
			return null;
		}
		AudioListener listener = Object.FindObjectOfType<AudioListener>();
		if (listener == null)
		{
			Camera cam = Camera.main;
			if (cam == null)
			{
				cam = Object.FindObjectOfType<Camera>();
			}
			if (cam == null)
			{
				return null;
			}
			listener = cam.gameObject.AddComponent<AudioListener>();
		}
		if (!listener.enabled || !listener.gameObject.activeInHierarchy)
		{
			return null;
		}
		AudioSource source = listener.GetComponent<AudioSource>();
		if (source == null)
		{
			source = listener.gameObject.AddComponent<AudioSource>();
		}
		source.volume = volume;
		source.PlayOneShot(clip);
		return source;
	}
}
