/*
 * Elliptical sector shape centred at Location, with radii along X and Y and start and end angles
 * that default to a full turn. Each setter stores the value and then raises the change
 * notification. Bounds and picking use only the centre and the radii, so StartDegree and EndDegree
 * never narrow them. Construct gives a fresh Pie and FillCloned copies the five Pie fields into a
 * clone.
 */
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Shapes
{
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
                // Listeners run after the new value is stored, so they read the new value.
                _location = value;
                NotifyChanged();
            }
        }

        public float RadiusX
        {
            get { return _radiusX; }
            set
            {
                _radiusX = value;
                NotifyChanged();
            }
        }

        public float RadiusY
        {
            get { return _radiusY; }
            set
            {
                _radiusY = value;
                NotifyChanged();
            }
        }

        public Angle StartDegree
        {
            get { return _startDegree; }
            set
            {
                _startDegree = value;
                NotifyChanged();
            }
        }

        public Angle EndDegree
        {
            get { return _endDegree; }
            set
            {
                _endDegree = value;
                NotifyChanged();
            }
        }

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
            // Only X is scaled about Location, so picking treats the shape as a circle of radius
            // RadiusY; RadiusX of zero divides by zero.
            float ratio = _radiusY / _radiusX;
            // Example: Location (0,0), RadiusX 4, RadiusY 2, point (4,0): ratio 0.5 maps it to
            // (2,0), distance 2, and with tolerance 0 the point lies on the edge and counts as
            // inside.
            var expandedPoint = new Float2(Location.X + (point.X - Location.X) * ratio, point.Y);

            // Reach is RadiusY plus tolerance.
            float oursideRadius = RadiusY + tolerance;
            float placeDistance = Location.DistanceTo(expandedPoint);

            // Tolerance is added after scaling, so along X it is stretched by 1/ratio: with ratio
            // 0.5 and tolerance 1, reach along X is 6 units rather than 5.
            return oursideRadius >= placeDistance;
        }

        /// <summary>
        /// Copies only the five fields Pie declares; state held in base classes is not set here.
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
