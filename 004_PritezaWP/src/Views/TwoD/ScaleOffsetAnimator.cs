/*
 * Blends zoom and pixel offset linearly between a fixed start and end state, returning a new
 * AnimatableScaleOffset for each progress value t.
 */
using GalmeRel;
using Priteza.WP.Animations;

namespace Priteza.WP.Views.TwoD
{
	public class ScaleOffsetAnimator : IValueAnimator<AnimatableScaleOffset>
	{
		private readonly AnimatableScaleOffset _start;
		private readonly AnimatableScaleOffset _end;

		public ScaleOffsetAnimator(AnimatableScaleOffset start, AnimatableScaleOffset end)
		{
			_start = start;
			_end = end;
		}

		public AnimatableScaleOffset GetAt(double t)
		{
			// t arrives as a double and is narrowed to float; for example, zoom going from 1 to 3
			// at t = 0.5 gives 2.
			var zoom = MathHelper.Lerp(_start.Zoom, _end.Zoom, (float)t);
			var offset = Float2.Lerp(_start.PixelOffset, _end.PixelOffset, (float)t);
			return new AnimatableScaleOffset(zoom, offset);
		}
	}
}
