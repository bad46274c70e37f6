using System.Collections;
using System.Collections.Generic;

/// <summary>
/// The player's server profile: id and name, the unique id that also keys the save's encryption,
/// the key of the server save, whether the server knows the profile, and the drives (Stats) not
/// yet sent with /stats/. Dict writes it into the save and the constructor reads it back.
/// </summary>
public class Profile
{
	public int ID;
	public string Name;
	public string UniqueId;
	public string SaveKey;
	public bool Saved;
	public bool Secure;
	public int StatSerial;

	private List<Stats> _stats = new List<Stats>();

	/// <summary>
	/// Reads a profile written by Dict. A missing id gives -1, a missing text null.
	/// </summary>
	public Profile(IDictionary dict)
	{
		ID = dict.Contains("id") ? SSTools.GetDictInt("id", dict) : -1;
		Name = dict["name"] as string;
		UniqueId = dict["uniqueid"] as string;
		SaveKey = dict["savekey"] as string;
		Saved = SSTools.GetDictBool("saved", dict);
		Secure = SSTools.GetDictBool("secure", dict);
		StatSerial = SSTools.GetDictInt("statserial", dict);

		IList stats = dict["stats"] as IList;
		if (stats != null)
		{
			foreach (object s in stats)
			{
				_stats.Add(new Stats(s as IDictionary));
			}
		}
	}

	public IDictionary Dict
	{
		get
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("id", ID);
			if (Name != null)
				dict.Add("name", Name);
			if (UniqueId != null)
				dict.Add("uniqueid", UniqueId);
			if (SaveKey != null)
				dict.Add("savekey", SaveKey);
			dict.Add("saved", Saved);
			dict.Add("secure", Secure);
			dict.Add("statserial", StatSerial);
			if (_stats.Count > 0)
			{
				List<object> stats = new List<object>();
				foreach (Stats s in _stats)
				{
					stats.Add(s.StatDict);
				}
				dict.Add("stats", stats);
			}
			return dict;
		}
	}

	/// <summary>
	/// Starts the record of a new drive; it stays with the profile until RemoveStats.
	/// </summary>
	public Stats AddStats()
	{
		Stats s = new Stats();
		_stats.Add(s);
		return s;
	}

	/// <summary>
	/// The oldest drive not yet sent, or null when all are sent.
	/// </summary>
	public Stats GetNextStats()
	{
		if (_stats.Count == 0)
			return null;
		return _stats[0];
	}

	public void RemoveStats(Stats stats)
	{
		_stats.Remove(stats);
	}
}
