using UnityEngine;

/// <summary>
/// Gearbox of a vehicle or a gearbox upgrade: the gear ratios as the drivetrain takes them (the
/// first two entries are reverse and neutral, so they are not counted as gears), the final drive
/// ratio and the shift time in seconds. An owned upgrade's values replace the vehicle's.
/// </summary>
[CreateAssetMenu]
public class GearboxData : ScriptableObject
{
	public float[] Gears;
	public float FinalDrive;
	public float ShiftTime;
}
