/// <summary>
/// Difficulty of a fire, numbered like EmergencyCategory.
/// </summary>
public enum FireCategory
{
	eNormal = 2
}
