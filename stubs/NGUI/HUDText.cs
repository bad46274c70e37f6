// Stand-in for the NGUI HUD Text add-on (HUDText): floating texts and numbers that show for a while, kept as data.
using System.Collections.Generic;
using UnityEngine;

public class HUDText : MonoBehaviour
{
	private class Entry
	{
		public string text;
		public Color color;
		public bool numeric;
		public float number;
		public float stayUntil;
		public float removeAt;
	}

	/// <summary>
	/// Seconds an entry takes to fade once its stay is over.
	/// </summary>
	private const float FadeTime = 1f;

	private List<Entry> _entries = new List<Entry>();

	/// <summary>
	/// Shows the object as text in the colour for stayDuration seconds, then fades it. A number
	/// (int or float) is added to a number still staying, shown signed and rounded, e.g. "+12";
	/// zero shows nothing.
	/// </summary>
	public void Add(object obj, Color c, float stayDuration)
	{
		float now = Time.realtimeSinceStartup;
		bool numeric = obj is float || obj is int;
		Entry entry = null;
		if (numeric)
		{
			float number = System.Convert.ToSingle(obj);
			if (number == 0f)
			{
				return;
			}
			foreach (Entry e in _entries)
			{
				if (e.numeric && e.stayUntil > now)
				{
					entry = e;
					break;
				}
			}
			if (entry == null)
			{
				entry = new Entry();
				entry.numeric = true;
				_entries.Add(entry);
			}
			entry.number += number;
		}
		else
		{
			entry = new Entry();
			_entries.Add(entry);
		}

		string text = numeric ? (entry.number > 0f ? "+" : "") + Mathf.RoundToInt(entry.number) : obj.ToString();
		bool changed = text != entry.text;
		entry.text = text;
		entry.color = c;
		entry.stayUntil = now + stayDuration;
		entry.removeAt = entry.stayUntil + FadeTime;
		if (changed && UILabel.PrintChanges)
		{
			System.Console.WriteLine("[" + UILabel.PathOf(transform) + "] " + text);
		}
	}

	private void Update()
	{
		float now = Time.realtimeSinceStartup;
		_entries.RemoveAll(e => e.removeAt <= now);
	}
}
