/*
 * Finds the single point where a line meets a snapping primitive, or null, by visiting the
 * primitive; instances are created only through FindIntersection.
 */
using System;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	internal class LineIntersector : ISnappingPrimitiveVisitor<Float2?>
	{
		private readonly LineN<Float2> _line;

		private LineIntersector(LineN<Float2> line)
		{
			_line = line;
		}

		public static Float2? FindIntersection(LineN<Float2> line, ISnappingPrimitive primitive)
		{
			var intersector = new LineIntersector(line);
			return primitive.Accept(intersector);
		}
		

		public Float2? Visit(LineSnappingPrimitive primitive)
		{
			Float2 result;
			if (primitive.Line.TryGetIntersection(_line, out result, LineN.ParallelLinesTestEpsilon))
			{
				return result;
			}
			return null;
		}

		public Float2? Visit(PointSnappingPrimitive primitive)
		{
			// For a point primitive the returned value is its projection onto the line, accepted
			// only within 0.01 of the point.
			var nearestPoint = _line.GetNearestPoint(primitive.Point);
			if (nearestPoint.DistanceTo(primitive.Point) < 0.01f)
			{
				return nearestPoint;
			}

			return null;
		}

		public Float2? Visit(GridSnappingPrimitive primitive)
		{
			throw new NotImplementedException();
		}
	}
}
