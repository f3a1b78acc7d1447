// Stands in for Unity's UnityEngine.Graphics: GPU copies. Between two Texture2Ds the pixels of
// level 0 are copied; anything else draws nothing.
namespace UnityEngine
{
	public static class Graphics
	{
		public static void CopyTexture(Texture src, int srcElement, int srcMip, Texture dst, int dstElement, int dstMip)
		{
			if (src is Texture2D from && dst is Texture2D to && srcMip == 0 && dstMip == 0)
			{
				to.SetPixels32(from.GetPixels32());
			}
		}
	}
}
