using Priteza.WP;
using Priteza.WP.Views.TwoD.Constraints;
using Xunit;

namespace Priteza.Tests.Views
{
    public class WallConstraintTests
    {
        [Fact]
        public void MovingAKnotIsRefusedOnlyWhenAWallWouldBecomeTooShort()
        {
            var room = ViewsTestRoom.Corner();
            var corner = room.Walls[0].EndKnot;
            var minimum = Settings.MinimumWallLength.ToMM();

            // Pulling the corner back to within the minimum of the first wall's start.
            Assert.True(WallLengthConstraint.ConstrainWallKnot(room, corner, ViewsTestRoom.At(-(1000 - minimum / 2), 0)));
            Assert.False(WallLengthConstraint.ConstrainWallKnot(room, corner, ViewsTestRoom.At(-500, 0)));
            // The room itself is left as it was.
            Assert.Equal(1000f, corner.Location.X.ToMM());
        }
    }
}
