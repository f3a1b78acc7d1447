/*
 * Extension helpers for generic vectors and 2D polygons: distances, dot products, interpolation,
 * componentwise comparisons, filtering of near-duplicate points and nearest-segment searches. The
 * generic helpers reach components only through Dimensions and the indexer. The polygon searches
 * scan segments built by PolygonTools.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.Eventing.Reader;
using System.Diagnostics.Tracing;
using System.Linq;
using Alpha;
using JetBrains.Annotations;

namespace GalmeRel.Shapes2
{
	public static class VectorExtensions
	{
		[Pure]
		public static T DirectionTo<T>(this T from, T to) where T : IVector<T>
		{
			return to.Subtract(from).Normalize();
		}

		[Pure]
		public static float DistanceTo<T>(this T vector, T other) where T : IVector<T>
		{
			return vector.Subtract(other).Length();
		}

		[Pure]
		public static float DistanceToSquared<T>(this T vector, T other) where T : IVector<T>
		{
			return vector.Subtract(other).LengthSquared();
		}

		[Pure]
		public static float Dot<T>(this T vector, T other) where T : IVector<T>
		{
			var result = 0f;
			// Loops over this vector's Dimensions, so other must have at least as many components.
			for (var i = 0; i < vector.Dimensions; i++)
				result += vector[i] * other[i];
			return result;
		}

		public static IEnumerable<TItem> EliminateClose<TItem, TVector>(this IEnumerable<TItem> items, Func<TItem, TVector> selector, float epsilon) where TVector : IEpsilonEquatable<TVector, float>
		{
			var used = new List<TVector>();
			var itemsSelected = new List<TItem>();
			// Keeps the first item of each group of close points, in input order. Every item is
			// compared with all kept points, so cost grows with the square of the count, and the
			// result is built eagerly.
			foreach (var item in items)
			{
				var point = selector(item);
				if (used.Any(t => point.EpsilonEquals(t, epsilon)))
					continue;

				itemsSelected.Add(item);
				used.Add(point);
			}

			return itemsSelected;
		}

		public static IEnumerable<TItem> EliminateNonCloseToFirst<TItem, TVector>(this IEnumerable<TItem> items, Func<TItem, TVector> selector, float epsilon) where TVector : IEpsilonEquatable<TVector, float>
		{
			var returnedItems = new List<TItem>();
			var first = default(TVector);
			// The first item is always kept and fixes the reference point; each later item is kept
			// only if its point lies within epsilon of that first one.
			items.ForFirstAndOthers(item =>
			{
				first = selector(item);
				returnedItems.Add(item);
			}, item =>
			{
				if (first.EpsilonEquals(selector(item), epsilon))
					returnedItems.Add(item);
			});
			return returnedItems;
		}

		public static IEnumerable<float> EnumerateComponents<T>(this IVector<T> vector) where T : IVector<T>
		{
			for (var i = 0; i < vector.Dimensions; i++)
				yield return vector[i];
		}

		public static bool GreaterEqualByAllComponents<T>(this T vector, T other) where T : IVector<T>
		{
			// With zero dimensions the loop never runs and the result is true;
			// LessEqualByAllComponents behaves the same way.
			for (var i = 0; i < vector.Dimensions; i++)
			{
				if (vector[i] < other[i])
					return false;
			}

			return true;
		}

		[Pure]
		public static Float2 Inverse(this Float2 vector)
		{
			return 1/vector;
		}

		public static T Lerp<T>(this T vector, T other, float t) where T : IVector<T>
		{
			// Computes vector + (other - vector) × t. For example, from (0,0) to (10,0) with t =
			// 0.25 this gives (2.5,0); t outside 0..1 extrapolates.
			return vector.Add(other.Subtract(vector).Scale(t));
		}

		public static bool LessEqualByAllComponents<T>(this T vector, T other) where T : IVector<T>
		{
			for (var i = 0; i < vector.Dimensions; i++)
			{
				if (vector[i] > other[i])
					return false;
			}

			return true;
		}

		[Pure]
		public static bool PointInSameHalfSpace<T>(this T vector, T other) where T : IVector<T>
		{
			// Acos expects a dot product in -1..1, as unit vectors give. The method returns false
			// for angles below a right angle and true otherwise, including when Acos returns NaN.
			var angle = Math.Acos(Dot(vector, other));
			if (angle < Math.PI / 2)
				return false;

			return true;
		}

		[Pure]
		public static Float2[] RotateAround(this Float2[] items, Float2 point, float alpha)
		{
			var result = new Float2[items.Length];
			for (var i = 0; i < items.Length; i++)
			{
				var vertex = items[i];
				result[i] = vertex.RotateAround(point, alpha);
			}

			return result;
		}

		[Pure]
		public static Float2 GetNearestPoint(this Float2[] polygon, Float2 point)
		{
			LineSegment s;
			Float2 p;

			GetNearestPointAndSegment(polygon, point, out s, out p);

			return p;
		}

		[Pure]
		public static LineSegment GetNearestSegment(this Float2[] polygon, Float2 point)
		{
			LineSegment s;
			Float2 p;

			GetNearestPointAndSegment(polygon, point, out s, out p);

			return s;
		}

		[Pure]
		public static LineSegment GetNearestSegmentBySegmentCenter(this Float2[] polygon, Float2 point)
		{
			var segments = PolygonTools.GetSegments(polygon, true);
			var segment = new LineSegment(new Float2(), new Float2());
			var minDistance = float.PositiveInfinity;

			// Distance is measured to each segment's centre point, not to its nearest point; with
			// no segments, the zero-length segment built above is returned.
			foreach (var point2Line in segments)
			{
				var distance = point.DistanceTo(point2Line.GetSegmentCenterPoint());

				if (distance < minDistance)
				{
					minDistance = distance;
					segment = point2Line;
				}
			}

			return segment;
		}

		private static void GetNearestPointAndSegment(this Float2[] polygon, Float2 point, out LineSegment nearestSegment, out Float2 nearestPoint)
		{
			var segments = PolygonTools.GetSegments(polygon, true);
			var minDistance = float.PositiveInfinity;
			var nearestToPoint = new Float2();
			LineSegment nearestSeg = null;

			foreach (var point2Line in segments)
			{
				var inLine = point2Line.GetNearestPointOnLineSegment(point);
				var distance = point.DistanceTo(inLine);

				// The strict comparison keeps the first segment on ties. With no segments, the
				// outputs stay null and a default Float2.
				if (distance < minDistance)
				{
					nearestToPoint = inLine;
					minDistance = distance;
					nearestSeg = point2Line;
				}
			}

			nearestPoint = nearestToPoint;
			nearestSegment = nearestSeg;
		}
	}
}
