/*
 *	GasGuzzlers: Consume 5 000 litres of gasoline.
 * 
 *	fuel = LocalPlayer.TotalFuelConsumed * 10
 */
public class Achievement_GasGuzzlers : Achievement
{
	/// <summary>
	/// Progress is kept in steps toward 5000, starting from the count Google Play Games already
	/// holds.
	/// </summary>
	public Achievement_GasGuzzlers() : base("ACHIEVEMENT_ID_GAS_GUZZLERS", new string[] { "fuel" })
	{
		_current = GetCurrentAchievementsSteps();
		_completed = _current >= 5000;
	}
	
	public override void Report(string key, object args)
	{
		if(!_completed && key == "fuel")
		{
			int val = System.Convert.ToInt32(args);
			// Sends only the increase: 1200 after 1000 reports 200 steps, and no change sends
			// nothing.
			int steps = val - _current;
			_completed = val >= 5000;
			IncrementAchievement(steps, _current, 5000);
			_current = val;
		}
	}
	
	private int _current;
}
