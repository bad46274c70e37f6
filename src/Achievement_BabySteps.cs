/*
 *	BabySteps: Deliver your first 100km on the road.
 * 
 *	distance = LocalPlayer.TotalMileage / 1000
 */

public class Achievement_BabySteps : Achievement
{
	/// <summary>
	/// Progress starts from the step count Google Play Games holds, and 100 or more counts as done.
	/// </summary>
	public Achievement_BabySteps() : base("ACHIEVEMENT_ID_BABY_STEPS", new string[] { "distance" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 100;
	}
	
	public override void Report(string key, object args)
	{
		if(!_completed && key == "distance")
		{				
			int val = System.Convert.ToInt32(args);
			// Only the difference is sent: 40 after 25 sends 15 steps.
			int steps = val - _current;
			_completed = val >= 100;
			IncrementAchievement(steps, _current, 100);
			_current = val;
		}
	}

	private int _current;
}
