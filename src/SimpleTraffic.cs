using UnityEngine;

/// <summary>
/// Plain traffic car: drives from waypoint to waypoint at the speed limit (km/h), turning toward
/// the next one, and stops for anything ahead. It is listed on the waypoint it last passed.
/// </summary>
public class SimpleTraffic : MonoBehaviour
{
	public Renderer Body;
	public int BodyColorSlot;
	// Degrees per second.
	public float TurnSpeed = 90f;
	// km/h per second.
	public float Acceleration = 15f;
	public float ReachDistance = 2f;
	public float SafeDistance = 10f;

	private TrafficWaypoint _current;
	private TrafficWaypoint _next;
	private float _speed;
	private bool _suspended;
	private Transform _transf;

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
			_current.RemoveSimpleVehicle(this);

		_current = null;
		_next = null;
		_speed = 0f;
		_suspended = false;
	}

	public void Suspend()
	{
		_suspended = true;
	}

	/// <summary>
	/// Drives on; a car just placed on a waypoint starts from that waypoint (of the lane it faces
	/// along, where lanes meet). The traffic system calls this before it activates the car, so
	/// Awake may not have run yet.
	/// </summary>
	public void Resume()
	{
		_suspended = false;

		if (_current == null && _next == null)
		{
			foreach (TrafficWaypoint wp in FindObjectsOfType<TrafficWaypoint>())
			{
				if ((wp.Transf.position - transform.position).sqrMagnitude < 1f && Vector3.Dot(wp.Transf.forward, transform.forward) > 0f)
				{
					_next = wp;
					break;
				}
			}
		}
	}

	/// <summary>
	/// True when the car's route runs through a waypoint under the given transform (a cell that is
	/// going away).
	/// </summary>
	public bool IsDepending(Transform transf)
	{
		if (_current != null && _current.Transf.IsChildOf(transf))
			return true;

		return _next != null && _next.Transf.IsChildOf(transf);
	}

	void FixedUpdate()
	{
		if (_suspended || _next == null)
			return;

		float dt = Time.deltaTime;
		Vector3 target = _next.Transf.position;
		Vector3 flat = target - _transf.position;
		flat.y = 0f;

		// Reached when close, or when just passed it.
		if (flat.magnitude < ReachDistance || (flat.magnitude < ReachDistance * 3f && Vector3.Dot(flat, _transf.forward) < 0f))
		{
			if (_current != null)
				_current.RemoveSimpleVehicle(this);

			_current = _next;
			_current.AddSimpleVehicle(this);
			_next = _current.GetNextWaypoint();
			return;
		}

		// A negative limit only ends the spawn search; the car drives at its size.
		float limit = Mathf.Abs(_current != null ? _current.SpeedLimit : _next.SpeedLimit);

		if ((_next.Stop && flat.magnitude < SafeDistance) || IsBlocked())
			limit = 0f;

		// Stopping is three times quicker than speeding up.
		_speed = Mathf.MoveTowards(_speed, limit, Acceleration * (_speed > limit ? 3f : 1f) * dt);

		if (_speed > 0.1f)
		{
			Quaternion heading = Quaternion.Euler(0f, _transf.eulerAngles.y, 0f);

			_transf.rotation = Quaternion.RotateTowards(heading, Quaternion.LookRotation(flat), TurnSpeed * dt);
		}

		Vector3 pos = _transf.position;
		float step = _speed / 3.6f * dt;

		// Height follows the road linearly toward the next waypoint.
		pos.y = Mathf.MoveTowards(pos.y, target.y, Mathf.Abs(target.y - pos.y) * step / flat.magnitude);
		_transf.position = pos + _transf.forward * step;
	}

	private bool IsBlocked()
	{
		return IsBlocked(this, SafeDistance, _current, _next);
	}

	/// <summary>
	/// Whether another car on either waypoint, or the player's vehicle, is within safe distance and
	/// inside a cone of about 45 degrees in front of car. TrafficLogic asks the same.
	/// </summary>
	public static bool IsBlocked(Component car, float safe, TrafficWaypoint current, TrafficWaypoint next)
	{
		foreach (TrafficWaypoint wp in new TrafficWaypoint[] { current, next })
		{
			if (wp == null)
				continue;

			foreach (SimpleTraffic other in wp.SimpleVehicles)
			{
				if (other != car && IsAhead(car.transform, safe, other.transform))
					return true;
			}

			foreach (TrafficLogic other in wp.Vehicles)
			{
				if (other != car && IsAhead(car.transform, safe, other.transform))
					return true;
			}
		}

		CarGameManager gm = GameManager.Instance() as CarGameManager;

		return gm != null && gm.LocalVehicle && IsAhead(car.transform, safe, gm.LocalVehicle.transform);
	}

	private static bool IsAhead(Transform car, float safe, Transform other)
	{
		Vector3 d = other.position - car.position;

		return d.sqrMagnitude < safe * safe && Vector3.Dot(d.normalized, car.forward) > 0.7f;
	}
}
