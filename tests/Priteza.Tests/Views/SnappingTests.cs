using System.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Snapping;
using Xunit;

namespace Priteza.Tests.Views
{
    public class SnappingTests
    {
        private static readonly ViewInformation View = new ViewInformation(Distance.FromMM(100),
            new Distance2Rectangle(ViewsTestRoom.At(0, 0), ViewsTestRoom.At(2000, 2000)),
            new Distance2Rectangle(ViewsTestRoom.At(0, 0), ViewsTestRoom.At(2000, 2000)));

        private static Float2 Snap(ISnappingInformation information, float x, float y)
        {
            var result = SnappingSolver2.SnapPoints(new[] { new Float2(x, y) }, new FreeMovementProvider(),
                information.GetSnappingPrimitives(View).ToList(), EmptyConstraint.Instance, 10f);
            return result == null ? new Float2(0, 0) : result.Delta;
        }

        [Fact]
        public void GridSnapsToTheNearestCrossingWithinReach()
        {
            var grid = new GridSnappingInformation();

            Assert.True(Snap(grid, 103, 298).EpsilonEquals(new Float2(-3, 2), 0.01f));
            // Too far from every line: no move.
            Assert.True(Snap(grid, 150, 150).EpsilonEquals(new Float2(0, 0), 0.01f));
        }

        [Fact]
        public void PointsSnapOntoTheWallLineAndOntoItsEnd()
        {
            var wall = ViewsTestRoom.OneWall(0, 0, 1000, 0).Walls[0];

            Assert.True(Snap(new WallSnappingInformation(wall), 500, 7).EpsilonEquals(new Float2(0, -7), 0.01f));
            Assert.True(Snap(new WallKnotSnappingInformation(wall.EndKnot), 1004, 3).EpsilonEquals(new Float2(-4, -3), 0.01f));
        }
    }
}
