// Stand-in for the Unity engine (UnityEngine): Instantiate's copy of an object or a whole hierarchy, references remapped.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	internal static class Cloner
	{
		private const BindingFlags Declared = BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly;
		private const int MaxDepth = 10;

		internal static Object Instantiate(Object original, Transform parent, bool worldSpace, bool placed, Vector3 position, Quaternion rotation)
		{
			if (original == null)
			{
				throw new ArgumentException("The Object you want to instantiate is null.");
			}
			GameObject sourceRoot = original as GameObject;
			if ((object)sourceRoot == null && original is Component)
			{
				sourceRoot = ((Component)original).gameObject;
			}
			if ((object)sourceRoot == null)
			{
				return CloneAsset(original);
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			List<Component> sources = new List<Component>();
			GameObject root = CreateClone(sourceRoot, map, sources);
			root._name = sourceRoot._name + "(Clone)";
			foreach (Component src in sources)
			{
				CopyComponent(src, (Component)map[src], map);
			}
			Transform rt = root.transform;
			Transform st = sourceRoot.transform;
			if (placed)
			{
				rt.AttachTo(parent);
				rt.position = position;
				rt.rotation = rotation;
			}
			else if ((object)parent != null)
			{
				rt.AttachTo(parent);
				if (worldSpace)
				{
					rt.position = st.position;
					rt.rotation = st.rotation;
				}
			}
			else
			{
				rt._localPosition = st.position;
				rt._localRotation = st.rotation;
			}
			if (root.activeInHierarchy)
			{
				Messages.ActivateTree(root);
			}
			return (Object)map[original];
		}

		// New objects and empty components first; Awake waits until every field is copied.
		private static GameObject CreateClone(GameObject src, Dictionary<object, object> map, List<Component> sources)
		{
			GameObject dst = new GameObject(src._name);
			dst._activeSelf = src._activeSelf;
			dst.tag = src.tag;
			dst.layer = src.layer;
			dst.isStatic = src.isStatic;
			map[src] = dst;
			Transform st = src.transform;
			Transform dt = dst.transform;
			map[st] = dt;
			dt._localPosition = st._localPosition;
			dt._localRotation = st._localRotation;
			dt._localScale = st._localScale;
			foreach (Component c in src._components)
			{
				if (c is Transform || c._destroyed)
				{
					continue;
				}
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy._gameObject = dst;
				dst._components.Add(copy);
				if (copy is MonoBehaviour)
				{
					EngineLoop.Register((MonoBehaviour)copy);
				}
				map[c] = copy;
				sources.Add(c);
			}
			foreach (Transform child in st._children)
			{
				GameObject childCopy = CreateClone(child._gameObject, map, sources);
				childCopy.transform.AttachTo(dt);
			}
			return dst;
		}

		private static void CopyComponent(Component src, Component dst, Dictionary<object, object> map)
		{
			for (Type t = src.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				CopyFields(t, src, dst, map, 0);
			}
			Behaviour sb = src as Behaviour;
			if ((object)sb != null)
			{
				((Behaviour)dst)._enabled = sb._enabled;
			}
		}

		// Any other engine object (material, texture...): a new instance with its fields copied.
		private static Object CloneAsset(Object original)
		{
			Type type = original.GetType();
			Object copy;
			try
			{
				copy = (Object)Activator.CreateInstance(type, true);
			}
			catch (MissingMethodException)
			{
				copy = (Object)RuntimeHelpers.GetUninitializedObject(type);
				copy._instanceId = new Object()._instanceId;
			}
			Dictionary<object, object> map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			map[original] = copy;
			for (Type t = type; t != typeof(Object); t = t.BaseType)
			{
				CopyFields(t, original, copy, map, 0);
			}
			copy._name = original._name + "(Clone)";
			copy._destroyed = false;
			return copy;
		}

		// Every instance field but [NonSerialized] ones and delegates (events stay with the original).
		private static void CopyFields(Type t, object src, object dst, Dictionary<object, object> map, int depth)
		{
			// Every declared instance field is copied here, private ones without SerializeField
			// too, unlike Unity's Instantiate, which copies only serialized fields and leaves any
			// other field at the value its constructor and field initializers give.
			foreach (FieldInfo f in t.GetFields(Declared))
			{
				if (f.IsDefined(typeof(NonSerializedAttribute), false) || typeof(Delegate).IsAssignableFrom(f.FieldType))
				{
					continue;
				}
				f.SetValue(dst, CopyValue(f.GetValue(src), map, depth));
			}
		}

		// Objects inside the clone map to their copies, others stay shared; arrays, lists,
		// dictionaries and [Serializable] classes are copied so the clone owns its own.
		private static object CopyValue(object value, Dictionary<object, object> map, int depth)
		{
			if (value == null)
			{
				return null;
			}
			object mapped;
			if (map.TryGetValue(value, out mapped))
			{
				return mapped;
			}
			if (value is Object || value is string || value is Delegate)
			{
				return value;
			}
			Type type = value.GetType();
			if (type.IsValueType || depth >= MaxDepth)
			{
				return value;
			}
			Array array = value as Array;
			if (array != null)
			{
				// Arrays of any rank are cloned here, unlike Unity, which serializes only
				// one-dimensional arrays, so a multidimensional array field comes out of its
				// Instantiate with just its initializer's value.
				Array copy = (Array)array.Clone();
				map[value] = copy;
				Type element = type.GetElementType();
				if (array.Rank == 1 && !element.IsValueType && element != typeof(string))
				{
					for (int i = 0; i < array.Length; i++)
					{
						copy.SetValue(CopyValue(array.GetValue(i), map, depth + 1), i);
					}
				}
				return copy;
			}
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			{
				IList copy = (IList)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (object item in (IList)value)
				{
					copy.Add(CopyValue(item, map, depth + 1));
				}
				return copy;
			}
			// NGUI's list is not serialized: each copy starts with the empty list its constructor makes.
			if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(BetterList<>))
			{
				return Activator.CreateInstance(type);
			}
			IDictionary dict = value as IDictionary;
			// Dictionaries are copied entry by entry here, unlike Unity, which does not serialize
			// dictionaries, so its clone keeps only what the field initializer makes.
			if (dict != null && type.GetConstructor(Type.EmptyTypes) != null)
			{
				IDictionary copy = (IDictionary)Activator.CreateInstance(type);
				map[value] = copy;
				foreach (DictionaryEntry e in dict)
				{
					copy[CopyValue(e.Key, map, depth + 1)] = CopyValue(e.Value, map, depth + 1);
				}
				return copy;
			}
			if (type.IsDefined(typeof(SerializableAttribute), false) && type.Namespace != "System" && (type.Namespace == null || !type.Namespace.StartsWith("System.")))
			{
				object copy = RuntimeHelpers.GetUninitializedObject(type);
				map[value] = copy;
				for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
				{
					CopyFields(t, value, copy, map, depth + 1);
				}
				return copy;
			}
			return value;
		}
	}
}
