// Stand-in for the NGUI HUD Text add-on (UIFollowTarget): which target a UI object follows, kept as data.
using UnityEngine;

/// <summary>
/// Nothing is drawn, so there is no screen spot to move the UI object to; the target and cameras
/// are only kept.
/// </summary>
public class UIFollowTarget : MonoBehaviour
{
	public Transform target;
	public Camera gameCamera;
	public Camera uiCamera;
}
