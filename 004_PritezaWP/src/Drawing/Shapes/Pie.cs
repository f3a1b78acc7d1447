using Alpha;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Shapes
{
    /// <summary>
    /// Ellipse sector centred on Location with radii RadiusX and RadiusY; defaults to a full
    /// circle.
    /// </summary>
    public class Pie : FilledShapeBase<Pie>
    {
        private Float2 _location;
        private float _radiusX;
        private float _radiusY;
        private Angle _startDegree = Angle.FromDegrees(0);
        private Angle _endDegree = Angle.FromDegrees(360);

        public Pie()
        {
        }

        public Float2 Location
        {
            get { return _location; }
            set
            {
                // Listeners run before the new value is stored, so they read the previous value.
                NotifyChanged();
                _location = value;
            }
        }

        public float RadiusX
        {
            get { return _radiusX; }
            set
            {
                NotifyChanged();
                _radiusX = value;
            }
        }

        public float RadiusY
        {
            get { return _radiusY; }
            set
            {
                NotifyChanged();
                _radiusY = value;
            }
        }

        public Angle StartDegree
        {
            get { return _startDegree; }
            set
            {
                NotifyChanged();
                _startDegree = value;
            }
        }

        public Angle EndDegree
        {
            get { return _endDegree; }
            set
            {
                NotifyChanged();
                _endDegree = value;
            }
        }

        /// <summary>
        /// Box of the whole ellipse, e.g. radii 3 and 2 at the origin give -3..3 by -2..2, whatever
        /// the angles.
        /// </summary>
        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            // return a truly minimal BR
            return BoundingBoxN.Inflate(Location, new Float2(RadiusX, RadiusY));
        }

        protected override Pie Construct()
        {
            return new Pie();
        }

        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            // Only X is scaled, so picking treats the shape as a circle of radius RadiusY; RadiusY
            // of zero divides by zero.
            float ratio = _radiusX / _radiusY;
            var expandedPoint = new Float2(point.X * ratio, point.Y);

            // Reach is the distance from Location to Location shifted by RadiusY in both axes,
            // about 1.41 times RadiusY, plus tolerance.
            Float2 expandedLocation = Location.Add(RadiusY);
            float oursideRadius = Location.DistanceTo(expandedLocation) + tolerance;
            float placeDistance = Location.DistanceTo(expandedPoint);

            // Start and end angles are ignored, so the test covers the full ellipse.
            return oursideRadius >= placeDistance;
        }

        /// <summary>
        /// Copies every field so the clone matches; listeners are not copied.
        /// </summary>
        protected override void FillCloned(Pie clone)
        {
            clone._location = _location;
            clone._radiusX = _radiusX;
            clone._radiusY = _radiusY;
            clone._startDegree = _startDegree;
            clone._endDegree = _endDegree;
        }
    }
}
