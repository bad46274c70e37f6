using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// One patient case of the catalogue (a row of Resources "EASData", keyed by its number): where the
/// patient waits, from which side the door is reached and how difficult the case is, plus the state
/// of the running emergency (route length, life support) and the cooldown after a delivery.
/// A row lists x, y, access side (IWDirection bits) and category (1 to 3).
/// </summary>
public class PatientObjectData
{
	public int Number;
	public int X;
	public int Y;
	public int AccessFrom;
	public int Category;
	public int LastGPSDistance;
	public int MaxLifeSupport;
	/// <summary>
	/// End of the cooldown in SSTools.Seconds(); 0 means the patient is available.
	/// </summary>
	public int ResetTime;

	/// <summary>
	/// Game time (Time.time) at which life support runs out.
	/// </summary>
	private float _lifeSupportEnd;

	public PatientObjectData(int number, IList row)
	{
		Number = number;
		X = Convert.ToInt32(row[0]);
		Y = Convert.ToInt32(row[1]);
		AccessFrom = Convert.ToInt32(row[2]);
		Category = Convert.ToInt32(row[3]);
	}

	/// <summary>
	/// Key "x_y" of the map cell the patient waits in.
	/// </summary>
	public string Key
	{
		get { return X.ToString() + "_" + Y.ToString(); }
	}

	/// <summary>
	/// Seconds of life support left. Setting it starts the countdown from that value; it runs on game
	/// time, so it stands still while the game is paused, and stops at 0.
	/// </summary>
	public int LifeSupport
	{
		get
		{
			return Mathf.Max(0, Mathf.CeilToInt(_lifeSupportEnd - Time.time));
		}
		set
		{
			_lifeSupportEnd = Time.time + value;
		}
	}

	/// <summary>
	/// Saved record of a patient on cooldown: number, then the end of the cooldown.
	/// </summary>
	public IList Serialize()
	{
		return new List<object>() { Number, ResetTime };
	}

	/// <summary>
	/// Reads a record written by Serialize; entry 0 (the number) selects this object and is not read.
	/// </summary>
	public void Deserialize(IList data)
	{
		if (data.Count > 1)
		{
			ResetTime = Convert.ToInt32(data[1]);
		}
	}

	/// <summary>
	/// Ends the cooldown and clears the last emergency's route length and life support, so the case
	/// can be offered again as a fresh one.
	/// </summary>
	public void Reset()
	{
		ResetTime = 0;
		LastGPSDistance = 0;
		MaxLifeSupport = 0;
		_lifeSupportEnd = 0f;
	}

	public bool IsAvailable()
	{
		return ResetTime <= SSTools.Seconds();
	}
}
