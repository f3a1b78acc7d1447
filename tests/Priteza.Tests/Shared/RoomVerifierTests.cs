using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Xunit;

namespace Priteza.Tests.SharedTests
{
    public class RoomVerifierTests
    {
        // Walls w[0..n-1] joined in a ring by shared knots.
        private static Wall[] Ring(int n)
        {
            var walls = new Wall[n];
            for (int i = 0; i < n; i++)
            {
                walls[i] = new Wall();
            }
            for (int i = 0; i < n; i++)
            {
                var knot = new WallKnot2 { PreviousWall = walls[i], NextWall = walls[(i + 1) % n] };
                walls[i].EndKnot = knot;
                walls[(i + 1) % n].StartKnot = knot;
            }
            return walls;
        }

        private static Room RoomOf(params Wall[] walls)
        {
            var room = new Room(Distance.FromMM(2500));
            room.Walls.AddRange(walls);
            return room;
        }

        [Fact]
        public void ClosedLoopPassesAndLoopWithAMissingWallFails()
        {
            var walls = Ring(3);
            Assert.True(RoomOf(walls).VerifyWallsConnections());
            Assert.False(RoomOf(walls[0], walls[1]).VerifyWallsConnections());
        }

        [Fact]
        public void OpenChainWithEndKnotsPassesAndWallWithoutKnotFails()
        {
            var first = new Wall();
            var second = new Wall();
            var joint = new WallKnot2 { PreviousWall = first, NextWall = second };
            first.StartKnot = new WallKnot1 { Wall = first };
            first.EndKnot = joint;
            second.StartKnot = joint;
            second.EndKnot = new WallKnot1 { Wall = second };
            Assert.True(RoomOf(first, second).VerifyWallsConnections());

            second.EndKnot = null;
            Assert.False(RoomOf(first, second).VerifyWallsConnections());
        }
    }
}
