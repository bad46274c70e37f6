/*
 *	TommiMakinen: Travel in the vehicle at 160kph.
 * 
 *	speed = Mathf.RoundToInt(drivetrain.FakeVeloKmh)
 */
public class Achievement_TommiMakinen : Achievement
{
	public Achievement_TommiMakinen() : base("ACHIEVEMENT_ID_TOMMI_MAKINEN", new string[] { "speed" })
	{
		_completed = IsAchievementUnlocked();
	}

	public override void Report(string key, object args)
	{
		// Any speed report of 160 or more unlocks it on the spot; the value is converted to int
		// before comparing.
		if(!_completed && key == "speed" && System.Convert.ToInt32(args) >= 160)
		{
			_completed = true;
			UnlockAchievement();
		}
	}
}
