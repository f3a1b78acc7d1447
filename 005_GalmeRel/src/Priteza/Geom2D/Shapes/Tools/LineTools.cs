/*
 * Splits a line into pieces around gaps and picks nearest lines and points by distance.
 * GetLinesFromLine walks from the main line's first end, and each step takes the point pair
 * nearest the current point and adds a segment up to the nearer end. It then jumps to that pair's
 * other end and repeats until the pairs run out. The walk passes its final point back through the
 * static m_lastMainPoint, so that field must be read before it is reset.
 */
namespace Priteza.Geom2D.Shapes.Tools {
	using Alpha;
	using System.Collections.Generic;
	using System.Linq;

	public static class LineTools {
		#region Fields

		/// <summary>
		/// Set by CreateLinesRecursively and read once by GetLinesFromLine, then reset to NaN.
		/// </summary>
		private static Point2D m_lastMainPoint;

		#endregion

		#region Public methods

		/// <summary>
		/// Needs a non-empty collection because it seeds from lines[0].
		/// </summary>
		public static Line2D GetNearestLine(Line2D mainLine, Line2DCollection lines) {
			var nearestLine = lines[0];
			var minDistanceP1 = double.MaxValue;
			var minDistanceP2 = double.MaxValue;
			var mainP1 = mainLine.GetP1();
			var mainP2 = mainLine.GetP2();
			foreach (var line in lines) {
				var distance1 = mainP1.Distance(GetNearestPoint(mainP1, new List<Point2D> {line.GetP1(), line.GetP2()}));
				var distance2 = mainP2.Distance(GetNearestPoint(mainP2, new List<Point2D> {line.GetP1(), line.GetP2()}));
				// A line wins only when both end distances are no worse, and a later line wins
				// ties.
				if (distance1 <= minDistanceP1 && distance2 <= minDistanceP2) {
					nearestLine = line;
					minDistanceP1 = distance1;
					minDistanceP2 = distance2;
				}
			}

			return nearestLine;
		}

		public static Point2D GetNearestPoint(Point2D mainPoint, List<Point2D> points) {
			// Null or empty input yields NaN rather than an exception.
			if (points == null || !points.Any()) {
				return Point2D.NaN;
			}

			var nearestPoint = points[0];
			var minDistance = mainPoint.Distance(points[0]);
			foreach (var point in points) {
				var distance = mainPoint.Distance(point);
				// Strict comparison keeps the first of equally near points.
				if (distance < minDistance) {
					minDistance = distance;
					nearestPoint = point;
				}
			}

			return nearestPoint;
		}

		public static Point2D GetNearestPointToCreateLine(Point2D point, Point2D lineP1, Point2DCollection points) {
			if (point.IsNaN()) {
				throw new System.ArgumentException("point");
			}
			var result = Point2D.NaN;
			var minDistance = double.MaxValue;
			foreach (var p in points) {
				var distance = p.DistanceSqr(point);
				// Only candidates p whose line from lineP1 passes through point count, compared by
				// squared distance.
				if (distance < minDistance && new Line2D(lineP1, p).IsPointBelongToLine(point)) {
					minDistance = distance;
					result = p;
				}
			}

			// If no candidate is collinear, it falls back to the plain nearest point.
			if (result.IsNaN()) {
				return points.GetNearestPointTo(point);
			}

			return result;
		}

		/// <summary>
		/// Removes entries from pointPairs as it goes. With P1 (0,0), P2 (9,0) and pair
		/// ((5,0),(3,0)), it gives (0,0)-(3,0) and (5,0)-(9,0).
		/// </summary>
		public static List<Line2D> GetLinesFromLine(Line2D mainLine, List<Tuple<Point2D, Point2D>> pointPairs) {
			var lines = new List<Line2D>();
			CreateLinesRecursively(mainLine.GetP1(), pointPairs, lines);
			lines.Add(new Line2D(m_lastMainPoint, mainLine.GetP2()));
			m_lastMainPoint = Point2D.NaN;
			return lines;
		}

		#endregion

		#region Private methods

		private static void CreateLinesRecursively(Point2D mainPoint, List<Tuple<Point2D, Point2D>> pointPairs, List<Line2D> lines) {
			if (!pointPairs.Any()) {
				m_lastMainPoint = mainPoint;
				return;
			}
			var nearestPair = GetNearestPointsPair(mainPoint, pointPairs);
			pointPairs.Remove(nearestPair);
			var minDistancePoint = GetNearestPoint(mainPoint, new List<Point2D> {nearestPair.Item1, nearestPair.Item2});
			var anotherPoint = nearestPair.Item1 == minDistancePoint ? nearestPair.Item2 : nearestPair.Item1;
			var line = new Line2D(mainPoint, minDistancePoint);
			// Segments of length 0.1 or less are dropped, but the walk still moves on.
			if (line.Length > 0.1) {
				lines.Add(new Line2D(mainPoint, minDistancePoint));
			}
			
			m_lastMainPoint = anotherPoint;
			CreateLinesRecursively(anotherPoint, pointPairs, lines);
		}

		private static Tuple<Point2D, Point2D> GetNearestPointsPair(Point2D mainPoint, List<Tuple<Point2D, Point2D>> pointPairs) {
			var allPoints = new List<Point2D>();
			foreach (var pair in pointPairs) {
				allPoints.Add(pair.Item1);
				allPoints.Add(pair.Item2);
			}
			var nearestPoint = GetNearestPoint(mainPoint, allPoints);
			// Returns the first pair holding the nearest point.
			return pointPairs.FirstOrDefault(t => t.Item1 == nearestPoint || t.Item2 == nearestPoint);
		}

		#endregion
	}
}
