/*
 *	LifeSupport: Save a patient using the ventilator.
 * 
 *	life_support = LifeSupportSheet, every life support item owned
 */

public class Achievement_LifeSupport : Achievement
{
	public Achievement_LifeSupport() : base("ACHIEVEMENT_ID_LIFE_SUPPORT", new string[] { "life_support" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		// Only a true treatment flag unlocks; args must be a bool.
		if(!_completed && key == "life_support" && (bool)args)
		{
			_completed = true;
			UnlockAchievement();
		}
	}
}
