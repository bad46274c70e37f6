// Stand-in for the Unity engine (UnityEngine): device input, set by the example or a test through the stand-in's own setters.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public struct Touch
	{
		public Vector2 position { get; set; }

		public TouchPhase phase { get; set; }
	}

	public static class Input
	{
		private static readonly HashSet<KeyCode> _keysQueued = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysDown = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _keysUp = new HashSet<KeyCode>();
		private static readonly HashSet<string> _buttonsQueued = new HashSet<string>();
		private static readonly HashSet<string> _buttonsDown = new HashSet<string>();
		private static readonly HashSet<string> _buttonsUp = new HashSet<string>();
		private static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		private static string[] _joysticks = new string[0];
		private static Vector3 _acceleration;
		private static readonly HashSet<int> _mouseButtons = new HashSet<int>();

		// Stand-in's own: the key is down (pressed) during the next frame and up in the frame after.
		public static void PressKey(KeyCode key)
		{
			_keysQueued.Add(key);
		}

		// Stand-in's own: like PressKey, for a named virtual button ("Horn", "DirLeft"...).
		public static void PressButton(string buttonName)
		{
			_buttonsQueued.Add(buttonName);
		}

		// Stand-in's own: an axis keeps its value until set again.
		public static void SetAxis(string axisName, float value)
		{
			_axes[axisName] = value;
		}

		public static void SetAcceleration(Vector3 value)
		{
			_acceleration = value;
		}

		public static void SetJoysticks(params string[] names)
		{
			_joysticks = names ?? new string[0];
		}

		// Stand-in's own: a mouse button stays held until released here.
		public static void SetMouseButton(int button, bool held)
		{
			if (held)
			{
				_mouseButtons.Add(button);
			}
			else
			{
				_mouseButtons.Remove(button);
			}
		}

		public static bool GetMouseButton(int button)
		{
			return _mouseButtons.Contains(button);
		}

		/// <summary>
		/// This reads the same set as GetKeyDown, so a key counts as held only during the frame
		/// after PressKey, while in Unity GetKey stays true every frame the key is held.
		/// </summary>
		public static bool GetKey(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		public static bool GetKeyDown(KeyCode key)
		{
			return _keysDown.Contains(key);
		}

		public static bool GetKeyUp(KeyCode key)
		{
			return _keysUp.Contains(key);
		}

		/// <summary>
		/// As with GetKey, a button counts as held only during its one pressed frame.
		/// </summary>
		public static bool GetButton(string buttonName)
		{
			return _buttonsDown.Contains(buttonName);
		}

		public static bool GetButtonDown(string buttonName)
		{
			return _buttonsDown.Contains(buttonName);
		}

		public static bool GetButtonUp(string buttonName)
		{
			return _buttonsUp.Contains(buttonName);
		}

		/// <summary>
		/// There is no smoothing here, while Unity's GetAxis applies sensitivity and gravity to
		/// keyboard-driven axes.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return GetAxisRaw(axisName);
		}

		/// <summary>
		/// An axis that was never set reads as 0 here, while Unity throws an ArgumentException for
		/// an axis name missing from its input settings.
		/// </summary>
		public static float GetAxisRaw(string axisName)
		{
			float v;
			return _axes.TryGetValue(axisName, out v) ? v : 0f;
		}

		public static string[] GetJoystickNames()
		{
			return (string[])_joysticks.Clone();
		}

		public static Vector3 acceleration
		{
			get { return _acceleration; }
		}

		// No touch screen here.
		public static int touchCount
		{
			get { return 0; }
		}

		public static Touch[] touches
		{
			get { return new Touch[0]; }
		}

		public static Touch GetTouch(int index)
		{
			return touches[index];
		}

		internal static void BeginFrame()
		{
			_keysDown.UnionWith(_keysQueued);
			_keysQueued.Clear();
			_buttonsDown.UnionWith(_buttonsQueued);
			_buttonsQueued.Clear();
		}

		internal static void EndFrame()
		{
			_keysUp.Clear();
			_keysUp.UnionWith(_keysDown);
			_keysDown.Clear();
			_buttonsUp.Clear();
			_buttonsUp.UnionWith(_buttonsDown);
			_buttonsDown.Clear();
		}

		internal static void ResetState()
		{
			_keysQueued.Clear();
			_keysDown.Clear();
			_keysUp.Clear();
			_buttonsQueued.Clear();
			_buttonsDown.Clear();
			_buttonsUp.Clear();
			_axes.Clear();
			_joysticks = new string[0];
			_acceleration = Vector3.zero;
			_mouseButtons.Clear();
		}
	}
}
