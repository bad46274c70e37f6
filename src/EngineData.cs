using UnityEngine;

/// <summary>
/// Engine of a vehicle or an engine upgrade: the torque curve (Nm over rpm) and the fuel
/// consumption. An upgrade's values are added to the vehicle's (VehicleProperties).
/// </summary>
[CreateAssetMenu]
public class EngineData : ScriptableObject
{
	public TorqueCurveData[] TorqueCurve;
	public float FuelConsumption;

	/// <summary>
	/// Torque at the given rpm, interpolated linearly between the curve's points (ordered by rpm)
	/// and held at the end values outside them; 0 without a curve.
	/// </summary>
	public float GetTorqueAtRpm(float rpm)
	{
		if (TorqueCurve == null || TorqueCurve.Length == 0)
			return 0f;

		if (rpm <= TorqueCurve[0].rpm)
			return TorqueCurve[0].torque;

		for (int i = 1; i < TorqueCurve.Length; i++)
		{
			TorqueCurveData a = TorqueCurve[i - 1];
			TorqueCurveData b = TorqueCurve[i];

			if (rpm <= b.rpm)
			{
				if (b.rpm <= a.rpm)
					return b.torque;
				return Mathf.Lerp(a.torque, b.torque, (rpm - a.rpm) / (b.rpm - a.rpm));
			}
		}

		return TorqueCurve[TorqueCurve.Length - 1].torque;
	}

	/// <summary>
	/// Highest power of the curve in hp, and the rpm where it is reached, over the curve's points.
	/// Power (W) is torque times angular speed: hp = Nm * rpm * 2pi / 60 / 745.7. A curve of
	/// upgrade deltas may be negative, so the search starts from the first point, not from 0.
	/// </summary>
	public static void GetMaxPower(TorqueCurveData[] curve, out int power, out int rpm)
	{
		power = 0;
		rpm = 0;

		if (curve == null || curve.Length == 0)
			return;

		float best = 0f;

		for (int i = 0; i < curve.Length; i++)
		{
			float hp = curve[i].torque * curve[i].rpm * 2f * Mathf.PI / 60f / 745.7f;

			if (i == 0 || hp > best)
			{
				best = hp;
				rpm = Mathf.RoundToInt(curve[i].rpm);
			}
		}

		power = Mathf.RoundToInt(best);
	}

	/// <summary>
	/// Highest torque of the curve in Nm, and the rpm where it is reached.
	/// </summary>
	public static void GetMaxTorque(TorqueCurveData[] curve, out int torque, out int rpm)
	{
		torque = 0;
		rpm = 0;

		if (curve == null || curve.Length == 0)
			return;

		float best = 0f;

		for (int i = 0; i < curve.Length; i++)
		{
			if (i == 0 || curve[i].torque > best)
			{
				best = curve[i].torque;
				rpm = Mathf.RoundToInt(curve[i].rpm);
			}
		}

		torque = Mathf.RoundToInt(best);
	}
}
