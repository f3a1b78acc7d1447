using System;
using System.Collections.Generic;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Xunit;

namespace Priteza.Tests.Geom
{
	public class CurveTests
	{
		private static List<PathIteratorSeg> Kinds(PathIterator it, List<Point2D> points = null)
		{
			var kinds = new List<PathIteratorSeg>();
			var c = new double[6];
			for (; !it.IsDone(); it.Next())
			{
				PathIteratorSeg seg = it.CurrentSegment(c);
				kinds.Add(seg);
				if (points != null && seg != PathIteratorSeg.Close)
					points.Add(new Point2D(c[0], c[1]));
			}
			return kinds;
		}

		private static void Near(double expected, double actual, double eps = 1e-9)
		{
			Assert.True(Math.Abs(expected - actual) <= eps, $"expected {expected}, got {actual}");
		}

		[Fact]
		public void EachShapeIteratesItsSegmentKinds()
		{
			const PathIteratorSeg M = PathIteratorSeg.MoveTo, L = PathIteratorSeg.LineTo,
				Q = PathIteratorSeg.QuadTo, C = PathIteratorSeg.CubicTo, Z = PathIteratorSeg.Close;
			var frame = new Rectangle2D(0, 0, 2, 2);

			Assert.Equal(new[] { M, Q }, Kinds(new QuadCurve2D(0, 0, 1, 1, 2, 0).GetPathIterator(null)));
			Assert.Equal(new[] { M, C }, Kinds(new CubicCurve2D(0, 0, 1, 1, 2, 1, 3, 0).GetPathIterator(null)));
			Assert.Equal(new[] { M, C, C, C, C, Z }, Kinds(new Ellipse2D(0, 0, 4, 2).GetPathIterator(null)));
			// One cubic per started quarter turn; the type decides how the arc is closed.
			Assert.Equal(new[] { M, C, C }, Kinds(new Arc2D(frame, 0, 180, Arc2DType.Open).GetPathIterator(null)));
			Assert.Equal(new[] { M, C, C, Z }, Kinds(new Arc2D(frame, 10, -100, Arc2DType.Chord).GetPathIterator(null)));
			Assert.Equal(new[] { M, C, L, Z }, Kinds(new Arc2D(frame, 0, 90, Arc2DType.Pie).GetPathIterator(null)));
		}

		[Fact]
		public void SubdivideSplitsAtTheCurveMiddle()
		{
			var cubic = new CubicCurve2D(0, 0, 0, 4, 4, 4, 4, 0);
			var cl = new CubicCurve2D();
			var cr = new CubicCurve2D();
			cubic.Subdivide(cl, cr);
			// B(0.5) = (P1 + 3·C1 + 3·C2 + P2) / 8 = (2, 3).
			Assert.Equal(new Point2D(2, 3), cl.GetP2());
			Assert.Equal(new Point2D(2, 3), cr.GetP1());
			Assert.Equal(new Point2D(0, 2), cl.GetCtrlP1());
			Assert.Equal(new Point2D(1, 3), cl.GetCtrlP2());
			Assert.Equal(new Point2D(4, 0), cr.GetP2());

			// Splitting in place: the curve itself may be a half.
			var quad = new QuadCurve2D(0, 0, 2, 4, 4, 0);
			var qr = new QuadCurve2D();
			quad.Subdivide(quad, qr);
			Assert.Equal(new Point2D(2, 2), quad.GetP2());
			Assert.Equal(new Point2D(1, 2), quad.GetCtrlPt());
			Assert.Equal(new Point2D(3, 2), qr.GetCtrlPt());
			Assert.Equal(new Point2D(4, 0), qr.GetP2());
		}

		[Fact]
		public void BoundsHugTheCurvesAndArcsGiveTheirFrame()
		{
			// The peak of the quad is at y = 2 while its control point is at 4.
			Rectangle2D q = new QuadCurve2D(0, 0, 2, 4, 4, 0).GetBounds();
			Near(2, q.Height);
			Near(4, q.Width);

			// x(t) = 9t(1-t)(2t-1) turns at t = 1/2 ± √3/6, reaching ±√3/2; y peaks at 9/4.
			Rectangle2D c = new CubicCurve2D(0, 0, -3, 3, 3, 3, 0, 0).GetBounds();
			Near(-Math.Sqrt(3) / 2, c.X);
			Near(Math.Sqrt(3), c.Width);
			Near(2.25, c.Height);

			var frame = new Rectangle2D(1, 2, 6, 4);
			Rectangle2D a = new Arc2D(frame, 30, 20, Arc2DType.Open).GetBounds();
			Assert.Equal(new[] { 1.0, 2, 6, 4 }, new[] { a.X, a.Y, a.Width, a.Height });

			Rectangle2D e = new Ellipse2D(new Point2D(5, 5), 2).GetBounds();
			Assert.Equal(new[] { 3.0, 3, 4, 4 }, new[] { e.X, e.Y, e.Width, e.Height });

			var path = new GeneralPath();
			path.MoveTo(0, 0);
			path.QuadTo(2, 4, 4, 0);
			Near(2, path.GetBounds2D().Height);
		}

		[Fact]
		public void ArcPointsFollowStartAndExtentAndCubicsStayOnTheCircle()
		{
			var arc = new Arc2D(new Rectangle2D(-1, -1, 2, 2), 90, -270, Arc2DType.Open);
			Near(0, arc.GetP1().X);
			Near(1, arc.GetP1().Y);
			Near(-1, arc.GetP2().X);
			Near(0, arc.GetP2().Y);

			var points = new List<Point2D>();
			Kinds(new FlatteningPathIterator(arc.GetPathIterator(null), 1e-4), points);
			Assert.True(points.Count > 10);
			foreach (Point2D p in points)
				Near(1, Math.Sqrt(p.X * p.X + p.Y * p.Y), 1e-3);
			Near(-1, points[points.Count - 1].X);
			// Turning negatively from the top it passes the right side and never the upper left.
			Assert.Contains(points, p => p.X > 0.99);
			Assert.DoesNotContain(points, p => p.X < -0.1 && p.Y > 0.1);
		}

		[Fact]
		public void FlatteningGivesOnlyLinesWithinFlatness()
		{
			var kinds = new HashSet<PathIteratorSeg>();
			var points = new List<Point2D>();
			foreach (PathIteratorSeg k in Kinds(new Ellipse2D(new Point2D(0, 0), 10).GetPathIterator(null, 0.01), points))
				kinds.Add(k);
			Assert.True(kinds.SetEquals(new[] { PathIteratorSeg.MoveTo, PathIteratorSeg.LineTo, PathIteratorSeg.Close }));
			for (int i = 1; i < points.Count; i++)
			{
				// The middle of each chord stays within the flatness (plus the cubic's own error).
				Point2D m = new Point2D((points[i].X + points[i - 1].X) / 2, (points[i].Y + points[i - 1].Y) / 2);
				Assert.True(10 - Math.Sqrt(m.X * m.X + m.Y * m.Y) < 0.015);
			}
			int coarse = Kinds(new Ellipse2D(new Point2D(0, 0), 10).GetPathIterator(null, 1)).Count;
			Assert.True(coarse < points.Count);
		}

		[Fact]
		public void ArcByTwoPointsAndTangent()
		{
			// Leaving (1, 0) upwards and ending at (0, 1): the quarter of the unit circle.
			Arc2D arc = Arc2D.ConstructArcBy2Points(new Point2D(1, 0), new Point2D(0, 1), new Point2D(1, -1), false);
			Near(0, arc.CenterX);
			Near(0, arc.CenterY);
			Near(1, arc.Radius);
			Near(0, arc.Start);
			Near(90, arc.Extent);

			// Leaving downwards instead: the three-quarter arc the other way round.
			Arc2D back = Arc2D.ConstructArcBy2Points(new Point2D(1, 0), new Point2D(0, 1), new Point2D(1, -1), true);
			Near(-270, back.Extent);

			// A tangent along the chord fits no circle.
			Assert.Null(Arc2D.ConstructArcBy2Points(new Point2D(0, 0), new Point2D(2, 0), new Point2D(-1, 0), false));
		}

		[Fact]
		public void GeneralPathAppendConnectsAndContainsByWinding()
		{
			var path = new GeneralPath();
			path.LineTo(0, 0);                 // on an empty path this starts the subpath
			path.Append(new Line2D(0, 0, 4, 0), true);   // same point: its MoveTo is dropped
			path.Append(new QuadCurve2D(4, 1, 6, 3, 4, 4), true);  // MoveTo becomes a LineTo
			path.LineTo(0, 4);
			Assert.False(path.IsClosed());
			Assert.Equal(new[] { PathIteratorSeg.MoveTo, PathIteratorSeg.LineTo, PathIteratorSeg.LineTo,
				PathIteratorSeg.QuadTo, PathIteratorSeg.LineTo }, Kinds(path.GetPathIterator(null)));

			// Open subpaths count as closed; the bulge of the quad is inside.
			Assert.True(path.Contains(new Point2D(2, 2)));
			Assert.True(path.Contains(new Point2D(4.8, 2.5)));
			Assert.False(path.Contains(new Point2D(5.9, 2.5)));

			path.ClosePath();
			path.Append(new Ellipse2D(new Point2D(2, 2), 1), false);
			Assert.Equal(6 + 6, path.GetNumTypes());
			// Both outlines turn the same way, so the winding inside the circle is 2: still inside.
			Assert.True(path.Contains(new Point2D(2, 2)));

			var moved = new GeneralPath(new Point2DCollection { new Point2D(3, 5), new Point2D(7, 5), new Point2D(7, 8) });
			Assert.True(moved.IsClosed());
			moved.Normalize();
			Rectangle2D b = moved.CreateTransformedPath(AffineTransform.GetTranslateInstance(-2, -1.5)).GetBounds2D();
			Assert.Equal(new[] { -2.0, -1.5, 4, 3 }, new[] { b.X, b.Y, b.Width, b.Height });
		}

		[Fact]
		public void EllipseAndOpenArcContainment()
		{
			var ellipse = new Ellipse2D(0, 0, 4, 2);
			Assert.True(ellipse.Contains(new Point2D(3.5, 1)));
			Assert.False(ellipse.Contains(new Point2D(3.5, 1.8)));

			// An open half circle over its chord holds the half disc only.
			var arc = new Arc2D(new Rectangle2D(-1, -1, 2, 2), 0, 180, Arc2DType.Open);
			Assert.True(arc.Contains(new Point2D(0, 0.5)));
			Assert.False(arc.Contains(new Point2D(0, -0.5)));
		}
	}
}
