// Stand-in for the NGUI UI library (UICamera): the event camera's record of the last touch, set by whoever delivers touches.
using UnityEngine;

public class UICamera : MonoBehaviour
{
	/// <summary>
	/// World position of the last touch on the UI.
	/// </summary>
	public static Vector3 lastWorldPosition = Vector3.zero;

	/// <summary>
	/// The last touch's hit, as the game's copy of NGUI records it for its touch helper.
	/// </summary>
	public static UIHelperHit helperLastHit;
}

public struct UIHelperHit
{
	public Vector3 point;
}
