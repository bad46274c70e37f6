/*
 *	ChristmasTree: Light up 10 towns with cooperative rangers.
 * 
 *	beacons = APIManager, a beacons accessory bought
 */
public class Achievement_ChristmasTree : Achievement
{
	public Achievement_ChristmasTree() : base("ACHIEVEMENT_ID_CHRISTMAS_TREE", new string[] { "beacons" })
	{
		_completed = IsAchievementUnlocked();
	}

	public override void Report(string key, object args)
	{
		if(!_completed && key == "beacons")
		{
			// Any beacons report unlocks; the value is not examined.
			_completed = true;
			UnlockAchievement();
		}
	}
}
