/*
 *	Paycheck: Earn 3 000$.
 * 
 *	funds_earned = APIManager.FundsEarned
 */

public class Achievement_Paycheck : Achievement
{
	public Achievement_Paycheck() : base("ACHIEVEMENT_ID_PAYCHECK", new string[] { "funds_earned" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		if(!_completed && key == "funds_earned")
		{
			// The value is compared as a running total; 3000 or more unlocks it once, after which
			// reports are ignored.
			int val = System.Convert.ToInt32(args);
			_completed = val >= 3000;
			
			if(_completed)
				UnlockAchievement();
		}			
	}
}
