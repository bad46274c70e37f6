// Stand-in for the MFAds ad SDK: no ad is ever shown and no rewarded video completes.
using System;

namespace MFAds
{
	// The game imports the SDK's namespace (TollUI) while calling MFADManager from the global one.
	internal static class SdkNamespace
	{
	}
}

public static class MFADManager
{
	/// <summary>
	/// The reward to run when a rewarded video completes. No video completes here, so it is
	/// never invoked.
	/// </summary>
	public static Action ShowVideo;

	/// <summary>
	/// The interstitial shown when play starts: none is shown.
	/// </summary>
	public static void ShowADOnPlay()
	{
		UnityEngine.Debug.Log("MFADManager: no ad shown");
	}
}
