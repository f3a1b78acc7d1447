// Stand-in for Poly2Tri's PolygonPoint: a point of a polygon outline.
namespace Poly2Tri
{
    public class PolygonPoint : TriangulationPoint
    {
        public PolygonPoint(double x, double y)
            : base(x, y)
        {
        }
    }
}
