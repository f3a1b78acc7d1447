/*
 * Static helpers that turn shapes into rings of points and back, and work on those rings.
 * ShapeToRings flattens a shape's path into rings and can split self-crossing rings and retrace
 * pairs of crossing rings. It then sorts the rings into nesting levels and attaches each contained
 * ring to its container's InnerRings. GetLargestRing and GetOutterRings build a PointsGraph from
 * segments and trace loops through it, relying on its Visited flags. Other methods measure signed
 * path area, drop near-collinear points, convert rings to paths, and find nearest points on lines,
 * arcs and rings.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;

namespace Priteza.Geom2D.Shapes.Tools {
	/// <summary>
	/// Provides some methods to manipulate Shape and Ring instances.
	/// </summary>
	public class RingTools {
		public const double DEFAULT_EPS = 0.1;

		/// <summary>
		/// Selects the point that is nearest to the source point.
		/// </summary>
		/// <param name="sourcePoint">Point to measure the distance from.</param>
		/// <param name="point1">First candidate point.</param>
		/// <param name="point2">Second candidate point.</param>
		/// <returns>The nearest of the two candidate points.</returns>
		public static Point2D SelectNearestPoint(Point2D sourcePoint, Point2D point1, Point2D point2) {
			// On equal distances point2 is returned; squared distances give the same order as
			// distances.
			return sourcePoint.DistanceSqr(point1) < sourcePoint.DistanceSqr(point2) ? point1 : point2;
		}

		#region Find methods

		/// <summary>
		/// Finds a nearest point of specified line to another specified point. 
		/// </summary>
		/// <param name="line"><see cref="Line2D"/> to test.</param>
		/// <param name="point">Specified point to test.</param>
		/// <returns>Point of the line.</returns>
		public static Point2D FindNearestPoint(Line2D line, Point2D point) {
			Point2D projPt = line.GetProjection(point);

			if (projPt.IsNaN())
				return line.GetP1();
			
			// PtSegDist measures how far the projection lies from the segment itself. A projection
			// within 1.0 of the segment is returned, with a NaN distance counting as 0; otherwise
			// the nearer endpoint is returned, P2 on a tie.
			double d = line.PtSegDist(projPt);

			if (double.IsNaN(d)) {
				d = 0;
			}
			if (d < 1.0)
				return projPt;
			else {
				double d1 = point.DistanceSqr(line.GetP1());
				double d2 = point.DistanceSqr(line.GetP2());

				return d1 <  d2 ? line.GetP1() : line.GetP2() ;
			}
		}

		/// <summary>
		/// Finds a nearest point of specified arc to another specified point
		/// </summary>
		/// <returns>
		/// Point of the arc.
		/// </returns>
		public static Point2D FindNearestPoint(Arc2D arc, Point2D point) {
			// The line from point through the centre meets the circle at its nearest and farthest
			// points from point. The nearer of those that IsPointOnArc accepts is taken, and if
			// neither is on the arc, the nearer arc end is returned.
			Point2D center = arc.Center; // the center of the circle
			var toCenter = new StreightLine2D(point, center); // line: from point to arc center

			Point2D nearestBypoint;
			Point2D p2;

			// find crossing points of the circle and the line
			ShapeTools.CalculateIntersectionPointsArcWithLine(toCenter, arc, out nearestBypoint, out p2);

			// If either crossing point is NaN, NaN is returned without the arc-end fallback.
			if (nearestBypoint.IsNaN() || p2.IsNaN()) {
				return Point2D.NaN;
			}

			// choose the nearest crossing point of the circle
			// check is it on arc
			double d1 = IsPointOnArc(arc, nearestBypoint) ? nearestBypoint.Distance(point) : double.MaxValue;
			double d2 = IsPointOnArc(arc, p2) ? p2.Distance(point) : double.MaxValue;

			Point2D ptOnArc = Point2D.NaN;

			if (d1 < d2)
				ptOnArc = nearestBypoint;
			else {
				// If d2 is still double.MaxValue, p2 is off the arc too and ptOnArc stays NaN; on
				// a tie d1 == d2, p2 is chosen.
				if (Math.Abs(d2 - double.MaxValue) > 1.0e-9)
					ptOnArc = p2;
			}

			if (ptOnArc.IsNaN()) {
				// if none of the crossing points are on arc return nearest arc ending
				nearestBypoint = arc.GetP1();
				p2 = arc.GetP2();

				double d1a = point.DistanceSqr(nearestBypoint);
				double d2a = point.DistanceSqr(p2);

				return d1a < d2a ? nearestBypoint : p2;
			}
			else
				return ptOnArc;
		}


		private static bool IsPointOnArc(Arc2D arc, Point2D p) {
			var pToCenter = new Vector2D(arc.Center, p);
			var arcEndToCenter = new Vector2D(arc.Center, arc.GetStartPoint());
			double alpha;

			// alpha is the angle from the start point to p around the centre, with its sign
			// flipped for positive Extent, then converted to degrees to match Extent.
			alpha = arc.Extent > 0 ? -pToCenter.GetAngle(arcEndToCenter) : arcEndToCenter.GetAngle(pToCenter);
			alpha = alpha * 180 / Math.PI;

			// p is on the arc when alpha is 0 or has Extent's sign, and |alpha| < |Extent|. With
			// Extent 90, alpha 45 passes while 120 or -30 fail. The start point passes, but alpha
			// equal to Extent fails the strict bound.
			return alpha * arc.Extent >= 0 && Math.Abs(alpha) < Math.Abs(arc.Extent);
		}

		#endregion Find methods

		#region Special methods

		/// <summary>
		/// Builds a path along sourcePart's vertices, which needs at least one point. Returns true
		/// only when path.Contains accepts every vertex of partToTest, and true for a partToTest
		/// with no points. Only vertices are tested, not the edges between them.
		/// </summary>
		internal static bool IsInternalPart(Ring sourcePart, Ring partToTest) {
			var path = new GeneralPath();

			path.MoveTo(sourcePart.Points[0].X, sourcePart.Points[0].Y);
			for (int i = 1; i < sourcePart.Points.Count; i++)
				path.LineTo(sourcePart.Points[i]);

			for (int i = 0; i < partToTest.Points.Count; i++) {
				if (!path.Contains(partToTest.Points[i]))
					return false;
			}

			return true;
		}

		/// <summary>
		/// Calculates the crossing points quantity.
		/// </summary>
		private static int CalculateCrossingPointsQuantity(Ring ring) {
			// Counts crossings between edges of the ring, with the last edge closing back to the
			// first point. Pairs that are the same edge or share any endpoint are skipped. Each
			// crossing is seen as (i, j) and again as (j, i), hence the halving. For
			// (0,0),(2,2),(2,0),(0,2), edges 0 and 2 cross at (1,1): counted twice, result 1.
			int quantity = 0;

			Line2D[] lines = new Line2D[ring.Points.Count];

			for (int i = 0; i < ring.Points.Count - 1; i++) {
				lines[i] = new Line2D(ring.Points[i].X, ring.Points[i].Y, ring.Points[i + 1].X, ring.Points[i + 1].Y);

			}

			lines[lines.Length - 1] = new Line2D(ring.Points[ring.Points.Count - 1].X, ring.Points[ring.Points.Count - 1].Y,
				ring.Points[0].X, ring.Points[0].Y);

			for (int i = 0; i < lines.Length; i++) {
				for (int j = 0; j < lines.Length; j++) {
					if (i == j || (lines[i].X1 == lines[j].X1 && lines[i].Y1 == lines[j].Y1) || (lines[i].X2 == lines[j].X1 && lines[i].Y2 == lines[j].Y1) || (lines[i].X1 == lines[j].X2 && lines[i].Y1 == lines[j].Y2) || (lines[i].X2 == lines[j].X2 && lines[i].Y2 == lines[j].Y2)) {
						continue;
					}

					if (lines[i].IntersectsLine(lines[j])) {
						quantity++;
					}

				}
			}

			return quantity / 2;
		}

		/// <summary>
		/// Separates the initial ring to two pieces.
		/// </summary>
		private static RingCollection SeparateToTwoRings(Ring ringToSeparate) {
			RingCollection sep = new RingCollection();

			Line2D[] lines;
			int crossingLineNumber1, crossingLineNumber2;
			// Uses the first crossing found, with the indices i and j of the two edges that cross
			// there.
			Point2D crossingPoint = CalculateCrossPoint(ringToSeparate, out lines, out crossingLineNumber1, out crossingLineNumber2);


			sep.Add(new Ring());
			sep.Add(new Ring());


			sep[0].Add(crossingPoint);
			sep[1].Add(crossingPoint);

			// Ring 0 runs from the crossing through the end points of edges i to j-1. Ring 1 runs
			// from the crossing through the end points of edges j to the last, then the start
			// points of edges 0 to i. For the figure-eight (0,0),(2,2),(2,0),(0,2), ring 0 is
			// (1,1),(2,2),(2,0) and ring 1 begins (1,1),(0,2),(0,0).
			for (int i = crossingLineNumber1; i < crossingLineNumber2; i++) {
				sep[0].Add(new Point2D(lines[i].X2, lines[i].Y2));
			}

			for (int i = crossingLineNumber2; i < lines.Length; i++) {
				sep[1].Add(new Point2D(lines[i].X2, lines[i].Y2));
			}

			for (int i = 0; i < crossingLineNumber1 + 1; i++) {
				sep[1].Add(new Point2D(lines[i].X1, lines[i].Y1));
			}

			return sep;
		}

		/// <summary>
		/// Calculates the cross point.
		/// </summary>
		/// <param name="ring">The ring.</param>
		private static Point2D CalculateCrossPoint(Ring ring, out Line2D[] lines, out int crossingLineNumber1, out int crossingLineNumber2) {
			// Builds the same closing-edge array as CalculateCrossingPointsQuantity and returns
			// the first crossing in i-then-j order, together with its edge indices. With no
			// crossing it returns Point2D.Zero and indices 0; SeparateSelfCrossingRing splits a
			// ring only after counting at least one crossing.
			lines = new Line2D[ring.Points.Count];

			for (var i = 0; i < ring.Points.Count - 1; i++) {
				lines[i] = new Line2D(ring.Points[i].X, ring.Points[i].Y, ring.Points[i + 1].X, ring.Points[i + 1].Y);
			}

			lines[lines.Length - 1] = new Line2D(ring.Points[ring.Points.Count - 1], ring.Points[0]);

			crossingLineNumber1 = 0;
			crossingLineNumber2 = 0;

			for (var i = 0; i < lines.Length; i++) {
				for (var j = 0; j < lines.Length; j++) {
					if (i == j || (lines[i].X1 == lines[j].X1 && lines[i].Y1 == lines[j].Y1) || (lines[i].X2 == lines[j].X1 && lines[i].Y2 == lines[j].Y1) || (lines[i].X1 == lines[j].X2 && lines[i].Y1 == lines[j].Y2) || (lines[i].X2 == lines[j].X2 && lines[i].Y2 == lines[j].Y2))
						continue;

					if (lines[i].IntersectsLine(lines[j])) {
						double nume_a = (lines[j].X2 - lines[j].X1) * (lines[i].Y1 - lines[j].Y1) - (lines[j].Y2 - lines[j].Y1) * (lines[i].X1 - lines[j].X1);
						double deno_a = (lines[j].Y2 - lines[j].Y1) * (lines[i].X2 - lines[i].X1) - (lines[j].X2 - lines[j].X1) * (lines[i].Y2 - lines[i].Y1);

						// ua is the crossing's position along edge i (0 at its start, 1 at its
						// end), from the two-line intersection formula.
						double ua = nume_a / deno_a;

						var x = lines[i].X1 + ua * (lines[i].X2 - lines[i].X1);
						var y = lines[i].Y1 + ua * (lines[i].Y2 - lines[i].Y1);


						crossingLineNumber1 = i;
						crossingLineNumber2 = j;

						return new Point2D(x, y);
					}
				}
			}

			return Point2D.Zero;
		}

		/// <summary>
		/// Intersection of the two infinite lines through the segments. For line1 (0,0)-(2,2) and
		/// line2 (2,0)-(0,2), the numerator is 4 and the denominator 8, so ua = 0.5, giving (1,1).
		/// For parallel lines the denominator is 0, and double division yields infinite or NaN
		/// coordinates.
		/// </summary>
		public static Point2D CalculateCrossPoint(Line2D line1, Line2D line2) {
			double deno_a = (line2.Y2 - line2.Y1) * (line1.X2 - line1.X1) - (line2.X2 - line2.X1) * (line1.Y2 - line1.Y1);

			double nume_a = (line2.X2 - line2.X1) * (line1.Y1 - line2.Y1) - (line2.Y2 - line2.Y1) * (line1.X1 - line2.X1);

			double ua = nume_a / deno_a;

			var x = line1.X1 + ua * (line1.X2 - line1.X1);
			var y = line1.Y1 + ua * (line1.Y2 - line1.Y1);

			return new Point2D(x, y);
		}

		/// <summary>
		/// Separates the self-crossing ring to more then one non-crossing rings.
		/// </summary>
		internal static RingCollection SeparateSelfCrossingRing(Ring ring) {
			// Worklist: a ring with at least one crossing is removed, its two halves are appended,
			// and i = -1 restarts the scan at the first ring. The loop ends only after a full pass
			// finds no crossing, and a ring without crossings comes back alone.
			var rings = new RingCollection { ring };

			for (var i = 0; i < rings.Count; i++) {
				var quantity = CalculateCrossingPointsQuantity(rings[i]);

				if (quantity > 0) {
					RingCollection separated = SeparateToTwoRings(rings[i]);

					rings.Add(separated[0]);
					rings.Add(separated[1]);

					rings.RemoveAt(i);

					i = -1;
				}
			}

			return rings;
		}


		/// <summary>
		/// Finds the crossing points.
		/// </summary>
		/// <param name="rings">The rings.</param>
		private static Point2DCollection FindCrossingPoints(IList<Ring> rings) {
			// Only the first two rings are read. Every edge of one, including its closing edge, is
			// tested against every edge of the other, with no shared-endpoint filter, and each
			// intersecting pair adds one point.
			var crossingPoints = new Point2DCollection();

			var lines1 = new Line2D[rings[0].Points.Count];
			var lines2 = new Line2D[rings[1].Points.Count];

			for (var i = 0; i < rings[0].Points.Count - 1; i++) {
				lines1[i] = new Line2D(rings[0].Points[i].X, rings[0].Points[i].Y, rings[0].Points[i + 1].X, rings[0].Points[i + 1].Y);
			}

			for (var i = 0; i < rings[1].Points.Count - 1; i++) {
				lines2[i] = new Line2D(rings[1].Points[i].X, rings[1].Points[i].Y, rings[1].Points[i + 1].X, rings[1].Points[i + 1].Y);
			}

			lines1[lines1.Length - 1] = new Line2D(rings[0].Points[rings[0].Points.Count - 1], rings[0].Points[0]);
			lines2[lines2.Length - 1] = new Line2D(rings[1].Points[rings[1].Points.Count - 1], rings[1].Points[0]);

			for (var i = 0; i < lines1.Length; i++) {
				for (int j = 0; j < lines2.Length; j++) {
					if (lines1[i].IntersectsLine(lines2[j])) {
						var line1 = lines1[i];
						var line2 = lines2[j];

						double nume_a = (line2.X2 - line2.X1) * (line1.Y1 - line2.Y1) - (line2.Y2 - line2.Y1) * (line1.X1 - line2.X1);
						double deno_a = (line2.Y2 - line2.Y1) * (line1.X2 - line1.X1) - (line2.X2 - line2.X1) * (line1.Y2 - line1.Y1);
						double ua = nume_a / deno_a;

						var x = line1.X1 + ua * (line1.X2 - line1.X1);
						var y = line1.Y1 + ua * (line1.Y2 - line1.Y1);

						var pt = new Point2D(x, y);

						crossingPoints.Add(pt);
					}
				}
			}

			return crossingPoints;
		}


		/// <summary>
		/// pt must lie in the segment's bounding box (inclusive, in either end order), and the
		/// cross product of (pt - P1) and (P2 - P1) must be below eps in magnitude. That value
		/// grows with segment length, so eps is not a distance. For (0,0)-(10,10), (5,5.004) gives
		/// |50 - 50.04| = 0.04 &lt; 0.05, but (5,5.01) gives 0.1 and fails. A horizontal or
		/// vertical segment has a flat box, so that coordinate must match exactly.
		/// </summary>
		public static bool IsPointBelongToLine(Line2D line, Point2D pt, double eps) {
			if (!(line.X1 <= pt.X && pt.X <= line.X2)
					&& !(line.X2 <= pt.X && pt.X <= line.X1))
				return false;

			if (!(line.Y1 <= pt.Y && pt.Y <= line.Y2) && !(line.Y2 <= pt.Y && pt.Y <= line.Y1))
				return false;

			double a = (pt.X - line.X1) * (line.Y2 - line.Y1);
			double b = (line.X2 - line.X1) * (pt.Y - line.Y1);

			return Math.Abs(a - b) < eps;
		}

		/// <summary>
		/// Arranges rings if they are crossing.
		/// </summary>
		/// <param name="rings">ArrayList containing two crossing ring objects<see cref="Ring"/>.</param>
		/// <returns>The ArrayList containing crossing rings that rearranged.</returns>
		private static RingCollection ArrangeCrossingRings(IList<Ring> rings) {
			// An empty result tells GetSeparatedRings that the pair does not cross and stays as it
			// is.
			Point2DCollection crossingPoints = FindCrossingPoints(rings);

			if (crossingPoints.Count == 0) {
				return new RingCollection();
			}

			var pointsArray1 = new Point2DCollection();
			var pointsArray2 = new Point2DCollection();

			// Appends each ring's first point to its own Points list, closing it, so the edge
			// walks below include the closing edge; the later FindCrossingPoints calls see these
			// closed rings.
			rings[0].Points.Add(rings[0].Points[0]);
			rings[1].Points.Add(rings[1].Points[0]);

			for (int i = 0; i < rings[0].Points.Count - 1; i++) {
				var l = new Line2D(rings[0].Points[i], rings[0].Points[i + 1]);

				// pointsArray1 gets each vertex of ring 0, followed by the crossing points lying
				// on the edge that vertex starts. Each crossing is removed from the pool once
				// placed, so it lands on one edge only.
				pointsArray1.Add(rings[0].Points[i]);

				var pointsToAdd = new Point2DCollection();

				for (int j = 0; j < crossingPoints.Count; j++) {
					if (IsPointBelongToLine(l, crossingPoints[j], 5e-2)) {
						pointsToAdd.Add(crossingPoints[j]);
						crossingPoints.RemoveAt(j);
						j--;
					}
				}


				// Bubble sort by distance from the edge's start vertex, the last item in
				// pointsArray1, so crossings follow the direction of the edge.
				if (pointsToAdd.Count > 1) {
					// sort crossing points

					for (int las = 0; las < pointsToAdd.Count; las++) {
						for (int j1 = 0; j1 < pointsToAdd.Count - 1; j1++) {
							Point2D p1 = pointsToAdd[j1];
							Point2D p2 = pointsToAdd[j1 + 1];

							if (pointsArray1[pointsArray1.Count - 1].Distance(p2) < pointsArray1[pointsArray1.Count - 1].Distance(p1)) {
								pointsToAdd[j1] = p2;
								pointsToAdd[j1 + 1] = p1;
							}
						}
					}
				}

				foreach (Point2D p1 in pointsToAdd) {
					pointsArray1.Add(p1);
				}
			}

			// A fresh crossing list is needed because placing points emptied the first one.
			crossingPoints = FindCrossingPoints(rings);

			crossingPoints.RemoveAt(crossingPoints.Count - 1);

			for (int i = 0; i < rings[1].Points.Count - 1; i++) {
				var l = new Line2D(rings[1].Points[i], rings[1].Points[i + 1]);
				pointsArray2.Add(rings[1].Points[i]);

				var pointsToAdd = new Point2DCollection();

				for (int j = 0; j < crossingPoints.Count; j++) {
					if (IsPointBelongToLine(l, crossingPoints[j], 5e-2)) {
						pointsToAdd.Add(crossingPoints[j]);
						crossingPoints.RemoveAt(j);
						j--;
					}
				}

				if (pointsToAdd.Count > 1) {
					// sort crossing points

					for (int las = 0; las < pointsToAdd.Count; las++) {
						for (int j1 = 0; j1 < pointsToAdd.Count - 1; j1++) {
							Point2D p1 = pointsToAdd[j1];
							Point2D p2 = pointsToAdd[j1 + 1];

							if (pointsArray2[pointsArray2.Count - 1].Distance(p2) < pointsArray2[pointsArray2.Count - 1].Distance(p1)) {
								pointsToAdd[j1] = p2;
								pointsToAdd[j1 + 1] = p1;
							}
						}
					}
				}

				foreach (Point2D p1 in pointsToAdd) {
					pointsArray2.Add(p1);
				}
			}

			// This list comes from the same computation as the points stored in pointsArray1 and
			// pointsArray2, so == can match crossings between them.
			crossingPoints = FindCrossingPoints(rings);

			crossingPoints.RemoveAt(crossingPoints.Count - 1);



			// fl counts how often each crossing has been passed; a crossing passed more than once
			// is no longer taken as a starting exit.
			int[] fl = new int[crossingPoints.Count];

			for (var j = 0; j < crossingPoints.Count - 1; j++) {
				fl[j] = 0;
			}

			var arr = new RingCollection();
			int type = 0,
				 numb = 0;

			int lastExitPoint = 0;

			var curPoint = new Point2D(0, 0);
			var exitPoint = pointsArray1[0];

			// Each pass searches from just after the previous exit for the next crossing, in ring
			// 0's order, that is still usable, and traces one output ring from it.
			for (var i = 0; i < crossingPoints.Count; i++) {
				lastExitPoint++;
				bool exitFound = false;
				for (int j = lastExitPoint; j < pointsArray1.Count && !exitFound; j++) {
					for (int k = 0; k < crossingPoints.Count; k++) {
						if (pointsArray1[j] == crossingPoints[k]) {
							if (fl[k] > 1)
								continue;
							lastExitPoint = j;
							numb = j;
							exitPoint = crossingPoints[k];
							fl[k]++;
							exitFound = true;
							break;
						}
					}
				}

				var arrToAdd = new Ring();
				arrToAdd.Add(exitPoint);

				// Moves forward through pointsArray1 (type 0) or backward through pointsArray2
				// (type 1), wrapping at the ends. At each crossing it switches arrays and jumps to
				// that crossing's index in the other one, until it is back at exitPoint.
				while (exitPoint != curPoint) {
					if (type == 0) {
						numb++;
						if (numb >= pointsArray1.Count) {
							numb = 0;
						}
					}
					else {
						numb--;
						if (numb < 0) {
							numb = pointsArray2.Count - 1;
						}
					}

					curPoint = type == 0 ? pointsArray1[numb] : pointsArray2[numb];

					arrToAdd.Add(curPoint);

					for (int j = 0; j < crossingPoints.Count; j++) {
						if (curPoint == crossingPoints[j]) {
							fl[j]++;
							type = type == 0 ? 1 : 0;

							if (type == 0) {
								for (int j1 = 0; j1 < pointsArray1.Count; j1++) {
									if (pointsArray1[j1] == crossingPoints[j]) {
										numb = j1;
										break;
									}
								}
							}
							else {
								for (int j1 = 0; j1 < pointsArray2.Count; j1++) {
									if (pointsArray2[j1] == crossingPoints[j]) {
										numb = j1;
										break;
									}
								}
							}
							break;
						}
					}
				}

				// The walk ends by adding exitPoint again, and that duplicate is removed. On a
				// later pass with no usable exit, exitPoint still equals curPoint, so the walk
				// never runs and the one-point ring empties here and is skipped.
				if (arrToAdd.Points[0] == arrToAdd.Points[arrToAdd.Points.Count - 1]) {
					arrToAdd.Points.RemoveAt(arrToAdd.Points.Count - 1);
				}

				if (arrToAdd.Points.Count == 0) {
					continue;
				}

				arr.Add(arrToAdd);
			}

			return arr;
		}
		#endregion Special methods

		#region Convert methods
		public static RingCollection ShapeToRingCollection(Shape shape, double flatness) {
			if (shape == null) {
				return null;
			}
			RingCollection rings = new RingCollection();

			// The switch handles only MoveTo, LineTo and Close, as produced by a path flattened
			// with this flatness; any other segment kind adds nothing.
			PathIterator iterator = shape.GetPathIterator(null, flatness);


			var ring = new Ring();

			while (!iterator.IsDone()) {
				var points = new double[6];

				switch (iterator.CurrentSegment(points)) {
					case PathIteratorSeg.MoveTo:
						// MoveTo commits the ring built so far only if it has points, while Close
						// commits it even when empty. A ring still open when the iterator ends,
						// with no Close and no later MoveTo, is not added.
						if (ring.Points.Count > 0) {
							rings.Add(ring);
						}

						ring = new Ring();
						double x = points[0];
						double y = points[1];

						ring.Add(new Point2D(x, y));
						break;

					case PathIteratorSeg.LineTo:
						ring.Add(new Point2D(points[0], points[1]));
						break;

					case PathIteratorSeg.Close:
						rings.Add(ring);
						ring = new Ring();
						break;
				}


				iterator.Next();
			}


			var res = new RingCollection();

			// Rings with fewer than two points, such as the empty ring left by one Close followed
			// by another, are dropped.
			foreach (Ring rg in rings) {
				if (rg.Points.Count > 1)
					res.Add(rg);
			}


			return res;
		}
		#endregion Convert methods

		#region Separate methods

		/// <summary>
		/// Separates rings of area.
		/// </summary>
		/// <param name="shape">Shape instance to separate.</param>
		/// <param name="flatness">flatness parameter.</param>
		/// <param name="isCorrectNeeded">is arranging of rings needed.</param>
		/// <returns>RingCollection containing rings of the source shape.</returns>
		private static RingCollection GetSeparatedRings(Shape shape, double flatness, bool isCorrectNeeded) {
			RingCollection rings = ShapeToRingCollection(shape, flatness);

			// Correction first splits every self-crossing ring: the ring is removed, its parts are
			// appended, and i = -1 rescans from the start.
			if (isCorrectNeeded) {
				for (var i = 0; i < rings.Count; i++) {
					RingCollection separated = SeparateSelfCrossingRing(rings[i]);

					if (separated.Count > 1) {
						rings.RemoveAt(i);

						for (var j = 0; j < separated.Count; j++) {
							rings.Add(separated[j]);
						}

						i = -1;
					}
				}

				bool rearranged;

				// Next, any two rings that cross are replaced by the rings ArrangeCrossingRings
				// traces from them. After each replacement the pair scan restarts, and the do-loop
				// ends after a pass with no replacement.
				do {
					rearranged = false;

					for (var i = 0; i < rings.Count && !rearranged; i++) {
						for (var j = 0; j < rings.Count; j++) {
							if (i == j) {
								continue;
							}

							var arr = new RingCollection { rings[i], rings[j] };

							var arrToAdd = ArrangeCrossingRings(arr);

							if (arrToAdd.Count > 0) {
								// The larger index is removed first, so the smaller one still
								// points at the right ring.
								if (i > j) {
									rings.RemoveAt(i);
									rings.RemoveAt(j);
								}
								else {
									rings.RemoveAt(j);
									rings.RemoveAt(i);
								}
								for (int k = 0; k < arrToAdd.Count; k++) {
									rings.Add(arrToAdd[k]);
								}

								rearranged = true;
								break;
							}
						}
					}
				} while (rearranged);
			}

			// resultArr holds nesting levels, and level 0 starts with all rings. A ring whose
			// every vertex lies inside another ring of the same level moves to the next level,
			// which is created on demand. For outer square A, hole B inside it and island C inside
			// B: level 0 keeps A, level 1 gets B and C, then C moves on to level 2.
			var resultArr = new ArrayList { rings };
			int number = 0;

			while (true) {
				if (number == resultArr.Count)
					break;

				var arrayOfRings = (RingCollection)resultArr[number];

				bool moved;

				do {
					moved = false;

					for (var i = 0; i < arrayOfRings.Count && !moved; i++) {
						for (var j = 0; j < arrayOfRings.Count; j++) {
							if (i == j) {
								continue;
							}
							if (IsInternalPart(arrayOfRings[j], arrayOfRings[i])) {
								if (resultArr.Count < number + 2) {
									resultArr.Add(new RingCollection());
								}

								var r = (RingCollection)resultArr[number + 1];
								r.Add(arrayOfRings[i]);

								arrayOfRings.RemoveAt(i);
								moved = true;
								break;
							}
						}
					}
				} while (moved);

				number++;
			}

			// Merges from the deepest level upward: each ring in the last level joins InnerRings
			// of the first ring above it that contains it. An emptied last level is dropped and
			// the next pair of levels is tried. For A, B, C, C becomes an inner ring of B, then B
			// of A. If a deepest ring has no container, merging stops and only level 0 is
			// returned.
			bool merged = true;

			while (merged && resultArr.Count > 1) {
				merged = false;

				var tmpRings = (RingCollection)resultArr[resultArr.Count - 1];
				var mainRings = (RingCollection)resultArr[resultArr.Count - 2];

				for (var i = 0; i < mainRings.Count && !merged; i++) {
					for (var j = 0; j < tmpRings.Count; j++) {
						if (IsInternalPart(mainRings[i], tmpRings[j])) {
							mainRings[i].InnerRings.Add(tmpRings[j]);
							tmpRings.RemoveAt(j);
							j--;

							if (tmpRings.Count == 0) {
								resultArr.RemoveAt(resultArr.Count - 1);
								resultArr[resultArr.Count - 1] = mainRings;
								merged = true;
								break;
							}
						}
					}
				}
			}

			foreach (var rg in (RingCollection)resultArr[0]) {
				rg.Normalise();
			}

			return (RingCollection)resultArr[0];
		}
		/// <summary>
		/// Separates rings of area.
		/// </summary>
		/// <param name="shape">Shape instance to separate.</param>
		/// <param name="flatness">flatness parameter.</param>
		/// <returns>RingCollection containing rings of the source shape.</returns>
		public static RingCollection ShapeToRings(Shape shape, double flatness) {
			// Rings are taken as the shape gives them, without splitting or retracing crossings.
			return GetSeparatedRings(shape, flatness, false);
		}
		/// <summary>
		/// Separates rings of area.
		/// </summary>
		/// <param name="shape">Shape instance to separate.</param>
		/// <param name="flatness">flatness parameter.</param>
		/// <param name="isCorrectionNeeded">is arranging of rings needed.</param>
		/// <returns>RingCollection containing rings of the source shape.</returns>
		public static RingCollection ShapeToRings(Shape shape, double flatness, bool isCorrectionNeeded) {
			return GetSeparatedRings(shape, flatness, isCorrectionNeeded);
		}
		#endregion Separate methods

		/// <summary>
		/// Calculates the area of polygon.
		/// </summary>
		/// <param name="shape"><see cref="Shape"/> instance to calculate.</param>
		/// <returns>Calculated area value.</returns>
		public static double CalculateShapeArea(Area shape)
		{
			// GetPathIterator(null) gives no flatness, so curves reach the area sum as CubicTo and
			// QuadTo segments.
			return CalculateShapeArea(shape.GetPathIterator(null));
		}

		/// <summary>
		/// Calculates the area of polygon.
		/// </summary>
		/// <param name="gpIterator"><see cref="PathIterator"/> object of the Shape to calculate the area of.</param>
		/// <returns>Calculated area value.</returns>
		public static double CalculateShapeArea(PathIterator gpIterator)
		{
			// Signed area by the trapezoid rule: each line adds (x2 - x1) * (y1 + y2) / 2, curves
			// add their spline integrals, and Close adds the edge back to the subpath start. The
			// square (0,0),(1,0),(1,1),(0,1) sums to -1, so the sign follows the direction of
			// travel and oppositely traced subpaths offset each other.
			double area = 0;
			double xmove = 0;
			double ymove = 0;
			double x0 = 0;
			double y0 = 0;
			double[] pnt = new double[6];

			while (!gpIterator.IsDone())
			{
				switch (gpIterator.CurrentSegment(pnt))
				{
					case PathIteratorSeg.CubicTo:
						area += CubicSpline.CalculateIntegral(xmove, ymove, pnt[0], pnt[1], pnt[2], pnt[3], pnt[4], pnt[5]);
						xmove = pnt[4];
						ymove = pnt[5];
						break;
					case PathIteratorSeg.QuadTo:
						area += QuadSpline.CalculateIntegral(xmove, ymove, pnt[0], pnt[1], pnt[2], pnt[3]);
						xmove = pnt[2];
						ymove = pnt[3];
						break;
					case PathIteratorSeg.MoveTo:
						xmove = pnt[0];
						ymove = pnt[1];
						x0 = pnt[0];
						y0 = pnt[1];
						break;
					case PathIteratorSeg.LineTo:
						area += (pnt[0] - xmove) * (ymove + pnt[1]) / 2;
						xmove = pnt[0];
						ymove = pnt[1];
						break;
					case PathIteratorSeg.Close:
						// Close leaves xmove and ymove unchanged, so the next subpath's edges
						// depend on its MoveTo resetting them.
						area += (x0 - xmove) * (ymove + y0) / 2;
						break;
				}

				gpIterator.Next();
			}

			return area;
		}


		/// <summary>
		/// Builds the closed triangle as an Area and measures it with CalculateArea.
		/// </summary>
		public static double AreaBy3Points(Point2D p1, Point2D p2, Point2D p3) {
			var path = new GeneralPath();

			path.MoveTo(p1);
			path.LineTo(p2);
			path.LineTo(p3);
			path.ClosePath();

			var a = new Area(path);

			return a.CalculateArea();
		}

		public static void RemoveRepeatingPoints(Ring ring, bool checkLastPoint) {
			RemoveRepeatingPoints(ring.Points, checkLastPoint, 5f);
		}

		public static void RemoveRepeatingPoints(Point2DCollection points, bool checkLastPoint) {
			RemoveRepeatingPoints(points, checkLastPoint, 5f);
		}

		/// <summary>
		/// Whenever three consecutive points span an area below minArea (5 in the overloads above),
		/// the middle point is removed and the scan restarts from the start; duplicate points span
		/// 0, so they go too. Fewer than three points are left alone, and removal stops once only
		/// two remain. For example, a triple spanning area 2 loses its middle point.
		/// </summary>
		public static void RemoveRepeatingPoints(Point2DCollection points, bool checkLastPoint, double minArea) {
			if (points.Count < 3)
				return;

			double a;

			for (var i = 0; i < points.Count - 2; i++) {
				a = AreaBy3Points(points[i], points[i + 1], points[i + 2]);

				if (a < minArea) {
					points.RemoveAt(i + 1);

					if (points.Count < 3)
						return;

					i = -1;
				}
			}

			// With checkLastPoint the wrap-around triples count too: points[0] is dropped while it
			// spans too small an area with the last and second points, then the last point while
			// it does so with the second-last and first points.
			while (checkLastPoint && points.Count > 2) {
				a = AreaBy3Points(points[points.Count - 1], points[0], points[1]);

				if (a < minArea) {
					points.RemoveAt(0);
				}
				else {
					break;
				}
			}

			while (checkLastPoint && points.Count > 2) {
				a = AreaBy3Points(points[points.Count - 2], points[points.Count - 1], points[0]);

				if (a < minArea) {
					points.RemoveAt(points.Count - 1);
				}
				else {
					break;
				}
			}
		}

		public static Area RemoveRepeatingPoints(Area area) {
			Area res = new Area();

			// Flattens with flatness 1, cleans each ring including its wrap-around triples, and
			// adds each cleaned ring into a new Area.
			RingCollection rings = ShapeToRingCollection(area, 1);

			foreach (Ring ring in rings) {
				RemoveRepeatingPoints(ring, true);

				res.Add(RingToArea(ring));
			}

			return res;
		}

		public static Area RingToArea(Ring ring) {
			return new Area(RingToGeneralPath(ring));
		}

		public static GeneralPath RingToGeneralPath(Ring ring) {
			// An empty ring, or a NaN first point, gives an empty path.
			if (ring.Points.Count <= 0) {
				return new GeneralPath();
			}

			if (ring.Points[0].IsNaN()) {
				return new GeneralPath();
			}
			var path = new GeneralPath();
			path.MoveTo(ring.Points[0]);

			for (var i = 1; i < ring.Points.Count; i++) {
				// A NaN at any later point discards the whole ring, not just that point.
				if (ring.Points[i].IsNaN()) {
					return new GeneralPath();
				}

				path.LineTo(ring.Points[i]);
			}

			path.ClosePath();

			return path;
		}

		/// <summary>
		/// Extracts the largest ring from segments list.
		/// </summary>
		public static Ring GetLargestRing(Segment2DCollection segments) {
			// create graph
			var g = new PointsGraph();

			// Endpoints closer than PointsGraph's tolerance become one node, so segments meeting
			// at nearly equal points connect.
			foreach (Segment2D s in segments) {
				g.Add(s);
			}
			
			PointNodeCollection largestLoop = null;
			double bestSquare = 0;

			// Each pass starts at the unvisited node with the smallest X, and among equal X the
			// smallest Y, using exact comparisons; the loop ends once every node is visited.
			for (;;) {
				// find unvisited node
				PointNode n = null;

				foreach (PointNode k in g.Nodes) {
					if (k.Visited)
						continue;

					if (n == null
							|| k.Point.X < n.Point.X
							|| k.Point.X == n.Point.X && k.Point.Y < n.Point.Y)
						n = k;
				}

				if (n == null)
					break;

				// find loop with best square
				PointNodeCollection loop = null;
				double bs = 0;

				// Traces one loop for each unvisited neighbour and keeps the loop with the largest
				// Area. >= lets a later equal loop replace an earlier one, and since bs starts at
				// 0, a loop with negative Area is never kept.
				foreach (PointNode k in n.NearNodes) {
					if (k.Visited)
						continue;

					PointNodeCollection tloop = PointsGraph.GetLoop(n, k);
					double s = tloop.Area;

					if (s >= bs) {
						bs = s;
						loop = tloop;
					}
				}

				if (loop != null) {

					// GetLoop cleared Visited on the loop it returned, so it is marked here; this
					// keeps later loops off these nodes. Every GetLoop result contains n, so each
					// pass marks at least one node.
					PointsGraph.Mark(loop, true);

					// Strict >: among equal areas the earliest loop found stays, and with no loop
					// above 0 an empty ring is returned.
					if (bs > bestSquare) {
						bestSquare = bs;
						largestLoop = loop;
					}
				}
				else {
					// With no loop, only n is marked, so the next pass picks another start.
					PointsGraph.Mark(n, true);
				}
			}

			Ring outerRing = new Ring();

			if (largestLoop != null) {
				foreach (PointNode n in largestLoop) {
					outerRing.Add(n.Point);
				}
			}

			return outerRing;
		}

		/// <summary>
		/// Uses the same start selection and loop choice as GetLargestRing, but every chosen loop
		/// becomes a ring in the result.
		/// </summary>
		public static RingCollection GetOutterRings(Segment2DCollection segments) {
			var res = new RingCollection();

			// create graph
			var g = new PointsGraph();

			foreach (Segment2D s in segments) {
				g.Add(s);
			}

			for (;;) {
				// find unvisited node
				PointNode n = null;

				foreach (PointNode k in g.Nodes) {
					if (k.Visited)
						continue;

					if (n == null
							|| k.Point.X < n.Point.X
							|| k.Point.X == n.Point.X && k.Point.Y < n.Point.Y)
						n = k;
				}

				if (n == null)
					break;

				// A NaN start point ends the search, so nodes still unvisited give no rings.
				if (n.Point.IsNaN()) {
					break;
				}

				// find loop with best square
				PointNodeCollection loop = null;
				double bs = 0;

				foreach (PointNode k in n.NearNodes) {
					if (k.Visited)
						continue;

					PointNodeCollection tloop = PointsGraph.GetLoop(n, k);
					double s = tloop.Area;

					if (s >= bs) {
						bs = s;
						loop = tloop;
					}
				}

				// Stores the chosen loop as a ring; MarkFill then marks n's whole connected
				// component, so each component yields at most one ring.
				if (loop != null) {

					// store
					var ring = new Ring();

					foreach (PointNode nd in loop) {
						ring.Add(nd.Point);
					}

					res.Add(ring);
				}

				// fill loop
				PointsGraph.MarkFill(n, true);
			}

			return res;
		}

		public static Ring GetNearestRing(IEnumerable<Ring> rings, Point2D position) {
			double minDist = double.MaxValue;
			Ring nearestRing = null;

			// Takes the squared distance from position to every edge of every ring, closing edge
			// included, and keeps the ring with the smallest. The first ring wins ties, and null
			// is returned when no ring has points.
			foreach (Ring ring in rings) {
				for (int i = 0; i < ring.Points.Count; i++) {
					Point2D p1 = ring.Points[i];
					Point2D p2 = i < ring.Points.Count - 1 ? ring.Points[i + 1] : ring.Points[0];

					var line = new Line2D(p1, p2);
					double dist = line.PtSegDistSq(position);

					// A NaN distance returns the current ring at once, even if a ring seen earlier
					// was closer.
					if (double.IsNaN(dist)) {
						return ring;
					}

					if (dist < minDist) {
						minDist = dist;
						nearestRing = ring;
					}
				}
			}

			return nearestRing;
		}
	}
}
