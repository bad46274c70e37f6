// Stand-in for the Unity engine (UnityEngine): the current quality level.
namespace UnityEngine
{
	public static class QualitySettings
	{
		private static int _level = 1;

		public static void SetQualityLevel(int index, bool applyExpensiveChanges)
		{
			_level = index;
		}

		public static int GetQualityLevel()
		{
			return _level;
		}
	}
}
