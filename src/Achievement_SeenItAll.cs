/*
 *	SeenItAll: Drive over 5 000km.
 * 
 *	distance = LocalPlayer.TotalMileage / 1000
 */
public class Achievement_SeenItAll : Achievement
{
	public Achievement_SeenItAll() : base("ACHIEVEMENT_ID_SEEN_IT_ALL", new string[] { "distance" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 5000;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "distance")
		{				
			int val = System.Convert.ToInt32(args);
			// Difference since the last distance report, toward 5000.
			int steps = val - _current;
			// Guards against a lower distance than the one last sent.
			if(steps >= 0)
			{
				_completed = val >= 5000;
				IncrementAchievement(steps, _current, 5000);
				_current = val;
			}
		}
	}

	private int _current;
}
