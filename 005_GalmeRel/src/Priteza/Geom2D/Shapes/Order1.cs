using Clipper2Lib;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A straight piece of an area outline.
    /// </summary>
    public class Order1 : Curve
    {
        public Order1(double x, double y)
            : base(new[] { x, y })
        {
        }

        public override PathIteratorSeg SegmentType
        {
            get { return PathIteratorSeg.LineTo; }
        }

        internal override void Flatten(double x0, double y0, double flatness, PathD path)
        {
            path.Add(new PointD(EndX, EndY));
        }
    }
}
