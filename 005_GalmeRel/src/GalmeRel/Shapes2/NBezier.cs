/*
 * Represents a Bézier curve of any order by its control points and evaluates it with de
 * Casteljau's algorithm. DoCasteljau builds the triangle of repeated interpolations.
 * CalculatePoint reads its apex, and Subdivide reads its left edge for the first piece and its
 * right edge for the second. CalculateTangent builds on Subdivide, and static overloads repeat the
 * splitting over plain arrays.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace GalmeRel.Shapes2
{
	public class NBezier<TVector> : IBezier<TVector, NBezier<TVector>> where TVector : IVector<TVector>
	{
		/// <summary>
		/// Passed only to the static length calculation. The instance point, tangent and split
		/// methods ignore it, and split pieces start with 0.
		/// </summary>
		public float Parallel;

		private readonly List<TVector> _points;

		public NBezier(IEnumerable<TVector> points)
		{
			if (points == null)
				throw new ArgumentNullException("points");

			_points = new List<TVector>(points);
			Parallel = 0f;
		}

		public NBezier(params TVector[] points)
		{
			if (points == null)
				throw new ArgumentNullException("points");

			_points = new List<TVector>(points);
			Parallel = 0f;
		}

		public NBezier(float parallel, params TVector[] points)
		{
			if (points == null)
				throw new ArgumentNullException("points");

			Parallel = parallel;
			_points = new List<TVector>(points);
		}

		public NBezier(float parallel, IEnumerable<TVector> points)
		{
			if (points == null)
				throw new ArgumentNullException("points", "Must point to a valid list of T structures.");

			Parallel = parallel;
			_points = new List<TVector>(points);
		}

		/// <summary>
		/// Returns the live list, so edits through it change the curve; GetControlPoints returns a
		/// copy instead.
		/// </summary>
		public IList<TVector> Points
		{
			get { return _points; }
		}

		private int Order
		{
			get { return _points.Count - 1; }
		}

		public static float CalculateLength(IList<TVector> points, float precision)
		{
			return CalculateLength(points, precision, 0f);
		}

		public static float CalculateLength(IList<TVector> points, float precision, float parallel)
		{
			var length = 0f;
			var prev = CalculatePoint(points, 0f, parallel);
			// Samples while t < 1 + precision, so the last sample lands at or just past 1. For
			// example, precision 0.25 gives samples at 0.25, 0.5, 0.75 and 1.0 after the start at
			// 0.
			for (var t = precision; t < 1.0 + precision; t += precision)
			{
				var p = CalculatePoint(points, t, parallel);
				length += p.Subtract(prev).Length();
				prev = p;
			}

			return length;
		}

		public static TVector CalculatePoint(IList<TVector> points, float t)
		{
			return CalculatePoint(points, t, 0f);
		}

		public static TVector CalculatePoint(IList<TVector> points, float t, float parallel)
		{
			return default(TVector);
		}

		public float CalculateLength(float precision)
		{
			return CalculateLength(_points, precision, Parallel);
		}

		public TVector CalculateTangent(float t)
		{
			if (Order == 0)
				throw new InvalidOperationException("Tangent not defined for curve of order 0.");

			// At t = 0 the first split piece collapses to copies of the first control point, so
			// its last two points would coincide. The control polygon's end segments give the
			// tangent instead.
			if (MathHelper.EpsilonEquals(t, 0, 1e-8f))
				return Points[1].Subtract(Points[0]).Normalize();

			if (MathHelper.EpsilonEquals(t, 1, 1e-8f))
				return Points[Order].Subtract(Points[Order - 1]).Normalize();

			// The first piece ends at the curve point for t, and its last two control points lie
			// along the tangent there.
			var subdiv = Subdivide(t, true);
			return subdiv.Points[Order].Subtract(subdiv.Points[Order - 1]).Normalize();
		}

		public TVector CalculatePoint(float t)
		{
			var pyramid = DoCasteljau(_points, t);

			return pyramid[pyramid.Length - 1][0];
		}

		public BoundingBoxN<TVector> GetBounds()
		{
			return BoundingBoxN.FromPoints(_points);
		}

		public Alpha.Tuple<NBezier<TVector>, NBezier<TVector>> Subdivide(float t, float overlap)
		{
			// The pieces share a parameter span of twice the overlap. For example, t = 0.5 with
			// overlap 0.1 splits at 0.6 for the first piece and at 0.4 for the second.
			return new Alpha.Tuple<NBezier<TVector>, NBezier<TVector>>(Subdivide(t + overlap, true), Subdivide(t - overlap, false));
		}

		public int ControlPointsCount
		{
			get { return _points.Count; }
		}

		public TVector[] GetControlPoints()
		{
			return _points.ToArray();
		}

		Alpha.Tuple<IBezier<TVector>,IBezier<TVector>> IBezier<TVector>.Subdivide(float t, float overlap)
		{
			var result = Subdivide(t, overlap);
			return new Alpha.Tuple<IBezier<TVector>, IBezier<TVector>>(result.Item1, result.Item2);
		}

		public static Alpha.Tuple<TVector[], TVector[]> Subdivide(TVector[] bezier, float t, float overlap)
		{
			return new Alpha.Tuple<TVector[], TVector[]>(
								Subdivide(bezier, t + overlap, true),
								Subdivide(bezier, t - overlap, false));
		}

		public static TVector[] Subdivide(TVector[] bezier, float t, bool first)
		{
			var pyramid = DoCasteljau(bezier, t);

			if (bezier.Length == 1)
				return new[] { bezier[0] };

			if (bezier.Length == 2)
			{
				var middle = bezier[0].Lerp(bezier[1], t);
				return first
						? new[] { bezier[0], middle }
						: new[] { middle, bezier[1] };
			}

			var result = new List<TVector>(bezier.Length);
			for (var i = 0; i < bezier.Length; i++)
				result.Add(first
						? pyramid[i][0]
						: pyramid[bezier.Length - 1 - i][i]);

			return result.ToArray();
		}

		private static TVector[][] DoCasteljau(IList<TVector> points, float t)
		{
			var order = points.Count - 1;

			// Level i holds order + 1 - i points, each interpolated at t between neighbours of the
			// level above. For example, 4 control points give levels of 4, 3, 2 and 1 points.
			var pyramid = new TVector[order + 1][];
			pyramid[0] = points.ToArray();

			for (var i = 1; i < order + 1; i++)
			{
				var prevPoints = order + 1 - i;
				pyramid[i] = new TVector[prevPoints];

				var pp = pyramid[i - 1];
				pyramid[i][0] = pp[0].Lerp(pp[1], t);

				for (var j = 1; j < prevPoints; j++)
					pyramid[i][j] = pp[j].Lerp(pp[j + 1], t);
			}
			return pyramid;
		}

		private NBezier<TVector> Subdivide(float t, bool first)
		{
			if (_points.Count == 1)
				return new NBezier<TVector>(_points[0]);

			if (_points.Count == 2)
			{
				var middle = _points[0].Lerp(_points[1], t);
				return first
						? new NBezier<TVector>(_points[0], middle)
						: new NBezier<TVector>(middle, _points[1]);
			}

			var pyramid = DoCasteljau(_points, t);

			var result = new List<TVector>(_points.Count);
			// The first piece takes the first point of each level. The second takes the last point
			// of level n-1-i, running from the split point to the last control point.
			for (var i = 0; i < _points.Count; i++)
				result.Add(first
						? pyramid[i][0]
						: pyramid[_points.Count - 1 - i][i]);
			return new NBezier<TVector>(result);
		}

		public override string ToString()
		{
			return _points.Aggregate(String.Empty, (s, vector) => s + vector);
		}
	}
}
