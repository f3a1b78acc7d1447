// Stands in for Unity's UnityEngine.TextureWrapMode: sampling outside a texture.
namespace UnityEngine
{
	public enum TextureWrapMode
	{
		Repeat = 0,
		Clamp = 1
	}
}
