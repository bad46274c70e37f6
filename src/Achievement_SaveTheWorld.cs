/*
 *	SaveTheWorld: Save 1 000 patients.
 * 
 *	total_patients = LocalPlayer.Patients
 */

public class Achievement_SaveTheWorld : Achievement
{
	/// <summary>
	/// The 1000-step target is checked against stored progress at construction.
	/// </summary>
	public Achievement_SaveTheWorld() : base("ACHIEVEMENT_ID_SAVE_THE_WORLD", new string[] { "total_patients" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 1000;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "total_patients")
		{				
			int val = System.Convert.ToInt32(args);
			int steps = val - _current;
			
			// A drop below the last total is ignored; 510 after 500 sends 10 steps and keeps 510
			// as the new baseline.
			if(steps >= 0)
			{					
				_completed = val >= 1000;
				IncrementAchievement(steps, _current, 1000);
				_current = val;
			}
		}
	}

	private int _current;
}
