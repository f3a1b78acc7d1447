// Stands in for Unity's UnityEngine.Event: the input event an OnGUI call handles (Event.current).
// The engine sends the host's key events, then a Repaint, once per frame.
namespace UnityEngine
{
	public sealed class Event
	{
		public static Event current { get; internal set; }

		public EventType type { get; set; }

		public KeyCode keyCode { get; set; }

		public char character { get; set; }

		public EventModifiers modifiers { get; set; }

		public bool isKey { get { return type == EventType.KeyDown || type == EventType.KeyUp; } }

		public bool shift { get { return (modifiers & EventModifiers.Shift) != 0; } }

		public bool control { get { return (modifiers & EventModifiers.Control) != 0; } }

		public bool alt { get { return (modifiers & EventModifiers.Alt) != 0; } }

		public bool command { get { return (modifiers & EventModifiers.Command) != 0; } }

		/// <summary>
		/// Marks the event handled; later OnGUI calls see it as Used.
		/// </summary>
		public void Use()
		{
			type = EventType.Used;
		}
	}
}
