/*
 * Decides whether two shapes share a stretch of border. Each straight edge of the first shape is
 * stored as a line (slope and intercept along its dominant axis) with its extent trimmed at both
 * ends. Mostly horizontal edges go in one list and mostly vertical edges in another. The edges of
 * the second shape are then tested against those lists, and the first collinear, overlapping pair
 * gives true. Curved segments only move the pen and are never compared; the Constants base class
 * supplies the tolerances.
 */
using System;
using System.Collections;

namespace Priteza.Geom2D.Shapes.Tools
{
    public class Constants
    {
        /// <summary>
        /// The largest slope difference at which two edges still count as parallel.
        /// </summary>
        public static Double Epsilon
        {
            get
            {
                return 0.00001;
            }
        }

        /// <summary>
        /// The largest intercept difference at which two edges still count as the same line. Edges
        /// no longer than this along their main axis are ignored, and both bounding boxes are
        /// enlarged by half of it before the quick test.
        /// </summary>
        public static Double Shift
        {
            get
            {
                return 1.0;
            }
        }

        /// <summary>
        /// Trimmed from each end of an edge's extent, so only overlaps of at least twice this
        /// length count.
        /// </summary>
        public static Double JointOverlap
        {
            get
            {
                return 10.0;
            }
        }
    }

    public class ShapeComparator : Constants
    {
        enum ShapeComparatorModes
        {
            ModeAdd,
            ModeCompare
        }

        /// <summary>
        /// An edge stored as y = k·x + b in its own axis frame. For vertical edges the caller swaps
        /// x and y, so |k| never exceeds 1. bboxMin and bboxMax are the extent along the main axis,
        /// each pulled inward by JointOverlap.
        /// </summary>
        class SegmentData : Constants
        {
            public double k = 0.0;
            public double b = 0.0;
            public double bboxMin = 0.0;
            public double bboxMax = 0.0;

            public SegmentData(double x, double y, double dx, double dy)
            {
                k = dy / dx;
                b = y - k * x;

                double mn = x;
                double mx = x + dx;

                if (mn > mx)
                {
                    bboxMax = mn;
                    bboxMin = mx;
                }
                else
                {
                    bboxMax = mx;
                    bboxMin = mn;
                }

                bboxMax -= Constants.JointOverlap;
                bboxMin += Constants.JointOverlap;
            }

            /// <summary>
            /// Example: extents 0..100 and 80..200 trim to 10..90 and 90..190, which still touch,
            /// so an overlap of exactly 20 counts. Extents 0..100 and 85..200 trim to 10..90 and
            /// 95..190, which do not.
            /// </summary>
            public bool Intersects(SegmentData other)
            {
                if (Math.Abs(k - other.k) > Constants.Epsilon ||
                    Math.Abs(b - other.b) > Constants.Shift)
                    return false;

                if (bboxMax < other.bboxMin || bboxMin > other.bboxMax)
                    return false;

                return true;
            }
        };

        ShapeComparatorModes m_mode;
        ArrayList m_verticalSegments;
        ArrayList m_horizontalSegments;

        ShapeComparator()
        {
            m_verticalSegments = new ArrayList();
            m_horizontalSegments = new ArrayList();
        }

        /// <summary>
        /// First rejects on the enlarged bounding boxes. Otherwise shape1's edges are recorded and
        /// shape2's edges are checked against them. The order of the two mode switches is what
        /// makes ProcessShape store on the first call and compare on the second.
        /// </summary>
        public static bool IsAjusted(Shape shape1, Shape shape2)
        {
            Rectangle2D bbox1 = shape1.GetBounds();
            Rectangle2D bbox2 = shape2.GetBounds();

            bbox1.Enlarge(Shift / 2.0);
            bbox2.Enlarge(Shift / 2.0);

            if (!bbox1.Intersects(bbox2))
            {
                return false;
            }

            ShapeComparator q = new ShapeComparator();

            q.AddSegmentsMode();
            q.ProcessShape(shape1);
            q.CompareSegmentsMode();

            return q.ProcessShape(shape2);
        }

        ShapeComparatorModes Mode
        {
            get { return m_mode; }
            set { m_mode = value; }
        }

        ArrayList VerticalSegments
        {
            get { return m_verticalSegments; }
        }

        ArrayList HorizontalSegments
        {
            get { return m_horizontalSegments; }
        }

        void AddSegmentsMode()
        {
            Mode = ShapeComparatorModes.ModeAdd;
        }

        public void CompareSegmentsMode()
        {
            Mode = ShapeComparatorModes.ModeCompare;
        }

        public bool ProcessShape(Shape shape)
        {
            double[] coords = new double[6];

            double prev_x = 0.0;
            double prev_y = 0.0;

            double last_x = 0.0;
            double last_y = 0.0;

            // The iterator is not flattened. Curves only advance the pen, so they are never stored
            // or compared.
            PathIterator pi = shape.GetPathIterator(null);

            while (!pi.IsDone())
            {
                double cur_x = 0.0;
                double cur_y = 0.0;

                PathIteratorSeg result = pi.CurrentSegment(coords);

                switch (result)
                {
                    case PathIteratorSeg.MoveTo:
                        cur_x = last_x = coords[0];
                        cur_y = last_y = coords[1];
                        break;

                    case PathIteratorSeg.LineTo:
                        cur_x = coords[0];
                        cur_y = coords[1];
                        if (ProcessSegment(prev_x, prev_y, cur_x, cur_y))
                        return true;
                    break;

                    case PathIteratorSeg.QuadTo:
                        cur_x = coords[2];
                        cur_y = coords[3];
                        break;

                    case PathIteratorSeg.CubicTo:
                        cur_x = coords[4];
                        cur_y = coords[5];
                        break;

                    // The closing edge runs from the last point back to the subpath's MoveTo
                    // point.
                    case PathIteratorSeg.Close:
                        if (ProcessSegment(prev_x, prev_y, last_x, last_y))
                            return true;

                        break;
                }

                prev_x = cur_x;
                prev_y = cur_y;

                pi.Next();
            }
            return false;
        }

        public bool ProcessSegment(double x1, double y1, double x2, double y2)
        {
            double dx = x2 - x1;
            double dy = y2 - y1;

            double absdx = Math.Abs(dx);
            double absdy = Math.Abs(dy);

            // The dominant axis picks the list, and an exact 45° edge (equal |dx| and |dy|) goes
            // to the vertical branch. Edges no longer than Shift along that axis return false
            // without being stored.
            if (absdx > absdy)
            {
                if (absdx > Constants.Shift)
                    return ProcessHorizontalSegment(x1, y1, dx, dy);
                else
                    return false;
            }
            else
            {
                if (absdy > Constants.Shift)
                    return ProcessVerticalSegment(x1, y1, dx, dy);
                else
                    return false;
            }
        }

        bool ProcessSegment(double x1, double y1, double dx, double dy, ArrayList mainArray, ArrayList secondaryArray)
        {
            SegmentData data = new SegmentData(x1, y1, dx, dy);

            bool ret = Process(data, mainArray);

            // The other shape may have filed an edge with slope near ±1 under the other axis, so
            // the swapped form is also tried against the other list. In add mode Process returns
            // false, so such an edge is stored in both lists.
            if (!ret && Math.Abs(Math.Abs(data.k) - 1.0) < Epsilon)
            {
                ret = Process(new SegmentData(y1, x1, dy, dx), secondaryArray);
            }

            return ret;
        }

        bool ProcessHorizontalSegment(double x1, double y1, double dx, double dy)
        {
            return ProcessSegment(x1, y1, dx, dy, HorizontalSegments, VerticalSegments);
        }

        bool ProcessVerticalSegment(double x1, double y1, double dx, double dy)
        {
            // Swapping the arguments stores vertical edges as x = k·y + b.
            return ProcessSegment(y1, x1, dy, dx, VerticalSegments, HorizontalSegments);
        }

        /// <summary>
        /// In add mode the edge is stored and false is returned. In compare mode, true is returned
        /// as soon as a stored edge matches.
        /// </summary>
        bool Process(SegmentData newSegment, ArrayList array)
        {
            switch (Mode)
            {
                case ShapeComparatorModes.ModeAdd:
                    array.Add(newSegment);
                    break;

                case ShapeComparatorModes.ModeCompare:
                    foreach (SegmentData data in array)
                    if (data.Intersects(newSegment))
                        return true;
                    break;
            }

            return false;
        }
    }
}
