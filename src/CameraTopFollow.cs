using UnityEngine;

/// <summary>
/// Top view from a mount on the vehicle: the camera keeps its offset and downward tilt and turns
/// only with the vehicle's heading, so it does not roll or pitch with the body.
/// </summary>
public class CameraTopFollow : MonoBehaviour
{
	private Transform _transf;
	private Vector3 _offset;
	private float _pitch;
	private float _yawOffset;

	void Awake()
	{
		_transf = transform;
	}

	/// <summary>
	/// Takes the camera's present pose on its parent vehicle as the view to keep.
	/// </summary>
	public void Reset()
	{
		Transform target = _transf.parent;

		if (target == null)
			return;

		float yaw = target.eulerAngles.y;

		_offset = Quaternion.Inverse(Quaternion.Euler(0f, yaw, 0f)) * (_transf.position - target.position);
		_pitch = _transf.eulerAngles.x;
		_yawOffset = _transf.eulerAngles.y - yaw;
	}

	void LateUpdate()
	{
		Transform target = _transf.parent;

		if (target == null)
			return;

		float yaw = target.eulerAngles.y;

		_transf.position = target.position + Quaternion.Euler(0f, yaw, 0f) * _offset;
		_transf.rotation = Quaternion.Euler(_pitch, yaw + _yawOffset, 0f);
	}
}
