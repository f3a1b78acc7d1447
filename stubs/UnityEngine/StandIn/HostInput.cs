// Part of the Unity stand-in (not a Unity type): how the host feeds what a user at the window does.
// Call these between Engine.RunFrame calls; the next frame sees them through Input (GetKeyDown,
// GetMouseButtonDown, mouseScrollDelta, inputString hold for that one frame) and, for keys and typed
// text, through Event.current in OnGUI.
namespace UnityEngine.StandIn
{
	public static class HostInput
	{
		/// <summary>
		/// The pointer position in pixels from the bottom-left corner of the screen, as Unity gives it.
		/// </summary>
		public static void MoveMouse(float x, float y)
		{
			Input.mousePosition = new Vector3(x, y, 0f);
		}

		/// <summary>
		/// Presses a mouse button: 0 left, 1 right, 2 middle.
		/// </summary>
		public static void PressMouse(int button)
		{
			Input.SetKey(KeyCode.Mouse0 + button, true);
		}

		public static void ReleaseMouse(int button)
		{
			Input.SetKey(KeyCode.Mouse0 + button, false);
		}

		/// <summary>
		/// Scrolls the wheel by this many steps (positive: away from the user) in the next frame.
		/// </summary>
		public static void Scroll(float delta)
		{
			Input.mouseScrollDelta = new Vector2(0f, delta);
		}

		/// <summary>
		/// Presses a key (held until ReleaseKey) and queues its KeyDown event with the modifiers held.
		/// </summary>
		public static void PressKey(KeyCode key)
		{
			Input.SetKey(key, true);
			Input.QueueEvent(new Event { type = EventType.KeyDown, keyCode = key, modifiers = Input.HeldModifiers() });
		}

		public static void ReleaseKey(KeyCode key)
		{
			Input.SetKey(key, false);
			Input.QueueEvent(new Event { type = EventType.KeyUp, keyCode = key, modifiers = Input.HeldModifiers() });
		}

		/// <summary>
		/// Types text: it appears in Input.inputString for the next frame, and each character becomes a
		/// KeyDown event carrying the character (and its key, for letters, digits, space, Return and
		/// Backspace).
		/// </summary>
		public static void TypeText(string text)
		{
			Input.inputString += text;
			foreach (char c in text)
			{
				Input.QueueEvent(new Event { type = EventType.KeyDown, keyCode = KeyFor(c), character = c, modifiers = Input.HeldModifiers() });
			}
		}

		/// <summary>
		/// The touches that Input reports from the next frame on, until set again.
		/// </summary>
		public static void SetTouches(params Touch[] touches)
		{
			Input.SetTouches(touches);
		}

		private static KeyCode KeyFor(char c)
		{
			char lower = char.ToLowerInvariant(c);
			if (lower >= 'a' && lower <= 'z')
			{
				return KeyCode.A + (lower - 'a');
			}
			if (c >= '0' && c <= '9')
			{
				return KeyCode.Alpha0 + (c - '0');
			}
			switch (c)
			{
				case ' ': return KeyCode.Space;
				case '\n': return KeyCode.Return;
				case '\b': return KeyCode.Backspace;
				default: return KeyCode.None;
			}
		}
	}
}
