using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// Orders lines by their distance from a point, nearest first.
    /// </summary>
    public class LinesDistanceComparer : IComparer<Line2D>
    {
        private readonly Point2D _point;

        public LinesDistanceComparer(Point2D p)
        {
            _point = p;
        }

        public int Compare(Line2D a, Line2D b)
        {
            return a.PtSegDistSq(_point).CompareTo(b.PtSegDistSq(_point));
        }
    }
}
