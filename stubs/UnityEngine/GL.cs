// Stands in for Unity's UnityEngine.GL: immediate-mode drawing. There is no renderer: every call is
// accepted and draws nothing.
namespace UnityEngine
{
	public static class GL
	{
		public const int TRIANGLES = 4;
		public const int LINES = 1;
		public const int QUADS = 7;

		public static void Begin(int mode) { }

		public static void End() { }

		public static void Color(Color c) { }

		public static void Vertex(Vector3 v) { }

		public static void Vertex3(float x, float y, float z) { }

		public static void TexCoord(Vector3 v) { }

		public static void MultiTexCoord2(int unit, float x, float y) { }

		public static void PushMatrix() { }

		public static void PopMatrix() { }

		public static void LoadPixelMatrix() { }

		public static void LoadPixelMatrix(float left, float right, float bottom, float top) { }

		public static void Viewport(Rect pixelRect) { }
	}
}
