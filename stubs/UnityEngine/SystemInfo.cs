// Stand-in for the Unity engine (UnityEngine): facts about the machine the player runs on.
using System;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static string deviceModel
		{
			get { return Environment.MachineName; }
		}

		// No graphics device: the engine's name for running without one.
		public static string graphicsDeviceName
		{
			get { return "Null Device"; }
		}

		// Memory in megabytes.
		public static int systemMemorySize
		{
			get { return (int)(GC.GetGCMemoryInfo().TotalAvailableMemoryBytes / (1024 * 1024)); }
		}
	}
}
