/*
 * Builds the four corners of a rectangular region from an affine transform: a Width by Height box
 * centred on the transform's Offset, converted with ToWebPlannerVector. One method then rotates
 * the corners about that centre by the transform's Angle, and the other returns them unrotated, so
 * both give the same corner order.
 */
using Alpha;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel._2d.Priteza.Geom2D;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public static class RegionDrawer
    {
        /// <summary>
        /// The region's polygon after translation and rotation transformations have been applied
        /// </summary>
        public static Float2[] GetRectangleRegionPolygon(Geom2D.Shapes.AffineTransform transform)
        {
            // These are half-extents around the origin; e.g. Width 4, Height 2 and Offset (10, 5)
            // give corners (8, 4), (12, 4), (12, 6), (8, 6) once the offset is added.
            var left = (float)-transform.Width / 2f;
            var right = (float)(transform.Width / 2f);
            var top = -(float)transform.Height / 2f;
            var bottom = (float)(transform.Height / 2f);

            var points = new[]
            {
                new Float2(left, top) + transform.Offset.ToWebPlannerVector(),
                new Float2(right, top) + transform.Offset.ToWebPlannerVector(),
                new Float2(right, bottom) + transform.Offset.ToWebPlannerVector(),
                new Float2(left, bottom) + transform.Offset.ToWebPlannerVector()
            };

            // Angle is read as radians, and rotating about the Offset, which is the rectangle's
            // centre, keeps the shape centred where it was.
            var angle = Angle.FromRadians((float)transform.Angle);
            
            return points.SelectArray(p=>p.RotateAround(transform.Offset.ToWebPlannerVector(), angle));
        }

        /// <summary>
        /// The region's polygon after translation, without applying rotation
        /// </summary>
        public static Float2[] GetUnrotatedRectangleRegionPolygon(Geom2D.Shapes.AffineTransform transform)
        {
            var left = (float)-transform.Width / 2f;
            var right = (float)(transform.Width / 2f);
            var top = -(float)transform.Height / 2f;
            var bottom = (float)(transform.Height / 2f);
            
            var points = new[]
            {
                new Float2(left, top) + transform.Offset.ToWebPlannerVector(),
                new Float2(right, top) + transform.Offset.ToWebPlannerVector(),
                new Float2(right, bottom) + transform.Offset.ToWebPlannerVector(),
                new Float2(left, bottom) + transform.Offset.ToWebPlannerVector()
            };
            return points;
        }
    }
}
