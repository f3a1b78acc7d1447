/*
 * Constrains snapping to movement parallel to one fixed direction: a point may only shift along a
 * line through it with that direction, and combined snappings are kept only if their shared shift
 * also lies along the constraint line. Deltas pass through unchanged because every point moves by
 * the same vector.
 */
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class AlongLineMovementProvider : ISnapMovementProvider
	{
		private readonly LineN<Float2> _line;

		public AlongLineMovementProvider(Float2 startPoint, Float2 direction)
		{
			_line = new LineN<Float2>(startPoint, direction);
		}

		public bool TrySnapPoint(Float2 point, ISnappingPrimitive snappingPrimitive, float distance, out Float2 delta)
		{
			// Casting a parallel line through the point means any hit moves it only along the
			// allowed direction; a point primitive more than 0.01 off that line yields no hit.
			var lineFromPoint = new LineN<Float2>(point, _line.Direction);
			var intersection = LineIntersector.FindIntersection(lineFromPoint, snappingPrimitive);
			if (intersection.HasValue)
			{
				if (intersection.Value.DistanceTo(point) <= distance)
				{
					delta = intersection.Value.Subtract(point);
					return true;
				}
			}
			delta = new Float2();
			return false;
		}

		public Float2[] TryCombineSnappings(SnappedPoint first, SnappedPoint other, float distance, float epsilon)
		{
			// deal with first 
			var pointsDelta = other.Point.Subtract(first.Point);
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

				// not on allowed line
				if (_line.DistanceTo(_line.Start + transformedDelta) > epsilon)
				{
					continue;
				}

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
