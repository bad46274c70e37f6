/// <summary>
/// How far from the player an IWAsset stays shown: Always is never toggled by distance, Medium and
/// Near are shown by IWCell within IWManager.MediumDrawDistanceSq and NearDrawDistanceSq.
/// </summary>
public enum IWDrawDistance
{
	Always,
	Medium,
	Near
}
