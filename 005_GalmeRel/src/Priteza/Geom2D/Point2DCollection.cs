using System.Collections.Generic;
using GalmeRel;

namespace Priteza.Geom2D
{
    public class Point2DCollection : List<Point2D>
    {
        public Point2DCollection()
        {
        }

        public Point2DCollection(IEnumerable<Point2D> points)
            : base(points)
        {
        }

        public void Add(double x, double y)
        {
            Add(new Point2D(x, y));
        }

        /// <summary>
        /// Adds p unless an equal point is already in the list; true when it was added.
        /// </summary>
        public bool AddUnique(Point2D p)
        {
            if (Contains(p))
            {
                return false;
            }
            Add(p);
            return true;
        }

        /// <summary>
        /// Adds p unless a point within epsilon of it is already in the list; true when it was
        /// added.
        /// </summary>
        public bool AddUnique(Point2D p, double epsilon)
        {
            double epsilonSqr = epsilon * epsilon;
            foreach (Point2D point in this)
            {
                if (point.DistanceSqr(p) <= epsilonSqr)
                {
                    return false;
                }
            }
            Add(p);
            return true;
        }

        /// <summary>
        /// The nearest point of the list (the first of equally near ones); NaN for an empty list.
        /// </summary>
        public Point2D GetNearestPointTo(Point2D p)
        {
            Point2D nearest = Point2D.NaN;
            double best = double.MaxValue;
            foreach (Point2D point in this)
            {
                double d = point.DistanceSqr(p);
                if (d < best)
                {
                    best = d;
                    nearest = point;
                }
            }
            return nearest;
        }

        /// <summary>
        /// The points narrowed to float, in the same order.
        /// </summary>
        public Float2[] ToWebPlannerPointCollection()
        {
            var result = new Float2[Count];
            for (int i = 0; i < Count; i++)
            {
                result[i] = new Float2((float)this[i].X, (float)this[i].Y);
            }
            return result;
        }
    }
}
