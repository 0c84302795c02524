// Stand-in for Unity's Input: keys, buttons, axes, mouse and touches, fed by the host's typed commands.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None, Backspace, Tab, Return, Escape, Space, Delete,
		Alpha0, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Keypad0, Keypad1, Keypad2, Keypad3, Keypad4, Keypad5, Keypad6, Keypad7, Keypad8, Keypad9, KeypadEnter,
		UpArrow, DownArrow, RightArrow, LeftArrow, Menu,
		F1, F2, F3, F4, F5, F6, F7, F8, F9, F10, F11, F12,
		Mouse0, Mouse1, Mouse2,
		JoystickButton0, JoystickButton1, JoystickButton2, JoystickButton3, JoystickButton4, JoystickButton5,
		JoystickButton6, JoystickButton7, JoystickButton8, JoystickButton9, JoystickButton10, JoystickButton11
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId;
		public Vector2 position;
		public Vector2 deltaPosition;
		public float deltaTime;
		public int tapCount;
		public TouchPhase phase;
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>(), _down = new HashSet<KeyCode>(), _up = new HashSet<KeyCode>();
		static readonly HashSet<string> _btnHeld = new HashSet<string>(), _btnDown = new HashSet<string>(), _btnUp = new HashSet<string>();
		static readonly Dictionary<string, float> _axes = new Dictionary<string, float>();
		static readonly List<Touch> _touches = new List<Touch>();

		public static bool multiTouchEnabled = true;
		public static Vector3 mousePosition;
		public static Vector3 acceleration;

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }
		/// <summary>
		/// A button name that was never set gives false here, while Unity throws for a button not
		/// set up in the input manager.
		/// </summary>
		public static bool GetButton(string name) { return _btnHeld.Contains(name); }
		public static bool GetButtonDown(string name) { return _btnDown.Contains(name); }
		public static bool GetButtonUp(string name) { return _btnUp.Contains(name); }
		/// <summary>
		/// An axis name that was never set gives 0 here, unlike Unity, which throws an
		/// ArgumentException for an axis not set up in the input manager.
		/// </summary>
		public static float GetAxis(string name) { return _axes.TryGetValue(name, out float v) ? v : 0f; }
		/// <summary>
		/// Returns the same value as GetAxis and neither is smoothed, unlike Unity, where GetAxis
		/// smooths keyboard and joystick axes and only GetAxisRaw gives the unsmoothed value.
		/// </summary>
		public static float GetAxisRaw(string name) { return GetAxis(name); }
		public static bool GetMouseButton(int button) { return GetKey(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonDown(int button) { return GetKeyDown(KeyCode.Mouse0 + button); }
		public static bool GetMouseButtonUp(int button) { return GetKeyUp(KeyCode.Mouse0 + button); }
		public static bool anyKeyDown { get { return _down.Count > 0 || _btnDown.Count > 0; } }
		public static int touchCount { get { return _touches.Count; } }
		public static Touch GetTouch(int index) { return _touches[index]; }
		public static Touch[] touches { get { return _touches.ToArray(); } }

		// ---- fed by the host ----

		public static void SetKey(KeyCode key, bool down)
		{
			if (down && _held.Add(key))
				_down.Add(key);
			else if (!down && _held.Remove(key))
				_up.Add(key);
		}

		public static void SetButton(string name, bool down)
		{
			if (down && _btnHeld.Add(name))
				_btnDown.Add(name);
			else if (!down && _btnHeld.Remove(name))
				_btnUp.Add(name);
		}

		public static void SetAxis(string name, float value) { _axes[name] = value; }

		public static void SetTouch(int fingerId, TouchPhase phase, Vector2 position)
		{
			int i = _touches.FindIndex(t => t.fingerId == fingerId);
			Touch touch = i >= 0 ? _touches[i] : new Touch { fingerId = fingerId, position = position, tapCount = 1 };
			touch.deltaPosition = position - touch.position;
			touch.position = position;
			touch.phase = phase;
			touch.deltaTime = Time.unscaledDeltaTime;
			if (i >= 0)
				_touches[i] = touch;
			else
				_touches.Add(touch);
			mousePosition = new Vector3(position.x, position.y, 0f);
		}

		/// <summary>Down and up last one frame; an ended touch goes, a moving one stands still.</summary>
		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			_btnDown.Clear();
			_btnUp.Clear();
			_touches.RemoveAll(t => t.phase == TouchPhase.Ended || t.phase == TouchPhase.Canceled);
			for (int i = 0; i < _touches.Count; i++)
			{
				Touch t = _touches[i];
				t.phase = TouchPhase.Stationary;
				t.deltaPosition = Vector2.zero;
				_touches[i] = t;
			}
		}

		internal static void Reset()
		{
			_held.Clear();
			_btnHeld.Clear();
			_axes.Clear();
			_touches.Clear();
			EndFrame();
		}
	}
}
