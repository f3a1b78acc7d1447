using System;

namespace Priteza.Geom2D
{
    /// <summary>
    /// A point with double coordinates. Point2D.NaN stands for "no point" (e.g. no crossing).
    /// </summary>
    [Serializable]
    public struct Point2D
    {
        public double X;
        public double Y;

        public static readonly Point2D NaN = new Point2D(double.NaN, double.NaN);
        public static readonly Point2D Zero = new Point2D(0, 0);

        public Point2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        public Point2D(Point2D p)
        {
            X = p.X;
            Y = p.Y;
        }

        public static bool IsNaN(Point2D p)
        {
            return p.IsNaN();
        }

        /// <summary>
        /// True when either coordinate is NaN.
        /// </summary>
        public bool IsNaN()
        {
            return double.IsNaN(X) || double.IsNaN(Y);
        }

        public double Distance(Point2D p)
        {
            return Math.Sqrt(DistanceSqr(p));
        }

        public double DistanceSqr(Point2D p)
        {
            double dx = p.X - X;
            double dy = p.Y - Y;
            return dx * dx + dy * dy;
        }

        public static Point2D operator +(Point2D p, Vector2D v)
        {
            return new Point2D(p.X + v.X, p.Y + v.Y);
        }

        public static Point2D operator -(Point2D p, Vector2D v)
        {
            return new Point2D(p.X - v.X, p.Y - v.Y);
        }

        /// <summary>
        /// The vector that leads from b to a.
        /// </summary>
        public static Vector2D operator -(Point2D a, Point2D b)
        {
            return new Vector2D(a.X - b.X, a.Y - b.Y);
        }

        /// <summary>
        /// Exact comparison of both coordinates; NaN points are never equal.
        /// </summary>
        public static bool operator ==(Point2D a, Point2D b)
        {
            return a.X == b.X && a.Y == b.Y;
        }

        public static bool operator !=(Point2D a, Point2D b)
        {
            return !(a == b);
        }

        public override bool Equals(object obj)
        {
            return obj is Point2D && this == (Point2D)obj;
        }

        public override int GetHashCode()
        {
            return X.GetHashCode() * 397 ^ Y.GetHashCode();
        }

        public override string ToString()
        {
            return "(" + X + "; " + Y + ")";
        }
    }
}
