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
    }
}
