// Stand-in for the Unity engine (UnityEngine.SceneManagement): scene loads by name, built by a registered builder.
using System;
using System.Collections.Generic;

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode
	{
		Single = 0,
		Additive = 1
	}

	public struct Scene
	{
		private readonly string _name;
		private readonly int _buildIndex;

		internal Scene(string name, int buildIndex)
		{
			_name = name;
			_buildIndex = buildIndex;
		}

		public string name
		{
			get { return _name; }
		}

		public int buildIndex
		{
			get { return _buildIndex; }
		}
	}

	public static class SceneManager
	{
		private sealed class PendingLoad
		{
			public int Index;
			public LoadSceneMode Mode;
			public AsyncOperation Operation;
		}

		// The build list: index = order of registration.
		private static readonly List<string> _names = new List<string>();
		private static readonly List<Action> _builders = new List<Action>();
		private static readonly List<PendingLoad> _pending = new List<PendingLoad>();
		/// <summary>
		/// Before any load the active scene has no name and build index -1, whereas the engine
		/// always starts with a scene already loaded.
		/// </summary>
		private static Scene _active = new Scene("", -1);

		// The stand-in's own: the code that creates the named scene's objects when it is loaded.
		// Registering a name again replaces its builder.
		public static void RegisterBuilder(string sceneName, Action build)
		{
			int index = IndexOf(sceneName);
			if (index >= 0)
			{
				_builders[index] = build;
				return;
			}
			_names.Add(sceneName);
			_builders.Add(build);
		}

		public static Scene GetActiveScene()
		{
			return _active;
		}

		public static void LoadScene(string sceneName)
		{
			LoadScene(sceneName, LoadSceneMode.Single);
		}

		public static void LoadScene(string sceneName, LoadSceneMode mode)
		{
			Queue(IndexOf(sceneName), sceneName, mode, null);
		}

		public static void LoadScene(int sceneBuildIndex)
		{
			LoadScene(sceneBuildIndex, LoadSceneMode.Single);
		}

		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode)
		{
			Queue(sceneBuildIndex < _names.Count ? sceneBuildIndex : -1, sceneBuildIndex.ToString(), mode, null);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName)
		{
			return LoadSceneAsync(sceneName, LoadSceneMode.Single);
		}

		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode)
		{
			AsyncOperation op = new AsyncOperation();
			return Queue(IndexOf(sceneName), sceneName, mode, op) ? op : null;
		}

		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex)
		{
			AsyncOperation op = new AsyncOperation();
			return Queue(sceneBuildIndex < _names.Count ? sceneBuildIndex : -1, sceneBuildIndex.ToString(), LoadSceneMode.Single, op) ? op : null;
		}

		private static int IndexOf(string sceneName)
		{
			for (int i = 0; i < _names.Count; i++)
			{
				if (string.Equals(_names[i], sceneName, StringComparison.OrdinalIgnoreCase))
				{
					return i;
				}
			}
			return -1;
		}

		private static bool Queue(int index, string sceneName, LoadSceneMode mode, AsyncOperation op)
		{
			if (index < 0)
			{
				Debug.LogError("Scene '" + sceneName + "' couldn't be loaded because it has not been added to the build settings.");
				return false;
			}
			PendingLoad load = new PendingLoad();
			load.Index = index;
			load.Mode = mode;
			load.Operation = op;
			_pending.Add(load);
			return true;
		}

		// End of frame: queued loads happen in order; an async one waits while its activation is held back.
		internal static void ProcessPending()
		{
			while (_pending.Count > 0)
			{
				PendingLoad load = _pending[0];
				if (load.Operation != null && !load.Operation.allowSceneActivation)
				{
					// Progress jumps straight from its start to 0.9 here, whereas in the engine it
					// rises toward 0.9 while loading.
					load.Operation._progress = 0.9f;
					return;
				}
				_pending.RemoveAt(0);
				Load(load.Index, load.Mode);
				if (load.Operation != null)
				{
					load.Operation._progress = 1f;
					load.Operation._isDone = true;
				}
			}
		}

		// Single mode destroys every root not kept by DontDestroyOnLoad (or a DontSave flag), then builds.
		private static void Load(int index, LoadSceneMode mode)
		{
			// Additive mode only runs the builder and keeps no record of the added scene, whereas
			// the engine adds it to its list of loaded scenes.
			if (mode == LoadSceneMode.Single)
			{
				foreach (GameObject go in EngineLoop.LiveGameObjects())
				{
					if ((object)go.transform._parent == null && !go._dontDestroyOnLoad && (go.hideFlags & HideFlags.DontSave) != HideFlags.DontSave)
					{
						Messages.DestroyNow(go);
					}
				}
				_active = new Scene(_names[index], index);
				Time._timeSinceLevelLoad = 0f;
			}
			EngineLoop.Build(_builders[index]);
		}

		internal static void ResetState()
		{
			_pending.Clear();
			_active = new Scene("", -1);
		}
	}
}
