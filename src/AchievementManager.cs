/*
 * Routes progress reports to achievements by key and remembers the last value sent for each key.
 * Add registers an achievement under each of its keys and replays any remembered value through
 * Initialize; Report records the value, then forwards it to every achievement listed under that
 * key.
 */
using System.Collections;
using System.Collections.Generic;

public class AchievementManager
{
	/*
	 *	Unlocks achievements via in-game actions.
	 *
	 */

	public static AchievementManager Instance
	{
		get
		{
			if(_instance == null)
				_instance = new AchievementManager();

			return _instance;
		}
	}

	public void Add(Achievement a)
	{
		if(a.Unlocked)
			return;

		BetterList<Achievement> list = null;

		for(int i = 0; i < a.Keys.Length; i++)
		{
			string key = a.Keys[i];

			if(_as.ContainsKey(key))
				list = _as[key];
			else
			{
				list = new BetterList<Achievement>();
				_as.Add(key, list);
			}

			InitializeAchievement(a, key);

			// An achievement that completes during replay is left out of this and later keys'
			// lists, though lists for its earlier keys still hold it.
			if(!a.Unlocked)
				list.Add(a);
		}
	}

	public void Report(string key, object args)
	{		
		// The value is stored even when no achievement listens to this key yet.
		ReportTrack(key, args);

		if(_as.ContainsKey(key))
		{
			BetterList<Achievement> list = _as[key];

			for(int i = 0; i < list.Count; i++)
				list[i].Report(key, args);
		}
	}

	private void ReportTrack(string key, object args)
	{
		if(_rt.ContainsKey(key))
			_rt[key] = args;
		else
			_rt.Add(key, args);
	}

	private void InitializeAchievement(Achievement a, string key)
	{
		if(_rt.ContainsKey(key))
			a.Initialize(key, _rt[key]);
	}

	public IDictionary Serialize()
	{
		return _rt;
	}

	public void DeSerialize(IDictionary d)
	{
		if(d != null)
		{
			_rt.Clear();

			foreach(string key in d.Keys)
				_rt.Add(key, d[key]);
		}
	}

	// Contains key := Achievement; roll tracker data
	private Dictionary<string, BetterList<Achievement>> _as = new Dictionary<string, BetterList<Achievement>>();
	/// <summary>
	/// Values restored by DeSerialize only reach achievements added afterwards; Serialize returns
	/// this same dictionary, so later reports change what a caller holds.
	/// </summary>
	private Dictionary<string, object> _rt = new Dictionary<string, object>();

	// Singleton instance.
	private static AchievementManager _instance;

	private AchievementManager()
	{
	}
}
