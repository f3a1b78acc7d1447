using System.Linq;
using GalmeRel;
using GalmeRel._2d.Shapes2;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using Xunit;

namespace Priteza.Tests.Geom
{
    public class MeasurementAndPrimitiveTests
    {
        private const float Eps = 1e-4f;

        private static void Near(Float3 expected, Float3 actual) =>
            Assert.True(expected.EpsilonEquals(actual, Eps), $"expected {expected}, got {actual}");

        [Fact]
        public void PlaneSideAndSphereContainment()
        {
            // Normal·p = D: the plane z = 5 through a point, and as a·x + b·y + c·z + d = 0.
            var plane = new Plane(new Float3(3, 4, 5), Float3.UnitZ);
            Assert.Equal(5f, plane.D);
            Assert.Equal(2f, plane.Distance(new Float3(0, 0, 7)), 4);
            Assert.Equal(-1f, plane.Distance(new Float3(9, 9, 4)), 4);

            var scaled = new Plane(0, 0, 2, -10);
            scaled.Normalize();
            Assert.Equal(2f, scaled.Distance(new Float3(1, 1, 7)), 4);

            var ray = new Ray<Float3>(Float3.Zero, Float3.UnitZ);
            Assert.True(ray.RayPlaneIntersection(plane, out var hit));
            Near(new Float3(0, 0, 5), hit.HitPoint);

            var sphere = new BoundingSphere(new Float3(1, 1, 1), 2);
            Assert.Equal(ContainmentType.Contains, sphere.Contains(new Float3(1, 1, 3)));
            Assert.Equal(ContainmentType.Disjoint, sphere.Contains(new Float3(1, 1, 3.01f)));
        }

        [Fact]
        public void RayHitsNearestFacingTriangleAndBox()
        {
            // Square in the plane z = 10, wound so that it faces a ray going up the Z axis.
            Float3[] Square(float z) => new[] { new Float3(-1, -1, z), new Float3(-1, 1, z), new Float3(1, 1, z), new Float3(1, -1, z) };
            var indices = new[] { 0, 1, 2, 0, 2, 3 };
            var far = new TriangleMesh(Square(10), indices);
            var ray = new Ray<Float3>(new Float3(0.2f, 0.3f, 0), Float3.UnitZ);

            Assert.True(ray.RayMeshIntersection(far, out var hit));
            Assert.Equal(10f, hit.Distance, 4);
            Near(-Float3.UnitZ, far.Normals[0]);

            // Combine shifts the second mesh's indices, so its nearer square is found.
            Assert.True(ray.RayMeshIntersection(far.Combine(new TriangleMesh(Square(4), indices)), out hit));
            Near(new Float3(0.2f, 0.3f, 4), hit.HitPoint);

            // Inverted, the square faces away and the culling test ignores it.
            Assert.False(ray.RayMeshIntersection(far.Invert(), out hit));

            var box = new BoundingBoxN<Float3>(new Float3(-1), new Float3(1));
            Assert.True(Intersect.s(new Ray<Float3>(new Float3(-10, 0.5f, 0), Float3.UnitX), box, out Intersect.RayHitResult<Float3> boxHit));
            Near(new Float3(-1, 0.5f, 0), boxHit.HitPoint);
            Assert.False(Intersect.s(new Ray<Float3>(new Float3(-10, 0.5f, 0), -Float3.UnitX), box, out boxHit));
        }

        [Fact]
        public void PolygonToolsOnSquare()
        {
            var square = new[] { new Float2(0, 0), new Float2(4, 0), new Float2(4, 4), new Float2(0, 4) };

            Assert.True(square.ContainsPoint(new Float2(1, 3)));
            Assert.False(square.ContainsPoint(new Float2(4.5f, 2)));
            Assert.True(square.ContainsPoint(new Float2(4.5f, 2), 0.5f));
            Assert.Equal(16f, Enumerable.Reverse(square).ToArray().GetArea(), 4);
            Assert.Equal(new Float2(2, 2), square.ComputeCentroid());
            Assert.Equal(3, square.GetSegments(false).Count());
            Assert.Equal(4, square.GetSegments().Count());

            // Counter-clockwise, so a positive offset grows the square.
            Assert.Equal(new Float2(-1, -1), square.ScalePolygon(1)[0]);
            Assert.Equal(new Float2(3, 3), square.ScalePolygon(-1)[2]);

            var hull = ConvexHull.CalculateConvexHull(square.Concat(new[] { new Float2(2, 2), new Float2(2, 0) }).ToList());
            Assert.Equal(square.OrderBy(p => p.X).ThenBy(p => p.Y), hull.OrderBy(p => p.X).ThenBy(p => p.Y));
        }

        [Fact]
        public void SliceByALineThatOnlyTouchesACornerGivesNoEdge()
        {
            var room = new ExtendedPolygonStructures.Polygon(new[] { new Float2(0, 0), new Float2(4000, 0), new Float2(4000, 3000), new Float2(0, 3000) });
            var angle = Angle.FromDegrees(96).ToRadians();
            var line = new LineN<Float2>(new Float2(4000, 3000), new Float2(System.MathF.Cos(angle), System.MathF.Sin(angle)));

            room.Slice(line, true, out var edge);

            Assert.Null(edge);
        }

        [Fact]
        public void PointsMapFindsPointsWithinItsRadius()
        {
            // The map takes epsilon as its radius.
            var map = new PointsMap2KdTree<string>(0.2f);
            map.Add(new Float2(3, 3), "a");
            Assert.True(map.TryGetValue(new Float2(3.1f, 3.1f), out var found));
            Assert.Equal("a", found);
            Assert.False(map.TryGetValue(new Float2(3.2f, 3.2f), out _));
            Assert.Equal("b", map.GetOrAdd(new Float2(6, 6), () => "b"));
            Assert.Equal("b", map.GetOrAdd(new Float2(6.1f, 6), () => "c"));
        }
    }
}
