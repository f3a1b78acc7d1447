using Clipper2Lib;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// The start point of a ring of <see cref="Area.curves"/>.
    /// </summary>
    public class Order0 : Curve
    {
        public Order0(double x, double y)
            : base(new[] { x, y })
        {
        }

        public override PathIteratorSeg SegmentType
        {
            get { return PathIteratorSeg.MoveTo; }
        }

        internal override void Flatten(double x0, double y0, double flatness, PathD path)
        {
            path.Add(new PointD(EndX, EndY));
        }
    }
}
