/*
 *	NotEnoughTime: Deliver a patient and fill up in less than 10 seconds
 * 
 *	fill_fuel = IWGameManager, fuel bought
 * 	time_remaining = PatientObjectData.LifeSupport at delivery
 *	patient_on_board = IWGameManager, patient picked up (true) or delivered (false)
 */

public class Achievement_NotEnoughTime : Achievement
{
	public Achievement_NotEnoughTime() : base("ACHIEVEMENT_ID_NOT_ENOUGH_TIME", new string[] { "patient_on_board", "fill_fuel", "time_remaining" })
	{
		_completed = IsAchievementUnlocked();
	}
	
	public override void Report(string key, object args)
	{
		if(_completed)
			return;

		if(key == "patient_on_board")
		{
			_patient = (bool)args;

			// A new patient boarding clears earlier refuelling so both happen within one delivery.
			if(_patient)
				_fuel = false;
		}
		
		if(key == "fill_fuel" && _patient)
		{
			_fuel = true;
			// Refuelling requires a fresh time report afterwards.
			_time = false;
		}

		if(key == "time_remaining")
		{
			// Under 10 seconds of life support left at delivery.
			_time = System.Convert.ToInt32(args) < 10;
		}

		if(_fuel && _patient && _time)
		{
			_completed = true;
			UnlockAchievement();
		}
	}
	
	/// <summary>
	/// Empty so old tracked values cannot complete it at registration.
	/// </summary>
	public override void Initialize(string key, object arg)
	{
	}

	private bool _fuel;
	private bool _patient;
	private bool _time;
}
