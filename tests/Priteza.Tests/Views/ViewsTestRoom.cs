using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;

namespace Priteza.Tests.Views
{
    /// <summary>
    /// Rooms for the view tests, in millimetres: walls 100 thick, 2500 high.
    /// </summary>
    internal static class ViewsTestRoom
    {
        public static Distance2 At(float x, float y)
        {
            return new Distance2(Distance.FromMM(x), Distance.FromMM(y));
        }

        /// <summary>One wall from (x1, y1) to (x2, y2).</summary>
        public static Room OneWall(float x1, float y1, float x2, float y2)
        {
            var wall = new Wall { Thickness = Distance.FromMM(100) };
            wall.StartKnot = new WallKnot1 { Wall = wall, Location = At(x1, y1) };
            wall.EndKnot = new WallKnot1 { Wall = wall, Location = At(x2, y2) };
            var room = new Room(Distance.FromMM(2500));
            room.Walls.Add(wall);
            return room;
        }

        /// <summary>Two walls (0,0)-(1000,0)-(1000,1000) sharing the corner knot.</summary>
        public static Room Corner()
        {
            var first = new Wall { Thickness = Distance.FromMM(100) };
            var second = new Wall { Thickness = Distance.FromMM(100) };
            var corner = new WallKnot2 { PreviousWall = first, NextWall = second, Location = At(1000, 0) };
            first.StartKnot = new WallKnot1 { Wall = first, Location = At(0, 0) };
            first.EndKnot = corner;
            second.StartKnot = corner;
            second.EndKnot = new WallKnot1 { Wall = second, Location = At(1000, 1000) };
            var room = new Room(Distance.FromMM(2500));
            room.Walls.Add(first);
            room.Walls.Add(second);
            return room;
        }
    }
}
