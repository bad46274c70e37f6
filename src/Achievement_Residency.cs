/*
 *	Residency: Save 100 patients.
 * 
 *	total_patients = LocalPlayer.Patients
 */

public class Achievement_Residency : Achievement
{
	/// <summary>
	/// Stored steps decide whether it is already complete at 100.
	/// </summary>
	public Achievement_Residency() : base("ACHIEVEMENT_ID_RESIDENCY", new string[] { "total_patients" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 100;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "total_patients")
		{				
			int val = System.Convert.ToInt32(args);
			int steps = val - _current;
			
			// Negative differences are skipped; 64 after 60 sends 4 steps and moves the baseline
			// to 64.
			if(steps >= 0)
			{					
				_completed = val >= 100;
				IncrementAchievement(steps, _current, 100);
				_current = val;
			}
		}
	}

	private int _current;
}
