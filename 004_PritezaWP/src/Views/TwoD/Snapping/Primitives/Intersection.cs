/*
 * Finds where two snapping primitives meet by choosing a routine from their runtime types. Find
 * tries the pair in the given order and then reversed, so each routine needs only one ordering; a
 * pair that neither order handles throws. Results are arrays, empty when the primitives miss. Only
 * the grid routines receive the neighbourhood, so callers filter line and point results
 * themselves.
 */
using System;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.Primitives
{
	public class Intersection
	{
		public static Float2[] Find(ISnappingPrimitive primitive1, ISnappingPrimitive primitive2, Neighbourhood neighbourhood)
		{
			Float2[] result;
			// Example: a point then a line fails in the first order, since the point branch has no
			// line case, then succeeds reversed through FindImpl(line, point). An empty array is
			// not null, so a miss still counts as handled and stops the search.
			if (TryResolveTypesAndFind(primitive1, primitive2, neighbourhood, out result) || TryResolveTypesAndFind(primitive2, primitive1, neighbourhood, out result))
			{
				return result;
			}
			throw new NotImplementedException("Intersection finding not implemented for: " + primitive1.GetType().Name + " and " + primitive2.GetType().Name);
		}

		private static bool TryResolveTypesAndFind(ISnappingPrimitive primitive1, ISnappingPrimitive primitive2, Neighbourhood neighbourhood, out Float2[] result)
		{
			// For each primitive at most one of its three casts is non-null, and that cast selects
			// the branch.
			var line1 = primitive1 as LineSnappingPrimitive;
			var point1 = primitive1 as PointSnappingPrimitive;
			var grid1 = primitive1 as GridSnappingPrimitive;

			var line2 = primitive2 as LineSnappingPrimitive;
			var point2 = primitive2 as PointSnappingPrimitive;
			var grid2 = primitive2 as GridSnappingPrimitive;

			result = null;
			if (line1 != null)
			{
				if (line2 != null)
				{
					result = FindImpl(line1, line2);
				}
				else if (point2 != null)
				{
					result = FindImpl(line1, point2);
				}
				else if (grid2 != null)
				{
					result = FindImpl(grid2, line1, neighbourhood);
				}
			}
			else if (point1 != null)
			{
				if (point2 != null)
				{
					result = FindImpl(point1, point2);
				}
				else if (grid2 != null)
				{
					result = FindImpl(grid2, point1, neighbourhood);
				}
			}
			else if (grid1 != null)
			{
				if (grid2 != null)
				{
					result = FindImpl(grid1, grid2, neighbourhood);
				}
			}

			return result != null;
		}

		private static Float2[] FindImpl(LineSnappingPrimitive lineSnappingPrimitive, PointSnappingPrimitive pointSnappingPrimitive)
		{
			var point = pointSnappingPrimitive.Point;
			var nearest = lineSnappingPrimitive.Line.GetNearestPoint(point);
			// The returned point is the projection onto the line, not the point primitive itself.
			if (nearest.EpsilonEquals(point, 0.01f))
			{
				return new[]
				{
					nearest
				};
			}
			return new Float2[0];
		}

		private static Float2[] FindImpl(PointSnappingPrimitive pointSnappingPrimitive1, PointSnappingPrimitive pointSnappingPrimitive2)
		{
			if (pointSnappingPrimitive1.Point.EpsilonEquals(pointSnappingPrimitive2.Point, 0.00001f))
			{
				// Coinciding points, within 0.00001, give their midpoint.
				return new[] {Float2.Lerp(pointSnappingPrimitive1.Point, pointSnappingPrimitive2.Point, 0.5f)};
			}
			return new Float2[0];
		}

		private static Float2[] FindImpl(LineSnappingPrimitive primitive, LineSnappingPrimitive other)
		{
			Float2 point;
			// Parallel lines, within the 1e-09 tolerance, yield no intersection unless they coincide.
			if (primitive.Line.TryGetIntersection(other.Line, out point, 1e-09f))
			{
				return new[] {point};
			}
			return new Float2[0];
		}

		private static Float2[] FindImpl(GridSnappingPrimitive primitive, GridSnappingPrimitive other, Neighbourhood neighbourhood)
		{
			throw new NotImplementedException();
		}

		private static Float2[] FindImpl(GridSnappingPrimitive primitive, LineSnappingPrimitive other, Neighbourhood neighbourhood)
		{
			throw new NotImplementedException();
		}

		private static Float2[] FindImpl(GridSnappingPrimitive primitive, PointSnappingPrimitive other, Neighbourhood neighbourhood)
		{
			throw new NotImplementedException();
		}
	}
}
