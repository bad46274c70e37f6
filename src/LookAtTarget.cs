using UnityEngine;

/// <summary>
/// This script will make the attached transform look at the target.
/// </summary>

[AddComponentMenu("NGUI/Examples/Look At Target")]
public class LookAtTarget : MonoBehaviour
{
	public int level = 0;
	public float speed = 8f;			// How quickly the transform will turn to face the target.
	public Transform target;			// Target transform to look towards

	Transform mTrans;

	// Use this for initialization
	void Start () { mTrans = transform; }

	// Update is called once per frame
	void LateUpdate ()
	{
		// If there is no target, there is nothing to look at
		if (target != null)
		{
			Vector3 dir = target.position - mTrans.position;

			// Skips a near-zero direction, which LookRotation cannot turn into a rotation.
			if (dir.magnitude > 0.001f)
			{
				Quaternion rot = Quaternion.LookRotation(dir);
				// Turns by a fraction of the remaining angle each frame, e.g. speed 8 at 60 fps
				// gives about 0.13. The fraction is clamped so it never passes the target.
				mTrans.rotation = Quaternion.Slerp(mTrans.rotation, rot, Mathf.Clamp01(speed * Time.deltaTime));
			}
		}
	}
}
