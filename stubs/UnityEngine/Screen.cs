// Stands in for Unity's UnityEngine.Screen: the window's size in pixels and its dpi, set by the host
// (StandIn.Engine.SetScreen); 1280x720 at 96 dpi until then.
namespace UnityEngine
{
	public static class Screen
	{
		public static int width { get; private set; } = 1280;

		public static int height { get; private set; } = 720;

		public static float dpi { get; private set; } = 96f;

		public static ScreenOrientation orientation { get; set; } = ScreenOrientation.LandscapeLeft;

		internal static void SetSize(int w, int h, float d)
		{
			width = w;
			height = h;
			dpi = d;
		}
	}
}
