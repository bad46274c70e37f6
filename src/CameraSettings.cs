using UnityEngine;

/// <summary>
/// Per-camera-mount settings read by the vehicle when its follow camera uses this mount.
/// </summary>
public class CameraSettings : MonoBehaviour
{
	// Height of the follow camera's look-at point, as a fraction of its height above the vehicle.
	public float HeightRatio = 0.5f;
}
