/*
 *	YouGotIt: Drive over 1 000km.
 * 
 *	distance = LocalPlayer.TotalMileage / 1000
 */
public class Achievement_YouGotIt : Achievement
{
	public Achievement_YouGotIt() : base("ACHIEVEMENT_ID_YOU_GOT_IT", new string[] { "distance" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 1000;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "distance")
		{				
			int val = System.Convert.ToInt32(args);
			// Difference since the last report, toward 1000.
			int steps = val - _current;
			// Guards against a lower distance than the one last sent.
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
