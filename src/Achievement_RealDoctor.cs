/*
 *	RealDoctor: Save 250 patients.
 * 
 *	total_patients = LocalPlayer.Patients
 */

public class Achievement_RealDoctor : Achievement
{
	/// <summary>
	/// Resumes from stored progress toward 250.
	/// </summary>
	public Achievement_RealDoctor() : base("ACHIEVEMENT_ID_REAL_DOCTOR", new string[] { "total_patients" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 250;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "total_patients")
		{				
			int val = System.Convert.ToInt32(args);
			// Only rising totals count: 180 after 175 sends 5 steps, while a smaller total leaves
			// the baseline unchanged.
			int steps = val - _current;
			
			if(steps >= 0)
			{					
				_completed = val >= 250;
				IncrementAchievement(steps, _current, 250);
				_current = val;
			}
		}
	}

	private int _current;
}
