/*
 * A snapping primitive at a single point, with an optional callback run on snap; its constructors
 * take the point first, unlike the line primitive's.
 */
using System;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Primitives
{
	public class PointSnappingPrimitive : SnappingPrimitiveBase
	{
		public readonly Float2 Point;

		public PointSnappingPrimitive(Float2 point, Action<Float2> onSnapped, ISnappingFeedback feedback, float weight)
			: base(feedback, weight)
		{
			Point = point;
			OnSnapped = onSnapped;
		}

		public PointSnappingPrimitive(Float2 point, ISnappingFeedback feedback, float weight) : this(point, null, feedback, weight)
		{
		}

		public override T Accept<T>(ISnappingPrimitiveVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override bool MayIntersectNeighbourhood(Float2 center, float radius)
		{
			return center.DistanceTo(Point) <= radius;
		}

		public override ISnappingPrimitive Transform(Func<Float2, Float2> transform)
		{
			// The transformed copy keeps feedback and weight but not OnSnapped or Name.
			return new PointSnappingPrimitive(transform(Point), SnappingFeedback, Weight);
		}
	}
}
