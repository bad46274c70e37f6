// Stand-in for the WebGL page bridge (StaticInterop): logs each call instead of calling into the page.
using UnityEngine;

public static class StaticInterop
{
	public static void CallShowDetailStorePage()
	{
		Debug.Log("StaticInterop.CallShowDetailStorePage");
	}

	public static void CallOpenFacebookProfile()
	{
		Debug.Log("StaticInterop.CallOpenFacebookProfile");
	}
}
