/*
 *	LittleThirsty: Consume 1 000 litres of gasoline.
 * 
 *	fuel = LocalPlayer.TotalFuelConsumed * 10
 */
public class Achievement_LittleThirsty : Achievement
{
	/// <summary>
	/// Resumes from the stored step count, with 1000 as the target.
	/// </summary>
	public Achievement_LittleThirsty() : base("ACHIEVEMENT_ID_LITTLE_THIRSTY", new string[] { "fuel" })
	{
        _current = GetCurrentAchievementsSteps();
		_completed = _current >= 1000;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "fuel")
		{				
			int val = System.Convert.ToInt32(args);
			// The increase since the last report is sent: 650 after 600 reports 50 steps, while
			// completion is judged on the total.
			int steps = val - _current;
			_completed = val >= 1000;
			IncrementAchievement(steps, _current, 1000);
			_current = val;
		}
	}

    private int _current;
}
