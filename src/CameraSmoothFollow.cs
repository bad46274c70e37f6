using UnityEngine;

/// <summary>
/// Chase camera: sits Distance behind and Height above the target and looks at a point
/// TargetHeightRatio of Height above it. The heading swings smoothly after the target's.
/// </summary>
public class CameraSmoothFollow : MonoBehaviour
{
	public Transform Target;
	public float Distance = 6f;
	public float Height = 2.5f;
	public float TargetHeightRatio = 0.5f;
	// How fast the heading catches up with the target's, per second.
	public float RotationDamping = 3f;
	// Moving backwards the camera orbits round to the side the target travels to, unless locked
	// (the vehicle sets this in reverse gear, so the view stays behind it).
	public bool LockWhenOrbited;

	private Transform _transf;
	private Quaternion _heading;
	private Vector3 _lastTargetPos;

	void Awake()
	{
		_transf = transform;
	}

	/// <summary>
	/// Snaps the camera behind the target at once.
	/// </summary>
	public void Reset()
	{
		if (Target == null)
			return;

		_heading = Quaternion.Euler(0f, Target.eulerAngles.y, 0f);
		_lastTargetPos = Target.position;
		Place();
	}

	void LateUpdate()
	{
		if (Target == null)
			return;

		float wanted = Target.eulerAngles.y;
		Vector3 move = Target.position - _lastTargetPos;

		_lastTargetPos = Target.position;

		// Backwards faster than 1 unit per second.
		if (!LockWhenOrbited && Vector3.Dot(move, Target.forward) < -Time.deltaTime)
			wanted += 180f;

		_heading = Quaternion.Slerp(_heading, Quaternion.Euler(0f, wanted, 0f), RotationDamping * Time.deltaTime);
		Place();
	}

	private void Place()
	{
		_transf.position = Target.position + _heading * new Vector3(0f, Height, -Distance);
		_transf.LookAt(Target.position + Vector3.up * (Height * TargetHeightRatio));
	}
}
