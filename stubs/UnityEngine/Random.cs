// Stand-in for the Unity engine (UnityEngine): random numbers (System.Random) so the game's scripts run.
namespace UnityEngine
{
	public static class Random
	{
		private static readonly System.Random _random = new System.Random();

		/// <summary>Between 0 and 1, both included.</summary>
		public static float value
		{
			get { return (float)(_random.Next(0, 0x1000001) / (double)0x1000000); }
		}

		/// <summary>Between min and max, both included.</summary>
		public static float Range(float min, float max)
		{
			return min + (max - min) * value;
		}

		/// <summary>From min included to max excluded; min when the range is empty.</summary>
		public static int Range(int min, int max)
		{
			if(max <= min)
				return min;
			return _random.Next(min, max);
		}
	}
}
