// Stands in for Unity's UnityEngine.Texture: an image's size and sampling settings (there is no GPU
// copy; nothing samples them).
namespace UnityEngine
{
	public class Texture : Object
	{
		public virtual int width { get; set; }

		public virtual int height { get; set; }

		public FilterMode filterMode { get; set; } = FilterMode.Bilinear;

		public TextureWrapMode wrapMode { get; set; } = TextureWrapMode.Repeat;

		public float mipMapBias { get; set; }
	}
}
