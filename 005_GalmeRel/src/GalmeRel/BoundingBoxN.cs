/*
 * Axis-aligned boxes over any IVector<T> type. Static factories build a box from a corner and
 * size, a center and size, or a set of points, and methods then query size, extents, containment
 * and overlap, or grow and combine boxes. Every factory, and every method that returns a new box,
 * goes through the constructor, which passes the two corners through SortComponents and stores its
 * Min and Max. Overlap queries work one axis at a time through private helpers that compare two 1D
 * intervals.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using JetBrains.Annotations;
using GalmeRel.Shapes2;

namespace GalmeRel
{
	public static class BoundingBoxN
	{
		[Pure]
		public static BoundingBoxN<T> FromStartAndDimensions<T>(T minimum, T dimensions)
					where T: IVector<T>
		{
			// The far corner is minimum plus dimensions. For example, start (1,2) with dimensions
			// (3,4) gives maximum (4,6).
			return new BoundingBoxN<T>(minimum, minimum.Add(dimensions));
		}

		[Pure]
		public static BoundingBoxN<Float2> FromStartAndDimensions(float x, float y, float w, float h)
		{
			return new BoundingBoxN<Float2>(new Float2(x, y), new Float2(x + w, y + h));
		}

		/// <summary>
		/// Repeats the single value on every axis, so the box has equal side lengths around center.
		/// </summary>
		[Pure]
		public static BoundingBoxN<T> Inflate<T>(T center, float dimensions)
					where T: IVector<T>
		{
			return Inflate(center, center.Make(Enumerable.Repeat(dimensions, center.Dimensions)));
		}

		[Pure]
		public static BoundingBoxN<T> Inflate<T>(T center, T dimensions)
					where T: IVector<T>
		{
			// Half the size goes on each side of the center. For example, center (0,0) with
			// dimensions (4,2) gives min (-2,-1) and max (2,1).
			var halfDimensions = dimensions.Scale(0.5f);
			var min = center.Add(halfDimensions.Scale(-1));
			var max = center.Add(halfDimensions);
			return new BoundingBoxN<T>(min, max);
		}

		/// <summary>
		/// Creates the smallest bounding box that contains all points.
		/// </summary>
		[Pure]
		public static BoundingBoxN<T> FromPoints<T>(IEnumerable<T> points)
					where T: IVector<T> =>
			points.Aggregate(float2 => new BoundingBoxN<T>(float2, float2),
				(rect, float2) => rect.Combine(float2));

		/// <summary>
		/// The first lambda turns a point into a zero-size box, and the second grows the running
		/// box by each later point through Combine.
		/// </summary>
		[Pure]
		public static BoundingBoxN<T> FromPoints<T>(List<T> points)
					where T: IVector<T> =>
			points.Aggregate(float2 => new BoundingBoxN<T>(float2, float2),
				(rect, float2) => rect.Combine(float2));

		[Pure]
		public static BoundingBoxN<T> FromPoints<T>(params T[] points)
					where T: IVector<T> =>
			points.Aggregate(float2 => new BoundingBoxN<T>(float2, float2),
				(rect, float2) => rect.Combine(float2));

		/// <summary>
		/// For Float2 arrays this non-generic overload is chosen over the generic one. It tracks
		/// per-axis extremes in one pass, starting from the infinities. An empty array leaves min
		/// at +infinity and max at -infinity when they reach the constructor.
		/// </summary>
		public static BoundingBoxN<Float2> FromPoints(params Float2[] points)
		{
			var minX = float.PositiveInfinity;
			var minY = float.PositiveInfinity;
			var maxX = float.NegativeInfinity;
			var maxY = float.NegativeInfinity;

			for (var l = 0; l < points.Length; l++)
			{
				if (points[l].X < minX)
				{
					minX = points[l].X;
				}

				if (points[l].X > maxX)
				{
					maxX = points[l].X;
				}

				if (points[l].Y < minY)
				{
					minY = points[l].Y;
				}

				if (points[l].Y > maxY)
				{
					maxY = points[l].Y;
				}
			}

			return new BoundingBoxN<Float2>(new Float2(minX, minY), new Float2(maxX, maxY));
		}
	}

	public struct BoundingBoxN<T>
		where T: IVector<T>
	{
		///<summary>
		/// The maximum <see cref="IVector{T}"/> of
		/// this box.
		/// </summary>
		public readonly T Maximum;

		/// <summary>
		/// The minimum <see cref="IVector{T}"/> of
		/// this box.
		/// </summary>
		public readonly T Minimum;

		public BoundingBoxN(T minimum, T maximum)
		{
			var sortedVectors = minimum.SortComponents(maximum);
			Minimum = sortedVectors.Min;
			Maximum = sortedVectors.Max;
		}

		/// <summary>
		/// The largest values of the minimum and maximum <see cref="IVector{T}"/> are greater than
		/// the smallest values of the minimum and maximum <see cref="IVector{T}"/>.
		/// </summary>
		public bool IsNormalized
		{
			get
			{
				// Pairs each minimum component with the maximum component on the same axis.
				var minMax = Minimum.EnumerateComponents().Zip2(Maximum.EnumerateComponents(),
					(min, max) => new {min, max});
				// Reports false as soon as any axis has min > max.
				return !minMax.Any(t => t.min > t.max);
			}
		}

		/// <summary>
		/// The size of the box.
		/// </summary>
		[Pure]
		public float Size()
		{
			// Multiplies the side lengths together, giving area in 2D and volume in 3D. For
			// example, sides (2,3,4) give 24, and any zero side gives 0.
			var dimensions = Maximum.Subtract(Minimum);
			return dimensions.EnumerateComponents().Aggregate(1.0f, (f, f1) => f * f1);
		}

		[Pure]
		public T GetDimensions()
		{
			return Maximum.Subtract(Minimum);
		}

		[Pure]
		public BoundingBoxN<T> Clone()
		{
			return new BoundingBoxN<T>(Minimum, Maximum);
		}

		[Pure]
		public BoundingBoxN<T> Combine(BoundingBoxN<T> other)
		{
			// Takes the smaller minimum and the larger maximum on each axis, which yields the box
			// enclosing both.
			var sortedVectorsMinimum = Minimum.SortComponents(other.Minimum);
			var sortedVectorsMaximum = Maximum.SortComponents(other.Maximum);
			return new BoundingBoxN<T>(sortedVectorsMinimum.Min, sortedVectorsMaximum.Max);
		}

		[Pure]
		public BoundingBoxN<T> Combine(T other)
		{
			// The point is tested against both corners, since it may extend either one. A point
			// already inside leaves the box unchanged.
			var sortedVectorsMinimum = Minimum.SortComponents(other);
			var sortedVectorsMaximum = Maximum.SortComponents(other);
			return new BoundingBoxN<T>(sortedVectorsMinimum.Min, sortedVectorsMaximum.Max);
		}

		[Pure]
		public bool IsSubBoxOf(BoundingBoxN<T> other)
		{
			var dimension = Minimum.Dimensions;
			for (var i = 0; i < dimension; i++)
			{
				// Bounds are inclusive, so equal boxes count as sub-boxes of each other.
				if (Minimum[i] < other.Minimum[i] || Maximum[i] >
					other.Maximum[i])
				{
					return false;
				}
			}

			return true;
		}

		[Pure]
		public float GetMaxExtent()
		{
			return (Maximum.Subtract(Minimum)).EnumerateComponents().Max();
		}

		[Pure]
		public float GetMinExtent()
		{
			return (Maximum.Subtract(Minimum)).EnumerateComponents().Min();
		}

		[Pure]
		public T GetCenter()
		{
			// Halfway between the corners.
			return Minimum.Lerp(Maximum, 0.5f);
		}

		private static bool Overlap(float min1, float max1, float min2, float max2, float epsilon)
		{
			// Checks whether the interval that starts first reaches the other's start, allowing a
			// gap of up to epsilon. For example, [0,1] and [1.05,2] with epsilon 0.1 give 1 - 1.05
			// = -0.05 >= -0.1, which counts as overlapping.
			if (min1 < min2)
			{
				return max1 - min2 >= -epsilon;
			}

			return max2 - min1 >= -epsilon;
		}

		private static Range<float> GetOverlap(float min1, float max1, float min2, float max2)
		{
			// Runs from the later start to the end of the interval that starts first.
			if (min1 < min2)
			{
				return new Range<float>(min2, max1);
			}

			return new Range<float>(min1, max2);
		}

		private static float GetOverlapLength(float min1, float max1, float min2, float max2)
		{
			// Touching intervals count here, but yield length 0. Taking the smaller maximum
			// handles containment: [0,10] and [2,3] give 3 - 2 = 1.
			if (Overlap(min1, max1, min2, max2, 0f))
			{
				if (min1 < min2)
				{
					return Math.Min(max1, max2) - min2;
				}

				return Math.Min(max1, max2) - min1;
			}

			return 0f;
		}

		[Pure]
		public bool Intersects(BoundingBoxN<T> box, float epsilon)
		{
			// Boxes intersect only if their intervals overlap on every axis; one separated axis is
			// enough to return false.
			for (var i = 0; i < Minimum.Dimensions; i++)
			{
				if (!Overlap(Minimum[i], Maximum[i], box.Minimum[i], box.Maximum[i], epsilon))
				{
					return false;
				}
			}

			return true;
		}

		[Pure]
		public T CalculateIntersectionAvoidDirection(BoundingBoxN<T> staticBox)
		{
			// Finds the overlapping axis with the smallest overlap and returns a vector that is
			// nonzero only on that axis. If no axis overlaps, the result is all zeros.
			var minOverlapLength = float.PositiveInfinity;
			var overlapDirections = new float[Minimum.Dimensions];

			var minOverlapDimension = 0;
			for (var i = 0; i < Minimum.Dimensions; i++)
			{
				if (!Overlap(Minimum[i], Maximum[i], staticBox.Minimum[i], staticBox.Maximum[i], 0f))
				{
					continue;
				}

				var overlap = GetOverlap(Minimum[i], Maximum[i], staticBox.Minimum[i], staticBox.Maximum[i]);
				if (Minimum[i] < staticBox.Minimum[i])
				{
					// When this box starts first, the range is swapped so the result is negative.
					// For example, this [0,2] against static [1,3] gives -1, while this [1,3]
					// against [0,2] gives +1.
					overlap = new Range<float>(overlap.Max, overlap.Min);
				}

				var overlapLength = Math.Abs(overlap.Max - overlap.Min);
				if (overlapLength < minOverlapLength)
				{
					minOverlapLength = overlapLength;
					// Clears the previous best axis before switching, so only one component stays
					// set.
					overlapDirections[minOverlapDimension] = 0f;
					minOverlapDimension = i;
					overlapDirections[i] = overlap.Max - overlap.Min;
				}
			}

			return Minimum.Make(overlapDirections);
		}

		[Pure]
		public float GetIntersectionSize(BoundingBoxN<T> box)
		{
			var size = 1f;
			for (var i = 0; i < Minimum.Dimensions; i++)
			{
				// Any disjoint axis contributes 0, making the whole product 0.
				size *= GetOverlapLength(Minimum[i], Maximum[i], box.Minimum[i], box.Maximum[i]);
			}

			return size;
		}

		[Pure]
		public float GetIntersectionMaxExtent(BoundingBoxN<T> box)
		{
			// Starting at 0 means disjoint boxes return 0.
			var max = 0f;
			for (var i = 0; i < Minimum.Dimensions; i++)
			{
				var length = GetOverlapLength(Minimum[i], Maximum[i], box.Minimum[i], box.Maximum[i]);
				if (length > max)
				{
					max = length;
				}
			}

			return max;
		}

		[Pure]
		public override string ToString()
		{
			return
				$"Minimum: {Minimum}, Maximum: {Maximum}, IsNormalized: {IsNormalized}";
		}

		[Pure]
		public bool Contains(T point)
		{
			for (var i = 0; i < Minimum.Dimensions; i++)
			{
				// Inclusive on both ends, so points on a face are contained.
				if (point[i] < Minimum[i] || point[i] > Maximum[i])
				{
					return false;
				}
			}

			return true;
		}

		[Pure]
		public BoundingBoxN<T> GrowBy(T sizeDelta)
		{
			// Moves each side outward by the delta, so each side length grows by twice the delta.
			// Inflate, by contrast, adds only half of its size on each side.
			return new BoundingBoxN<T>(Minimum.Subtract(sizeDelta), Maximum.Add(sizeDelta));
		}

		[Pure]
		public BoundingBoxN<T> GrowBy(float sizeDelta)
		{
			return GrowBy(Minimum.Make(Enumerable.Repeat(sizeDelta, Minimum.Dimensions)));
		}

		[Pure]
		public BoundingBoxN<T> ShrinkBy(T sizeDelta)
		{
			// A shrink larger than half a side makes the corners cross before they reach the
			// constructor's SortComponents.
			return GrowBy(sizeDelta.Scale(-1));
		}

		[Pure]
		public BoundingBoxN<T> ShrinkBy(float sizeDelta)
		{
			return GrowBy(-sizeDelta);
		}

		public static bool operator ==(BoundingBoxN<T> one, BoundingBoxN<T> two)
		{
			return Equals(one, two);
		}

		public static bool operator !=(BoundingBoxN<T> one, BoundingBoxN<T> two)
		{
			return !Equals(one, two);
		}

		private static bool Equals(BoundingBoxN<T> one, BoundingBoxN<T> two)
		{
			// Compares both corners with Single.Epsilon as the tolerance.
			return one.Minimum.EpsilonEquals(two.Minimum, Single.Epsilon) &&
				one.Maximum.EpsilonEquals(two.Maximum, Single.Epsilon);
		}
	}
}
