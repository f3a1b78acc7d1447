// Stands in for Unity's UnityEngine.Rendering.CopyTextureSupport: which GPU texture copies work.
using System;

namespace UnityEngine.Rendering
{
	[Flags]
	public enum CopyTextureSupport
	{
		None = 0,
		Basic = 1
	}
}
