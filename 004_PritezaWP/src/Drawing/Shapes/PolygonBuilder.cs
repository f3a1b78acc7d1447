/*
 * Produces the four corners of an axis-aligned rectangle from its centre and size, in float or
 * Distance units, optionally rotated about the centre. Every overload funnels into one of the two
 * corner builders. The rotated overloads then map each corner through RotateAround.
 */
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Shapes
{
    public static class PolygonBuilder
    {
        public static Float2[] MakeRectangle(Float2 center, float width, float height)
        {
            // Corners run (+w/2, −h/2), (+w/2, +h/2), (−w/2, +h/2), (−w/2, −h/2); for example,
            // centre (0, 0), width 4 and height 2 give (2, −1), (2, 1), (−2, 1), (−2, −1). Each
            // adjacent pair shares an edge.
            return new[]
            {
                new Float2(center.X + (width/2), center.Y - (height/2)), new Float2(center.X + (width/2), center.Y + (height/2)),
                new Float2(center.X - (width/2), center.Y + (height/2)), new Float2(center.X - (width/2), center.Y - (height/2)),
            };
        }
        public static Float2[] MakeRectangle(Float2 center, Float2 size)
        {
            return MakeRectangle(center, size.X, size.Y);
        }
        public static Distance2[] MakeRectangle(Distance2 center, Distance2 size)
        {
            return MakeRectangle(center, size.X, size.Y);
        }
        public static Distance2[] MakeRectangle(Distance2 center, Distance2 size, Angle rotation)
        {
            return MakeRectangle(center, size.X, size.Y, rotation);
        }
        public static Distance2[] MakeRectangle(Distance2 center, Distance width, Distance height)
        {
            return new[]
            {
                new Distance2(center.X + (width/2), center.Y - (height/2)),
                new Distance2(center.X + (width/2), center.Y + (height/2)),
                new Distance2(center.X - (width/2), center.Y + (height/2)),
                new Distance2(center.X - (width/2), center.Y - (height/2)),
            };
        }
        public static Distance2[] MakeRectangle(Distance2 center, Distance width, Distance height, Angle rotation)
        {
            var points = MakeRectangle(center, width, height);
            // The rotation is applied after the axis-aligned corners are built, pivoting each
            // corner on the centre so the rectangle keeps its centre.
            return points.SelectArray(t => t.RotateAround(center, rotation));
        }
        public static Float2[] MakeRectangle(Float2 center, float width, float height, Angle rotation)
        {
            var points = MakeRectangle(center, width, height);
            return points.SelectArray(t => t.RotateAround(center, rotation));
        }
    }
}
