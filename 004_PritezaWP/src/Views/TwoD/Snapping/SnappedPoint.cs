/*
 * A candidate snap: the original point, the primitive it snapped to, and the shift that reaches
 * it. Distance is the shift's length, and Weight is passed in.
 */
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class SnappedPoint : IDistanceAndWeight
	{
		public readonly Float2 Delta;
		public readonly Float2 Point;
		public readonly ISnappingPrimitive Primitive;

		public SnappedPoint(Float2 point, ISnappingPrimitive primitive, Float2 delta, float weight)
		{
			Point = point;
			Primitive = primitive;
			Delta = delta;
			Weight = weight;
		}

		public float Distance
		{
			get { return Delta.Length(); }
		}

		public float Weight { get; private set; }
	}
}
