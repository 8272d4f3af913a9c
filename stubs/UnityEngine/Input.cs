// Stand-in for Unity's Input (UnityEngine): mouse, one touch and keys, set by the player's console.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public sealed class Input
	{
		static readonly object s_lock = new object();

		// what the console asked for, picked up at the start of the next frame
		static bool s_pendingPress;
		static bool s_pendingRelease;
		static Vector3 s_pendingPosition;
		static readonly List<KeyCode> s_pendingKeys = new List<KeyCode>();

		static Vector3 s_mousePosition;
		static Vector3 s_lastMousePosition;
		static bool s_held;
		static bool s_down;
		static bool s_up;
		static readonly HashSet<KeyCode> s_keysHeld = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysDown = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> s_keysUp = new HashSet<KeyCode>();
		static Touch[] s_touches = new Touch[0];

		public static Vector3 mousePosition { get { return s_mousePosition; } }
		public static bool anyKey { get { return s_held || s_keysHeld.Count > 0; } }
		public static bool anyKeyDown { get { return s_down || s_keysDown.Count > 0; } }
		public static bool touchSupported { get { return true; } }
		public static bool multiTouchEnabled { get; set; }
		public static bool simulateMouseWithTouches { get; set; } = true;
		/// <summary>
		/// Always zero in this stub, unlike Unity, which reports the device's accelerometer.
		/// </summary>
		public static Vector3 acceleration { get { return Vector3.zero; } }
		public static string inputString { get { return ""; } }
		public static Touch[] touches { get { return (Touch[])s_touches.Clone(); } }
		public static int touchCount { get { return s_touches.Length; } }

		public static Touch GetTouch(int index) { return s_touches[index]; }

		/// <summary>
		/// Only button 0 is tracked here, so buttons 1 and 2 always give false, unlike Unity, which
		/// reports the secondary and middle buttons.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && s_held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && s_down; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && s_up; }

		public static bool GetKey(KeyCode key) { return s_keysHeld.Contains(key) || (key == KeyCode.Mouse0 && s_held); }
		public static bool GetKeyDown(KeyCode key) { return s_keysDown.Contains(key) || (key == KeyCode.Mouse0 && s_down); }
		public static bool GetKeyUp(KeyCode key) { return s_keysUp.Contains(key) || (key == KeyCode.Mouse0 && s_up); }
		/// <summary>
		/// An unknown name gives false here, unlike Unity, which throws an ArgumentException. Names
		/// are matched against KeyCode member names, so a Unity key name such as "left shift" is
		/// not recognised.
		/// </summary>
		public static bool GetKey(string name) { KeyCode k; return TryKey(name, out k) && GetKey(k); }
		public static bool GetKeyDown(string name) { KeyCode k; return TryKey(name, out k) && GetKeyDown(k); }
		public static bool GetKeyUp(string name) { KeyCode k; return TryKey(name, out k) && GetKeyUp(k); }
		/// <summary>
		/// Virtual buttons always read false in this stub, unlike Unity, which looks them up in the
		/// input settings.
		/// </summary>
		public static bool GetButton(string buttonName) { return false; }
		public static bool GetButtonDown(string buttonName) { return false; }
		public static bool GetButtonUp(string buttonName) { return false; }
		/// <summary>
		/// Axes always read 0 here, unlike Unity, which reads the named axis from the input
		/// settings.
		/// </summary>
		public static float GetAxis(string axisName) { return 0f; }
		public static float GetAxisRaw(string axisName) { return 0f; }
		public static void ResetInputAxes() { }

		internal static bool TryKey(string name, out KeyCode key)
		{
			if (Enum.TryParse(name, true, out key)) return true;
			if (name != null && name.Length == 1) return Enum.TryParse(name.ToUpperInvariant(), true, out key);
			return false;
		}

		// ---- set by the console (any thread) ----

		internal static void Press(Vector3 position)
		{
			lock (s_lock) { s_pendingPosition = position; s_pendingPress = true; }
		}

		internal static void Move(Vector3 position)
		{
			lock (s_lock) { s_pendingPosition = position; }
		}

		internal static void Release()
		{
			lock (s_lock) { s_pendingRelease = true; }
		}

		internal static void Key(KeyCode key)
		{
			lock (s_lock) { s_pendingKeys.Add(key); }
		}

		// ---- the frame ----

		internal static void BeginFrame()
		{
			lock (s_lock)
			{
				s_lastMousePosition = s_mousePosition;
				s_mousePosition = s_pendingPosition;
				s_down = false;
				s_up = false;
				if (s_pendingPress)
				{
					s_pendingPress = false;
					s_down = !s_held;
					s_held = true;
					s_lastMousePosition = s_mousePosition;
				}
				else if (s_pendingRelease && s_held)
				{
					s_pendingRelease = false;
					s_held = false;
					s_up = true;
				}
				else s_pendingRelease = false;

				foreach (KeyCode k in s_keysDown) s_keysUp.Add(k);
				foreach (KeyCode k in s_keysDown) s_keysHeld.Remove(k);
				s_keysDown.Clear();
				foreach (KeyCode k in s_pendingKeys)
				{
					s_keysDown.Add(k);
					s_keysHeld.Add(k);
					s_keysUp.Remove(k);
				}
				s_pendingKeys.Clear();

				if (s_held || s_up)
				{
					Touch t = new Touch();
					t.fingerId = 0;
					t.position = s_mousePosition;
					t.rawPosition = s_mousePosition;
					t.deltaPosition = s_mousePosition - s_lastMousePosition;
					t.deltaTime = Time.deltaTime;
					t.tapCount = 1;
					t.phase = s_down ? TouchPhase.Began : s_up ? TouchPhase.Ended
						: (t.deltaPosition.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary);
					s_touches = new[] { t };
				}
				else s_touches = new Touch[0];
			}
		}

		internal static void EndFrame()
		{
			lock (s_lock)
			{
				s_keysUp.Clear();
			}
		}

		internal static void Reset()
		{
			lock (s_lock)
			{
				s_pendingPress = s_pendingRelease = false;
				s_pendingKeys.Clear();
				s_held = s_down = s_up = false;
				s_keysHeld.Clear();
				s_keysDown.Clear();
				s_keysUp.Clear();
				s_touches = new Touch[0];
			}
		}
	}

	public struct Touch
	{
		public int fingerId { get; set; }
		public Vector2 position { get; set; }
		public Vector2 rawPosition { get; set; }
		public Vector2 deltaPosition { get; set; }
		public float deltaTime { get; set; }
		public int tapCount { get; set; }
		public TouchPhase phase { get; set; }
		public float pressure { get; set; }
	}

	public enum TouchPhase
	{
		Began = 0,
		Moved = 1,
		Stationary = 2,
		Ended = 3,
		Canceled = 4
	}

	public enum KeyCode
	{
		None = 0,
		Backspace = 8,
		Tab = 9,
		Clear = 12,
		Return = 13,
		Pause = 19,
		Escape = 27,
		Space = 32,
		Exclaim = 33,
		Quote = 39,
		Comma = 44,
		Minus = 45,
		Period = 46,
		Slash = 47,
		Alpha0 = 48, Alpha1 = 49, Alpha2 = 50, Alpha3 = 51, Alpha4 = 52,
		Alpha5 = 53, Alpha6 = 54, Alpha7 = 55, Alpha8 = 56, Alpha9 = 57,
		Colon = 58,
		Semicolon = 59,
		Equals = 61,
		Question = 63,
		At = 64,
		LeftBracket = 91,
		Backslash = 92,
		RightBracket = 93,
		Underscore = 95,
		BackQuote = 96,
		A = 97, B = 98, C = 99, D = 100, E = 101, F = 102, G = 103, H = 104, I = 105, J = 106, K = 107, L = 108, M = 109,
		N = 110, O = 111, P = 112, Q = 113, R = 114, S = 115, T = 116, U = 117, V = 118, W = 119, X = 120, Y = 121, Z = 122,
		Delete = 127,
		Keypad0 = 256, Keypad1 = 257, Keypad2 = 258, Keypad3 = 259, Keypad4 = 260,
		Keypad5 = 261, Keypad6 = 262, Keypad7 = 263, Keypad8 = 264, Keypad9 = 265,
		KeypadEnter = 271,
		UpArrow = 273,
		DownArrow = 274,
		RightArrow = 275,
		LeftArrow = 276,
		Insert = 277,
		Home = 278,
		End = 279,
		PageUp = 280,
		PageDown = 281,
		F1 = 282, F2 = 283, F3 = 284, F4 = 285, F5 = 286, F6 = 287, F7 = 288, F8 = 289, F9 = 290, F10 = 291, F11 = 292, F12 = 293,
		RightShift = 303,
		LeftShift = 304,
		RightControl = 305,
		LeftControl = 306,
		RightAlt = 307,
		LeftAlt = 308,
		Menu = 319,
		Mouse0 = 323,
		Mouse1 = 324,
		Mouse2 = 325
	}
}
