// Stand-in for the NGUI UI library (UICamera): the event camera's record of the last touch, set by whoever delivers touches.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// World position of the last touch on the UI.
	/// </summary>
	public static Vector3 lastWorldPosition = Vector3.zero;

	/// <summary>
	/// The last touch's hit.
	/// </summary>
	public static RaycastHit lastHit;
}
