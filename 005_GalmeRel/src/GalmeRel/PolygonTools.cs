using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel.Measurements;

namespace GalmeRel
{
	/// <summary>
	/// Polygon helpers on point arrays; the last point joins back to the first.
	/// </summary>
	public static class PolygonTools
	{
		/// <summary>
		/// Even-odd rule: a horizontal ray from the point crosses the outline an odd number of
		/// times when the point is inside. Points exactly on an edge may fall either way.
		/// </summary>
		public static bool ContainsPoint(this Float2[] polygon, Float2 point)
		{
			var inside = false;
			for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
			{
				var a = polygon[i];
				var b = polygon[j];
				if ((a.Y > point.Y) != (b.Y > point.Y) &&
					point.X < (b.X - a.X) * (point.Y - a.Y) / (b.Y - a.Y) + a.X)
				{
					inside = !inside;
				}
			}

			return inside;
		}

		/// <summary>
		/// Inside, or no farther than tolerance from the outline.
		/// </summary>
		public static bool ContainsPoint(this Float2[] polygon, Float2 point, float tolerance)
		{
			if (ContainsPoint(polygon, point))
				return true;

			return GetSegments(polygon).Any(segment => DistanceToSegment(segment.Start, segment.End, point) <= tolerance);
		}

		public static bool ContainsPoint(this Distance2[] polygon, Distance2 point)
		{
			return ContainsPoint(Distance2.ToNativeArray(polygon), point.ToNativeUnits());
		}

		/// <summary>
		/// Centre of the enclosed area; a polygon without area gives the mean of its points.
		/// </summary>
		public static Float2 ComputeCentroid(this Float2[] polygon)
		{
			var signedArea = 0f;
			var x = 0f;
			var y = 0f;
			for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
			{
				var cross = polygon[j].X * polygon[i].Y - polygon[i].X * polygon[j].Y;
				signedArea += cross;
				x += (polygon[j].X + polygon[i].X) * cross;
				y += (polygon[j].Y + polygon[i].Y) * cross;
			}

			if (Math.Abs(signedArea) < 1e-6f)
			{
				var sum = polygon.Aggregate(Float2.Zero, (s, p) => s + p);
				return sum / polygon.Length;
			}

			// signedArea holds twice the area, so the weighted sums are divided by 3 * 2A.
			return new Float2(x, y) / (3f * signedArea);
		}

		/// <summary>
		/// Enclosed area, positive whatever the winding (shoelace formula).
		/// </summary>
		public static float GetArea(this Float2[] polygon)
		{
			return Math.Abs(SignedArea(polygon));
		}

		public static IEnumerable<LineSegment> GetSegments(this Float2[] polygon, bool closed = true)
		{
			for (var i = 0; i + 1 < polygon.Length; i++)
			{
				yield return new LineSegment(polygon[i], polygon[i + 1]);
			}

			if (closed && polygon.Length > 1)
				yield return new LineSegment(polygon[polygon.Length - 1], polygon[0]);
		}

		/// <summary>
		/// The closed outline's edges in order, the last one ending at the first point.
		/// </summary>
		public static CircularLinkedList<Segment> GetSegments(this Distance2[] polygon)
		{
			var segments = new CircularLinkedList<Segment>();
			for (var i = 0; i < polygon.Length; i++)
			{
				segments.Add(new Segment(polygon[i], polygon[(i + 1) % polygon.Length]));
			}

			return segments;
		}

		/// <summary>
		/// Moves every edge offset along its right-hand normal and joins neighbouring edges where
		/// they meet, so the result has as many points as the polygon. For a counter-clockwise
		/// polygon a positive offset grows it and a negative one shrinks it; clockwise turns that
		/// round. Returns null for fewer than three points or when an edge turns straight back.
		/// </summary>
		public static Float2[] ScalePolygon(this Float2[] polygon, float offset)
		{
			if (polygon.Length < 3)
				return null;

			var result = new Float2[polygon.Length];
			for (var i = 0; i < polygon.Length; i++)
			{
				var previous = polygon[(i + polygon.Length - 1) % polygon.Length];
				var current = polygon[i];
				var next = polygon[(i + 1) % polygon.Length];

				var normalIn = (current - previous).CcwOrt().Normalize();
				var normalOut = (next - current).CcwOrt().Normalize();

				// The two offset edges meet at current + offset * m, where m points along the
				// bisector with m·n = 1 for both unit normals n.
				var denominator = 1f + Float2.Dot(normalIn, normalOut);
				if (denominator < 1e-6f || float.IsNaN(denominator))
					return null;

				result[i] = current + (normalIn + normalOut) * (offset / denominator);
			}

			return result;
		}

		private static float SignedArea(Float2[] polygon)
		{
			var area = 0f;
			for (int i = 0, j = polygon.Length - 1; i < polygon.Length; j = i++)
			{
				area += polygon[j].X * polygon[i].Y - polygon[i].X * polygon[j].Y;
			}

			return area / 2f;
		}

		private static float DistanceToSegment(Float2 start, Float2 end, Float2 point)
		{
			var direction = end - start;
			var lengthSquared = direction.LengthSquared();
			var t = lengthSquared > 0f ? Float2.Dot(point - start, direction) / lengthSquared : 0f;
			t = MathHelper.Clamp(t, 0f, 1f);
			return Float2.Distance(point, start + direction * t);
		}
	}
}
