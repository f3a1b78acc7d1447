using GalmeRel;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom2D
{
    /// <summary>
    /// Converts between the planner's float boxes and the double rectangles of the shapes.
    /// </summary>
    public static class Convert
    {
        public static BoundingBoxN<Float2> ToBoundingBox(Rectangle2D r)
        {
            return new BoundingBoxN<Float2>(new Float2((float)r.MinX, (float)r.MinY), new Float2((float)r.MaxX, (float)r.MaxY));
        }

        public static Rectangle2D ToRectangle(BoundingBoxN<Float2> b)
        {
            return new Rectangle2D(new Point2D(b.Minimum.X, b.Minimum.Y), new Point2D(b.Maximum.X, b.Maximum.Y));
        }
    }
}
