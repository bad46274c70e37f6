// Stand-in for the Unity engine (UnityEngine): the player's frame loop (no engine equivalent); the example and tests drive it.
using System;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class EngineLoop
	{
		private sealed class InvokeTimer
		{
			public MonoBehaviour Owner;
			public string Method;
			public float Due;
			public float Repeat;
			public bool Cancelled;
		}

		private sealed class PendingDestroy
		{
			public Object Target;
			public float Due;
		}

		private static readonly List<GameObject> _gameObjects = new List<GameObject>();
		private static readonly List<MonoBehaviour> _behaviours = new List<MonoBehaviour>();
		private static readonly List<MonoBehaviour> _startQueue = new List<MonoBehaviour>();
		private static readonly List<PendingDestroy> _destroyQueue = new List<PendingDestroy>();
		private static readonly List<InvokeTimer> _invokes = new List<InvokeTimer>();
		private static int _deferDepth;
		private static bool _inStep;
		private static bool _quitRequested;
		private static bool _quitSent;
		private static float _fixedAccumulator;

		// Length of one frame in unscaled seconds.
		public static float FrameTime = 1f / 30f;

		// Raised once per frame after the Invoke timers, before LateUpdate.
		public static event Action Tick;

		// True once Application.Quit was called; the frame that follows sent OnApplicationQuit.
		public static bool QuitRequested
		{
			get { return _quitRequested; }
		}

		// One frame: Start, FixedUpdate, Update, coroutines, Invoke timers, Tick, LateUpdate,
		// end-of-frame coroutines, pending Destroy, pending scene load, then Time moves on.
		public static void Step()
		{
			_inStep = true;
			Time._unscaledDeltaTime = FrameTime;
			Time._deltaTime = FrameTime * Time.timeScale;
			Input.BeginFrame();
			RunStarts();
			_fixedAccumulator += Time._deltaTime;
			while (Time.fixedDeltaTime > 0f && _fixedAccumulator >= Time.fixedDeltaTime)
			{
				_fixedAccumulator -= Time.fixedDeltaTime;
				Time._inFixedStep = true;
				RunMessage("FixedUpdate");
				Time._inFixedStep = false;
			}
			RunMessage("Update");
			CoroutineRunner.FramePass();
			RunInvokes();
			RaiseTick();
			RunMessage("LateUpdate");
			CoroutineRunner.EndOfFramePass();
			RunDestroys();
			SceneManager.ProcessPending();
			if (_quitRequested && !_quitSent)
			{
				_quitSent = true;
				Messages.SendToAll("OnApplicationQuit", null, false);
			}
			Input.EndFrame();
			_gameObjects.RemoveAll(g => g._destroyed);
			_behaviours.RemoveAll(b => b._destroyed);
			Time._frameCount++;
			Time._time += Time._deltaTime;
			Time._realtimeSinceStartup += Time._unscaledDeltaTime;
			Time._timeSinceLevelLoad += Time._deltaTime;
			_inStep = false;
		}

		public static void Run(int frames)
		{
			for (int i = 0; i < frames; i++)
			{
				Step();
			}
		}

		// Sends a message to every script on an active object, e.g. OnApplicationPause(true).
		public static void SendToAll(string methodName)
		{
			Messages.SendToAll(methodName, null, false);
		}

		public static void SendToAll(string methodName, object value)
		{
			Messages.SendToAll(methodName, value, true);
		}

		// For tests: destroys every object (OnDisable/OnDestroy run), drops timers, coroutines,
		// queued loads and input, and sets Time back to zero. Registered scene builders stay.
		public static void Reset()
		{
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (!go._destroyed && (object)go.transform._parent == null)
				{
					Messages.DestroyNow(go);
				}
			}
			_gameObjects.Clear();
			_behaviours.Clear();
			_startQueue.Clear();
			_destroyQueue.Clear();
			_invokes.Clear();
			CoroutineRunner.Clear();
			SceneManager.ResetState();
			Input.ResetState();
			_deferDepth = 0;
			_quitRequested = false;
			_quitSent = false;
			_fixedAccumulator = 0f;
			Time.ResetState();
		}

		internal static bool Deferring
		{
			get { return _deferDepth > 0; }
		}

		// Frame a coroutine yield belongs to: between steps it counts as the frame just run.
		internal static int CurrentFrame
		{
			get { return _inStep ? Time._frameCount : Time._frameCount - 1; }
		}

		// Builds a scene: scripts wake only after the builder has set their values, as a loaded scene does.
		internal static void Build(Action build)
		{
			_deferDepth++;
			try
			{
				build();
			}
			catch (Exception e)
			{
				Debug.LogException(e);
			}
			finally
			{
				_deferDepth--;
			}
			if (_deferDepth > 0)
			{
				return;
			}
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (!go._destroyed && (object)go.transform._parent == null && go.activeInHierarchy)
				{
					Messages.ActivateTree(go);
				}
			}
		}

		internal static void Register(GameObject go)
		{
			_gameObjects.Add(go);
		}

		internal static void Register(MonoBehaviour mb)
		{
			_behaviours.Add(mb);
		}

		internal static IEnumerable<GameObject> LiveGameObjects()
		{
			foreach (GameObject go in _gameObjects.ToArray())
			{
				if (!go._destroyed)
				{
					yield return go;
				}
			}
		}

		internal static IEnumerable<MonoBehaviour> Behaviours()
		{
			return _behaviours.ToArray();
		}

		internal static void QueueStart(MonoBehaviour mb)
		{
			_startQueue.Add(mb);
		}

		internal static void QueueDestroy(Object obj, float delay)
		{
			PendingDestroy pd = new PendingDestroy();
			pd.Target = obj;
			pd.Due = Time.time + delay;
			_destroyQueue.Add(pd);
		}

		internal static void RequestQuit()
		{
			_quitRequested = true;
		}

		internal static void AddInvoke(MonoBehaviour owner, string method, float delay, float repeat)
		{
			InvokeTimer t = new InvokeTimer();
			t.Owner = owner;
			t.Method = method;
			t.Due = Time.time + delay;
			t.Repeat = repeat;
			_invokes.Add(t);
		}

		internal static void CancelInvoke(MonoBehaviour owner, string method)
		{
			foreach (InvokeTimer t in _invokes)
			{
				if ((object)t.Owner == owner && (method == null || t.Method == method))
				{
					t.Cancelled = true;
				}
			}
		}

		internal static bool IsInvoking(MonoBehaviour owner, string method)
		{
			foreach (InvokeTimer t in _invokes)
			{
				if (!t.Cancelled && (object)t.Owner == owner && (method == null || t.Method == method))
				{
					return true;
				}
			}
			return false;
		}

		// Start runs once, before the script's first Update, when it is enabled on an active object.
		private static void RunStarts()
		{
			while (_startQueue.Count > 0)
			{
				MonoBehaviour[] batch = _startQueue.ToArray();
				_startQueue.Clear();
				foreach (MonoBehaviour mb in batch)
				{
					mb._startQueued = false;
					if (mb._started || mb._destroyed || !mb._enabled || !mb._gameObject.activeInHierarchy)
					{
						continue;
					}
					mb._started = true;
					Messages.Call(mb, "Start");
				}
			}
		}

		private static void RunMessage(string name)
		{
			int count = _behaviours.Count;
			for (int i = 0; i < count; i++)
			{
				MonoBehaviour mb = _behaviours[i];
				if (mb._destroyed || !mb._started || !mb._enabled || !mb._gameObject.activeInHierarchy)
				{
					continue;
				}
				Messages.Call(mb, name);
			}
		}

		private static void RunInvokes()
		{
			foreach (InvokeTimer t in _invokes.ToArray())
			{
				if (t.Cancelled || t.Owner._destroyed || Time.time < t.Due)
				{
					continue;
				}
				if (t.Repeat > 0f)
				{
					t.Due += t.Repeat;
				}
				else
				{
					t.Cancelled = true;
				}
				if (!Messages.Call(t.Owner, t.Method))
				{
					Debug.LogError("Trying to Invoke method: " + t.Owner.GetType().Name + "." + t.Method + " couldn't be called.");
				}
			}
			_invokes.RemoveAll(t => t.Cancelled || t.Owner._destroyed);
		}

		private static void RaiseTick()
		{
			Action tick = Tick;
			if (tick == null)
			{
				return;
			}
			foreach (Delegate d in tick.GetInvocationList())
			{
				try
				{
					((Action)d)();
				}
				catch (Exception e)
				{
					Debug.LogException(e);
				}
			}
		}

		private static void RunDestroys()
		{
			foreach (PendingDestroy pd in _destroyQueue.ToArray())
			{
				if (Time.time >= pd.Due)
				{
					_destroyQueue.Remove(pd);
					Messages.DestroyNow(pd.Target);
				}
			}
		}
	}
}
