using System;
using Priteza.Geom2D.Shapes.Tools;

namespace Priteza.Geom2D.Shapes
{
    /// <summary>
    /// A straight segment from (X1, Y1) to (X2, Y2).
    /// </summary>
    [Serializable]
    public class Line2D : ShapePart
    {
        private double _x1;
        private double _y1;
        private double _x2;
        private double _y2;

        #region Constructors

        /// <summary>
        /// A segment of zero length at the origin.
        /// </summary>
        public Line2D()
        {
        }

        public Line2D(Point2D p1, Point2D p2)
            : this(p1.X, p1.Y, p2.X, p2.Y)
        {
        }

        public Line2D(double x1, double y1, double x2, double y2)
        {
            _x1 = x1;
            _y1 = y1;
            _x2 = x2;
            _y2 = y2;
        }

        #endregion

        #region Properties

        public double X1
        {
            get { return _x1; }
        }

        public double Y1
        {
            get { return _y1; }
        }

        public double X2
        {
            get { return _x2; }
        }

        public double Y2
        {
            get { return _y2; }
        }

        public double Length
        {
            get { return Math.Sqrt(LengthSqr); }
        }

        public double LengthSqr
        {
            get
            {
                double dx = _x2 - _x1;
                double dy = _y2 - _y1;
                return dx * dx + dy * dy;
            }
        }

        #endregion

        #region Static helpers

        /// <summary>
        /// The squared distance from (px, py) to the nearest point of the segment (x1, y1)-(x2, y2).
        /// </summary>
        public static double PtSegDistSq(double x1, double y1, double x2, double y2, double px, double py)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double lenSq = dx * dx + dy * dy;
            // Position of the foot of the perpendicular along the segment, clamped to its ends.
            double t = lenSq > 0 ? ((px - x1) * dx + (py - y1) * dy) / lenSq : 0;
            if (t < 0)
            {
                t = 0;
            }
            else if (t > 1)
            {
                t = 1;
            }
            double ex = x1 + t * dx - px;
            double ey = y1 + t * dy - py;
            return ex * ex + ey * ey;
        }

        /// <summary>
        /// On which side of the segment (x1, y1)-(x2, y2) the point (px, py) lies: 1 when the turn
        /// from the segment to the point is counterclockwise with the Y axis pointing down (as on
        /// screen; clockwise with Y up), -1 for the other side. For a point on the segment's line:
        /// 0 when it lies on the segment itself, -1 when it lies behind the start, 1 when beyond
        /// the end.
        /// </summary>
        public static int RelativeCCW(double x1, double y1, double x2, double y2, double px, double py)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;
            double qx = px - x1;
            double qy = py - y1;
            double cross = dx * qy - dy * qx;
            if (cross < 0)
            {
                return 1;
            }
            if (cross > 0)
            {
                return -1;
            }
            double along = dx * qx + dy * qy;
            if (along < 0)
            {
                return -1;
            }
            if (along > dx * dx + dy * dy)
            {
                return 1;
            }
            return 0;
        }

        public static int RelativeCCW(Point2D p1, Point2D p2, Point2D p)
        {
            return RelativeCCW(p1.X, p1.Y, p2.X, p2.Y, p.X, p.Y);
        }

        #endregion

        #region Methods

        public override Point2D GetP1()
        {
            return new Point2D(_x1, _y1);
        }

        public override Point2D GetP2()
        {
            return new Point2D(_x2, _y2);
        }

        public void SetLine(Point2D p1, Point2D p2)
        {
            _x1 = p1.X;
            _y1 = p1.Y;
            _x2 = p2.X;
            _y2 = p2.Y;
        }

        public Shape Copy()
        {
            return new Line2D(_x1, _y1, _x2, _y2);
        }

        public Point2D GetCenterPoint()
        {
            return new Point2D((_x1 + _x2) / 2, (_y1 + _y2) / 2);
        }

        /// <summary>
        /// The vector from P1 to P2, scaled to length 1 when normalize is true.
        /// </summary>
        public Vector2D GetVector(bool normalize)
        {
            Vector2D v = new Vector2D(_x2 - _x1, _y2 - _y1);
            if (normalize)
            {
                v.Normalize();
            }
            return v;
        }

        /// <summary>
        /// Moves both ends outwards along the line by d, so the length grows by 2 * d.
        /// </summary>
        public void Enlarge(double d)
        {
            Vector2D v = GetVector(true) * d;
            SetLine(GetP1() - v, GetP2() + v);
        }

        /// <summary>
        /// The line through p at right angles to this one, as long as this one.
        /// </summary>
        public Line2D GetPerpendicularLineAtPoint(Point2D p)
        {
            return new Line2D(p, p + GetVector(false).Normal());
        }

        /// <summary>
        /// The foot of the perpendicular from p onto the infinite line; NaN for a segment of zero
        /// length.
        /// </summary>
        public Point2D GetProjection(Point2D p)
        {
            double lenSq = LengthSqr;
            if (lenSq == 0)
            {
                return Point2D.NaN;
            }
            double t = ((p.X - _x1) * (_x2 - _x1) + (p.Y - _y1) * (_y2 - _y1)) / lenSq;
            return new Point2D(_x1 + t * (_x2 - _x1), _y1 + t * (_y2 - _y1));
        }

        /// <summary>
        /// Where the infinite lines through both segments cross; NaN or infinite coordinates for
        /// parallel lines.
        /// </summary>
        public Point2D CalculateCrossPoint(Line2D l)
        {
            return RingTools.CalculateCrossPoint(this, l);
        }

        /// <summary>
        /// True when the two segments share at least one point, touching ends included.
        /// </summary>
        public bool IntersectsLine(Line2D l)
        {
            return RelativeCCW(_x1, _y1, _x2, _y2, l._x1, l._y1) * RelativeCCW(_x1, _y1, _x2, _y2, l._x2, l._y2) <= 0
                && RelativeCCW(l._x1, l._y1, l._x2, l._y2, _x1, _y1) * RelativeCCW(l._x1, l._y1, l._x2, l._y2, _x2, _y2) <= 0;
        }

        /// <summary>
        /// As <see cref="IsPointBelongToLine(Point2D, double)"/> with <see cref="RingTools.DEFAULT_EPS"/>.
        /// </summary>
        public bool IsPointBelongToLine(Point2D p)
        {
            return IsPointBelongToLine(p, RingTools.DEFAULT_EPS);
        }

        public bool IsPointBelongToLine(Point2D p, double eps)
        {
            return RingTools.IsPointBelongToLine(this, p, eps);
        }

        /// <summary>
        /// The distance from p to the segment.
        /// </summary>
        public double GetDistanceFromPoint(Point2D p)
        {
            return PtSegDist(p);
        }

        /// <summary>
        /// The distance from p to the infinite line; for a segment of zero length, to its point.
        /// </summary>
        public double PtLineDist(Point2D p)
        {
            double len = Length;
            if (len == 0)
            {
                return p.Distance(GetP1());
            }
            double cross = (_x2 - _x1) * (p.Y - _y1) - (_y2 - _y1) * (p.X - _x1);
            return Math.Abs(cross) / len;
        }

        public double PtSegDist(Point2D p)
        {
            return Math.Sqrt(PtSegDistSq(p));
        }

        public double PtSegDistSq(Point2D p)
        {
            return PtSegDistSq(_x1, _y1, _x2, _y2, p.X, p.Y);
        }

        public override PathIterator GetPathIterator(AffineTransform at)
        {
            return new PointsPathIterator(new[] { PathIteratorSeg.MoveTo, PathIteratorSeg.LineTo },
                new[] { _x1, _y1, _x2, _y2 }, at);
        }

        public override PathIterator GetPathIterator(AffineTransform at, double flatness)
        {
            return GetPathIterator(at);
        }

        /// <summary>
        /// A segment encloses no area, so it contains no point.
        /// </summary>
        public override bool Contains(Point2D p)
        {
            return false;
        }

        public override string ToString()
        {
            return "Line2D[(" + _x1 + ", " + _y1 + ") - (" + _x2 + ", " + _y2 + ")]";
        }

        #endregion
    }
}
