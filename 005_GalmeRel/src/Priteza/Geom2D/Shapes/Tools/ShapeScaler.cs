/*
 * Grows or shrinks an Area by a distance coefficient. After cleaning, each straight or curved edge
 * of each subpath becomes a band between the edge and its outline at that distance. Each joint
 * between edges also gets a corner wedge. At each Close the bands and wedges are unioned, then
 * added to the area for a non-negative coefficient or subtracted from it for a negative one. The
 * protected entry points fall back to ShapeTools.ScaleShape_, and then to the unchanged input, if
 * anything throws.
 */
using System;
using System.Collections.Generic;

namespace Priteza.Geom2D.Shapes.Tools
{
    public class ShapeScaler
    {
        /// <summary>
        /// Compared against a squared distance, so an end point within 0.01 of the start counts as
        /// the same point.
        /// </summary>
        private const Double EPS_MINIMAL_DISTANCE = 0.0001;

        public ShapeScaler()
        {
        }

        /// <summary>
        /// Behaves like the three-argument form with cutCorners set to false.
        /// </summary>
        public static Area ScaleShapeProtected(Area area, double scaleCoef)
        {
            try
            {
                return ScaleShapeFirst(area, scaleCoef, false);
            }
            catch
            {
                try
                {
                    Area result = ShapeTools.ScaleShape_(area, 1, scaleCoef);
                    return result;
                }
                catch { }
            }

            return area;
        }



        /// <summary>
        /// When cutting is on, corner wedges are clipped to this multiple of |coefficient|. The
        /// field is static, so all calls share it.
        /// </summary>
        static double m_cutCornersLength = 1.5;

        /// <summary>
        /// Sets the clip multiple only for this call and then restores the previous value. The
        /// inner call catches its own exceptions, so the restore is always reached.
        /// </summary>
        public static Area ScaleShapeProtected(Area area, double scaleCoef, bool cutCorners, double cutCornersLength)
        {
            double oldCut = m_cutCornersLength;
            m_cutCornersLength = (cutCornersLength);
            var result = ScaleShapeProtected(area, scaleCoef, cutCorners);
            m_cutCornersLength = (oldCut);

            return result;
        }

        public static Area ScaleShapeProtected(Area area, double scaleCoef, bool cutCorners)
        {
            try
            {
                return ScaleShapeFirst(area, scaleCoef, cutCorners);
            }
            catch
            {
                try
                {
                    Area result = ShapeTools.ScaleShape_(area, 1, scaleCoef);
                    return result;
                }
                catch { }
            }

            return area;
        }

        private static Area ScaleShapeFirst(Area area, double coef, bool cutCorners)
        {
            Area CleanArea = AreaTools.CleanShape(area.Clone());

            PathIterator pi = CleanArea.GetPathIterator(null);
            double[] coords = new double[6];

            // prevPnt is the pen position and firstPnt is the subpath start. prevCommonPnt fixes
            // the incoming direction at prevPnt: it is the previous vertex, or the last control
            // point of a curve. lastPnt fixes the outgoing direction at the start and is used by
            // the closing corner.
            Point2D prevPnt = Point2D.NaN;
            Point2D commonPnt;
            Point2D firstPnt = Point2D.NaN;
            Point2D prevCommonPnt = Point2D.NaN;
            Point2D lastPnt = Point2D.NaN;
            // Counts drawing segments in the current subpath. Corners are added only from the
            // second segment on, because the first segment has no predecessor.
            Int32 Counter = 0;

            GeneralPath flatShape;
            List<GeneralPath> parts = new List<GeneralPath>();

            while (!pi.IsDone())
            {
                switch (pi.CurrentSegment(coords))
                {
                    case PathIteratorSeg.MoveTo:
                        prevPnt = new Point2D(coords[0], coords[1]);
                        firstPnt = prevPnt;
                        prevCommonPnt = prevPnt;

                        Counter = 0;
                        break;

                    case PathIteratorSeg.LineTo:
                        {
                            ++Counter;
                            commonPnt = new Point2D(coords[0], coords[1]);
                            if (Counter == 1)
                            {
                                lastPnt = commonPnt;
                            }

                            // The band is the edge followed by what LineSpline.GetOutline returns
                            // for the reversed edge at distance coef, closed into one region.
                            var line1 = new Line2D(prevPnt, commonPnt);
                            var line0 = new Line2D(commonPnt, prevPnt);

                            var spl = LineSpline.GetOutline(line0, coef);
                            flatShape = new GeneralPath();
                            flatShape.Append(line1, false);
                            flatShape.Append(spl, true);
                            flatShape.ClosePath();

                            parts.Add(flatShape);

                            if (Counter >= 2)
                            {
                                var corner = CalculateCorner(prevCommonPnt, prevPnt, commonPnt, coef, cutCorners);
                                parts.Add(corner);
                                // For straight edges the next joint's incoming direction comes
                                // from this vertex. After the first edge, prevCommonPnt is still
                                // the MoveTo point, which is that same vertex, so no update is
                                // needed there.
                                prevCommonPnt = prevPnt;
                            }

                            prevPnt = commonPnt;
                        }
                        break;

                    case PathIteratorSeg.QuadTo:
                        {
                            ++Counter;
                            Point2D midPnt = new Point2D(coords[0], coords[1]);
                            commonPnt = new Point2D(coords[2], coords[3]);
                            if (Counter == 1)
                            {
                                lastPnt = midPnt;
                            }

                            var quad1 = new QuadCurve2D(prevPnt.X, prevPnt.Y, midPnt.X, midPnt.Y, commonPnt.X, commonPnt.Y);
                            var quad0 = new QuadCurve2D(commonPnt.X, commonPnt.Y, midPnt.X, midPnt.Y, prevPnt.X, prevPnt.Y);
                            var spl = QuadSpline.GetOutline(quad0, coef, 1.0, 0.0);
                            flatShape = new GeneralPath();
                            flatShape.Append(quad1, false);
                            flatShape.Append(spl, true);
                            flatShape.ClosePath();

                            parts.Add(flatShape);

                            if (Counter >= 2)
                            {
                                // A quadratic leaves its start toward its control point, so that
                                // point serves as the outgoing arm of this corner.
                                var corner = CalculateCorner(prevCommonPnt, prevPnt, midPnt, coef, cutCorners);
                                parts.Add(corner);
                            }

                            // The control point also sets the curve's arrival direction at its
                            // end, so it becomes the incoming arm of the next corner.
                            prevCommonPnt = midPnt;
                            prevPnt = quad1.GetP2();
                        }
                        break;

                    case PathIteratorSeg.CubicTo:
                        {
                            ++Counter;
                            Point2D pnt1 = new Point2D(coords[0], coords[1]);
                            Point2D pnt2 = new Point2D(coords[2], coords[3]);
                            commonPnt = new Point2D(coords[4], coords[5]);
                            if (Counter == 1)
                            {
                                lastPnt = pnt1;
                            }

                            var cub1 = new CubicCurve2D(prevPnt.X, prevPnt.Y, pnt1.X, pnt1.Y, pnt2.X, pnt2.Y, commonPnt.X, commonPnt.Y);
                            var cub0 = new CubicCurve2D(commonPnt.X, commonPnt.Y, pnt2.X, pnt2.Y, pnt1.X, pnt1.Y, prevPnt.X, prevPnt.Y);
                            var spl = CubicSpline.GetOutline(cub0, coef, 1.0, 0.0);
                            flatShape = new GeneralPath();
                            flatShape.Append(cub1, false);
                            flatShape.Append(spl, true);
                            flatShape.ClosePath();

                            parts.Add(flatShape);

                            if (Counter >= 2)
                            {
                                var corner = CalculateCorner(prevCommonPnt, prevPnt, pnt1, coef, cutCorners);
                                parts.Add(corner);
                            }

                            // The second control point sets the cubic's arrival direction at its
                            // end.
                            prevCommonPnt = pnt2;
                            prevPnt = commonPnt;
                        }
                        break;

                    case PathIteratorSeg.Close:
                        // If the subpath already ended at its start, only the closing corner at
                        // firstPnt is needed. Otherwise the closing edge gets its own band and a
                        // corner at firstPnt. It also gets a corner at prevPnt, unless PtLineDist
                        // puts firstPnt on the line through prevCommonPnt and prevPnt.
                        if (prevPnt.DistanceSqr(firstPnt) < EPS_MINIMAL_DISTANCE)
                        {
                            var corner = CalculateCorner(prevCommonPnt, firstPnt, lastPnt, coef, cutCorners);
                            parts.Add(corner);
                        }
                        else
                        {
                            var line1 = new Line2D(prevPnt, firstPnt);
                            var line0 = new Line2D(firstPnt, prevPnt);

                            var spl = LineSpline.GetOutline(line0, coef);
                            flatShape = new GeneralPath();
                            flatShape.Append(line1, false);
                            flatShape.Append(spl, true);
                            flatShape.ClosePath();

                            parts.Add(flatShape);

                            if ((new Line2D(prevCommonPnt, prevPnt)).PtLineDist(firstPnt) >= 1.0E-27)
                            {
                                var corner1 = CalculateCorner(prevCommonPnt, prevPnt, firstPnt, coef, cutCorners);
                                parts.Add(corner1);
                            }

                            var corner2 = CalculateCorner(prevPnt, firstPnt, lastPnt, coef, cutCorners);
                            parts.Add(corner2);
                        }

                        Area FirstArea = new Area();

                        foreach (GeneralPath path in parts)
                        {
                            FirstArea.Add(new Area(path));
                        }

                        // A negative coefficient shrinks the area by cutting the bands and wedges
                        // out of it; otherwise they are added.
                        if (coef < 0)
                        {
                            CleanArea.Subtract(FirstArea);
                        }
                        else
                        {
                            CleanArea.Add(FirstArea);
                        }

                        // Each subpath's pieces are applied at its own Close, so the list starts
                        // empty for the next subpath.
                        parts = new List<GeneralPath>();

                        break;
                }

                pi.Next();
            }

            return AreaTools.CleanShape(CleanArea);
        }

        /// <summary>
        /// Builds the wedge that fills the gap between the offset bands of two edges meeting at
        /// commonPt. The sign of the 2D cross product of the incoming and outgoing directions picks
        /// the side, so the side follows the turn direction and not the sign of coefficient.
        /// Collinear edges give an empty path. The wedge has four points: commonPt, its offset
        /// along the first edge's normal, the crossing of the two offset edges, and its offset
        /// along the second edge's normal.
        /// </summary>
        static GeneralPath CalculateCorner(Point2D pt1, Point2D commonPt, Point2D pt2, double coefficient, bool cutCorners)
        {
            double orientation = (commonPt.X - pt1.X) * (pt2.Y - commonPt.Y) - (commonPt.Y - pt1.Y) * (pt2.X - commonPt.X);
            double coef;
            if (orientation > 0.0)
            {
                coef = -Math.Abs(coefficient);
            }
            else if (orientation < 0.0)
            {
                coef = Math.Abs(coefficient);
            }
            else
            {
                return new GeneralPath();
            }

            var v1 = new Vector2D(commonPt, pt1);
            v1 = v1.Normal();
            v1.Normalize();
            var extCommonPt = new Point2D(commonPt + coef * v1);

            v1 = new Vector2D(pt2, commonPt);
            v1 = v1.Normal();
            v1.Normalize();
            var extCommonPt2 = new Point2D(commonPt + coef * v1);

            // The first line is built from pt1 toward commonPt, opposite to the vector used for
            // extCommonPt. Its shift is therefore negated so it lands on the same side.
            var line1 = ConvertToNormalizedLine(pt1, commonPt, -coef);
            var line2 = ConvertToNormalizedLine(pt2, commonPt, coef);
            var point2d = CalculateCrossPoint(line1, line2);
            if (Point2D.IsNaN(point2d))
            {
                return new GeneralPath();
            }

            // Clipping pulls the miter point back toward commonPt along the same direction. For
            // example, coefficient 2 with the default multiple 1.5 caps the distance at 3 units,
            // which keeps sharp angles from producing long spikes.
            if (cutCorners)
            {
                var distance = Math.Abs(coefficient * m_cutCornersLength);
                if (commonPt.Distance(point2d) > distance)
                {
                    var v = new Vector2D(commonPt, point2d);
                    v.Normalize();
                    point2d = new Point2D(commonPt + v * distance);
                }
            }

            var path = new GeneralPath();
            path.MoveTo(extCommonPt.X, extCommonPt.Y);
            path.LineTo(point2d.X, point2d.Y);
            path.LineTo(extCommonPt2.X, extCommonPt2.Y);
            path.LineTo(commonPt.X, commonPt.Y);
            path.LineTo(extCommonPt.X, extCommonPt.Y);
            path.ClosePath();

            return path;
        }

        /// <summary>
        /// Returns the segment pt1–pt2 shifted sideways by koef along its unit normal. The sign of
        /// koef chooses the side.
        /// </summary>
        static Line2D ConvertToNormalizedLine(Point2D pt1, Point2D pt2, double koef)
        {
            var v1 = new Vector2D(pt1, pt2);
            v1 = v1.Normal();
            v1.Normalize();
            v1 *= koef;
            var point = new Point2D(pt1 + v1);
            var point2 = new Point2D(pt2 + v1);
            return new Line2D(point, point2);
        }

        /// <summary>
        /// Intersects the two lines as unbounded lines, where num/num2 is the parameter along
        /// line1. Example: line1 (0,0)–(2,0) and line2 (1,−1)–(1,1) give num 2, num2 4, parameter
        /// 0.5 and the point (1,0). For parallel lines num2 is zero, so the coordinates come out
        /// non-finite.
        /// </summary>
        internal static Point2D CalculateCrossPoint(Line2D line1, Line2D line2)
        {
            double num = (line2.X2 - line2.X1) * (line1.Y1 - line2.Y1) - (line2.Y2 - line2.Y1) * (line1.X1 - line2.X1);
            double num2 = (line2.Y2 - line2.Y1) * (line1.X2 - line1.X1) - (line2.X2 - line2.X1) * (line1.Y2 - line1.Y1);
            num /= num2;
            return new Point2D(line1.X1 + num * (line1.X2 - line1.X1), line1.Y1 + num * (line1.Y2 - line1.Y1));
        }



    }
}
