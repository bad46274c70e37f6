/// <summary>
/// Difficulty of a patient case, the same number as PatientObjectData.Category (1 to 3).
/// </summary>
public enum EmergencyCategory
{
	eSimple = 1,
	eNormal = 2,
	eDifficult = 3
}
