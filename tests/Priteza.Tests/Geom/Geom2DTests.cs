using System;
using System.Collections.Generic;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Xunit;

namespace Priteza.Tests.Geom
{
    public class Geom2DTests
    {
        private static void Near(Point2D expected, Point2D actual) =>
            Assert.True(expected.Distance(actual) < 1e-9, $"expected {expected}, got {actual}");

        private static List<(PathIteratorSeg, Point2D)> Walk(PathIterator it)
        {
            var result = new List<(PathIteratorSeg, Point2D)>();
            var coords = new double[6];
            for (; !it.IsDone(); it.Next())
            {
                var type = it.CurrentSegment(coords);
                result.Add((type, type == PathIteratorSeg.Close ? Point2D.NaN : new Point2D(coords[0], coords[1])));
            }
            return result;
        }

        /// <summary>Doubles every coordinate, as a subclass that maps points itself.</summary>
        private class Doubler : AffineTransform
        {
            public override void Transform(double[] srcPts, int srcOff, double[] dstPts, int dstOff, int numPts)
            {
                while (--numPts >= 0)
                {
                    dstPts[dstOff++] = 2 * srcPts[srcOff++];
                    dstPts[dstOff++] = 2 * srcPts[srcOff++];
                }
            }
        }

        [Fact]
        public void CreateTransformScalesThenRotatesThenMovesAndDecomposesBack()
        {
            var t = AffineTransform.CreateTransform(2, 3, Math.PI / 2, new Vector2D(10, 20));

            Near(new Point2D(10, 22), t.Transform(new Point2D(1, 0)));
            Near(new Point2D(7, 20), t.Transform(new Point2D(0, 1)));
            Assert.Equal(2, t.Width, 9);
            Assert.Equal(3, t.Height, 9);
            Assert.Equal(Math.PI / 2, t.Angle, 9);

            // The 6-argument constructor takes the columns in order: m00, m10, m01, m11, m02, m12.
            var same = new AffineTransform(t.GetMatrix());
            var byColumns = new AffineTransform(0, 2, -3, 0, 10, 20);
            Near(byColumns.Transform(new Point2D(5, 7)), same.Transform(new Point2D(5, 7)));
        }

        [Fact]
        public void MultiplyTransformAddsDecomposedPartsAndUndoesWithReciprocals()
        {
            var t = AffineTransform.CreateTransform(2, 4, 0.3, new Vector2D(1, 1));
            var changed = AffineTransform.MultiplyTransform(t, 3, 0.5, 0.2, new Vector2D(5, -2));

            Assert.Equal(6, changed.Width, 9);
            Assert.Equal(2, changed.Height, 9);
            Assert.Equal(0.5, changed.Angle, 9);
            Assert.Equal(6, changed.OffsetX, 9);
            Assert.Equal(-1, changed.OffsetY, 9);

            var back = AffineTransform.MultiplyTransform(changed, 1 / 3.0, 2, -0.2, -new Vector2D(5, -2));
            var p = new Point2D(3, -7);
            Near(t.Transform(p), back.Transform(p));
        }

        [Fact]
        public void InverseUndoesTransformAndSingularThrows()
        {
            var t = new AffineTransform(1, 2, 3, 4, 5, 6);
            t.Rotate(0.7, 2, 3);
            var p = new Point2D(-4, 9);

            Near(p, t.Inverse.Transform(t.Transform(p)));
            Assert.Throws<NoninvertibleTransformException>(() => AffineTransform.GetScaleInstance(0, 1).Inverse);
        }

        [Fact]
        public void RotateTurnsAroundTheGivenPointBeforeTheTransform()
        {
            var t = AffineTransform.GetTranslateInstance(100, 0);
            t.Rotate(Math.PI / 2, 1, 1);

            Near(new Point2D(101, 1), t.Transform(new Point2D(1, 1)));
            Near(new Point2D(101, 2), t.Transform(new Point2D(2, 1)));
        }

        [Fact]
        public void RectanglePathIsOneClosedSubpathMappedThroughTheTransform()
        {
            var rect = new Rectangle2D(1, 2, 3, 4);

            var moved = Walk(rect.GetPathIterator(AffineTransform.GetTranslateInstance(10, 0)));
            Assert.Equal(new[] { PathIteratorSeg.MoveTo, PathIteratorSeg.LineTo, PathIteratorSeg.LineTo, PathIteratorSeg.LineTo, PathIteratorSeg.Close },
                moved.ConvertAll(s => s.Item1));
            Near(new Point2D(11, 2), moved[0].Item2);
            Near(new Point2D(14, 6), moved[2].Item2);

            // A subclass that overrides the array Transform is what the iterator calls.
            var doubled = Walk(rect.GetPathIterator(new Doubler(), 1));
            Near(new Point2D(8, 12), doubled[2].Item2);
        }

        [Fact]
        public void RectangleClipsLinesAndTestsContainment()
        {
            var rect = new Rectangle2D(new Point2D(0, 0), new Point2D(10, 10));

            Assert.True(rect.IntersectWithLine(new Line2D(-5, 5, 15, 5), out var p1, out var p2));
            Near(new Point2D(0, 5), p1);
            Near(new Point2D(10, 5), p2);
            Assert.False(rect.IntersectWithLine(new Line2D(-5, 20, 15, 20), out p1, out p2));

            Assert.True(rect.Contains(new Point2D(0, 0)));
            Assert.False(rect.Contains(new Point2D(10, 5)));
            Assert.False(rect.Intersects(new Rectangle2D(10, 0, 5, 5)));
            rect.Enlarge(1);
            Assert.True(rect.Intersects(new Rectangle2D(10, 0, 5, 5)));
        }

        [Fact]
        public void PtSegDistSqMeasuresToTheNearestPointOfTheSegment()
        {
            Assert.Equal(9, Line2D.PtSegDistSq(0, 0, 10, 0, 4, 3), 9);    // foot inside
            Assert.Equal(25, Line2D.PtSegDistSq(0, 0, 10, 0, 13, 4), 9);  // beyond the end
            Assert.Equal(2, Line2D.PtSegDistSq(1, 1, 1, 1, 2, 2), 9);     // zero-length segment
            Assert.Equal(3, new Line2D(0, 0, 10, 0).PtLineDist(new Point2D(30, -3)), 9);
        }

        [Fact]
        public void RelativeCCWTellsSideAndPositionAlongTheLine()
        {
            var a = new Point2D(0, 0);
            var b = new Point2D(10, 0);

            Assert.Equal(1, Line2D.RelativeCCW(a, b, new Point2D(5, -1)));
            Assert.Equal(-1, Line2D.RelativeCCW(a, b, new Point2D(5, 1)));
            Assert.Equal(-1, Line2D.RelativeCCW(a, b, new Point2D(-1, 0)));
            Assert.Equal(0, Line2D.RelativeCCW(a, b, new Point2D(5, 0)));
            Assert.Equal(1, Line2D.RelativeCCW(0, 0, 10, 0, 11, 0));
        }

        [Fact]
        public void SegmentsIntersectWhenTheyCrossOrTouch()
        {
            var line = new Line2D(0, 0, 10, 0);

            Assert.True(line.IntersectsLine(new Line2D(5, -5, 5, 5)));
            Assert.True(line.IntersectsLine(new Line2D(10, 0, 12, 5)));   // touching end
            Assert.False(line.IntersectsLine(new Line2D(11, 0, 12, 0)));  // same line, apart
            Assert.True(line.IntersectsLine(new Line2D(8, 0, 12, 0)));    // same line, overlapping

            var seg = new Segment2D(new Point2D(0, 0), new Point2D(10, 0));
            var touching = new Segment2D(new Point2D(10, 0), new Vector2D(0, 5));
            Assert.True(seg.CrossedWith(touching, true));
            Assert.False(seg.CrossedWith(touching, false));
            Assert.True(seg.CrossedWith(new Segment2D(new Point2D(5, -5), new Point2D(5, 5)), false));
        }

        [Fact]
        public void VectorsTurnAndMeasureCounterclockwise()
        {
            var v = new Vector2D(1, 0);

            Assert.Equal(Directions.Counterclockwise, v.CalculateDirection(new Vector2D(1, 1)));
            Assert.Equal(Directions.Clockwise, v.CalculateDirection(new Vector2D(1, -1)));
            Assert.Equal(-Math.PI / 2, v.GetAngle(new Vector2D(0, -3)), 9);
            Near(new Point2D(0, 1), Point2D.Zero + v.Rotate(Math.PI / 2));
            Near(new Point2D(0.6, 0.8), Point2D.Zero + new Vector2D(3, 4).Normalize());
        }
    }
}
