/*
 * Shape drawn from a point array with a pen; the Pen and Points setters raise the change
 * notification, bounds come from the points, and picking passes them to PolygonTools.
 */
using Alpha;
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public class Path : ShapeBase<Path>
    {
        public Path()
        {
        }

        private Pen _pen;
        private Float2[] _points;

        public Pen Pen
        {
            get { return _pen; }
            set
            {
                _pen = value;
                NotifyChanged();
            }
        }

        public Float2[] Points
        {
            get { return _points; }
            set
            {
                _points = value;
                NotifyChanged();
            }
        }

        public override Path Clone()
        {
            // The clone shares the same point array, so editing elements of one shows in the
            // other; assigning Points replaces the array only on that shape.
            return new Path {_pen = _pen, _points = _points};
        }

        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            // Starts from a zero-size box at a point and widens it with Combine for each point.
            return Points.Aggregate(t => new BoundingBoxN<Float2>(t, t), (r, point) => r.Combine(point));
        }

        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            // Only an exact tolerance of 0 selects the overload without tolerance.
            return tolerance.Equals(0f) ? PolygonTools.ContainsPoint(_points, point) : PolygonTools.ContainsPoint(_points, point, tolerance);
        }
    }
}
