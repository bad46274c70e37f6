using UnityEngine;
using GooglePlayGames;

/// <summary>
/// Base for achievements fed by keyed reports; subclasses decide completion and report to Google
/// Play Games.
/// </summary>
public class Achievement
{
	/*
	 *	ID - Unique identifier for achievment
	 *	keys - Type of reports achievement is invoked by (e.g. patient count, heliport count, mileage...)
	 *	complete - Whether this achievement has been achieved.
	 */
	
	public string[] Keys
	{
		get { return _keys; }
	}

	public bool Unlocked
	{
		get { return _completed; }
	}

	public Achievement(string id, string[] keys)
	{
		_id = id;
		_keys = keys;
	}
	
	/*
	 *	Called by Achievement Manager with a key from the set
	 *	and an optional argument.
	 */
	public virtual void Report(string key, object args)
	{
	}

	public virtual void Reset()
	{
	}

	/*
	 *	Called when key has entered in an incomplete achievement
	 * 	set
	 */
	public virtual void Initialize(string key, object arg)
	{
		Report(key, arg);
	}

	// Unlocks complete achievement
	protected void UnlockAchievement()
	{
		// Unlock Google Play achievment
		Social.ReportProgress(_id, 100, (bool success) => { });
	}

	// Increments achievement progress
	protected void IncrementAchievement(int steps, int current, int total)
	{
		// Zero steps are skipped to avoid empty calls to the service.
		if(steps != 0)
			GooglePlayGames.PlayGamesPlatform.Instance.IncrementAchievement(_id, steps, (bool success) => { });
	}

	// Get current progress of an achievement
	protected int GetCurrentAchievementsSteps()
	{
		return GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(_id).CurrentSteps;
	}
	
	// Check if a given achievment has already been 'checked'
	protected bool IsAchievementUnlocked()
	{
		return GooglePlayGames.PlayGamesPlatform.Instance.GetAchievement(_id).IsUnlocked;
	}
	
	// Implementation fields
	private string _id;
	protected string[] _keys;
	protected bool _completed;
}
