// Stand-in for Poly2Tri's DelaunayTriangle: one result triangle, its corners counter-clockwise.
// The stand-in does not make the triangles Delaunay; only the name is kept.
namespace Poly2Tri
{
    public class DelaunayTriangle
    {
        public DelaunayTriangle(TriangulationPoint p1, TriangulationPoint p2, TriangulationPoint p3)
        {
            Points = new FixedArray3<TriangulationPoint>(p1, p2, p3);
        }

        public FixedArray3<TriangulationPoint> Points { get; private set; }
    }
}
