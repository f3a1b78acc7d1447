using System;
using System.Linq;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Triangulation;
using Xunit;
using TriangulationOf = Priteza.Geom2D.Triangulation.Triangulation;

namespace Priteza.Tests.Geom
{
    public class AreaTests
    {
        private static void Near(double expected, double actual, double eps = 1e-6) =>
            Assert.True(Math.Abs(expected - actual) <= eps, $"expected {expected}, got {actual}");

        private static Area Op(Action<Area> op)
        {
            var a = new Area(0, 0, 10, 10);
            op(a);
            return a;
        }

        /// <summary>A 10x10 square with a 4x4 hole in the middle: 84.</summary>
        private static Area Frame()
        {
            var a = new Area(0, 0, 10, 10);
            a.Subtract(new Area(3, 3, 4, 4));
            return a;
        }

        [Fact]
        public void BooleanOperationsOnOverlappingAndDisjointRectangles()
        {
            var overlapping = new Area(5, 5, 10, 10);
            Near(175, Op(a => a.Add(overlapping)).CalculateArea());
            Near(75, Op(a => a.Subtract(overlapping)).CalculateArea());
            Near(25, Op(a => a.Intersect(overlapping)).CalculateArea());
            Assert.True(Op(a => a.Intersect(overlapping)).Equals(new Area(5, 5, 5, 5)));

            var disjoint = new Area(20, 0, 10, 10);
            Near(200, Op(a => a.Add(disjoint)).CalculateArea());
            Near(100, Op(a => a.Subtract(disjoint)).CalculateArea());
            Assert.True(Op(a => a.Intersect(disjoint)).IsEmpty());

            // The callers' form: AreaOp on the curve lists, assigned back.
            var result = new Area();
            result.curves = new AreaOp.SubOp().Calculate(new Area(0, 0, 10, 10).curves, overlapping.curves);
            Near(75, result.CalculateArea());
        }

        [Fact]
        public void CircleKeepsItsCurvesUntilABooleanOperation()
        {
            var circle = new Area(new Ellipse2D(0, 0, 20, 20));
            Assert.True(ShapeTools.IsAreaContainsCubicCurves(circle));
            Near(Math.PI * 100, circle.CalculateArea(), 1);

            // The square's corner at the circle's centre: a quarter of the circle.
            circle.Intersect(new Area(10, 10, 20, 20));
            Assert.False(ShapeTools.IsAreaContainsCubicCurves(circle));
            Near(Math.PI * 25, circle.CalculateArea(), 0.5);
        }

        [Fact]
        public void HoleStaysAHoleThroughMirroringTransforms()
        {
            Area frame = Frame();
            Near(84, frame.CalculateArea());
            Assert.False(frame.Contains(5, 5));
            Assert.True(frame.Contains(1, 1));
            Assert.False(frame.Contains(new Rectangle2D(2, 2, 4, 4)));
            Assert.True(frame.Contains(new Rectangle2D(0, 0, 10, 2)));

            Area mirrored = frame.Scale(-1, 1);
            Near(84, mirrored.CalculateArea());
            Assert.False(mirrored.Contains(-5, 5));
            Near(-10, mirrored.GetBounds().X);
            // The source is left as it was.
            Near(0, frame.GetBounds().X);
        }

        [Fact]
        public void SplitGivesOnePartPerOuterRingWithItsHoles()
        {
            Area area = Frame();
            area.Add(new Area(20, 0, 5, 5));
            area.Add(new Area(4, 4, 2, 2)); // an island in the hole

            var parts = area.GetSplitCopy().Select(p => p.CalculateArea()).OrderBy(a => a).ToList();
            Assert.Equal(new[] { 4.0, 25.0, 84.0 }, parts.Select(p => Math.Round(p, 6)));
            Assert.Equal(3, AreaSplitter.Process(area).Count);
        }

        [Fact]
        public void TriangulationOfRingsCoversThePolygonWithItsHole()
        {
            RingCollection rings = Frame().ShapeToRings(1);
            Assert.Single(rings);
            Assert.Single(rings[0].InnerRings);

            IndexedTriangleCollection triangles = TriangulationOf.Triangulate(rings);
            double sum = 0;
            foreach (IndexedTriangle t in triangles)
            {
                Point2D a = triangles.Points[t.P1], b = triangles.Points[t.P2], c = triangles.Points[t.P3];
                double doubled = (b.X - a.X) * (c.Y - a.Y) - (b.Y - a.Y) * (c.X - a.X);
                Assert.True(doubled > 0);
                sum += doubled / 2;
            }
            Near(84, sum);
        }
    }
}
