/*
 * Snapping for rotation about a fixed center: a point may only travel along its circle around the
 * center. Snap deltas are converted into the matching movement of the mouse position given at
 * construction.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class RotatingMovementProvider : ISnapMovementProvider
	{
		private readonly Float2 _center;
		private readonly Float2 _mousePosition;

		public RotatingMovementProvider(Float2 center, Float2 mousePosition)
		{
			_center = center;
			_mousePosition = mousePosition;
		}

		public bool TrySnapPoint(Float2 point, ISnappingPrimitive snappingPrimitive, float distance, out Float2 delta)
		{
			// The circle through the point around the center is its allowed path; of up to two
			// crossings with the primitive, the nearer one is taken if it lies within distance.
			var radius = point.DistanceTo(_center);
			var intersections = CircleIntersector.FindIntersection(_center, radius, snappingPrimitive).ToArray();
			if (intersections.Length == 2)
			{
				var dist1 = intersections[0].DistanceTo(point);
				var dist2 = intersections[1].DistanceTo(point);

				var dist = dist1;
				var snapPoint = intersections[0];

				if (dist2 < dist1)
				{
					dist = dist2;
					snapPoint = intersections[1];
				}

				if (dist <= distance)
				{
					delta = snapPoint.Subtract(point);
					return true;
				}
			}
			else if (intersections.Length == 1)
			{
				var dist1 = intersections[0].DistanceTo(point);
				if (dist1 <= distance)
				{
					delta = intersections[0].Subtract(point);
					return true;
				}
			}
			delta = new Float2();
			return false;
		}

		public Float2[] TryCombineSnappings(SnappedPoint first, SnappedPoint other, float distance, float epsilon)
		{
			// deal with first 
			var angleDelta = (first.Point.Subtract(_center)).GetAngle(other.Point.Subtract(_center));
			var transformedFirst = first.Primitive.Transform(t => t.RotateAround(_center, angleDelta));
			var neighbourhood = new Neighbourhood(other.Point, distance);

			var intersections = Intersection.Find(other.Primitive, transformedFirst, neighbourhood).ToArray();
			var deltas = new List<Float2>(intersections.Length);
			foreach (var iPoint in intersections)
			{
				// not inside neighbourhood
				if (!neighbourhood.Contains(iPoint))
				{
					continue;
				}
				var transformedDelta = iPoint.Subtract(other.Point);
				transformedDelta = TransformDelta(other.Point, transformedDelta);

				// radius changed -> dont be snapped
				var startToCenterDist = first.Point.DistanceTo(_center);
				// Only crossings whose distance from the center matches the first point's
				// distance, within epsilon, are kept.
				if (!MathHelper.EpsilonEquals(iPoint.DistanceTo(_center), startToCenterDist, epsilon))
				{
					continue;
				}

				deltas.Add(transformedDelta);
			}
			return deltas.ToArray();
		}

		public Float2 TransformDelta(Float2 point, Float2 delta)
		{
			// The mouse position is rotated by the negated angle between the point's offsets
			// before and after the delta; the returned value is the mouse's displacement, not the
			// point's.
			var otherAngleDelta = (point.Subtract(_center)).GetAngle((point + delta).Subtract(_center));
			return _mousePosition.RotateAround(_center, -otherAngleDelta).Subtract(_mousePosition);
		}
	}
}
