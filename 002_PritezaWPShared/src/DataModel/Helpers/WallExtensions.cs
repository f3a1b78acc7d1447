/*
 * Steps from a wall to its neighbour through the WallKnot2 at its end or start. Each method
 * returns null when that knot is null or is of another knot type.
 */
namespace Priteza.WP.Shared.DataModel.Helpers
{
    public static class WallExtensions
    {
        public static Wall NextWall(this Wall wall)
        {
            var typedEndKnot = wall.EndKnot as WallKnot2;
            return typedEndKnot == null ? null : typedEndKnot.NextWall;
        }

        public static Wall PreviousWall(this Wall wall)
        {
            var typedStartKnot = wall.StartKnot as WallKnot2;
            return typedStartKnot == null ? null : typedStartKnot.PreviousWall;
        }
    }
}
