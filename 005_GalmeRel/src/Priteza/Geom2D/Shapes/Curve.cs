using System;
using Clipper2Lib;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// One piece of an <see cref="Area"/> outline. Area.curves holds its rings one after another:
    /// each ring starts with an <see cref="Order0"/> (its start point) and goes on with line, quad
    /// and cubic pieces; the ring closes back to its start point by itself.
    /// A curve keeps only the points after the piece's start (the start is the end of the piece
    /// before it). Curves are never changed once made.
    /// </summary>
    public abstract class Curve
    {
        private readonly double[] _coords;

        protected Curve(double[] coords)
        {
            _coords = coords;
        }

        /// <summary>
        /// The path segment this piece is written as.
        /// </summary>
        public abstract PathIteratorSeg SegmentType { get; }

        /// <summary>
        /// Number of points held (1, 2 or 3), the last one being the end point.
        /// </summary>
        public int PointCount
        {
            get { return _coords.Length / 2; }
        }

        public double EndX
        {
            get { return _coords[_coords.Length - 2]; }
        }

        public double EndY
        {
            get { return _coords[_coords.Length - 1]; }
        }

        public double GetX(int point)
        {
            return _coords[point * 2];
        }

        public double GetY(int point)
        {
            return _coords[point * 2 + 1];
        }

        /// <summary>
        /// Copies the points into coords from index 0 and returns the segment type.
        /// </summary>
        public PathIteratorSeg CopyCoords(double[] coords)
        {
            Array.Copy(_coords, coords, _coords.Length);
            return SegmentType;
        }

        /// <summary>
        /// Appends the points of this piece, as lines that stay within flatness of it, to path.
        /// (x0, y0) is where the piece starts.
        /// </summary>
        internal abstract void Flatten(double x0, double y0, double flatness, PathD path);

        internal static Curve Create(PathIteratorSeg type, double[] coords)
        {
            switch (type)
            {
                case PathIteratorSeg.MoveTo:
                    return new Order0(coords[0], coords[1]);
                case PathIteratorSeg.LineTo:
                    return new Order1(coords[0], coords[1]);
                case PathIteratorSeg.QuadTo:
                    return new Order2(coords[0], coords[1], coords[2], coords[3]);
                case PathIteratorSeg.CubicTo:
                    return new Order3(coords[0], coords[1], coords[2], coords[3], coords[4], coords[5]);
                default:
                    throw new IllegalArgumentException();
            }
        }

        /// <summary>
        /// The largest distance of the control points from the chord (x0,y0)-(x1,y1).
        /// </summary>
        internal static double ControlDistance(double x0, double y0, double x1, double y1, double[] controls)
        {
            double dx = x1 - x0;
            double dy = y1 - y0;
            double len = Math.Sqrt(dx * dx + dy * dy);
            double max = 0;
            for (int i = 0; i < controls.Length; i += 2)
            {
                double d = len == 0
                    ? Math.Sqrt((controls[i] - x0) * (controls[i] - x0) + (controls[i + 1] - y0) * (controls[i + 1] - y0))
                    : Math.Abs((controls[i] - x0) * dy - (controls[i + 1] - y0) * dx) / len;
                max = Math.Max(max, d);
            }
            return max;
        }

        internal const int MaxFlattenDepth = 10;
    }
}
