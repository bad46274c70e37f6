/*
 *	LifeSaver: Save your first patient.
 * 
 *	total_patients = LocalPlayer.Patients
 */

public class Achievement_LifeSaver : Achievement
{
	public Achievement_LifeSaver() : base("ACHIEVEMENT_ID_LIFE_SAVER", new string[] { "total_patients" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		// Any patient total of at least 1 unlocks it once; _completed blocks later unlock calls.
		if(!_completed && key == "total_patients" && System.Convert.ToInt32(args) >= 1)
		{
			_completed = true;
			UnlockAchievement();
		}
	}
}
