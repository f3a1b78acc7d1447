/*
 * An infinite line through two points, kept with its direction vector, plus the geometry built on
 * it: intersections, projections, distances, angle and parallel tests, and cutting an area along
 * the line. CutShape walks a flattened outline and classifies each vertex by side through
 * Vector.CalculateDirection. It keeps the vertices not on the side to cut, inserts the crossing
 * point wherever an edge changes side, and starts a new subpath after each close. The
 * intersection, projection and parallel methods use the two points; Normal, GetAngle and the side
 * tests use the stored vector.
 */
using System;
using System.Collections.Generic;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom2D
{
	[Serializable]
	public class StreightLine2D
	{
		private Point2D m_p1;
		private Point2D m_p2;
		/// <summary>
		/// The constructors set this from the points, but the P1, P2 and Vector setters each change
		/// one field only. A caller who changes a point must set Vector to match.
		/// </summary>
		private Vector2D m_v;


		#region Constructors

		public StreightLine2D()
		{ /*Nothing*/}

		public StreightLine2D(StreightLine2D l)
		{
			m_p1 = l.P1;
			m_p2 = l.P2;
			m_v = l.Vector;
		}

		public StreightLine2D(Point2D p1, Point2D p2)
		{
			m_p1 = p1;
			m_p2 = p2;
			m_v = p2 - p1;
		}

		/// <summary>
		/// P2 is p + v, so v also fixes the segment length used by SegmentLength and
		/// Project(StreightLine2D).
		/// </summary>
		public StreightLine2D(Point2D p, Vector2D v)
		{
			m_p1 = p;
			m_p2 = p + v;
			m_v = v;
		}

		public StreightLine2D(Vector2D v)
			: this(Point2D.Zero, v)
		{ /*Nothing*/}

		#endregion



		#region Properties

		public Point2D P1
		{
			set
			{
				m_p1 = value;
			}
			get
			{
				return m_p1;
			}
		}


		public Point2D P2
		{
			set
			{
				m_p2 = value;
			}
			get
			{
				return m_p2;
			}
		}

		public Vector2D Vector
		{
			set
			{
				m_v = value;
			}
			get
			{
				return m_v;
			}
		}



		#endregion



		#region Methods

		public Vector2D Normal
		{
			get
			{
				Vector2D ret = Vector.Normal();
				ret.Normalize();
				return ret;
			}
		}

		public Point2D AbsoluteCross(StreightLine2D l)
		{
			Point2D val;
			if (AbsoluteCross(l, out val))
			{
				return val;
			}
			return Point2D.NaN;
		}

		public bool AbsoluteCross(StreightLine2D l, out Point2D crossPoint)
		{
            crossPoint = AbsoluteCross(l.P1,l.P2);
            return !crossPoint.IsNaN();
		}

		/// <summary>
		/// Intersects this infinite line with the line through p1 and p2, using the two-point
		/// determinant form. Example: (0,0)-(2,2) against (0,2)-(2,0) gives den = −8, v1 = 0, v2 =
		/// −4 and the point (1,1).
		/// </summary>
		public Point2D AbsoluteCross(Point2D p1, Point2D p2)
		{
			double ax = m_p1.X - m_p2.X;
			double ay = m_p1.Y - m_p2.Y;
			double bx = p1.X - p2.X;
			double by = p1.Y - p2.Y;

			double den = ax * by - bx * ay;
			// The threshold is absolute on the product of the point differences, so it rejects
			// parallel lines and also short ones at any angle. For example, two perpendicular
			// lines with point gaps of 0.03 give den = 0.0009, and the caller gets Point2D.NaN.
			if (Math.Abs(den) <= 1e-3)
			{
				return Point2D.NaN;
			}

			double v1 = m_p1.Y * ax - m_p1.X * ay;
			double v2 = p1.Y * bx - p1.X * by;

			double ix = (v1 * bx - v2 * ax) / den;
			double iy = (v1 * by - v2 * ay) / den;

			return new Point2D(ix, iy);
		}


        public Area CutArea(Area originalArea, Directions dirrectionToCut)
        {
            return new Area(CutShape(originalArea, dirrectionToCut));
        }

        /// <summary>
        /// Cuts the bounding box instead of the area itself and then intersects. The kept part
        /// therefore keeps the original curved edges rather than the flattened ones CutShape
        /// produces.
        /// </summary>
        public Area CutAreaKeepSmooth(Area originalArea, Directions dirrectionToCut)
        {
            Area a = new Area(CutShape(originalArea.GetBounds(), dirrectionToCut));
            a.Intersect(originalArea);
            return a; 
        }

        /// <summary>
        /// A MoveTo records the subpath start and then falls through as a LineTo. At Close the
        /// start point is fed in again, so the closing edge also gets its crossing point before the
        /// path is closed.
        /// </summary>
        private Shape CutShape(Shape shape, Directions dirToCut)
        {
            GeneralPath path = new GeneralPath();

            double[] segment = new double[2];
            Point2D startPoint = Point2D.NaN;
            Directions dirLast = Directions.Unknown;
            Point2D last = Point2D.NaN;

            for (PathIterator pathIterator = shape.GetPathIterator(null,1); !pathIterator.IsDone(); pathIterator.Next())
            {
                PathIteratorSeg pathType = pathIterator.CurrentSegment(segment);
                Point2D p = new Point2D(segment[0], segment[1]);
                switch (pathType)
                {
                    case PathIteratorSeg.MoveTo:
                        startPoint = p;
                        goto case PathIteratorSeg.LineTo;

                    case PathIteratorSeg.LineTo:
                        AddNewPointToCutPath(path, p, dirToCut, ref dirLast, ref last);
                        break;

                    case PathIteratorSeg.Close:
                        AddNewPointToCutPath(path, startPoint, dirToCut, ref dirLast, ref last);
                        if (!path.IsClosed())
                        {
                            path.ClosePath();
                        }
                        break;

                    default:
                        break;
                }
            }

            return path;

        }

        /// <summary>
        /// Opposite maps Unknown to Unknown, so a vertex of unknown side following another one also
        /// tries a crossing; a NaN crossing is skipped. The last point and side are updated even
        /// when the vertex is dropped, so the next edge is measured from it.
        /// </summary>
        private void AddNewPointToCutPath(GeneralPath path, Point2D newPoint, Directions dirToCut, ref Directions lastDir, ref Point2D lastPoint)
        {
            Directions thisDir = Vector.CalculateDirection(newPoint - P1);

            if (thisDir == Opposite(lastDir))
            {
                Point2D crossPoint = AbsoluteCross(lastPoint, newPoint);
                if (!crossPoint.IsNaN())
                {
                    AddPointToPath(path, AbsoluteCross(lastPoint, newPoint));
                }
            }

            if (thisDir != dirToCut)
            {
                AddPointToPath(path, newPoint);
            }

            lastPoint = newPoint;
            lastDir = thisDir;
        }

        /// <summary>
        /// After a ClosePath the next point opens a new subpath with MoveTo; otherwise it extends
        /// the current subpath.
        /// </summary>
        private static void AddPointToPath(GeneralPath path, Point2D newPoint)
        {
            if (path.IsClosed())
            {
                path.MoveTo(newPoint);
            }
            else
            {
                path.LineTo(newPoint);
            }
        }

        public virtual double Distance(Point2D p)
        {
            return p.Distance(Project(p));
        }

        /// <summary>
        /// Uses only line.P1, so the result is the gap between the lines only when they are
        /// parallel.
        /// </summary>
        public double Distance(StreightLine2D line)
        {
            return Distance(line.P1);
        }

        public virtual double DistanceSqr(Point2D p)
        {
            return p.DistanceSqr(Project(p));
        }

        /// <summary>
        /// Distance to the segment P1–P2 rather than to the infinite line, squared to avoid a
        /// square root.
        /// </summary>
        public double DistanceSegSqr(Point2D p)
        {
            return Line2D.PtSegDistSq(P1.X, P1.Y, P2.X, P2.Y, p.X, p.Y);
        }

        /// <summary>
        /// Drops a perpendicular from p by crossing this line with the line through p along the
        /// normal. If P1 and P2 coincide, den is 0 and Point2D.NaN is returned.
        /// </summary>
        public Point2D Project(Point2D p)
        {
            Vector2D v = (this.P1 - this.P2).Normal();
            Point2D ret;
            StreightLine2D prop = new StreightLine2D(p, v);
            this.AbsoluteCross(prop, out ret);
            return ret;
        }

        public StreightLine2D Project(StreightLine2D line)
        {
            Point2D p1 = Project(line.P1);
            Point2D p2 = Project(line.P2);
            double d = this.SegmentLength();
            double tol = 7;

            // Rejects the result when either projected endpoint lies more than the segment length
            // plus 7 units from either endpoint. Example: for a segment of length 10, a projection
            // 18 from P1 gives 10 < 11, so null is returned.
            if (d < P1.Distance(p1) - tol || d < P1.Distance(p2) - tol
                || d < P2.Distance(p1) - tol || d < P2.Distance(p2) - tol)
            {
                return null;
            }

            return new StreightLine2D(p1, p2);
        }

        public double SegmentLength()
        {
            return P1.Distance(P2);
        }

        public double SegmentLengthSqr()
        {
            return P1.DistanceSqr(P2);
        }

        public bool IsParallel(StreightLine2D line, double epsilon)
        {
            double xDeltaLen = line.P1.X - line.P2.X;
            double xDelta = P1.X - P2.X;

            // An x difference under 5 units counts as vertical. One vertical line and one
            // non-vertical line are never parallel; two vertical lines always are.
            bool isXDeltaNull = Math.Abs(xDeltaLen) < 5;
            bool isXDelta = Math.Abs(xDelta) < 5;

            if (isXDeltaNull ^ isXDelta)
            {
                return false;
            }

            if (isXDeltaNull && isXDelta)
            {
                return true;
            }

            // Slopes are rounded to two decimals and compared as absolute angles in degrees.
            // Slopes 1 and −1 therefore both give 45° and pass for any positive epsilon.
            double tl = Math.Round(((line.P1.Y - line.P2.Y) / xDeltaLen), 2);
            double t = Math.Round(((P1.Y - P2.Y) / xDelta), 2);

            double a = Math.Abs(Math.Atan(tl) * 180 / Math.PI);
            double a0 = Math.Abs(Math.Atan(t) * 180 / Math.PI);

            return Math.Abs(a - a0) < epsilon;
        }

        public double GetAngle(StreightLine2D line)
        {
            Vector2D v1 = Vector;
            v1.Normalize();
            Vector2D v2 = line.Vector;
            v2.Normalize();

            // Converted to degrees and folded once into [0, 360). The final check catches a tiny
            // negative angle that rounds to exactly 360 after adding 360.
            double angle = v1.GetAngle(v2) * 180 / Math.PI;

            if (angle >= 360)
            {
                angle -= 360;
            }

            if (angle < 0)
            {
                angle += 360;
            }

            if (angle == 360)
            {
                angle = 0;
            }

            return angle;
        }

        /// <summary>
        /// Enum values other than the three listed throw ArgumentException.
        /// </summary>
        private static Directions Opposite(Directions dir)
        {

            switch (dir)
            {
                case Directions.Clockwise:
                    return Directions.Counterclockwise;

                case Directions.Counterclockwise:
                    return Directions.Clockwise;

                case Directions.Unknown:
                    return Directions.Unknown;

                default:
                    throw new ArgumentException("Unexpected value", "dir");
            }
        }

        public Directions GetDirrection(Point2D p)
        {
            return Vector.CalculateDirection(p - P1);
        }

        public Vector2D GetNormalizedVector()
        {
            Vector2D v = Vector;
            v.Normalize();
            return v;
        }

        #endregion
    }

    public class StreightLine2DCollection : System.Collections.Generic.List<StreightLine2D>
    {
    }

}
