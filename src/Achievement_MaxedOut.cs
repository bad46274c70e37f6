/*
 *	MaxedOut: Escape with over 200kph velocity.
 * 
 *	max = UpgradeSheet, LifeSupportSheet: every upgrade and life support item owned
 */

public class Achievement_MaxedOut : Achievement
{
	public Achievement_MaxedOut() : base("ACHIEVEMENT_ID_MAXED_OUT", new string[] { "max" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		if(!_completed && key == "max")
		{				
			// Any max report unlocks; the value is not compared here.
			_completed = true;
			UnlockAchievement();
		}
	}
}
