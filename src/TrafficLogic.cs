using UnityEngine;

/// <summary>
/// Computer-driven car that follows the traffic waypoint graph. It steers toward Next, keeps the
/// waypoint's speed limit (km/h), slows for bends, and brakes for a stop, for vehicles with
/// priority and for anything ahead. It is listed on the waypoint it last passed, so others can
/// see it there.
/// </summary>
public class TrafficLogic : MonoBehaviour
{
	public Renderer Body;
	public int BodyColorSlot;
	// Height of the car's origin above the road.
	public float GroundOffset = 0.5f;
	// Angle to the next waypoint that gives full steering.
	public float MaxSteerAngle = 45f;
	// Steering change per second.
	public float SteerSpeed = 3f;
	// Turn in degrees per second at full steering.
	public float TurnRate = 90f;
	// km/h gained per second, and lost per second at full brake.
	public float Acceleration = 10f;
	public float Deceleration = 40f;
	public float ReachDistance = 2f;
	public float SafeDistance = 12f;

	[HideInInspector]
	public float steerInput;
	[HideInInspector]
	public float steering;
	[HideInInspector]
	public float brakeInput;
	[HideInInspector]
	public TrafficWaypoint Next;

	private TrafficWaypoint _current;
	private float _speed;
	private bool _suspended;
	private Transform _transf;

	/// <summary>
	/// Current speed in km/h.
	/// </summary>
	public float Speed
	{
		get { return _speed; }
	}

	void Awake()
	{
		_transf = transform;
	}

	/// <summary>
	/// Back to the pool: leaves its waypoint and stands still.
	/// </summary>
	public void Reset()
	{
		if (_current != null)
			_current.RemovePriorityVehicle(this);

		_current = null;
		Next = null;
		_speed = 0f;
		steerInput = 0f;
		steering = 0f;
		brakeInput = 0f;
		_suspended = false;
	}

	public void Suspend()
	{
		_suspended = true;
	}

	public void Resume()
	{
		_suspended = false;
	}

	/// <summary>
	/// True when the car's route runs through a waypoint under the given transform (a cell that is
	/// going away).
	/// </summary>
	public bool IsDepending(Transform transf)
	{
		if (_current != null && _current.Transf.IsChildOf(transf))
			return true;

		return Next != null && Next.Transf.IsChildOf(transf);
	}

	void FixedUpdate()
	{
		if (_suspended)
			return;

		float dt = Time.deltaTime;

		if (Next == null)
		{
			// End of the road: brake to a stop.
			steerInput = 0f;
			brakeInput = 1f;
			_speed = Mathf.MoveTowards(_speed, 0f, Deceleration * dt);
			Move(_transf.position, dt);
			return;
		}

		Vector3 target = Next.Transf.position + Vector3.up * GroundOffset;
		Vector3 flat = target - _transf.position;
		flat.y = 0f;

		// Reached when close, or when just passed it.
		if (flat.magnitude < ReachDistance || (flat.magnitude < ReachDistance * 3f && Vector3.Dot(flat, _transf.forward) < 0f))
		{
			Arrive(Next);
			return;
		}

		Vector3 forward = _transf.forward;
		forward.y = 0f;

		// Signed angle from the heading to the next waypoint, positive to the right.
		float angle = Vector3.Angle(forward, flat);

		if (Vector3.Cross(forward, flat).y < 0f)
			angle = -angle;

		steerInput = Mathf.Clamp(angle / MaxSteerAngle, -1f, 1f);
		steering = Mathf.MoveTowards(steering, steerInput, SteerSpeed * dt);

		// A negative limit only ends the spawn search; the car drives at its size.
		float limit = Mathf.Abs(_current != null ? _current.SpeedLimit : Next.SpeedLimit);
		float wanted = limit * (1f - 0.5f * Mathf.Abs(steerInput));

		if (IsBlocked(flat.magnitude))
			wanted = 0f;

		if (_speed > wanted)
		{
			// Full brake 10 km/h or more over the wanted speed.
			brakeInput = Mathf.Clamp01((_speed - wanted) / 10f);
			_speed = Mathf.MoveTowards(_speed, wanted, Deceleration * (brakeInput > 0.1f ? brakeInput : 0.1f) * dt);
		}
		else
		{
			brakeInput = 0f;
			_speed = Mathf.MoveTowards(_speed, wanted, Acceleration * dt);
		}

		if (_speed > 0.1f)
			_transf.rotation = Quaternion.Euler(0f, _transf.eulerAngles.y + steering * TurnRate * dt, 0f);

		Move(target, dt);
	}

	private void Move(Vector3 target, float dt)
	{
		Vector3 pos = _transf.position;
		Vector3 flat = target - pos;
		flat.y = 0f;

		float step = _speed / 3.6f * dt;

		// Height follows the road linearly toward the target.
		if (flat.magnitude > 0.01f)
			pos.y = Mathf.MoveTowards(pos.y, target.y, Mathf.Abs(target.y - pos.y) * step / flat.magnitude);

		_transf.position = pos + _transf.forward * step;
	}

	private void Arrive(TrafficWaypoint wp)
	{
		if (_current != null)
			_current.RemovePriorityVehicle(this);

		_current = wp;
		_current.AddPriorityVehicle(this);
		Next = wp.GetNextWaypoint();
	}

	private bool IsBlocked(float distanceToNext)
	{
		if (distanceToNext < SafeDistance)
		{
			if (Next.Stop)
				return true;

			// Give way while a vehicle is on a road that has priority over the next waypoint.
			if (Next.AdditionalPriorities != null)
			{
				foreach (TrafficWaypoint wp in Next.AdditionalPriorities)
				{
					if (wp != null && wp.GetPriorityVehicleCount() > 0)
						return true;
				}
			}
		}

		return SimpleTraffic.IsBlocked(this, SafeDistance, _current, Next);
	}
}
