/*
 *	Beginner: Save 10 patients.
 * 
 *	total_patients = LocalPlayer.Patients
 */

public class Achievement_Beginner : Achievement
{
	/// <summary>
	/// Starts from the stored step count; 10 or more counts as done.
	/// </summary>
	public Achievement_Beginner() : base("ACHIEVEMENT_ID_BEGINNER", new string[] { "total_patients" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 10;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "total_patients")
		{				
			int val = System.Convert.ToInt32(args);
			int steps = val - _current;
			
			// A total lower than the last one is ignored; 7 after 4 sends 3 steps.
			if(steps >= 0)
			{					
				_completed = val >= 10;
				IncrementAchievement(steps, _current, 10);
				_current = val;
			}
		}
	}

	private int _current;
}
