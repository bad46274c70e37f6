// Stand-in for the car physics package (Drivetrain): engine torque curve, gearbox and fuel use; throttle and brake change the speed.
using UnityEngine;

public class Drivetrain : MonoBehaviour
{
	private const float WheelRadius = 0.35f;
	private const float RollingResistance = 0.015f;
	private const float AirDrag = 0.9f;
	private const float BrakeDeceleration = 9f;

	// Speed in metres per second, whichever way the car rolls.
	public float velo;
	public float rpm;

	// gearRatios holds reverse, neutral, then the forward gears.
	public float[] gearRatios = new float[] { -3.5f, 0f, 3.5f, 2.2f, 1.5f, 1.1f, 0.85f };
	private float _finalDrive = 3.5f;
	public int gear = 1;
	public int firstReverse = 0;
	public int neutral = 1;
	public int first = 2;

	public bool automatic = true;
	public bool autoReverse = true;
	public bool shifter;
	public bool canStall;
	public bool grindGears;
	public float shiftTime = 0.5f;

	// Litres per 100 km at a steady speed.
	public float fuelConsumptionAtConstantSpeed = 10f;

	private TorqueCurveData[] _torqueCurve = new TorqueCurveData[]
	{
		new TorqueCurveData(800f, 150f),
		new TorqueCurveData(3500f, 250f),
		new TorqueCurveData(6000f, 180f)
	};
	private float _torqueFactor = 1f;
	private float _idleRpm = 800f;
	private float _maxRpm = 6000f;
	private float _maxTorque;
	private float _idleThrottle;
	private FuelTank[] _fuelTanks;
	private float _shiftTimer;
	private float _forwardSpeed;

	public FuelTank[] fuelTanks
	{
		get
		{
			if (_fuelTanks == null)
				_fuelTanks = GetComponentsInChildren<FuelTank>();
			return _fuelTanks;
		}
	}

	public float FakeVeloKmh
	{
		get { return velo * 3.6f; }
	}

	// Signed speed along the car's heading after the last step (negative when reversing).
	internal float ForwardSpeed
	{
		get { return _forwardSpeed; }
	}

	private void Awake()
	{
		CalcValues(1f, true);
		CalcIdleThrottle();
	}

	public void SetTorqueCurve(TorqueCurveData[] curve, bool recalculate)
	{
		_torqueCurve = curve;
		if (recalculate)
			CalcValues(_torqueFactor, true);
	}

	public void SetGearRatios(float[] ratios, float finalDrive)
	{
		gearRatios = (float[])ratios.Clone();
		_finalDrive = finalDrive;
		gear = System.Math.Clamp(gear, 0, gearRatios.Length - 1);
	}

	/// <summary>
	/// Takes idle and limiter rpm and the peak torque from the torque curve; factor scales the
	/// curve's torque.
	/// </summary>
	public void CalcValues(float factor, bool fromCurve)
	{
		_torqueFactor = factor;

		if (!fromCurve || _torqueCurve == null || _torqueCurve.Length == 0)
			return;

		_idleRpm = _torqueCurve[0].rpm;
		_maxRpm = _torqueCurve[_torqueCurve.Length - 1].rpm;
		_maxTorque = 0f;
		foreach (TorqueCurveData p in _torqueCurve)
			_maxTorque = Mathf.Max(_maxTorque, p.torque * factor);
	}

	// The throttle at which the engine's torque just covers its friction at idle.
	public void CalcIdleThrottle()
	{
		float t = TorqueAt(_idleRpm);
		_idleThrottle = t > 0f ? Mathf.Clamp01(Friction(_idleRpm) / t) : 0f;
	}

	internal void Shift(int targetGear)
	{
		targetGear = System.Math.Clamp(targetGear, 0, gearRatios.Length - 1);
		if (targetGear == gear)
			return;

		gear = targetGear;
		_shiftTimer = shiftTime;
	}

	/// <summary>
	/// Advances the drivetrain by dt seconds from the signed speed along the heading and returns
	/// the new one. The engine pushes through the gear unless the tanks are dry or a shift is under
	/// way; brakes, rolling and air resistance slow the car down to a stop.
	/// </summary>
	internal float Step(float speed, float throttle, float brake, float handbrake, float mass, float dt)
	{
		if (automatic && autoReverse)
		{
			// Holding the brake at a standstill engages reverse; the throttle then takes it back to
			// first. In reverse the pedals swap.
			if (gear >= first && Mathf.Abs(speed) < 0.5f && brake > 0.1f && throttle < 0.1f)
				Shift(firstReverse);
			else if (gear == firstReverse && Mathf.Abs(speed) < 0.5f && throttle > 0.1f && brake < 0.1f)
				Shift(first);

			if (gear == firstReverse)
			{
				float swap = throttle;
				throttle = brake;
				brake = swap;
			}
		}

		if (_shiftTimer > 0f)
			_shiftTimer -= dt;

		// Gears below neutral drive backwards, whatever the sign of their ratio.
		float ratio = Mathf.Abs(gearRatios[gear]) * _finalDrive;
		if (gear < neutral)
			ratio = -ratio;
		bool engaged = ratio != 0f && _shiftTimer <= 0f;
		float wheelRpm = Mathf.Abs(speed) / WheelRadius * 60f / (2f * (float)System.Math.PI);

		if (engaged)
			rpm = Mathf.Max(_idleRpm, wheelRpm * Mathf.Abs(ratio));
		else
			rpm = Mathf.Lerp(_idleRpm, _maxRpm, throttle);
		rpm = Mathf.Min(rpm, _maxRpm);

		bool running = HasFuel();
		float engineTorque = 0f;
		if (running)
		{
			float t = rpm >= _maxRpm ? 0f : Mathf.Max(throttle, _idleThrottle);
			engineTorque = t * TorqueAt(rpm) - Friction(rpm);
		}

		float resist = RollingResistance * mass * 9.81f + AirDrag * speed * speed + (brake + handbrake) * mass * BrakeDeceleration;

		if (engaged)
		{
			// Positive torque drives the wheels in the gear's direction; engine braking only slows.
			if (engineTorque > 0f)
				speed += engineTorque * ratio / WheelRadius / mass * dt;
			else
				resist += -engineTorque * Mathf.Abs(ratio) / WheelRadius;
		}

		float slow = resist / mass * dt;
		if (Mathf.Abs(speed) <= slow)
			speed = 0f;
		else
			speed -= System.Math.Sign(speed) * slow;

		if (automatic && engaged && gear >= first)
		{
			if (rpm > _maxRpm * 0.85f && gear < gearRatios.Length - 1)
				Shift(gear + 1);
			else if (rpm < _maxRpm * 0.4f && gear > first)
				Shift(gear - 1);
		}

		if (running)
			BurnFuel(Mathf.Abs(speed) * dt, throttle);

		_forwardSpeed = speed;
		velo = Mathf.Abs(speed);
		return speed;
	}

	private float TorqueAt(float atRpm)
	{
		if (_torqueCurve == null || _torqueCurve.Length == 0)
			return 0f;

		if (atRpm <= _torqueCurve[0].rpm)
			return _torqueCurve[0].torque * _torqueFactor;

		for (int i = 1; i < _torqueCurve.Length; i++)
		{
			TorqueCurveData a = _torqueCurve[i - 1];
			TorqueCurveData b = _torqueCurve[i];
			if (atRpm <= b.rpm)
				return Mathf.Lerp(a.torque, b.torque, (atRpm - a.rpm) / Mathf.Max(b.rpm - a.rpm, 1f)) * _torqueFactor;
		}

		return _torqueCurve[_torqueCurve.Length - 1].torque * _torqueFactor;
	}

	// Internal engine friction, growing with rpm.
	private float Friction(float atRpm)
	{
		return 0.1f * _maxTorque * (0.5f + 0.5f * atRpm / Mathf.Max(_maxRpm, 1f));
	}

	private bool HasFuel()
	{
		if (fuelTanks.Length == 0)
			return true;

		foreach (FuelTank tank in fuelTanks)
		{
			if (tank.currentFuel > 0f)
				return true;
		}
		return false;
	}

	// Litres for the distance at the steady-speed rate, more under heavy throttle, less when coasting.
	private void BurnFuel(float distance, float throttle)
	{
		float litres = fuelConsumptionAtConstantSpeed * distance / 100000f * (0.5f + throttle);

		foreach (FuelTank tank in fuelTanks)
		{
			if (litres <= 0f)
				break;

			float used = Mathf.Min(tank.currentFuel, litres);
			tank.currentFuel -= used;
			tank.FuelConsumed += used;
			litres -= used;
		}
	}
}
