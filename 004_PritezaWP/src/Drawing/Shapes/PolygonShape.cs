/*
 * Filled polygon shape whose outer path and optional holes are held in one Polygon. Bounds come
 * from the outer path only, and picking accepts a point that is inside the outer path and in no
 * hole. The Path setter raises the change notification; Construct and FillCloned supply a fresh
 * shape and carry the polygon over to it.
 */
using Alpha;
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
    public class PolygonShape : FilledShapeBase<PolygonShape>
    {
        public PolygonShape()
        {
        }

        /// <summary>
        /// Starts with an empty outline and an empty hole list.
        /// </summary>
        private Polygon _polygon = new Polygon(new Float2[] { }, new Float2[][] { });

        public Float2[] Path
        {
            get { return _polygon.Path; }
            set
            {
                // Replaces the outline of this shape's own polygon copy; clones keep theirs.
                _polygon.Path = value;
                NotifyChanged();
            }
        }

        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            return _polygon.Path.Aggregate(t => new BoundingBoxN<Float2>(t, t), (r, point) => r.Combine(point));
        }

        protected override PolygonShape Construct()
        {
            return new PolygonShape();
        }

        /// <summary>
        /// The clone gets its own copy of the polygon (sharing its arrays), so setting Path on one leaves the other.
        /// </summary>
        protected override void FillCloned(PolygonShape clone)
        {
            clone._polygon = _polygon;
        }

        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            // Only an exact tolerance of 0 takes the overload without tolerance; each hole test
            // follows the same rule.
            bool result = (tolerance.Equals(0f) ? PolygonTools.ContainsPoint(_polygon.Path, point) : PolygonTools.ContainsPoint(_polygon.Path, point, tolerance));
            if (!result)
                return false;

            // Holes may be null, and then the outline test alone decides.
            if (_polygon.Holes != null)
            {
                foreach (Float2[] hole in _polygon.Holes)
                {
                    // The hole tests get the same tolerance as the outline test.
                    bool isInHole = tolerance.Equals(0f) ? PolygonTools.ContainsPoint(hole, point) : PolygonTools.ContainsPoint(hole, point, tolerance);
                    if (isInHole)
                        return false;
                }
            }

            return true;
        }
    }
}
