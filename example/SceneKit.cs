using System;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

/// <summary>
/// Small tools the scene builders share: objects made inactive so that nothing wakes before the
/// inspector values are in, buttons wired as the inspector would, the generic fill of the null
/// serialized references, and the prefab shelf that stands in for the project's assets.
/// </summary>
public static class SceneKit
{
	private static readonly Assembly GameAssembly = typeof(MenuSheet).Assembly;

	private static GameObject _shelf;

	/// <summary>
	/// A root object of the scene being built; it stays inactive until Activate.
	/// </summary>
	public static GameObject Root(string name)
	{
		GameObject go = new GameObject(name);
		go.SetActive(false);
		return go;
	}

	public static GameObject Child(GameObject parent, string name, bool active = true)
	{
		GameObject go = new GameObject(name);
		go.transform.SetParent(parent.transform, false);
		if (!active)
			go.SetActive(false);
		return go;
	}

	public static T Add<T>(GameObject go) where T : Component
	{
		return go.AddComponent<T>();
	}

	public static T Child<T>(GameObject parent, string name, bool active = true) where T : Component
	{
		return Child(parent, name, active).AddComponent<T>();
	}

	public static UILabel Label(GameObject parent, string name, string text = "")
	{
		UILabel label = Child<UILabel>(parent, name);
		// A label's starting text is the scene's, not a change on screen, so it is not printed.
		bool print = UILabel.PrintChanges;
		UILabel.PrintChanges = false;
		label.text = text;
		UILabel.PrintChanges = print;
		return label;
	}

	/// <summary>
	/// A button whose click runs the given handler, as the inspector's On Click list does; the
	/// caption is its child label.
	/// </summary>
	public static UIButton Button(GameObject parent, string name, EventDelegate.Callback onClick, string caption = null)
	{
		UIButton button = Child<UIButton>(parent, name);
		if (onClick != null)
			button.onClick.Add(new EventDelegate(onClick));
		Label(button.gameObject, "Label", caption ?? name);
		return button;
	}

	public static UIToggle Toggle(GameObject parent, string name, EventDelegate.Callback onChange, int group = 0)
	{
		UIToggle toggle = Child<UIToggle>(parent, name);
		toggle.group = group;
		if (onChange != null)
			toggle.onChange.Add(new EventDelegate(onChange));
		return toggle;
	}

	/// <summary>
	/// A fade the scene plays: a tween with its duration and the handler the inspector put in its
	/// On Finished list.
	/// </summary>
	public static T Tween<T>(GameObject go, float duration, EventDelegate.Callback onFinished = null) where T : UITweener
	{
		T tween = go.AddComponent<T>();
		tween.duration = duration;
		if (onFinished != null)
			tween.onFinished.Add(new EventDelegate(onFinished));
		return tween;
	}

	/// <summary>
	/// Fills, then wakes the roots of a built scene in the given order.
	/// </summary>
	public static void Activate(params GameObject[] roots)
	{
		foreach (GameObject root in roots)
			Fill(root);

		foreach (GameObject root in roots)
			root.SetActive(true);
	}

	/// <summary>
	/// The assets shelf: an inactive object kept across scene loads that holds the prefabs, so
	/// nothing on them wakes, Find does not see them and Instantiate copies them.
	/// </summary>
	public static GameObject Shelf
	{
		get
		{
			if (_shelf == null)
			{
				_shelf = Root("(prefabs)");
				UnityEngine.Object.DontDestroyOnLoad(_shelf);
			}
			return _shelf;
		}
	}

	/// <summary>
	/// A prefab on the shelf; its hierarchy is filled once it is built.
	/// </summary>
	public static GameObject Prefab(string name)
	{
		return Child(Shelf, name);
	}

	/// <summary>
	/// Gives the null serialized references of the game's components under root what Unity's
	/// serializer and the scene would: an empty array or list, an empty string, a child object named
	/// after the field for an engine or library component or a GameObject, and a blank asset for
	/// missing art. References to the game's own classes are left to the builders.
	/// </summary>
	public static void Fill(GameObject root)
	{
		foreach (MonoBehaviour mb in root.GetComponentsInChildren<MonoBehaviour>(true))
		{
			for (Type t = mb.GetType(); t != null && t.Assembly == GameAssembly; t = t.BaseType)
			{
				foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
				{
					if (IsSerialized(f) && f.GetValue(mb) == null)
					{
						object value = Make(f.FieldType, f.Name, mb.gameObject);
						if (value != null)
							f.SetValue(mb, value);
					}
				}
			}
		}
	}

	private static bool IsSerialized(FieldInfo f)
	{
		if (f.IsInitOnly || f.IsLiteral || f.IsDefined(typeof(NonSerializedAttribute), false))
			return false;
		if (f.IsDefined(typeof(HideInInspector), true))
			return false;
		return f.IsPublic || f.IsDefined(typeof(SerializeField), true);
	}

	private static object Make(Type type, string name, GameObject owner)
	{
		if (type == typeof(string))
			return string.Empty;

		if (type.IsArray)
			return Array.CreateInstance(type.GetElementType(), 0);

		if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
			return Activator.CreateInstance(type);

		if (type == typeof(GameObject))
			return Child(owner, name);

		if (type.Assembly == GameAssembly || !typeof(UnityEngine.Object).IsAssignableFrom(type))
			return null;

		Type concrete = Concrete(type);
		if (concrete == null)
			return null;

		if (type == typeof(Transform))
			return Child(owner, name).transform;

		if (typeof(Component).IsAssignableFrom(type))
			return Child(owner, name).AddComponent(concrete);

		if (typeof(ScriptableObject).IsAssignableFrom(type))
			return null;

		UnityEngine.Object asset = (UnityEngine.Object)Activator.CreateInstance(concrete);
		asset.name = name;
		return asset;
	}

	/// <summary>
	/// The type itself, or for an abstract one the first concrete type of its assembly derived from
	/// it, by name.
	/// </summary>
	private static Type Concrete(Type type)
	{
		if (!type.IsAbstract && type.GetConstructor(Type.EmptyTypes) != null)
			return type;

		List<Type> found = new List<Type>();
		foreach (Type t in type.Assembly.GetTypes())
		{
			if (!t.IsAbstract && type.IsAssignableFrom(t) && t.GetConstructor(Type.EmptyTypes) != null)
				found.Add(t);
		}
		found.Sort((a, b) => string.CompareOrdinal(a.Name, b.Name));
		return found.Count > 0 ? found[0] : null;
	}

	/// <summary>
	/// A dialog: hidden until shown, faded by its TweenAlpha.
	/// </summary>
	public static T Dialog<T>(GameObject ui, string name) where T : MonoBehaviour
	{
		T dialog = Child<T>(ui, name, false);
		TweenAlpha fade = Tween<TweenAlpha>(dialog.gameObject, 0.3f);
		fade.from = 0f;
		fade.to = 1f;
		return dialog;
	}

	public static MessageUI MessageBox(GameObject ui)
	{
		MessageUI box = Dialog<MessageUI>(ui, "MessageBox");
		box.Title = Label(box.gameObject, "Title");
		box.Message = Label(box.gameObject, "Message");
		box.OkLabel = Button(box.gameObject, "Ok", box.OnOk, "OK").GetComponentInChildren<UILabel>(true);
		return box;
	}
}
