using System.Collections;
using System.Collections.Generic;

/// <summary>
/// What one drive added up (vehicle, play time in seconds, distance in metres, fuel used). The
/// profile keeps it until MenuGameManager has sent it to the server with /stats/.
/// </summary>
public class Stats
{
	public int VehicleId;
	public int PlayTime;
	public int Distance;
	public float Fuel;

	public Stats()
	{
	}

	/// <summary>
	/// Reads a record written by StatDict.
	/// </summary>
	public Stats(IDictionary dict)
	{
		VehicleId = SSTools.GetDictInt("vid", dict);
		PlayTime = SSTools.GetDictInt("time", dict);
		Distance = SSTools.GetDictInt("distance", dict);
		Fuel = SSTools.GetDictFloat("fuel", dict);
	}

	/// <summary>
	/// The record sent with /stats/ and kept in the save.
	/// </summary>
	public IDictionary StatDict
	{
		get
		{
			Dictionary<string, object> dict = new Dictionary<string, object>();
			dict.Add("vid", VehicleId);
			dict.Add("time", PlayTime);
			dict.Add("distance", Distance);
			dict.Add("fuel", Fuel);
			return dict;
		}
	}
}
