using System;
using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// An axis-aligned rectangle given by its minimum corner (X, Y) and its size.
    /// </summary>
    [Serializable]
    public class Rectangle2D : Shape
    {
        private double _x;
        private double _y;
        private double _width;
        private double _height;

        public Rectangle2D(double x, double y, double w, double h)
        {
            _x = x;
            _y = y;
            _width = w;
            _height = h;
        }

        public Rectangle2D(Point2D min, Point2D max)
            : this(min.X, min.Y, max.X - min.X, max.Y - min.Y)
        {
        }

        #region Properties

        public double X
        {
            get { return _x; }
        }

        public double Y
        {
            get { return _y; }
        }

        public double Width
        {
            get { return _width; }
        }

        public double Height
        {
            get { return _height; }
        }

        public double MinX
        {
            get { return _x; }
        }

        public double MinY
        {
            get { return _y; }
        }

        public double MaxX
        {
            get { return _x + _width; }
        }

        public double MaxY
        {
            get { return _y + _height; }
        }

        public double CenterX
        {
            get { return _x + _width / 2; }
        }

        public double CenterY
        {
            get { return _y + _height / 2; }
        }

        public Point2D Center
        {
            get { return new Point2D(CenterX, CenterY); }
        }

        public Point2D Min
        {
            get { return new Point2D(MinX, MinY); }
        }

        public Point2D Max
        {
            get { return new Point2D(MaxX, MaxY); }
        }

        #endregion

        #region Methods

        /// <summary>
        /// The four corners, going round from the minimum corner along the X side first.
        /// </summary>
        public List<Point2D> GetBoundPoints()
        {
            return new List<Point2D>
            {
                new Point2D(MinX, MinY),
                new Point2D(MaxX, MinY),
                new Point2D(MaxX, MaxY),
                new Point2D(MinX, MaxY),
            };
        }

        /// <summary>
        /// Grows the rectangle by d on every side (shrinks it for a negative d).
        /// </summary>
        public void Enlarge(double d)
        {
            _x -= d;
            _y -= d;
            _width += 2 * d;
            _height += 2 * d;
        }

        /// <summary>
        /// Clips the segment to the rectangle. p1 and p2 are where the clipped part starts and ends
        /// (in the segment's direction); when the segment misses the rectangle both are NaN and the
        /// result is false.
        /// </summary>
        public bool IntersectWithLine(Line2D line, out Point2D p1, out Point2D p2)
        {
            double dx = line.X2 - line.X1;
            double dy = line.Y2 - line.Y1;
            // The part of the segment inside is the parameter range [t0, t1]; each side of the
            // rectangle cuts away what lies beyond it.
            double t0 = 0;
            double t1 = 1;
            if (ClipSide(-dx, line.X1 - MinX, ref t0, ref t1)
                && ClipSide(dx, MaxX - line.X1, ref t0, ref t1)
                && ClipSide(-dy, line.Y1 - MinY, ref t0, ref t1)
                && ClipSide(dy, MaxY - line.Y1, ref t0, ref t1))
            {
                p1 = new Point2D(line.X1 + t0 * dx, line.Y1 + t0 * dy);
                p2 = new Point2D(line.X1 + t1 * dx, line.Y1 + t1 * dy);
                return true;
            }
            p1 = Point2D.NaN;
            p2 = Point2D.NaN;
            return false;
        }

        /// <summary>
        /// One side: the point at t is inside while t * toward &lt;= room. Narrows [t0, t1]
        /// accordingly; false when nothing is left.
        /// </summary>
        private static bool ClipSide(double toward, double room, ref double t0, ref double t1)
        {
            if (toward == 0)
            {
                // Parallel to this side: all in or all out.
                return room >= 0;
            }
            double t = room / toward;
            if (toward < 0)
            {
                if (t > t0) t0 = t;
            }
            else
            {
                if (t < t1) t1 = t;
            }
            return t0 <= t1;
        }

        /// <summary>
        /// True when the two rectangles share some area; rectangles that only touch do not
        /// intersect.
        /// </summary>
        public bool Intersects(Rectangle2D r)
        {
            return !IsEmpty() && !r.IsEmpty()
                && r.MinX < MaxX && r.MaxX > MinX
                && r.MinY < MaxY && r.MaxY > MinY;
        }

        public bool IsEmpty()
        {
            return _width <= 0 || _height <= 0;
        }

        /// <summary>
        /// The minimum sides belong to the rectangle, the maximum sides do not, so rectangles that
        /// tile the plane share no point.
        /// </summary>
        public bool Contains(Point2D p)
        {
            return p.X >= MinX && p.Y >= MinY && p.X < MaxX && p.Y < MaxY;
        }

        public Rectangle2D GetBounds()
        {
            return new Rectangle2D(_x, _y, _width, _height);
        }

        /// <summary>
        /// The outline as one closed subpath through the corners in the order of
        /// <see cref="GetBoundPoints"/>.
        /// </summary>
        public PathIterator GetPathIterator(AffineTransform at)
        {
            var types = new[]
            {
                PathIteratorSeg.MoveTo, PathIteratorSeg.LineTo, PathIteratorSeg.LineTo, PathIteratorSeg.LineTo,
                PathIteratorSeg.Close
            };
            var coords = new[] { MinX, MinY, MaxX, MinY, MaxX, MaxY, MinX, MaxY };
            return new PointsPathIterator(types, coords, at);
        }

        /// <summary>
        /// The outline is straight already, so flatness changes nothing.
        /// </summary>
        public PathIterator GetPathIterator(AffineTransform at, double flatness)
        {
            return GetPathIterator(at);
        }

        public override string ToString()
        {
            return "Rectangle2D[" + _x + ", " + _y + ", " + _width + ", " + _height + "]";
        }

        #endregion
    }
}
