/*
 * Snapping with no movement constraint: a point snaps to the nearest point of a primitive, and two
 * snappings combine where both primitives meet near the second point.
 */
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class FreeMovementProvider : ISnapMovementProvider
	{
		public bool TrySnapPoint(Float2 point, ISnappingPrimitive snappingPrimitive, float distance, out Float2 delta)
		{
			var nearestPointFind = new NearestPointFinder(point);
			var nearestPoint = snappingPrimitive.Accept(nearestPointFind);
			delta = new Float2();
			// Tolerance is per axis, a square rather than a circle: with distance 5, an offset of
			// (4, 4) is accepted though its length is about 5.66.
			if (MathHelper.EpsilonEquals(nearestPoint.X, point.X, distance) &&
			    MathHelper.EpsilonEquals(nearestPoint.Y, point.Y, distance))
			{
				delta = nearestPoint - point;
				return true;
			}
			return false;
		}

		public Float2[] TryCombineSnappings(SnappedPoint first, SnappedPoint other, float distance, float epsilon)
		{
			// deal with first 
			var pointsDelta = other.Point.Subtract(first.Point);
			// Shifting the first primitive by the gap between the points lets one delta satisfy
			// both. Example: first at (0,0) on x=1 and other at (10,0) on y=2; the shifted line
			// x=11 meets y=2 at (11,2), giving delta (1,2).
			var transformedFirst = first.Primitive.Transform(t => t.Translate(pointsDelta));
			var neighbourhood = new Neighbourhood(other.Point, distance);

			var intersections = Intersection.Find(other.Primitive, transformedFirst, neighbourhood);
			var deltas = new System.Collections.Generic.List<Float2>(intersections.Length);
			foreach (var iPoint in intersections)
			{
				// not inside neighbourhood
				if (!neighbourhood.Contains(iPoint))
				{
					continue;
				}
				var transformedDelta = iPoint.Subtract(other.Point);
				deltas.Add(transformedDelta);
			}
			return deltas.ToArray();
		}

		
		public Float2 TransformDelta(Float2 point, Float2 delta)
		{
			return delta;
		}
	}
}
