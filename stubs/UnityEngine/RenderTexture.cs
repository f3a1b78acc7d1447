// Stands in for Unity's UnityEngine.RenderTexture: a render target. Nothing is drawn into it.
namespace UnityEngine
{
	public class RenderTexture : Texture
	{
		public RenderTexture(int width, int height, int depth)
		{
			this.width = width;
			this.height = height;
			this.depth = depth;
		}

		public static RenderTexture active { get; set; }

		public int depth { get; set; }

		public bool Create()
		{
			return true;
		}

		public void Release()
		{
		}
	}
}
