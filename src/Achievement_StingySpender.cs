/*
 *	StingySpender: Buy 10 000$ worth of accessories and vehicles.
 * 
 *	funds_spent = APIManager.FundsSpent
 */
public class Achievement_StingySpender : Achievement
{
	public Achievement_StingySpender() : base("ACHIEVEMENT_ID_STINGY_SPENDER", new string[] { "funds_spent" })
	{
		_completed = IsAchievementUnlocked();
	}

	public override void Report(string key, object args)
	{
		// A single report of at least 10000 spent unlocks it; smaller values leave it open, and
		// nothing accumulates between reports.
		if(!_completed && key == "funds_spent" && System.Convert.ToInt32(args) >= 10000)
		{
			_completed = true;
			UnlockAchievement();
		}
	}
}
