/*
 *	ChrisCrash: Survive a 50kph crash while transporting a patient.
 * 
 *	crash = AmbulanceVehicle, km/h lost in one physics step (over 50)
 * 
 */

public class Achievement_ChrisCrash : Achievement
{
	public Achievement_ChrisCrash() : base("ACHIEVEMENT_ID_CHRIS_CRASH", new string[] { "crash", "patient_on_board" })
	{
		_completed = IsAchievementUnlocked();
	}

	public override void Report(string key, object args)
	{
		if(_completed)
			return;

		// Patient state is kept so a later crash report can check it.
		if(key == "patient_on_board")
		{
			_patient = (bool)args;
		}

		if(key == "crash" && _patient)
		{
			int val = System.Convert.ToInt32(args);
			
			if(val >= 50)
			{
				_completed = true;
				UnlockAchievement();
			}
		}
	}

	/// <summary>
	/// Overridden empty so stale crash or patient values are not replayed at registration.
	/// </summary>
	public override void Initialize(string key, object arg)
	{
	}
	
	private bool _patient;
}
