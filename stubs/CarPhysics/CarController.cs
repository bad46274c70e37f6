// Stand-in for the car physics package (CarController): reads the driver's input each physics step and drives the car along its forward axis.
using UnityEngine;

public abstract class CarController : MonoBehaviour
{
	// Largest front wheel angle at full steering, and the distance between the axles.
	private const float MaxSteerAngle = 35f;
	private const float WheelBase = 2.8f;
	// Mass used when the car has no Rigidbody.
	private const float DefaultMass = 1500f;

	public float throttle;
	public float steerInput;

	protected Drivetrain drivetrain;

	private Rigidbody _body;

	protected virtual void Awake()
	{
		drivetrain = GetComponent<Drivetrain>();
		_body = GetComponent<Rigidbody>();
	}

	protected virtual void Start()
	{
	}

	protected virtual void Update()
	{
	}

	/// <summary>
	/// One physics step: the input goes to the drivetrain, which gives the new speed; the car then
	/// turns by the steering (bicycle model) and moves forward by that speed.
	/// </summary>
	protected virtual void FixedUpdate()
	{
		float throttleInput;
		float brakeInput;
		float handbrakeInput;
		float clutchInput;
		bool startEngineInput;
		int targetGear;

		GetInput(out throttleInput, out brakeInput, out steerInput, out handbrakeInput, out clutchInput, out startEngineInput, out targetGear);

		throttle = Mathf.Clamp01(throttleInput);

		if (drivetrain == null)
			return;

		float dt = Time.deltaTime;
		Transform t = transform;

		// The body's velocity along the car's heading is the speed the step starts from.
		float speed = _body != null ? Vector3.Dot(_body.velocity, t.forward) : drivetrain.ForwardSpeed;
		float mass = _body != null ? _body.mass : DefaultMass;

		if (targetGear != drivetrain.gear)
			drivetrain.Shift(targetGear);

		speed = drivetrain.Step(speed, throttle, Mathf.Clamp01(brakeInput), Mathf.Clamp01(handbrakeInput), mass, dt);

		float steer = Mathf.Clamp(steerInput, -1f, 1f) * MaxSteerAngle * Mathf.Deg2Rad;
		float yawRate = speed * Mathf.Tan(steer) / WheelBase;
		t.Rotate(Vector3.up, yawRate * Mathf.Rad2Deg * dt);
		t.position += t.forward * speed * dt;

		if (_body != null)
			_body.velocity = t.forward * speed;
	}

	protected abstract void GetInput(out float throttleInput, out float brakeInput, out float steerInput, out float handbrakeInput, out float clutchInput, out bool startEngineInput, out int targetGear);
}
