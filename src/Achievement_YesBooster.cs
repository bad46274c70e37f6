/*
 *	YesBooster: Drive with a booster on for 15 seconds.
 * 
 *	booster = IWGameManager, "nbooster" of the delivery response
 */
public class Achievement_YesBooster : Achievement
{
	public Achievement_YesBooster() : base("ACHIEVEMENT_ID_YES_BOOSTER", new string[] { "booster" })
	{
		_completed = IsAchievementUnlocked();
	}

	public override void Report(string key, object args)
	{
		// Unlocks at a reported value of 15 or more.
		if(!_completed && key == "booster" && System.Convert.ToInt32(args) >= 15)
		{
			_completed = true;
			UnlockAchievement();
		}
	}
}
