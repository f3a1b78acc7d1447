/*
 * Immutable pairing of a zoom factor with a pixel offset.
 */
using GalmeRel;

namespace Priteza.WP.Views.TwoD
{
	public class AnimatableScaleOffset
	{
		public readonly Float2 PixelOffset;
		public readonly float Zoom;

		public AnimatableScaleOffset(float zoom, Float2 pixelOffset)
		{
			Zoom = zoom;
			PixelOffset = pixelOffset;
		}
	}
}
