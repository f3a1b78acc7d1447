// Stand-in for Poly2Tri's Polygon: an outline with holes; Triangles is filled by P2T.Triangulate
// and is null before that.
using System.Collections.Generic;

namespace Poly2Tri
{
    public class Polygon
    {
        private readonly List<PolygonPoint> _points;
        private readonly List<Polygon> _holes = new List<Polygon>();

        public Polygon(IEnumerable<PolygonPoint> points)
        {
            _points = new List<PolygonPoint>(points);
        }

        internal IList<PolygonPoint> Points
        {
            get { return _points; }
        }

        internal IList<Polygon> Holes
        {
            get { return _holes; }
        }

        public IList<DelaunayTriangle> Triangles { get; internal set; }

        public void AddHole(Polygon poly)
        {
            _holes.Add(poly);
        }
    }
}
