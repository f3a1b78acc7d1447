using Clipper2Lib;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A cubic Bezier piece of an area outline: two control points, then the end point.
    /// </summary>
    public class Order3 : Curve
    {
        public Order3(double c1x, double c1y, double c2x, double c2y, double x, double y)
            : base(new[] { c1x, c1y, c2x, c2y, x, y })
        {
        }

        public override PathIteratorSeg SegmentType
        {
            get { return PathIteratorSeg.CubicTo; }
        }

        internal override void Flatten(double x0, double y0, double flatness, PathD path)
        {
            Subdivide(x0, y0, GetX(0), GetY(0), GetX(1), GetY(1), EndX, EndY, flatness, 0, path);
        }

        /// <summary>
        /// Halves the curve (de Casteljau) until both control points are within flatness of the
        /// chord.
        /// </summary>
        private static void Subdivide(double x0, double y0, double c1x, double c1y, double c2x, double c2y,
            double x1, double y1, double flatness, int depth, PathD path)
        {
            if (depth >= MaxFlattenDepth || ControlDistance(x0, y0, x1, y1, new[] { c1x, c1y, c2x, c2y }) <= flatness)
            {
                path.Add(new PointD(x1, y1));
                return;
            }
            double ax = (x0 + c1x) / 2, ay = (y0 + c1y) / 2;
            double bx = (c1x + c2x) / 2, by = (c1y + c2y) / 2;
            double cx = (c2x + x1) / 2, cy = (c2y + y1) / 2;
            double abx = (ax + bx) / 2, aby = (ay + by) / 2;
            double bcx = (bx + cx) / 2, bcy = (by + cy) / 2;
            double mx = (abx + bcx) / 2, my = (aby + bcy) / 2;
            Subdivide(x0, y0, ax, ay, abx, aby, mx, my, flatness, depth + 1, path);
            Subdivide(mx, my, bcx, bcy, cx, cy, x1, y1, flatness, depth + 1, path);
        }
    }
}
