using System;
using GalmeRel;

namespace Priteza.Geom2D
{
    [Serializable]
    public struct Vector2D
    {
        public double X;
        public double Y;

        public static readonly Vector2D OrtX = new Vector2D(1, 0);
        public static readonly Vector2D OrtY = new Vector2D(0, 1);

        public Vector2D(double x, double y)
        {
            X = x;
            Y = y;
        }

        /// <summary>
        /// The vector that leads from one point to the other.
        /// </summary>
        public Vector2D(Point2D from, Point2D to)
        {
            X = to.X - from.X;
            Y = to.Y - from.Y;
        }

        /// <summary>
        /// The vector from the origin to p.
        /// </summary>
        public Vector2D(Point2D p)
        {
            X = p.X;
            Y = p.Y;
        }

        public Vector2D(Float2 v)
        {
            X = v.X;
            Y = v.Y;
        }

        /// <summary>
        /// Which way v turns from this vector: Counterclockwise when the cross product is
        /// positive (v lies to the left with the Y axis up), Clockwise when negative, Unknown when
        /// the two are parallel.
        /// </summary>
        public Directions CalculateDirection(Vector2D v)
        {
            double cross = X * v.Y - Y * v.X;
            if (cross > 0)
            {
                return Directions.Counterclockwise;
            }
            if (cross < 0)
            {
                return Directions.Clockwise;
            }
            return Directions.Unknown;
        }

        /// <summary>
        /// The signed angle in radians, in (-PI, PI], by which this vector turns onto v;
        /// positive counterclockwise.
        /// </summary>
        public double GetAngle(Vector2D v)
        {
            double cross = X * v.Y - Y * v.X;
            return Math.Atan2(cross, this * v);
        }

        public double Length()
        {
            return Math.Sqrt(X * X + Y * Y);
        }

        /// <summary>
        /// This vector turned a quarter turn counterclockwise; its length is kept.
        /// </summary>
        public Vector2D Normal()
        {
            return new Vector2D(-Y, X);
        }

        /// <summary>
        /// Scales this vector to length 1 in place and returns the result. A zero vector stays
        /// zero.
        /// </summary>
        public Vector2D Normalize()
        {
            double len = Length();
            if (len > 0)
            {
                X /= len;
                Y /= len;
            }
            return this;
        }

        /// <summary>
        /// This vector turned by angle radians counterclockwise.
        /// </summary>
        public Vector2D Rotate(double angle)
        {
            double cos = Math.Cos(angle);
            double sin = Math.Sin(angle);
            return new Vector2D(X * cos - Y * sin, X * sin + Y * cos);
        }

        public static Vector2D operator +(Vector2D a, Vector2D b)
        {
            return new Vector2D(a.X + b.X, a.Y + b.Y);
        }

        /// <summary>
        /// Dot product.
        /// </summary>
        public static double operator *(Vector2D a, Vector2D b)
        {
            return a.X * b.X + a.Y * b.Y;
        }

        public static Vector2D operator *(Vector2D a, double b)
        {
            return new Vector2D(a.X * b, a.Y * b);
        }

        public static Vector2D operator *(double a, Vector2D b)
        {
            return b * a;
        }

        public static Vector2D operator -(Vector2D a)
        {
            return new Vector2D(-a.X, -a.Y);
        }

        public override string ToString()
        {
            return "<" + X + "; " + Y + ">";
        }
    }
}
