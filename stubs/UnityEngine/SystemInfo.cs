// Stands in for Unity's UnityEngine.SystemInfo: what the device supports. Without a GPU there is no
// texture copy support, so callers take their CPU path.
using UnityEngine.Rendering;

namespace UnityEngine
{
	public static class SystemInfo
	{
		public static CopyTextureSupport copyTextureSupport { get { return CopyTextureSupport.None; } }
	}
}
