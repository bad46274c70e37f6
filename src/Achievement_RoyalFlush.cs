/*
 *	RoyalFlush: Drive all vehicles at the same time
 * 
 *	vehicle_count = APIManager, vehicles owned
 */
public class Achievement_RoyalFlush : Achievement
{
	/// <summary>
	/// The target is 5 steps, starting from what Google Play Games has stored.
	/// </summary>
	public Achievement_RoyalFlush() : base("ACHIEVEMENT_ID_ROYAL_FLUSH", new string[] { "vehicle_count" })
	{
       _current = GetCurrentAchievementsSteps();
        _completed = _current >= 5;
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "vehicle_count")
		{
			int val = System.Convert.ToInt32(args);
			// Sends the change in the reported count; going from 3 to 5 sends 2 steps and
			// completes it.
			int steps = val - _current;
			_completed = val >= 5;
			IncrementAchievement(steps, _current, 5);
            _current = val;
		}
	}

    private int _current;
}
