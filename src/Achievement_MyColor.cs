/*
 *	MyColor: Customize a vehicle's wear, lights, roof, lightbar, patterns and color.
 * 
 *	custom_color = APIManager, a custom paint bought
 */

public class Achievement_MyColor : Achievement
{
	public Achievement_MyColor() : base("ACHIEVEMENT_ID_MY_COLOR", new string[] { "custom_color" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		if(!_completed && key == "custom_color")
		{				
			// Any appearance change report is enough.
			_completed = true;
			UnlockAchievement();
		}
	}
}
