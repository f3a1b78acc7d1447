// Stands in for Unity's UnityEngine.Cursor: the pointer's image. It is kept, not shown.
namespace UnityEngine
{
	public static class Cursor
	{
		internal static Texture2D Texture { get; private set; }

		public static void SetCursor(Texture2D texture, Vector2 hotspot, CursorMode cursorMode)
		{
			Texture = texture;
		}
	}
}
