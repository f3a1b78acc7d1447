/*
 * Visits a primitive to get its point closest to a fixed query point: the perpendicular foot on a
 * line, or the point itself for a point primitive, however far away it is.
 */
using System;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class NearestPointFinder : ISnappingPrimitiveVisitor<Float2>
	{
		private readonly Float2 Point;

		public NearestPointFinder(Float2 point)
		{
			Point = point;
		}

		public Float2 Visit(LineSnappingPrimitive primitive)
		{
			return primitive.Line.GetNearestPoint(Point);
		}

		public Float2 Visit(PointSnappingPrimitive primitive)
		{
			return primitive.Point;
		}

		public Float2 Visit(GridSnappingPrimitive primitive)
		{
			throw new NotImplementedException();
		}
	}
}
