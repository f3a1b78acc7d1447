/*
 * A filled shape whose geometry is an Area from the Geom2D library. Setting Area raises the change
 * notification, and bounds and hit testing both delegate to the Area. Construct and FillCloned
 * plug into the base Clone, so each copy gets its own cloned Area.
 */
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Drawing.Shapes
{
    public class AreaShape : FilledShapeBase<AreaShape>
    {
        private Area _area;

        public AreaShape()
        {
        }

        public Area Area
        {
            get { return _area; }
            set { _area = value; NotifyChanged(); }
        }
        public override BoundingBoxN<Float2> GetBoundingRect()
        {
            // Area must be assigned first; with a null Area, this call throws, as do FillCloned
            // and ContainsPoint.
            Rectangle2D bounds = Area.GetBounds();
            return Convert.ToBoundingBox(bounds);
        }
        protected override AreaShape Construct()
        {
            return new AreaShape();
        }
        protected override void FillCloned(AreaShape clone)
        {
            clone.Area = Area.Clone();
        }
        /// <summary>
        /// Exact hit first; with tolerance, hits when the area intersects a square of side
        /// 4*tolerance around the point.
        /// </summary>
        public override bool ContainsPoint(Float2 point, float tolerance)
        {
            var result = Area.Contains(new Point2D(point.X, point.Y));
            if ( result )
                return true;

            // Only an exact zero tolerance skips the inflated test; any positive value, however
            // small, builds a rectangle Area around the point.
            if (tolerance.Equals(0))
                return false;

            return Area.IntersectsArea(new Area(Convert.ToRectangle(BoundingBoxN.Inflate(point, tolerance*2))));
        }
    }
}
