using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D;
using Priteza.Geom2D.Triangulation;

namespace GalmeRel._2d.Priteza.Geom2D
{
    /// <summary>
    /// Turns the double-precision 2D types into the planner's float ones.
    /// </summary>
    public static class Geom2DConversionExtensions
    {
        public static Float2 ToWebPlannerPoint(this Point2D p)
        {
            return new Float2((float)p.X, (float)p.Y);
        }

        public static Float2 ToWebPlannerVector(this Vector2D v)
        {
            return new Float2((float)v.X, (float)v.Y);
        }

        /// <summary>
        /// One point array per ring of the collection; inner rings are not included.
        /// </summary>
        public static List<Float2[]> ToWebPlannerRingPointCollection(this RingCollection p)
        {
            return p.Select(ring => ring.Points.Select(point => point.ToWebPlannerPoint()).ToArray()).ToList();
        }
    }
}
