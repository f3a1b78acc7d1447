/*
 * A list of Line2D values that can be built from segments or coordinates and walked as a closed
 * loop, where the item after the last is the first. Lines within a tiny squared length can be
 * removed, and the list can be sorted with LinesDistanceComparer. It can also be turned into a
 * closed GeneralPath, searched for lines lying along an existing one, or reduced to its endpoints
 * or its distance to a point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom2D
{
    public class Line2DCollection : List<Line2D>
    {
        #region Constructors

        public Line2DCollection() { }

        public Line2DCollection(IEnumerable<Line2D> lines) : base(lines) { }

        public Line2DCollection(IEnumerable<Segment2D> segments)
        {
            // Each segment becomes a new Line2D from its P1 and P2, in the order given.
            if (segments == null) throw new ArgumentNullException("segments");
            foreach (var segment in segments)
            {
                Add(segment.P1, segment.P2);
            }
        }

        #endregion

        #region Public Members

        public void Add(Point2D p1, Point2D p2)
        {
            Add(new Line2D(p1, p2));
        }

        public void Add(double x1, double y1, double x2, double y2)
        {
            Add(new Line2D(x1, y1, x2, y2));
        }

        public Line2DCollection Clone()
        {
            var clone = new Line2DCollection();
            // Only the list is new: both collections hold the same Line2D objects.
            clone.AddRange(this);
            return clone;
        }

        public Line2D GetNext(int index)
        {
            if (Count == 0) return null;
            // The index wraps around: with Count 3, index 2 gives item 0.
            if (index == Count - 1) return this[0];
            return this[index + 1];
        }

        public Line2D GetPrev(int index)
        {
            if (Count == 0) return null;
            if (index == 0) return this[Count - 1];
            return this[index - 1];
        }

        public void RemoveZeroLengthLines()
        {
            for (int i = 0; i < Count; i++)
            {
                var len = this[i].LengthSqr;
                // The test is on squared length, so any line shorter than 0.1 is removed.
                if (len < 0.01)
                {
                    RemoveAt(i);
                    // Stepping back re-checks the item that moved into slot i.
                    i--;
                }
            }
        }

        public void SortByDistanceToPoint(Point2D point)
        {
            Sort(new LinesDistanceComparer(point));
        }

        public GeneralPath ToGeneralPath()
        {
            var path = new GeneralPath();
            foreach (var line in this)
            {
                // Only the first line sets the start point. Each later line adds just its P2, so
                // the path assumes each line begins where the previous one ended.
                if (path.IsEmpty()) path.MoveTo(line.GetP1());
                path.LineTo(line.GetP2());
            }
            path.ClosePath();
            return path;
        }

        public bool ContainsLine(Line2D line)
        {
            // A match needs both endpoints within squared distance 0.00001 of the same line.
            return this.Any(thisLine =>
                thisLine.PtSegDistSq(line.GetP1()) < 0.00001 &&
                thisLine.PtSegDistSq(line.GetP2()) < 0.00001);
        }

        public Point2DCollection GetUniquePoints()
        {
            var points = new Point2DCollection();
            foreach (var line in this)
            {
                points.AddUnique(line.GetP1());
                points.AddUnique(line.GetP2());
            }
            return points;
        }

        public double GetDistanceToPoint(Point2D point)
        {
            // An empty list gives NaN. Otherwise the appended Double.MaxValue caps the result.
            if (Count == 0) return Double.NaN;
            return this.Select(line => line.GetDistanceFromPoint(point)).Concat(new[] { Double.MaxValue }).Min();
        }

        #endregion    
    }
}
