using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Constraints.Helpers;
using Xunit;

namespace Priteza.Tests.Views
{
    public class WallDrawingConstraintTests
    {
        /// <summary>Walls chained through two-wall knots along the points; both ends stay free.</summary>
        private static Room Chain(params float[] xy)
        {
            var room = new Room(Distance.FromMM(2500));
            WallKnot start = null;
            for (int i = 0; i + 3 < xy.Length; i += 2)
            {
                var wall = new Wall { Thickness = Distance.FromMM(100) };
                if (start == null)
                {
                    start = new WallKnot1 { Wall = wall, Location = ViewsTestRoom.At(xy[i], xy[i + 1]) };
                }
                else
                {
                    var previous = room.Walls[room.Walls.Count - 1];
                    start = new WallKnot2 { PreviousWall = previous, NextWall = wall, Location = previous.EndKnot.Location };
                    previous.EndKnot = start;
                }
                wall.StartKnot = start;
                wall.EndKnot = new WallKnot1 { Wall = wall, Location = ViewsTestRoom.At(xy[i + 2], xy[i + 3]) };
                room.Walls.Add(wall);
            }
            return room;
        }

        [Fact]
        public void OrthogonalMoveCarriesTheNeighbouringKnotsSoWallsKeepTheirDirection()
        {
            var room = ViewsTestRoom.Corner();
            var free = room.Walls[0].StartKnot;

            Assert.False(free.MoveOrthogonally(ViewsTestRoom.At(0, 300)));
            Assert.Equal(ViewsTestRoom.At(0, 300), room.Walls[0].StartKnot.Location);
            Assert.Equal(ViewsTestRoom.At(1000, 300), room.Walls[0].EndKnot.Location);
            Assert.Equal(ViewsTestRoom.At(1000, 1000), room.Walls[1].EndKnot.Location);
        }

        [Fact]
        public void OrthogonalModeRefusesAMoveThatShortensTheNeighbouringWallWhereAFreeMoveDoesNot()
        {
            var room = ViewsTestRoom.Corner();
            var free = room.Walls[0].StartKnot;
            var delta = ViewsTestRoom.At(0, 950);

            Assert.False(WallConstraint.IsConstrainedKnot(room, free, delta, false));
            Assert.True(WallConstraint.IsConstrainedKnot(room, free, delta, true));
            Assert.False(WallConstraint.IsConstrainedKnot(room, free, ViewsTestRoom.At(0, 500), true));
        }

        [Fact]
        public void OrthogonalModeRefusesAMoveAlongAStraightRun()
        {
            // The end of two collinear walls has no crossing line to follow in orthogonal mode.
            var room = Chain(0, 0, 1000, 0, 2000, 0);
            var end = room.Walls[1].EndKnot;

            Assert.True(WallConstraint.IsConstrainedKnot(room, end, ViewsTestRoom.At(0, 100), true));
            Assert.False(WallConstraint.IsConstrainedKnot(room, end, ViewsTestRoom.At(0, 100), false));
        }

        [Fact]
        public void AFreeEndDroppedOnAnotherFreeEndIsAcceptedButNotWhenStoppingShortOverTheWall()
        {
            // Clockwise, so the walls stand inside the chain and the last one runs into the first.
            var room = Chain(0, 0, 1000, 0, 1000, -1000, 0, -1000, 0, -200);
            var end = room.Walls[3].EndKnot;

            Assert.False(WallConstraint.IsConstrainedKnot(room, end, ViewsTestRoom.At(0, 200), false));
            Assert.True(WallConstraint.IsConstrainedKnot(room, end, ViewsTestRoom.At(0, 160), false));
        }

        [Fact]
        public void ANewWallIsRefusedOnlyWhereItFoldsBackOverThePreviousOne()
        {
            var wall = Chain(0, 0, 1000, 0).Walls[0];
            var end = wall.EndKnot.Location;
            var start = wall.StartKnot.Location;

            // From the free end, and from the free start (inverse), turning either way.
            foreach (var (from, other, back, inverse) in new[] { (end, wall.StartKnot, -1000f, false), (start, wall.EndKnot, 1000f, true) })
            {
                Assert.True(WallAngleConstraint.ConstrainWallCreation(from + ViewsTestRoom.At(back, 20), from, wall, other, inverse));
                Assert.True(WallAngleConstraint.ConstrainWallCreation(from + ViewsTestRoom.At(back, -20), from, wall, other, inverse));
                Assert.False(WallAngleConstraint.ConstrainWallCreation(from + ViewsTestRoom.At(0, 1000), from, wall, other, inverse));
                Assert.False(WallAngleConstraint.ConstrainWallCreation(from + ViewsTestRoom.At(0, -1000), from, wall, other, inverse));
            }
        }

        [Fact]
        public void ANewWallMayJoinAnEndToAStartButNotTwoStarts()
        {
            var room = Chain(0, 0, 1000, 0);
            var second = Chain(0, 1000, 1000, 1000).Walls[0];
            room.Walls.Add(second);

            Assert.False(WallConnectionConstraint.ConstrainWallCreation(room, ViewsTestRoom.At(1000, 0), ViewsTestRoom.At(0, 1000)));
            Assert.True(WallConnectionConstraint.ConstrainWallCreation(room, ViewsTestRoom.At(0, 0), ViewsTestRoom.At(0, 1000)));
            Assert.True(WallConnectionConstraint.ConstrainWallCreation(room, ViewsTestRoom.At(1000, 0), ViewsTestRoom.At(1000, 1000)));
        }
    }
}
