// Stands in for Unity's UnityEngine.Input: pointer, keys and touches as the host fed them through
// StandIn.HostInput. "Down"/"Up" and the scroll delta hold for the frame after the host's call.
// Positions are in pixels from the bottom-left corner, as in Unity.
using System.Collections.Generic;

namespace UnityEngine
{
	public static class Input
	{
		private static readonly HashSet<KeyCode> _held = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _down = new HashSet<KeyCode>();
		private static readonly HashSet<KeyCode> _up = new HashSet<KeyCode>();
		private static readonly List<Event> _events = new List<Event>();
		private static Touch[] _touches = new Touch[0];

		public static Vector3 mousePosition { get; internal set; }

		public static Vector2 mouseScrollDelta { get; internal set; }

		public static string inputString { get; internal set; } = "";

		public static bool anyKey { get { return _held.Count > 0; } }

		public static bool anyKeyDown { get { return _down.Count > 0; } }

		public static bool GetKey(KeyCode key) { return _held.Contains(key); }

		public static bool GetKeyDown(KeyCode key) { return _down.Contains(key); }

		public static bool GetKeyUp(KeyCode key) { return _up.Contains(key); }

		public static bool GetMouseButton(int button) { return _held.Contains(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonDown(int button) { return _down.Contains(KeyCode.Mouse0 + button); }

		public static bool GetMouseButtonUp(int button) { return _up.Contains(KeyCode.Mouse0 + button); }

		/// <summary>
		/// Only "Mouse ScrollWheel" (the vertical scroll of this frame) is fed; other axes read 0.
		/// </summary>
		public static float GetAxis(string axisName)
		{
			return axisName == "Mouse ScrollWheel" ? mouseScrollDelta.y : 0f;
		}

		public static int touchCount { get { return _touches.Length; } }

		public static Touch[] touches { get { return (Touch[])_touches.Clone(); } }

		public static Touch GetTouch(int index) { return _touches[index]; }

		public static bool multiTouchEnabled { get; set; } = true;

		internal static void SetKey(KeyCode key, bool pressed)
		{
			if (pressed && _held.Add(key))
			{
				_down.Add(key);
			}
			else if (!pressed && _held.Remove(key))
			{
				_up.Add(key);
			}
		}

		internal static void SetTouches(Touch[] touches)
		{
			_touches = touches;
		}

		internal static void QueueEvent(Event e)
		{
			_events.Add(e);
		}

		internal static Event[] TakeEvents()
		{
			Event[] events = _events.ToArray();
			_events.Clear();
			return events;
		}

		internal static EventModifiers HeldModifiers()
		{
			EventModifiers m = EventModifiers.None;
			if (GetKey(KeyCode.LeftShift) || GetKey(KeyCode.RightShift)) m |= EventModifiers.Shift;
			if (GetKey(KeyCode.LeftControl) || GetKey(KeyCode.RightControl)) m |= EventModifiers.Control;
			if (GetKey(KeyCode.LeftAlt) || GetKey(KeyCode.RightAlt)) m |= EventModifiers.Alt;
			if (GetKey(KeyCode.LeftWindows) || GetKey(KeyCode.RightWindows)) m |= EventModifiers.Command;
			return m;
		}

		/// <summary>
		/// Clears what holds for one frame only.
		/// </summary>
		internal static void EndFrame()
		{
			_down.Clear();
			_up.Clear();
			mouseScrollDelta = Vector2.zero;
			inputString = "";
		}

		internal static void Reset()
		{
			EndFrame();
			_held.Clear();
			_events.Clear();
			_touches = new Touch[0];
			mousePosition = Vector3.zero;
		}
	}
}
