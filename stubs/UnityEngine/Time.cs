// Stand-in for the Unity engine (UnityEngine): game time, advanced by EngineLoop.Step.
namespace UnityEngine
{
	public static class Time
	{
		internal static float _time;
		internal static float _deltaTime = 1f / 30f;
		internal static float _unscaledDeltaTime = 1f / 30f;
		internal static float _realtimeSinceStartup;
		internal static float _timeSinceLevelLoad;
		internal static int _frameCount;
		internal static bool _inFixedStep;

		public static float timeScale { get; set; } = 1f;

		public static float fixedDeltaTime { get; set; } = 0.02f;

		public static float time
		{
			get { return _time; }
		}

		// Inside FixedUpdate this is the fixed step, as in the engine.
		public static float deltaTime
		{
			get { return _inFixedStep ? fixedDeltaTime : _deltaTime; }
		}

		public static float unscaledDeltaTime
		{
			get { return _unscaledDeltaTime; }
		}

		// Counted in frames of EngineLoop.FrameTime, so runs are repeatable.
		public static float realtimeSinceStartup
		{
			get { return _realtimeSinceStartup; }
		}

		public static float timeSinceLevelLoad
		{
			get { return _timeSinceLevelLoad; }
		}

		public static int frameCount
		{
			get { return _frameCount; }
		}

		internal static void ResetState()
		{
			_time = 0f;
			_deltaTime = EngineLoop.FrameTime;
			_unscaledDeltaTime = EngineLoop.FrameTime;
			_realtimeSinceStartup = 0f;
			_timeSinceLevelLoad = 0f;
			_frameCount = 0;
			_inFixedStep = false;
			timeScale = 1f;
			fixedDeltaTime = 0.02f;
		}
	}
}
