// Stand-in for Poly2Tri's TriangulationPoint (the Poly2Tri triangulation library is not served
// on NuGet): a corner of the input and of the resulting triangles.
namespace Poly2Tri
{
    public class TriangulationPoint
    {
        public TriangulationPoint(double x, double y)
        {
            X = x;
            Y = y;
        }

        public double X { get; set; }

        public double Y { get; set; }
    }
}
