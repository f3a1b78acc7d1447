/*
 * A snapping primitive defined by two points. It never rules itself out of a neighbourhood, and
 * transforming it maps only those two points, keeping feedback and weight but not OnSnapped or
 * Name.
 */
using System;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Primitives
{
	public class GridSnappingPrimitive : SnappingPrimitiveBase
	{
		public readonly Float2 Point1;
		public readonly Float2 Point2;

		public GridSnappingPrimitive(ISnappingFeedback feedback, float weight, Float2 point1, Float2 point2) : base(feedback, weight)
		{
			Point1 = point1;
			Point2 = point2;
		}

		public override T Accept<T>(ISnappingPrimitiveVisitor<T> visitor)
		{
			return visitor.Visit(this);
		}

		public override bool MayIntersectNeighbourhood(Float2 center, float radius)
		{
			return true;
		}

		public override ISnappingPrimitive Transform(Func<Float2, Float2> transform)
		{
			return new GridSnappingPrimitive(SnappingFeedback, Weight,
				transform(Point1),
				transform(Point2)
				);
		}
	}
}
