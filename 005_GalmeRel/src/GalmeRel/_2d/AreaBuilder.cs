/*
 * Wraps a single Area built from a polygon outline and lets callers cut polygons or other areas
 * out of it before taking the result.
 */
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;

namespace GalmeRel._2d
{
    public class AreaBuilder
    {
        private Area area;

        /// <summary>
        /// The constructor is private, so instances come only from FromPolygonPoints.
        /// </summary>
        private AreaBuilder(Float2[] polygonOutline)
        {
            area = AreaTools.FromPolygonPoints(polygonOutline);
        }

        public static AreaBuilder FromPolygonPoints(Float2[] points)
        {
            return new AreaBuilder(points);
        }

        public void SubtractPolygon(Float2[] points)
        {
            Area subArea = AreaTools.FromPolygonPoints(points);
            area.Subtract(subArea);
        }

        public void SubtractArea(Area inputArea)
        {
            area.Subtract(inputArea);
        }

        public Area ToArea()
        {
            return area;
        }
    }
}
