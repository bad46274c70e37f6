// Stand-in for the Unity engine (UnityEngine): coroutines and what they can wait for, run by the frame step.
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class YieldInstruction
	{
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float _seconds;

		public WaitForSeconds(float seconds)
		{
			_seconds = seconds;
		}
	}

	public sealed class WaitForEndOfFrame : YieldInstruction
	{
	}

	// Waits while keepWaiting is true: the coroutine steps it like a nested routine.
	public abstract class CustomYieldInstruction : IEnumerator
	{
		public abstract bool keepWaiting { get; }

		public object Current
		{
			get { return null; }
		}

		public bool MoveNext()
		{
			return keepWaiting;
		}

		public virtual void Reset()
		{
		}
	}

	public class AsyncOperation : YieldInstruction
	{
		internal bool _isDone;
		internal float _progress;

		public bool isDone
		{
			get { return _isDone; }
		}

		public float progress
		{
			get { return _progress; }
		}

		public bool allowSceneActivation { get; set; } = true;
	}

	public sealed class Coroutine : YieldInstruction
	{
		internal MonoBehaviour _owner;
		internal IEnumerator _routine;
		internal string _methodName;
		internal readonly Stack<IEnumerator> _stack = new Stack<IEnumerator>();
		internal object _wait;
		internal int _waitFrame;
		internal float _waitUntil;
		internal bool _endOfFrame;
		internal bool _done;

		internal Coroutine()
		{
		}
	}

	internal static class CoroutineRunner
	{
		private static readonly List<Coroutine> _all = new List<Coroutine>();

		// Runs the routine at once up to its first yield, as the engine does.
		internal static Coroutine Start(MonoBehaviour owner, IEnumerator routine, string methodName)
		{
			Coroutine co = new Coroutine();
			co._owner = owner;
			co._routine = routine;
			co._methodName = methodName;
			co._stack.Push(routine);
			_all.Add(co);
			Advance(co);
			return co;
		}

		internal static void Stop(MonoBehaviour owner, IEnumerator routine, Coroutine handle, string methodName)
		{
			foreach (Coroutine co in _all)
			{
				if ((object)co._owner != owner || co._done)
				{
					continue;
				}
				if (((object)handle != null && co == handle) || (routine != null && co._routine == routine) || (methodName != null && co._methodName == methodName))
				{
					co._done = true;
				}
			}
		}

		internal static void StopAll(MonoBehaviour owner)
		{
			foreach (Coroutine co in _all)
			{
				if ((object)co._owner == owner)
				{
					co._done = true;
				}
			}
		}

		internal static void Clear()
		{
			foreach (Coroutine co in _all)
			{
				co._done = true;
			}
			_all.Clear();
		}

		// After Update: resumes the coroutines whose wait is over (not those that yielded this frame).
		internal static void FramePass()
		{
			foreach (Coroutine co in _all.ToArray())
			{
				if (co._done || co._endOfFrame || !IsReady(co))
				{
					continue;
				}
				Advance(co);
			}
		}

		internal static void EndOfFramePass()
		{
			foreach (Coroutine co in _all.ToArray())
			{
				if (co._done || !co._endOfFrame)
				{
					continue;
				}
				co._endOfFrame = false;
				Advance(co);
			}
			_all.RemoveAll(c => c._done);
		}

		private static bool IsReady(Coroutine co)
		{
			int frame = Time.frameCount;
			Coroutine child = co._wait as Coroutine;
			if ((object)child != null)
			{
				return child._done;
			}
			AsyncOperation op = co._wait as AsyncOperation;
			if (op != null)
			{
				return op.isDone;
			}
			if (co._wait is WaitForSeconds)
			{
				return frame > co._waitFrame && Time.time >= co._waitUntil;
			}
			return frame > co._waitFrame;
		}

		// A coroutine waiting on one that just ended goes on in the same frame.
		private static void ResumeWaiters(Coroutine finished)
		{
			foreach (Coroutine co in _all.ToArray())
			{
				if (!co._done && co._wait == finished)
				{
					Advance(co);
				}
			}
		}

		private static void Advance(Coroutine co)
		{
			while (!co._done)
			{
				if (co._owner._destroyed)
				{
					co._done = true;
					return;
				}
				IEnumerator top = co._stack.Peek();
				bool moved;
				try
				{
					moved = top.MoveNext();
				}
				catch (System.Exception e)
				{
					Debug.LogException(e);
					co._done = true;
					return;
				}
				if (!moved)
				{
					co._stack.Pop();
					if (co._stack.Count == 0)
					{
						co._done = true;
						ResumeWaiters(co);
						return;
					}
					continue;
				}
				object y = top.Current;
				co._wait = y;
				co._waitFrame = EngineLoop.CurrentFrame;
				if (y is WaitForEndOfFrame)
				{
					co._endOfFrame = true;
					return;
				}
				WaitForSeconds w = y as WaitForSeconds;
				if (w != null)
				{
					co._waitUntil = Time.time + w._seconds;
					return;
				}
				Coroutine child = y as Coroutine;
				if ((object)child != null && child._done)
				{
					continue;
				}
				IEnumerator nested = y as IEnumerator;
				if (nested != null)
				{
					co._stack.Push(nested);
					continue;
				}
				return;
			}
		}
	}
}
