// Stand-in for the Unity engine (UnityEngine): script messages found by name through reflection, activation and destruction.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;

namespace UnityEngine
{
	internal static class Messages
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;

		private static readonly Dictionary<Type, Dictionary<string, MethodInfo>> _cache = new Dictionary<Type, Dictionary<string, MethodInfo>>();

		// The most derived instance method of that name with at most one parameter, any access level;
		// with a value to pass, one taking a parameter is preferred, else one taking none.
		internal static MethodInfo Find(Type type, string name, bool hasValue = false)
		{
			Dictionary<string, MethodInfo> byName;
			if (!_cache.TryGetValue(type, out byName))
			{
				byName = new Dictionary<string, MethodInfo>();
				_cache[type] = byName;
			}
			string key = hasValue ? name + "(1)" : name;
			MethodInfo found;
			if (byName.TryGetValue(key, out found))
			{
				return found;
			}
			for (Type t = type; t != null && found == null; t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(Declared))
				{
					if (m.Name != name || m.IsGenericMethodDefinition)
					{
						continue;
					}
					int count = m.GetParameters().Length;
					if (count == (hasValue ? 1 : 0))
					{
						found = m;
						break;
					}
					if (count <= 1 && found == null)
					{
						found = m;
					}
				}
			}
			byName[key] = found;
			return found;
		}

		// Calls the message if the script has it; an exception is logged and the caller goes on.
		internal static bool Call(MonoBehaviour mb, string name, object value = null, bool hasValue = false)
		{
			MethodInfo m = Find(mb.GetType(), name, hasValue);
			if (m == null)
			{
				return false;
			}
			ParameterInfo[] ps = m.GetParameters();
			object[] args = null;
			if (ps.Length == 1)
			{
				Type pt = ps[0].ParameterType;
				if (!hasValue || (value == null ? pt.IsValueType : !pt.IsInstanceOfType(value)))
				{
					Debug.LogError("Failed to call function " + name + " of class " + mb.GetType().Name + ": the argument does not fit " + pt.Name + ".");
					return true;
				}
				args = new object[] { value };
			}
			object result;
			try
			{
				result = m.Invoke(mb, args);
			}
			catch (TargetInvocationException e)
			{
				Debug.LogException(e.InnerException);
				return true;
			}
			IEnumerator routine = result as IEnumerator;
			if (routine != null && !mb._destroyed && mb._gameObject.activeInHierarchy)
			{
				CoroutineRunner.Start(mb, routine, null);
			}
			return true;
		}

		internal static bool SendToObject(GameObject go, string name, object value, bool hasValue)
		{
			bool received = false;
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb._destroyed)
				{
					received |= Call(mb, name, value, hasValue);
				}
			}
			return received;
		}

		// Sends a message to every script on every active object (OnApplicationPause, OnApplicationQuit...).
		internal static void SendToAll(string name, object value, bool hasValue)
		{
			foreach (MonoBehaviour mb in EngineLoop.Behaviours())
			{
				if (!mb._destroyed && mb._awoken && mb._gameObject.activeInHierarchy)
				{
					Call(mb, name, value, hasValue);
				}
			}
		}

		// Awake once, then OnEnable when enabled; Start is queued for the next frame step.
		// While a scene is being built this waits, so the builder's values are set first.
		internal static void Activate(MonoBehaviour mb)
		{
			if (EngineLoop.Deferring)
			{
				return;
			}
			if (!mb._awoken)
			{
				mb._awoken = true;
				Call(mb, "Awake");
				if (mb._destroyed || !mb._gameObject.activeInHierarchy)
				{
					return;
				}
			}
			if (mb._enabled && !mb._onEnabled)
			{
				mb._onEnabled = true;
				Call(mb, "OnEnable");
				if (!mb._started && !mb._startQueued)
				{
					mb._startQueued = true;
					EngineLoop.QueueStart(mb);
				}
			}
		}

		internal static void Deactivate(MonoBehaviour mb, bool objectInactive)
		{
			if (mb._onEnabled)
			{
				mb._onEnabled = false;
				Call(mb, "OnDisable");
			}
			if (objectInactive)
			{
				// The engine stops a script's coroutines when its object is deactivated.
				CoroutineRunner.StopAll(mb);
			}
		}

		internal static void ActivateTree(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb._destroyed)
				{
					Activate(mb);
				}
				if (!go.activeInHierarchy)
				{
					return;
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				if (child._gameObject._activeSelf && go.activeInHierarchy)
				{
					ActivateTree(child._gameObject);
				}
			}
		}

		internal static void DeactivateTree(GameObject go)
		{
			foreach (Component c in go._components.ToArray())
			{
				MonoBehaviour mb = c as MonoBehaviour;
				if ((object)mb != null && !mb._destroyed)
				{
					Deactivate(mb, true);
				}
			}
			foreach (Transform child in go.transform._children.ToArray())
			{
				if (child._gameObject._activeSelf)
				{
					DeactivateTree(child._gameObject);
				}
			}
		}

		internal static void DestroyNow(Object obj)
		{
			if (obj._destroyed || obj._dying)
			{
				return;
			}
			GameObject go = obj as GameObject;
			if ((object)go != null)
			{
				DestroyGameObject(go);
				return;
			}
			Component c = obj as Component;
			if ((object)c != null && c._gameObject != null)
			{
				DestroyComponent(c);
				return;
			}
			obj._destroyed = true;
		}

		// OnDisable on the active scripts, OnDestroy on every awoken one, then the objects are gone.
		private static void DestroyGameObject(GameObject go)
		{
			if (go.activeInHierarchy)
			{
				DeactivateTree(go);
			}
			List<GameObject> all = new List<GameObject>();
			CollectAll(go, all);
			foreach (GameObject g in all)
			{
				g._dying = true;
			}
			foreach (GameObject g in all)
			{
				foreach (Component c in g._components.ToArray())
				{
					MonoBehaviour mb = c as MonoBehaviour;
					if ((object)mb != null && !mb._destroyed)
					{
						Forget(mb);
						if (mb._awoken)
						{
							Call(mb, "OnDestroy");
						}
					}
				}
			}
			foreach (GameObject g in all)
			{
				g._destroyed = true;
				foreach (Component c in g._components)
				{
					c._destroyed = true;
				}
			}
			go.transform.AttachTo(null);
		}

		private static void CollectAll(GameObject go, List<GameObject> result)
		{
			result.Add(go);
			foreach (Transform child in go.transform._children)
			{
				CollectAll(child._gameObject, result);
			}
		}

		private static void DestroyComponent(Component c)
		{
			c._dying = true;
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				Deactivate(mb, false);
				Forget(mb);
				if (mb._awoken)
				{
					Call(mb, "OnDestroy");
				}
			}
			c._destroyed = true;
			c._gameObject._components.Remove(c);
		}

		private static void Forget(MonoBehaviour mb)
		{
			CoroutineRunner.StopAll(mb);
			EngineLoop.CancelInvoke(mb, null);
		}
	}
}
