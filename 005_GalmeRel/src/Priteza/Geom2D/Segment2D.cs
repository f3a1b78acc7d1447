using System;

namespace Priteza.Geom2D
{
    /// <summary>
    /// A line between P1 and P2 that counts only between its ends.
    /// </summary>
    [Serializable]
    public class Segment2D : StreightLine2D
    {
        public Segment2D(Point2D p1, Point2D p2)
            : base(p1, p2)
        {
        }

        public Segment2D(Point2D p1, Vector2D v)
            : base(p1, v)
        {
        }

        public double Length
        {
            get { return SegmentLength(); }
        }

        public Segment2D Clone()
        {
            return new Segment2D(P1, P2);
        }

        /// <summary>
        /// True when the two segments cross. With includeEnds a point of one segment lying on the
        /// other (a touching end) counts as a crossing; without it the segments must pass through
        /// each other.
        /// </summary>
        public bool CrossedWith(Segment2D other, bool includeEnds)
        {
            double a1 = Side(P1, P2, other.P1);
            double a2 = Side(P1, P2, other.P2);
            double b1 = Side(other.P1, other.P2, P1);
            double b2 = Side(other.P1, other.P2, P2);
            if (includeEnds)
            {
                if (a1 == 0 && a2 == 0)
                {
                    // On one line: they touch when their extents along it overlap.
                    return Overlaps(P1.X, P2.X, other.P1.X, other.P2.X) && Overlaps(P1.Y, P2.Y, other.P1.Y, other.P2.Y);
                }
                return a1 * a2 <= 0 && b1 * b2 <= 0;
            }
            return a1 * a2 < 0 && b1 * b2 < 0;
        }

        /// <summary>
        /// The cross product (b - a) x (p - a): its sign tells the side of p.
        /// </summary>
        private static double Side(Point2D a, Point2D b, Point2D p)
        {
            return (b.X - a.X) * (p.Y - a.Y) - (b.Y - a.Y) * (p.X - a.X);
        }

        private static bool Overlaps(double a1, double a2, double b1, double b2)
        {
            return Math.Max(a1, a2) >= Math.Min(b1, b2) && Math.Max(b1, b2) >= Math.Min(a1, a2);
        }
    }
}
