// Stands in for Unity's UnityEngine.ImageConversion: image file loading and encoding for textures.
namespace UnityEngine
{
	public static class ImageConversion
	{
		public static bool LoadImage(Texture2D tex, byte[] data)
		{
			return tex.LoadImage(data, false);
		}

		public static bool LoadImage(Texture2D tex, byte[] data, bool markNonReadable)
		{
			return tex.LoadImage(data, markNonReadable);
		}

		public static byte[] EncodeToPNG(Texture2D tex)
		{
			return tex.EncodeToPNG();
		}
	}
}
