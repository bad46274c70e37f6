// Stand-in for the Unity engine (UnityEngine): the scene's lighting and fog settings, kept as set.
namespace UnityEngine
{
	public static class RenderSettings
	{
		public static Color ambientLight { get; set; }

		public static bool fog { get; set; }

		public static Color fogColor { get; set; }

		public static float fogStartDistance { get; set; }

		public static float fogEndDistance { get; set; }

		public static Material skybox { get; set; }
	}
}
