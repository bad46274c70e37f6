// Stand-in for the Unity engine (UnityEngine): a scene object holding a Transform and components, active or not.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class GameObject : Object
	{
		internal readonly List<Component> _components = new List<Component>();
		internal bool _activeSelf = true;
		internal bool _dontDestroyOnLoad;
		private Transform _transform;
		private string _tag = "Untagged";

		public int layer;
		public bool isStatic;

		public GameObject() : this("New Game Object")
		{
		}

		public GameObject(string name)
		{
			_name = name;
			_transform = new Transform();
			_transform._gameObject = this;
			_components.Add(_transform);
			EngineLoop.Register(this);
		}

		public GameObject(string name, params Type[] components) : this(name)
		{
			foreach (Type t in components)
			{
				AddComponent(t);
			}
		}

		public Transform transform
		{
			get { return _transform; }
		}

		public GameObject gameObject
		{
			get { return this; }
		}

		public string tag
		{
			get { return _tag; }
			set { _tag = value; }
		}

		public bool CompareTag(string tag)
		{
			return _tag == tag;
		}

		public bool activeSelf
		{
			get { return _activeSelf; }
		}

		public bool activeInHierarchy
		{
			get
			{
				if (!_activeSelf)
				{
					return false;
				}
				Transform parent = _transform._parent;
				return (object)parent == null || parent._gameObject.activeInHierarchy;
			}
		}

		public void SetActive(bool value)
		{
			if (_activeSelf == value || _destroyed)
			{
				return;
			}
			bool was = activeInHierarchy;
			_activeSelf = value;
			bool now = activeInHierarchy;
			if (was != now)
			{
				if (now)
				{
					Messages.ActivateTree(this);
				}
				else
				{
					Messages.DeactivateTree(this);
				}
			}
		}

		public T AddComponent<T>() where T : Component
		{
			return (T)AddComponent(typeof(T));
		}

		// Awake (and OnEnable) run at once when the object is active, as in the engine.
		public Component AddComponent(Type componentType)
		{
			// Unlike Unity, where AddComponent also adds the components named by a
			// RequireComponent attribute on the new type, this stub creates only the requested
			// type.
			Component c = (Component)Activator.CreateInstance(componentType, true);
			c._gameObject = this;
			_components.Add(c);
			MonoBehaviour mb = c as MonoBehaviour;
			if ((object)mb != null)
			{
				EngineLoop.Register(mb);
				if (activeInHierarchy)
				{
					Messages.Activate(mb);
				}
			}
			return c;
		}

		public T GetComponent<T>()
		{
			foreach (Component c in _components)
			{
				if (c is T)
				{
					return (T)(object)c;
				}
			}
			return default(T);
		}

		public Component GetComponent(Type type)
		{
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c))
				{
					return c;
				}
			}
			return null;
		}

		public Component GetComponent(string type)
		{
			foreach (Component c in _components)
			{
				for (Type t = c.GetType(); t != null; t = t.BaseType)
				{
					if (t.Name == type)
					{
						return c;
					}
				}
			}
			return null;
		}

		public T[] GetComponents<T>()
		{
			List<T> result = new List<T>();
			foreach (Component c in _components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
				}
			}
			return result.ToArray();
		}

		public Component[] GetComponents(Type type)
		{
			List<Component> result = new List<Component>();
			foreach (Component c in _components)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		public T GetComponentInChildren<T>()
		{
			return GetComponentInChildren<T>(false);
		}

		// Self first, then children depth first; inactive objects only when asked for.
		public T GetComponentInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(this, includeInactive, result, true);
			return result.Count > 0 ? result[0] : default(T);
		}

		public Component GetComponentInChildren(Type type)
		{
			Component[] all = GetComponentsInChildren(type, false);
			return all.Length > 0 ? all[0] : null;
		}

		public T[] GetComponentsInChildren<T>()
		{
			return GetComponentsInChildren<T>(false);
		}

		public T[] GetComponentsInChildren<T>(bool includeInactive)
		{
			List<T> result = new List<T>();
			CollectInChildren(this, includeInactive, result, false);
			return result.ToArray();
		}

		public void GetComponentsInChildren<T>(bool includeInactive, List<T> result)
		{
			result.Clear();
			CollectInChildren(this, includeInactive, result, false);
		}

		public Component[] GetComponentsInChildren(Type type, bool includeInactive = false)
		{
			List<Component> all = new List<Component>();
			CollectInChildren(this, includeInactive, all, false);
			List<Component> result = new List<Component>();
			foreach (Component c in all)
			{
				if (type.IsInstanceOfType(c))
				{
					result.Add(c);
				}
			}
			return result.ToArray();
		}

		private static bool CollectInChildren<T>(GameObject go, bool includeInactive, List<T> result, bool firstOnly)
		{
			if (!includeInactive && !go.activeInHierarchy)
			{
				return false;
			}
			foreach (Component c in go._components)
			{
				if (c is T)
				{
					result.Add((T)(object)c);
					if (firstOnly)
					{
						return true;
					}
				}
			}
			foreach (Transform child in go._transform._children)
			{
				if (CollectInChildren(child._gameObject, includeInactive, result, firstOnly))
				{
					return true;
				}
			}
			return false;
		}

		// Self, then parents upwards; only active objects, as in the engine.
		public T GetComponentInParent<T>()
		{
			for (Transform t = _transform; (object)t != null; t = t._parent)
			{
				if (!t._gameObject.activeInHierarchy)
				{
					continue;
				}
				T c = t._gameObject.GetComponent<T>();
				if (c != null)
				{
					return c;
				}
			}
			return default(T);
		}

		public Component GetComponentInParent(Type type)
		{
			for (Transform t = _transform; (object)t != null; t = t._parent)
			{
				if (!t._gameObject.activeInHierarchy)
				{
					continue;
				}
				Component c = t._gameObject.GetComponent(type);
				if ((object)c != null)
				{
					return c;
				}
			}
			return null;
		}

		public T[] GetComponentsInParent<T>(bool includeInactive = false)
		{
			List<T> result = new List<T>();
			for (Transform t = _transform; (object)t != null; t = t._parent)
			{
				if (!includeInactive && !t._gameObject.activeInHierarchy)
				{
					continue;
				}
				result.AddRange(t._gameObject.GetComponents<T>());
			}
			return result.ToArray();
		}

		public void SendMessage(string methodName)
		{
			SendMessage(methodName, null, false, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, object value)
		{
			SendMessage(methodName, value, true, SendMessageOptions.RequireReceiver);
		}

		public void SendMessage(string methodName, SendMessageOptions options)
		{
			SendMessage(methodName, null, false, options);
		}

		public void SendMessage(string methodName, object value, SendMessageOptions options)
		{
			SendMessage(methodName, value, true, options);
		}

		private void SendMessage(string methodName, object value, bool hasValue, SendMessageOptions options)
		{
			bool received = activeInHierarchy && Messages.SendToObject(this, methodName, value, hasValue);
			if (!received && options == SendMessageOptions.RequireReceiver)
			{
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
			}
		}

		// Active objects only. A path "a/b" matches from the end, "/a/b" from a root.
		public static GameObject Find(string name)
		{
			if (name == null)
			{
				return null;
			}
			string[] parts = name.Trim('/').Split('/');
			bool fromRoot = name.StartsWith("/");
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go._name != parts[parts.Length - 1] || !go.activeInHierarchy)
				{
					continue;
				}
				Transform t = go._transform;
				bool match = true;
				for (int i = parts.Length - 2; i >= 0; i--)
				{
					t = t._parent;
					if ((object)t == null || t._gameObject._name != parts[i])
					{
						match = false;
						break;
					}
				}
				if (match && (!fromRoot || (object)t._parent == null))
				{
					return go;
				}
			}
			return null;
		}

		public static GameObject FindWithTag(string tag)
		{
			GameObject[] all = FindGameObjectsWithTag(tag);
			return all.Length > 0 ? all[0] : null;
		}

		public static GameObject FindGameObjectWithTag(string tag)
		{
			return FindWithTag(tag);
		}

		/// <summary>
		/// Unity throws a UnityException for a tag missing from its tag list, but here any string
		/// is accepted and an undefined tag matches nothing, so FindGameObjectsWithTag gives an
		/// empty array and FindWithTag gives null.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag)
		{
			List<GameObject> result = new List<GameObject>();
			foreach (GameObject go in EngineLoop.LiveGameObjects())
			{
				if (go._tag == tag && go.activeInHierarchy)
				{
					result.Add(go);
				}
			}
			return result.ToArray();
		}
	}
}
