/*
 *	MedicalSchool: Save 50 patients.
 * 
 *	total_patients = LocalPlayer.Patients
 */

public class Achievement_MedicalSchool : Achievement
{
	/// <summary>
	/// Starts from the step count stored on Google Play Games; 50 or more marks it done without
	/// further reports.
	/// </summary>
	public Achievement_MedicalSchool() : base("ACHIEVEMENT_ID_MEDICAL_SCHOOL", new string[] { "total_patients" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 50;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "total_patients")
		{				
			int val = System.Convert.ToInt32(args);
			int steps = val - _current;
			
			// Totals below the last one are dropped; 30 after 20 sends 10 steps and records 30.
			if(steps >= 0)
			{					
				_completed = val >= 50;
				IncrementAchievement(steps, _current, 50);
				_current = val;
			}
		}
	}

	private int _current;
}
