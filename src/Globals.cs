/*
 * Static settings shared across scenes: build flags, the version string, the Google Play key, the
 * billing-ready flag and the name of the next level.
 */
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.Purchasing.Security;


public class Globals
{
	public static int WorldId = 0;

	public static bool BillerReady = false;

	public static string API_URL = @"http://api.example:12000/cts";

	private static string __VERSION = "v1.0";

	public static bool ShowFPS = false;

	public static bool Force512MB = false;
	public static bool Beta = false;

	/// <summary>
	/// True when forced, or when the reported memory is known and at most 512 MB: 512 gives true,
	/// 2048 gives false, and 0 (not reported) gives false.
	/// </summary>
	public static bool IsLowMemory()
	{
		return Force512MB || ( ( SystemInfo.systemMemorySize > 0 ) && !( SystemInfo.systemMemorySize > 512 ) );
	}
	/// <summary>
	/// Appends "Beta" when Beta is set, giving "v1.0Beta".
	/// </summary>
	public static string VERSION { 
		get {
			return __VERSION + ( !Beta ? string.Empty : "Beta" );
		}
	}
	public static string GooglePlayKey
	{
		get {
			return SSTools.GetBase64( GooglePlayTangle.Data() );
		}
	}

	public static string NextLevelName = "Menu";
	public static bool GooglePlay = true;


}
