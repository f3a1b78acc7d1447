using JetBrains.Annotations;

namespace GalmeRel {
	using System;
	using System.Collections.Generic;
	using Shapes2;
	using Measurements;

	public static class LineExtensions {
		/// <summary>
		/// Represents three possible locations of the point: up,
		/// down or on the line.
		/// </summary>
		public enum LineSide {
			/// <summary>Indicates the point is below the line</summary>
			Up,

			/// <summary>Indicates the point is above the line</summary>
			Down,

			/// <summary>Indicates the point is on the line</summary>
			OnTheLine
		}

		#region Methods

		[Pure]
		public static float DistanceTo([NotNull] this LineN<Float2> line, Float2 point) {
			var closestPoint = line.GetNearestPoint(point);
			var distance = closestPoint.DistanceTo(point);
			return distance;
		}

		/// <summary>
		/// Writes the line as a*x + b*y + c = 0, scaled so that b or a is -1; the first branch is
		/// for lines that are almost horizontal.
		/// </summary>
		public static void GetABCForm([NotNull] this LineN<Float2> line, out float a, out float b, out float c) {
			var direction = line.Direction;
			// A horizontal unit direction has X of plus or minus one, so this division cannot be
			// by zero.
			if (Math.Abs(direction.Y) < 1e-9) {
				a = line.Direction.Y / line.Direction.X;
				b = -1;
				c = a * line.Start.X - line.Start.Y;
			} else {
				var atan = line.Direction.X / line.Direction.Y;
				a = -1;
				b = atan;
				c = atan * line.Start.Y - line.Start.X;
			}
		}

		/// <summary>
		/// Calculates an intercept of the giving line
		/// </summary>
		/// <param name="line"></param>
		[Pure]
		public static Angle GetIntercept([NotNull] this LineN<Float2> line) {
			// Gives the polar angle of the direction, meaning how the line is tilted.
			var point = line.Direction;
			var theta = point.GetPolarAngle();
			return theta;
		}

		/// <summary>
		/// Calculates a point where the current line intersects the
		/// other one.
		/// </summary>
		/// <param name="_this">Current line</param>
		/// <param name="other">The line intersecting the <paramref name="_this"/> line</param>
		/// <exception cref="UnknownAlgorithmProblemException"></exception>
		[Pure]
		public static Float2 GetIntersection(this LineN<Float2> _this, LineN<Float2> other, float epsilon = 1e-06f) {
			// Parallel lines that are not the same line throw instead of returning a point.
			if (!TryGetIntersection(_this, other, out var x, epsilon))
				throw new UnknownAlgorithmProblemException();
			else return x;
		}

		[Pure]
		public static LineSide GetLineSide([NotNull] this LineN<Float2> line, Float2 point) {
			var p1 = line.Start;
			var p2  = line.SecondPoint;
			// Cross product of (Start to SecondPoint) and (Start to point); the exact sign test
			// means points off the line only by rounding are not OnTheLine.
			var eval = (point.X - p1.X) * (p2.Y - p1.Y) -
			                    (point.Y - p1.Y) * (p2.X - p1.X);

			if (eval < 0)
				return LineSide.Down;
			else if (eval > 0)
				return LineSide.Up;
			else
				return LineSide.OnTheLine;
		}


		[Pure]
		public static LineSegment GetRectangleIntersection([NotNull] this LineN<Float2> line, BoundingBoxN<Float2> rectangle, float epsilon) {
			// Axis-aligned lines are handled first, since only they can lie along the rectangle
			// edges after the checks below.
			if (IsVertical(line, epsilon)) {
				if (line.Start.X >= rectangle.Minimum.X && line.Start.X <= rectangle.Maximum.X)
					return new LineSegment(new Float2(line.Start.X, rectangle.Minimum.Y),
						new Float2(line.Start.X, rectangle.Maximum.Y));
				return null; // There are no intersections
			} else if (IsHorizontal(line, epsilon)) {
				if (line.Start.Y >= rectangle.Minimum.Y && line.Start.Y <= rectangle.Maximum.Y)
					return new LineSegment(new Float2(rectangle.Minimum.X, line.Start.Y),
						new Float2(rectangle.Maximum.X, line.Start.Y));
				return null; // There are no intersections
			}

			// Creating lines, forming rectangle borders

			var l1 = LineN.FromPoints(rectangle.Minimum, new Float2(rectangle.Minimum.X, rectangle.Maximum.Y));
			var l2 = LineN.FromPoints(rectangle.Maximum, new Float2(rectangle.Maximum.X, rectangle.Minimum.Y));
			var l3 = LineN.FromPoints(rectangle.Minimum, new Float2(rectangle.Maximum.X, rectangle.Minimum.Y));
			var l4 = LineN.FromPoints(rectangle.Maximum, new Float2(rectangle.Minimum.X, rectangle.Maximum.Y));


			// Segments is same as lines

			if (l1.IsSameAs2(line, epsilon))
				return new LineSegment(rectangle.Minimum, new Float2(rectangle.Maximum.X, rectangle.Minimum.Y));
			if (l2.IsSameAs2(line, epsilon))
				return new LineSegment(new Float2(rectangle.Minimum.X, rectangle.Maximum.Y), rectangle.Maximum);
			if (l3.IsSameAs2(line, epsilon))
				return new LineSegment(rectangle.Minimum, new Float2(rectangle.Minimum.X, rectangle.Maximum.Y));
			if (l4.IsSameAs2(line, epsilon))
				return new LineSegment(rectangle.Maximum, new Float2(rectangle.Maximum.X, rectangle.Minimum.Y));


			// At most four hits; a line through a corner meets two sides at the same point, which
			// is why duplicates are skipped below.
			var collector = new List<Float2>(4);

			if (l1.TryGetIntersection(line, out var x, epsilon))
				collector.Add(x);
			if (l2.TryGetIntersection(line, out x, epsilon))
				collector.Add(x);
			if (l3.TryGetIntersection(line, out x, epsilon))
				collector.Add(x);
			if (l4.TryGetIntersection(line, out x, epsilon))
				collector.Add(x);

			var collectedPoints = new List<Float2>();

			foreach (var point in collector) {
				// Keeps only hits inside the rectangle, because each side was treated as an
				// infinite line.
				if (rectangle.Contains(point))
					collectedPoints.Add(point.X, point.Y);
			}

			var points = collectedPoints.ToArray();

			if (points.Length < 2) return null;

			if (points.Length == 2)
				return new LineSegment(points[0], points[1]);

			// With more than two points, pairs the first point with the first one that differs by
			// more than epsilon.
			var first = points[0];
			for (var i = 1; i < points.Length; i++) {
				var second = points[i];
				if (!first.EpsilonEquals(second, epsilon))
					return new LineSegment(first, second);
			}

			// Every point is equal here, which is only accepted when the rectangle has shrunk to a
			// point.
			if (MathHelper.EpsilonEquals(rectangle.GetMaxExtent(), 0f, epsilon)) {
				// Line == rectangle => segment is same as line
				return new LineSegment(first, first);
			}

			throw new UnknownAlgorithmProblemException();
		}

		[Pure]
		public static bool IsVertical([NotNull] this LineN<Float2> line, float epsilon) {
			// True when the unit direction is about (0, ±1), so both up and down count.
			return line.Direction.Abs().EpsilonEquals(0, 1, epsilon);
		}

		[Pure]
		public static bool IsHorizontal([NotNull] this LineN<Float2> line, float epsilon) {
			return line.Direction.Abs().EpsilonEquals(1, 0, epsilon);
		}

		/// <summary>
		/// Calculates a slope for the given line in cartesian system
		/// </summary>
		/// <param name="line"></param>
		[Pure]
		public static float GetSlope([NotNull] this LineN<Float2> line) {
			// Rise over run between the two stored points; a vertical line divides by zero and
			// gives infinity or NaN.
			return (line.SecondPoint.Y - line.Start.Y) / (line.SecondPoint.X - line.Start.X);
		}

		/// <summary>
		/// Calculates a Y coordinate where the line touches OY axis
		/// </summary>
		/// <param name="line"></param>
		[Pure]
		public static float GetYIntercept([NotNull] this LineN<Float2> line) {
			var spointX = line.SecondPoint.X;
			var spointY = line.SecondPoint.Y;
			var p = GetSlope(line);
			// Worked example: slope 2 through (1, 3) gives 3 - 2 = 1.
			return spointY - p * spointX;
		}

		[Pure]
		public static bool IntersectsRectangle([NotNull] this LineN<Float2> line, BoundingBoxN<Float2> rectangle, float epsilon) {
			return line.GetRectangleIntersection(rectangle, epsilon) != null;
		}

		/// <summary>
		/// Returns true if two lines are parallel
		/// </summary>
		/// <param name="line"></param>
		/// <param name="other"></param>
		/// <param name="epsilon"></param>
		[Pure]
		public static bool IsParallelTo2(this LineN<Float2> line, LineN<Float2> other, float epsilon = 1e-06f) {
			line.GetABCForm(out var a1, out var b1, out _);
			other.GetABCForm(out var a2, out var b2, out _);

			return IsParallelTo2(a1, b1, a2, b2, epsilon);
		}

		[Pure]
		public static bool IsParallelTo2(float a1, float b1, float a2, float b2, float epsilon = 1e-06f)
			=> Math.Abs(a1 * b2 - a2 * b1) <= epsilon;

		[Pure]
		public static bool IsSameAs2(this LineN<Float2> line, LineN<Float2> other, float epsilon) {
			line.GetABCForm(out var a1, out var b1, out var c1);
			other.GetABCForm(out var a2, out var b2, out var c2);

			if (!(Math.Abs(a1 * b2 - a2 * b1) <= epsilon))
				return false;
			
			// All three 2x2 minors of the coefficient rows near zero means the two lines are the
			// same line.
			return Math.Abs(a1 * b2 - a2 * b1) <= epsilon 
			       && Math.Abs(a1 * c2 - a2 * c1) <= epsilon 
			       && Math.Abs(b1 * c2 - b2 * c1) <= epsilon;
		}


		/// <summary>Calculates a point where two given lines intersect each other.</summary>
		/// <param name="_this">A given line</param>
		/// <param name="other">A line intersecting the given line</param>
		/// <param name="intersection">OUT. vector2 where lines intercept; nullable</param>
		/// <param name="epsilon">X epsilon in checking whether the lines are pallalel</param>
		public static bool TryGetIntersection(this LineN<Float2> _this, LineN<Float2> other, out Float2 intersection,
			float epsilon = 1e-06f) {
			_this.GetABCForm(out var a1, out var b1, out var c1);
			other.GetABCForm(out var a2, out var b2, out var c2);

			var f = IsParallelTo2(a1, b1, a2, b2, epsilon);

			if (f) {
				// Parallel lines intersect only when they are the same line; then other.Start is
				// given as the representative point.
				if (GetLineSide(_this, other.Start) == LineSide.OnTheLine
				    && GetLineSide(_this, other.SecondPoint) == LineSide.OnTheLine) {
					intersection = other.Start;
					return true;
				} else {
					intersection = new Float2();
					return false;
				}
			}

			// Cramer's rule on a*x + b*y = c, the form GetABCForm gives.
			var x = (b2 * -c1 - b1 * -c2) / (a2 * b1 - a1 * b2);
			var y = (a1 * c2 - c1 * a2) / (a1 * b2 - b1 * a2);
			if (float.IsNaN(x) || float.IsNaN(y) || float.IsInfinity(x) || float.IsInfinity(y))
				throw new UnknownAlgorithmProblemException();
			intersection = new Float2(x, y);

			return true;
		}

		/// <summary>
		/// Parallel shifts the given line by the given vector
		/// </summary>
		/// <param name="line">The line to translate</param>
		/// <param name="by">
		/// Direction and length of translation. Exact direction does not matter -- it is normalized to be the
		/// direction perpendicular to the line.
		/// </param>
		[Pure]
		public static LineN<Float2> Shift(this LineN<Float2> line, float by) {
			// Shifts the line sideways by the direction turned a quarter turn, times by; a
			// negative by shifts to the other side.
			var perpDir = (line.Direction.CcwOrt()) * by;
			return line.Shift(perpDir);
		}

		#endregion
	}

	public static class LineN {
		public const float ParallelLinesTestEpsilon = 1e-06f;

		#region Methods

		/// <summary>
		/// Makes the line going through a point and _tilted_ by an angle
		/// </summary>
		/// <param name="angle">The angle between line and X axis, drawn clockwise</param>
		/// <param name="point">The point on the line: _the_ point</param>
		public static LineN<Float2> FromAngleAndPoint(Angle angle, Float2 point) {
			var direction = Float2.FromPolarCoordinates(angle, 1);
			var eps = Angle.FromRadians(LineN.ParallelLinesTestEpsilon);
			// Exact axis directions replace the polar result near these angles, so those lines
			// test as exactly vertical or horizontal.
			if (angle.EpsilonEquals(Angle.PI / 2, eps))
				direction = new Float2(0, 1);
			if (angle.EpsilonEquals(-Angle.PI / 2, eps))
				direction = new Float2(0, -1);
			if (angle.EpsilonEquals(-Angle.PI, eps))
				direction = new Float2(1, 0);
			if (angle.EpsilonEquals(Angle.PI, eps))
				direction = new Float2(-1, 0);

			var start = point;
			return new LineN<Float2>(start, direction);
		}

		/// <summary>
		/// Makes a line from points.
		/// </summary>
		/// <remarks>
		/// Users are responsible for the given points to differ from each other or this method is to throw an error.
		/// /// </remarks>
		[NotNull]
		public static LineN<T> FromPoints<T>(T point1, T point2)
			where T : IVector<T>, IEpsilonEquatable<T, float> {
			// Direction is point2 minus point1; points that are equal make the constructor throw.
			return new LineN<T>(point1, point2.Subtract(point1));
		}

		/// <summary>
		/// Tries to make a line from points. This method checks whether the given points differ from each other.
		/// </summary>
		/// <param name="item1"></param>
		/// <param name="item2"></param>
		/// <param name="line">OUT. A non-null value if the method returned true. A null value otherwise</param>
		public static bool TryMakeFromPoints<T>(T item1, T item2, out LineN<T> line, float epsilon = 1e-06f)
			where T : IVector<T>, IEpsilonEquatable<T, float> {
			line = null;

			if (item1.EpsilonEquals(item2, epsilon))
				return false;

			line = FromPoints(item1, item2);
			return true;
		}

		#endregion
	}

	/// <summary>
	/// Represents an infinite, Cartesian space straight line
	/// </summary>
	public class LineN<T>
		where T : IVector<T>, IEpsilonEquatable<T, float> {
		/// <summary>
		/// Direction of a line. Normalized.
		/// </summary>
		public readonly T Direction;

		/// <summary>Second point on the line</summary>
		public readonly T SecondPoint;

		/// <summary>Initial point of the line</summary>
		public readonly T Start;

		/// <summary>
		/// Constructs the line by the start point and direction
		/// </summary>
		/// <param name="start">The first point on the line</param>
		/// <param name="direction">The direction of the line; it is normalized.</param>
		public LineN(T start, T direction) {
			Start = start;
			// Directions shorter than 1e-5 are rejected before they are normalized.
			if (MathHelper.EpsilonEquals(direction.Length(), 0, 1e-05f))
				throw new UnknownAlgorithmProblemException();
			Direction = direction.Normalize();
			// SecondPoint lies one unit along Direction from Start.
			SecondPoint = Start.Add(Direction);
		}

		#region Methods

		/// <summary>Calculates a point lying on the line under given t</summary>
		/// <param name="t">A proportional value describing the line.</param>
		[Pure]
		public T CalculatePoint(float t) => Start.Add(Direction.Scale(t));

		[Pure]
		public T GetNearestPoint(T point) {
			var p = Start;
			var dir = Direction;

			var v = p.Subtract(point);
			// Takes away the part of Start minus point that runs along the line, leaving the
			// perpendicular step from point to the line.
			var d = v.Subtract(dir.Scale(VectorExtensions.Dot(v, dir)));
			return point.Add(d);
		}

		[Pure]
		public bool IsNormalized(float epsilon) {
			// Here "normalized" means only that the first coordinate of Start is zero.
			return MathHelper.EpsilonEquals(Start[0], 0f, epsilon);
		}

		[Pure]
		public bool IsParallelTo(LineN<T> other, float epsilon = 1e-06f) {
			// Opposite directions also count as parallel.
			return Direction.EpsilonEquals(other.Direction, epsilon) ||
			       Direction.EpsilonEquals(other.Direction.Scale(-1f), epsilon);
		}

		/// <summary>
		/// Makes the line normalized
		/// </summary>
		/// <param name="epsilon">Epsilon to treat certain values are not normalized</param>
		[Pure]
		public LineN<T> Normalize(float epsilon = 0f) {
			if (IsNormalized(epsilon))
				return this;

			var normalizedStart = new float[Start.Dimensions];
			// Slides Start along the line until its first coordinate is zero; a zero Direction[0]
			// divides by zero.
			for (var i = 1; i < Start.Dimensions; ++i)
				normalizedStart[i] = Start[i] - Start[0] * Direction[i] / Direction[0];

			return new LineN<T>(Start.Make(normalizedStart), Direction);
		}

		/// <summary>
		/// Parallel shifts the given line by the given vector
		/// </summary>
		/// <param name="by">
		/// New start position. Direction and length of translation. Exact direction does not matter -- it is normalized
		/// to be the direction perpendicular to the line.
		/// </param>
		[Pure]
		public LineN<T> Shift(T by) => new LineN<T>(Start.Add(by), Direction);

		/// <summary>
		/// Finds the value for the given point.
		/// </summary>
		[Pure]
		public float TForPoint(T point, float epsilon = 1e-5f) {
			// Firstly, get the nearest point
			point = GetNearestPoint(point);

			// Then minus starting point...
			var diff = point.Subtract(Start);

			// Falls back to the second axis when the direction has almost no first component.
			if (MathHelper.EpsilonEquals(Direction[0], 0f, epsilon))
				return diff[1] / Direction[1];
			else
				return diff[0] / Direction[0];
		}

		#endregion
	}
}
