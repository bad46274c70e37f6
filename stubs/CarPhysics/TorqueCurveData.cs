// Stand-in for the car physics package (TorqueCurveData): one point of an engine's torque curve.
[System.Serializable]
public class TorqueCurveData
{
	public float rpm;
	public float torque;

	public TorqueCurveData()
	{
	}

	public TorqueCurveData(float rpm, float torque)
	{
		this.rpm = rpm;
		this.torque = torque;
	}
}
