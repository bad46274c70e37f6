/*
 *	NeedMoreMoney: Earn 30 000$.
 * 
 *	funds_earned = APIManager.FundsEarned
 */

public class Achievement_NeedMoreMoney : Achievement
{
	public Achievement_NeedMoreMoney() : base("ACHIEVEMENT_ID_NEED_MORE_MONEY", new string[] { "funds_earned" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		// Unlocks once the reported total earned reaches 30000; lower totals leave it open and
		// each later report checks again.
		if(!_completed && key == "funds_earned")
		{
			int val = System.Convert.ToInt32(args);
			_completed = val >= 30000;
			
			if(_completed)
				UnlockAchievement();
		}			
	}
}
