// Stand-in for Unity's Input, KeyCode, Touch and TouchPhase, written for this project (not Unity's code).
// The host feeds it through Engine.PressKey/HoldKey/ReleaseKey/Touch/Lift; edges are computed per frame.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public enum KeyCode
	{
		None = 0, Backspace = 8, Tab = 9, Return = 13, Escape = 27, Space = 32,
		Alpha0 = 48, Alpha1, Alpha2, Alpha3, Alpha4, Alpha5, Alpha6, Alpha7, Alpha8, Alpha9,
		A = 97, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
		Delete = 127, KeypadEnter = 271, UpArrow = 273, DownArrow, RightArrow, LeftArrow,
		RightShift = 303, LeftShift, RightControl, LeftControl, RightAlt, LeftAlt,
	}

	public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

	public struct Touch
	{
		public int fingerId { get; internal set; }
		public Vector2 position { get; internal set; }
		public Vector2 deltaPosition { get; internal set; }
		public float deltaTime { get; internal set; }
		public TouchPhase phase { get; internal set; }
	}

	public static class Input
	{
		static HashSet<KeyCode> held = new HashSet<KeyCode>(), previous = new HashSet<KeyCode>();
		static readonly HashSet<KeyCode> hostHeld = new HashSet<KeyCode>(), hostPressed = new HashSet<KeyCode>();
		static Touch? touch;
		static Vector2? hostTouch;
		static bool hostLift;

		public static bool GetKey(KeyCode key) => held.Contains(key);
		public static bool GetKeyDown(KeyCode key) => held.Contains(key) && !previous.Contains(key);
		public static bool GetKeyUp(KeyCode key) => !held.Contains(key) && previous.Contains(key);
		public static bool GetKey(string name) => GetKey(Key(name));
		public static bool GetKeyDown(string name) => GetKeyDown(Key(name));
		public static bool GetKeyUp(string name) => GetKeyUp(Key(name));

		/// <summary>
		/// At most one touch exists in this stub, so touchCount is 0 or 1 and fingerId stays 0,
		/// while Unity reports every finger on the screen with its own id.
		/// </summary>
		public static int touchCount => touch.HasValue ? 1 : 0;
		public static Touch GetTouch(int index)
		{
			if (index != 0 || !touch.HasValue) throw new ArgumentException("Index out of bounds.");
			return touch.Value;
		}

		static readonly Dictionary<string, KeyCode> names = new Dictionary<string, KeyCode>
		{
			["space"] = KeyCode.Space, ["escape"] = KeyCode.Escape, ["return"] = KeyCode.Return, ["enter"] = KeyCode.KeypadEnter,
			["tab"] = KeyCode.Tab, ["backspace"] = KeyCode.Backspace, ["delete"] = KeyCode.Delete,
			["up"] = KeyCode.UpArrow, ["down"] = KeyCode.DownArrow, ["left"] = KeyCode.LeftArrow, ["right"] = KeyCode.RightArrow,
			["left shift"] = KeyCode.LeftShift, ["right shift"] = KeyCode.RightShift, ["left ctrl"] = KeyCode.LeftControl,
			["right ctrl"] = KeyCode.RightControl, ["left alt"] = KeyCode.LeftAlt, ["right alt"] = KeyCode.RightAlt,
		};

		/// <summary>Unity's key names: "a".."z", "0".."9", "space", "escape", "up", "left shift"...</summary>
		public static KeyCode Key(string name)
		{
			// Only the names listed above and single letters or digits are known here; other names
			// Unity accepts, such as "f1" or "mouse 0", throw in this stub.
			if (name != null)
			{
				if (names.TryGetValue(name, out var k)) return k;
				if (name.Length == 1 && ((name[0] >= 'a' && name[0] <= 'z') || (name[0] >= '0' && name[0] <= '9'))) return (KeyCode)name[0];
			}
			throw new ArgumentException("Input Key named: " + name + " is unknown");
		}

		// ---- host feed (through Engine) ----
		internal static void Press(KeyCode k) => hostPressed.Add(k);
		internal static void Hold(KeyCode k) => hostHeld.Add(k);
		internal static void Release(KeyCode k) => hostHeld.Remove(k);
		internal static void TouchAt(Vector2 p) => hostTouch = p;
		internal static void Lift() => hostLift = true;

		internal static void Reset()
		{
			held.Clear(); previous.Clear(); hostHeld.Clear(); hostPressed.Clear();
			touch = null; hostTouch = null; hostLift = false;
		}

		internal static void BeginFrame()
		{
			var t = previous; previous = held; held = t;
			held.Clear();
			held.UnionWith(hostHeld);
			held.UnionWith(hostPressed);
			hostPressed.Clear();

			if (touch.HasValue && (touch.Value.phase == TouchPhase.Ended || touch.Value.phase == TouchPhase.Canceled)) touch = null;
			if (!touch.HasValue)
			{
				if (hostTouch.HasValue) touch = new Touch { position = hostTouch.Value, phase = TouchPhase.Began, deltaTime = Engine.FrameStep };
				else hostLift = false;
				hostTouch = null;
				return; // a lift fed with the first touch ends it on the next frame
			}
			var cur = touch.Value;
			Vector2 pos = hostTouch ?? cur.position;
			cur.deltaPosition = pos - cur.position;
			cur.position = pos;
			cur.deltaTime = Engine.FrameStep;
			cur.phase = hostLift ? TouchPhase.Ended : cur.deltaPosition.sqrMagnitude > 0f ? TouchPhase.Moved : TouchPhase.Stationary;
			touch = cur;
			hostTouch = null;
			hostLift = false;
		}
	}
}
