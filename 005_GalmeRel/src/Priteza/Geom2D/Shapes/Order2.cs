using Clipper2Lib;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A quadratic Bezier piece of an area outline: one control point, then the end point.
    /// </summary>
    public class Order2 : Curve
    {
        public Order2(double cx, double cy, double x, double y)
            : base(new[] { cx, cy, x, y })
        {
        }

        public override PathIteratorSeg SegmentType
        {
            get { return PathIteratorSeg.QuadTo; }
        }

        internal override void Flatten(double x0, double y0, double flatness, PathD path)
        {
            Subdivide(x0, y0, GetX(0), GetY(0), EndX, EndY, flatness, 0, path);
        }

        /// <summary>
        /// Halves the curve (de Casteljau) until the control point is within flatness of the chord.
        /// </summary>
        private static void Subdivide(double x0, double y0, double cx, double cy, double x1, double y1,
            double flatness, int depth, PathD path)
        {
            if (depth >= MaxFlattenDepth || ControlDistance(x0, y0, x1, y1, new[] { cx, cy }) <= flatness)
            {
                path.Add(new PointD(x1, y1));
                return;
            }
            double ax = (x0 + cx) / 2, ay = (y0 + cy) / 2;
            double bx = (cx + x1) / 2, by = (cy + y1) / 2;
            double mx = (ax + bx) / 2, my = (ay + by) / 2;
            Subdivide(x0, y0, ax, ay, mx, my, flatness, depth + 1, path);
            Subdivide(mx, my, bx, by, x1, y1, flatness, depth + 1, path);
        }
    }
}
