using UnityEngine;

/// <summary>
/// Driver's-seat camera at Target that the player turns by dragging. While the vehicle drives and
/// nothing is dragged, the view turns back to straight ahead.
/// </summary>
public class CameraFreeView : MonoBehaviour
{
	public VehicleInputManager Controller;
	public Transform Target;
	// Degrees per unit of mouse or touch movement.
	public float Sensitivity = 3f;
	public float MaxYaw = 150f;
	public float MaxPitch = 60f;
	// Degrees per second back to straight ahead while driving.
	public float ReturnSpeed = 90f;

	private Transform _transf;
	private float _yaw;
	private float _pitch;

	void Awake()
	{
		_transf = transform;
	}

	/// <summary>
	/// Looks straight ahead from the target.
	/// </summary>
	public void Reset()
	{
		_yaw = 0f;
		_pitch = 0f;

		if (Target != null)
			Place();
	}

	void LateUpdate()
	{
		if (Target == null)
			return;

		if (Input.GetMouseButton(0))
		{
			_yaw = Mathf.Clamp(_yaw + Input.GetAxis("Mouse X") * Sensitivity, -MaxYaw, MaxYaw);
			_pitch = Mathf.Clamp(_pitch - Input.GetAxis("Mouse Y") * Sensitivity, -MaxPitch, MaxPitch);
		}
		else if (Controller != null && Mathf.Abs(Controller.Velocity) > 1f)
		{
			_yaw = Mathf.MoveTowards(_yaw, 0f, ReturnSpeed * Time.deltaTime);
			_pitch = Mathf.MoveTowards(_pitch, 0f, ReturnSpeed * Time.deltaTime);
		}

		Place();
	}

	private void Place()
	{
		_transf.position = Target.position;
		_transf.rotation = Target.rotation * Quaternion.Euler(_pitch, _yaw, 0f);
	}
}
