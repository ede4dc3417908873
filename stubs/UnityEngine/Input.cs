// Stand-in for the Unity engine (UnityEngine): Input and KeyCode. The host sets keys, axes and mouse buttons;
// each frame takes them over, so GetKeyDown/GetKeyUp are true only in the frame the state changed.
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl,
	}

	public static class Input
	{
		static readonly HashSet<KeyCode> setKeys = new HashSet<KeyCode>();
		static HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();
		static readonly bool[] setButtons = new bool[3], buttons = new bool[3], lastButtons = new bool[3];
		static readonly Dictionary<string, float> axes = new Dictionary<string, float>();

		/// <summary>Host: holds a key down or lets it go, from the next frame on.</summary>
		public static void SetKey(KeyCode key, bool down) { if (down) setKeys.Add(key); else setKeys.Remove(key); }
		/// <summary>Host: an axis value ("Horizontal", "Vertical", "Mouse X", ...), kept until set again.</summary>
		public static void SetAxis(string name, float value) { axes[name] = value; }
		public static void SetMouseButton(int button, bool down) { setButtons[button] = down; }

		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }
		public static bool GetKeyUp(KeyCode key) { return !keys.Contains(key) && lastKeys.Contains(key); }
		public static float GetAxis(string axisName) { float v; return axes.TryGetValue(axisName, out v) ? v : 0f; }
		public static bool GetMouseButton(int button) { return buttons[button]; }
		public static bool GetMouseButtonDown(int button) { return buttons[button] && !lastButtons[button]; }
		public static bool GetMouseButtonUp(int button) { return !buttons[button] && lastButtons[button]; }

		internal static void NextFrame()
		{
			lastKeys = keys;
			keys = new HashSet<KeyCode>(setKeys);
			for (int i = 0; i < buttons.Length; i++) { lastButtons[i] = buttons[i]; buttons[i] = setButtons[i]; }
		}

		internal static void Clear()
		{
			setKeys.Clear(); keys.Clear(); lastKeys.Clear(); axes.Clear();
			for (int i = 0; i < buttons.Length; i++) setButtons[i] = buttons[i] = lastButtons[i] = false;
		}
	}
}
