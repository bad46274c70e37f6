/*
 *	BigSpender: Buy vehicle, ventilator, hospital and driver for 50 000$ all at the same time.
 * 
 *	funds_spent = APIManager.FundsSpent
 */
public class Achievement_BigSpender : Achievement
{
	public Achievement_BigSpender() : base("ACHIEVEMENT_ID_BIG_SPENDER", new string[] { "funds_spent" })
	{
		_completed = IsAchievementUnlocked();
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "funds_spent")
		{
			int val = System.Convert.ToInt32(args);
			// Completion compares the running total passed in against 50000, not a single
			// purchase.
			_completed = val >= 50000;
			
			if(_completed)
				UnlockAchievement();
		}			
	}
}
