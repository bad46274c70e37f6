using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Keeps the UI objects that take touches over the 3D view: HUD buttons, pedals and wheel, and the
/// buttons of an open dialog. A scene clears it before its scripts register their objects; dialogs
/// add their buttons when shown and remove them when hidden.
/// </summary>
public class UIHelper
{
	private static UIHelper _instance;

	public static UIHelper Instance
	{
		get
		{
			if (_instance == null)
				_instance = new UIHelper();

			return _instance;
		}
	}

	private List<GameObject> _objects = new List<GameObject>();

	public void Clear()
	{
		_objects.Clear();
	}

	public void Add(GameObject obj)
	{
		if (obj != null && !_objects.Contains(obj))
			_objects.Add(obj);
	}

	public void Add(UIButton button)
	{
		if (button != null)
			Add(button.gameObject);
	}

	/// <summary>
	/// Adds every button under root, inactive ones too, since a dialog registers while it fades in.
	/// </summary>
	public void AddAll(Transform root)
	{
		foreach (UIButton button in root.GetComponentsInChildren<UIButton>(true))
			Add(button);
	}

	/// <summary>
	/// Removes every registered object under root (root included), and any already destroyed.
	/// </summary>
	public void RemoveAll(Transform root)
	{
		_objects.RemoveAll(obj => obj == null || obj.transform.IsChildOf(root));
	}
}
