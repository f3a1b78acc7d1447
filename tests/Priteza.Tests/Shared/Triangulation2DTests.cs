using System.Linq;
using GalmeRel;
using Priteza.WP.Shared.Geometry.Triangulation;
using Xunit;

namespace Priteza.Tests.SharedTests
{
    public class Triangulation2DTests
    {
        [Fact]
        public void OutlineWithAHoleIsCoveredByItsTriangles()
        {
            var outline = new[] { new Float2(0, 0), new Float2(10, 0), new Float2(10, 10), new Float2(0, 10), new Float2(0, 0) };
            var hole = new[] { new Float2(3, 3), new Float2(3, 7), new Float2(7, 7), new Float2(7, 3) };

            var triangles = Triangulation2D.Triangulate(outline, hole);

            Assert.Equal(84, triangles.Sum(t => System.Math.Abs(t.Area)), 3);
            Assert.DoesNotContain(triangles, t => new[] { t.P1, t.P2, t.P3 }.Sum(p => p.X) / 3 is > 3 and < 7
                && new[] { t.P1, t.P2, t.P3 }.Sum(p => p.Y) / 3 is > 3 and < 7);
        }

        [Fact]
        public void CachedMeshIsNotReturnedForSwappedArguments()
        {
            var size = new Float3(2, 4, 1);
            var first = MeshBuilder.BuildPyramide(Float3.Zero, Float3.UnitZ, Float3.UnitY, Float3.UnitX, size);
            var swapped = MeshBuilder.BuildPyramide(Float3.Zero, Float3.UnitZ, Float3.UnitX, Float3.UnitY, size);

            Assert.Equal(2, first.Points.Max(p => p.X) - first.Points.Min(p => p.X), 3);
            Assert.Equal(4, swapped.Points.Max(p => p.X) - swapped.Points.Min(p => p.X), 3);
        }
    }
}
