/*
 *	Polished: Change your custom color in stylist while a patient is on board.
 *	
 *	washed = IWGameManager, vehicle washed
 * 	patient_on_board = IWGameManager, patient picked up (true) or delivered (false)
 */

public class Achievement_Polished : Achievement
{
	public Achievement_Polished() : base("ACHIEVEMENT_ID_POLISHED", new string[] { "washed", "patient_on_board" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		if(!_completed)
		{
			// Wash counts only while the last patient report was true.
			if(key == "patient_on_board")
			{
				_patient = (bool)args;
			}
			
			if(key == "washed" && _patient)
			{				
				_completed = true;
				UnlockAchievement();
			}
		}
	}
	
	/// <summary>
	/// Empty so a stored patient flag is not replayed on registration.
	/// </summary>
	public override void Initialize(string key, object arg)
	{
	}
	
	private bool _patient;
}
