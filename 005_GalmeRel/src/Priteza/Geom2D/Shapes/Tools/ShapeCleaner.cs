/*
 * Simplifies an outline one region at a time: the shape is split into its closed subpaths, each
 * becomes a polygon of flattened segments, and the results are unioned. In full mode, each run of
 * short segments lying between two long ones is covered by a patch unioned into the polygon: a
 * triangle, a bounding box, or a box with one corner cut off. In the lighter mode, short runs can
 * instead be resampled to a given spacing, and notches at the bounding-box corners are filled. The
 * public static Clean methods set the per-call state (mode and length thresholds) on a fresh
 * instance before any processing reads it.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Priteza.Geom2D.Shapes.Tools
{
    public class ShapeCleaner
    {
        /// <summary>
        /// Segments longer than this count as long. It is set on each call and forced to 500 in
        /// full mode.
        /// </summary>
        double m_minSegmentLength;
        /// <summary>
        /// Tolerance passed to Point2DCollection.AddUnique when collecting resampling points in
        /// CorrectSegmentationForGroup.
        /// </summary>
        const double m_linearizeCoefficient = 1.0;
        const double m_bisectorOfAngle = 45.0;
        /// <summary>
        /// In full mode, a short run whose bounding box is below this in both width and height gets
        /// the triangle-or-box patch. Larger runs get the box with a corner cut away.
        /// </summary>
        const double m_maxBoundSize = 250.0;
        Boolean m_fullCleaning = true;

        public ShapeCleaner()
        {
        }

        /// <summary>
        /// Target spacing for resampling short runs. NaN turns CorrectSegmentation off.
        /// </summary>
        double SegmentLength { get; set; }

        /// <summary>
        /// A number for segmentLength turns on resampling of short runs, but only when fullClean is
        /// false. With fullClean, minSegment is ignored and 500 is used instead.
        /// </summary>
        public static Area Clean(Shape shape, double minSegment, Boolean fullClean, double segmentLength)
        {
            return new ShapeCleaner().CleanInternal(shape, minSegment, fullClean, segmentLength);
        }

        /// <summary>
        /// Same as the four-argument form with segmentLength set to NaN, so no resampling happens.
        /// </summary>
        public static Area Clean(Shape shape, double minSegment, Boolean fullClean)
        {
            return new ShapeCleaner().CleanInternal(shape, minSegment, fullClean, Double.NaN);
        }

        private Area CleanInternal(Shape shape, double minSegment, Boolean fullClean, double segmentLength)
        {
            SegmentLength = segmentLength;
            m_fullCleaning = fullClean;
            // Full mode treats only segments longer than 500 as long, whatever minSegment says.
            m_minSegmentLength = fullClean ? 500.0 : minSegment;

            Area Result = new Area();
            IEnumerable<Area> ShapeParts = SeparateShape(shape);
            foreach (Area Part in ShapeParts)
            {
                Area NewArea = ProcessPart(Part);
                // Corner filling runs only in the lighter mode, after the part's own processing.
                if (!fullClean)
                {
                    NewArea = RemoveSmallCorners(NewArea);
                }

                // Parts are unioned, so overlapping results merge into one area.
                Result.Add(NewArea);
            }

            return Result;
        }

        /// <summary>
        /// Splits the shape into one Area per closed subpath. The iterator is flattened with
        /// flatness 1.0, so curves arrive as LineTo steps; any other segment kind throws
        /// NotSupportedException. A subpath that is not ended by Close is replaced at the next
        /// MoveTo and never emitted, and empty areas are dropped.
        /// </summary>
        private static IEnumerable<Area> SeparateShape(Shape shape)
        {
            var Result = new List<Area>();

            PathIterator pi = shape.GetPathIterator(null, 1.0);
            double[] Coords = new double[2];
            GeneralPath gp = null;
            while (!pi.IsDone())
            {
                switch (pi.CurrentSegment(Coords))
                {
                    case PathIteratorSeg.MoveTo:
                        {
                            gp = new GeneralPath();
                            gp.MoveTo(Coords[0], Coords[1]);
                            break;
                        }
                    case PathIteratorSeg.LineTo:
                        {
                            if (gp != null)
                            {
                                gp.LineTo(Coords[0], Coords[1]);
                            }

                            break;
                        }
                    case PathIteratorSeg.Close:
                        {
                            if (gp != null)
                            {
                                gp.ClosePath();
                            }

                            var Part = new Area(gp);
                            if (!Part.IsEmpty())
                            {
                                Result.Add(Part);
                            }

                            break;
                        }
                    default:
                        {
                            throw new NotSupportedException();
                        }
                }
                pi.Next();
            }

            return Result;
        }

        /// <summary>
        /// Rebuilds the part as a polygon from its flattened segments. In full mode it then walks
        /// the segments cyclically and unions a patch over every run of short segments bounded by
        /// long ones. In the lighter mode the polygon is returned right after the optional
        /// resampling.
        /// </summary>
        private Area ProcessPart(Shape area)
        {
            Segment2DCollection Segments = ShapeTools.CreateSegmentsFromShape(area, null, 1.0);
            if (!m_fullCleaning && !Double.IsNaN(SegmentLength))
            {
                Segments = CorrectSegmentation(Segments);
            }

            GeneralPath Border = new GeneralPath();
            foreach (Segment2D Segment in Segments)
            {
                // Appending with connect set to true joins each line to the previous end, so the
                // segments form one continuous border.
                Border.Append(new Line2D(Segment.P1, Segment.P2), true);
            }
            Border.ClosePath();

            var Result = new Area(Border);

            if (!m_fullCleaning)
            {
                return Result;
            }

            // The walk must start on a long segment so that every short run has a long neighbour
            // on each side.
            int FirstIndex = -1;
            foreach (Segment2D Segment in Segments)
            {
                if (Segment.Length > m_minSegmentLength)
                {
                    FirstIndex = Segments.IndexOf(Segment);
                    break;
                }
            }

            // When no segment is above the threshold, the whole part becomes its bounding box. For
            // example, a 300 by 200 rectangular part in full mode (threshold 500) is returned as
            // that rectangle.
            if (FirstIndex == -1)
            {
                return new Area(area.GetBounds());
            }

            int Index = FirstIndex;
            Segment2D LastWorkSegment = Segments[FirstIndex];
            Segment2DCollection InnerSegments = null;
            // The loop starts one past FirstIndex, wraps at the end, and stops after revisiting
            // FirstIndex. Because that segment is long, the run just before it is still closed off
            // on the last pass. Example: lengths [600, 20, 30, 700, 10] give the run {20, 30}
            // between 600 and 700, and the run {10} between 700 and 600.
            do
            {
                ++Index;
                if (Index >= Segments.Count)
                {
                    Index = 0;
                }

                var CurSegment = Segments[Index];
                double Length = CurSegment.Length;
                if (Length > m_minSegmentLength)
                {
                    if (InnerSegments != null)
                    {
                        Segment2D NextSegment = CurSegment;
                        // The long segments on each side of the run are passed as its boundaries.
                        // A null or empty patch is skipped.
                        var InnerPart = ProcessInnerSegments(InnerSegments, area, LastWorkSegment, NextSegment);
                        if (InnerPart != null && !InnerPart.IsEmpty())
                        {
                            Result.Add(InnerPart);
                        }
                    }

                    InnerSegments = null;

                    LastWorkSegment = CurSegment;
                    continue;
                }

                if (InnerSegments == null)
                {
                    InnerSegments = new Segment2DCollection();
                }

                InnerSegments.Add(CurSegment);
            }
            while (Index != FirstIndex);

            return Result;
        }

        /// <summary>
        /// Builds the patch for one short run. A small run gets a triangle made of three points:
        /// the end of the preceding long segment, the crossing of the two long segments, and the
        /// start of the following long segment. If that crossing is missing or outside the run's
        /// box, the whole box is used instead. A larger run gets its bounding box with one corner
        /// triangle removed, sized by the run joint that projects nearest to that corner.
        /// </summary>
        private Area ProcessInnerSegments(Segment2DCollection innerSegments, Shape checkArea, StreightLine2D firstLargeSegment, StreightLine2D lastLargeSegment)
        {
            Rectangle2D ScanRect = innerSegments.Bounds;
            var Scan = new Area(ScanRect);

            if (ScanRect.Width < m_maxBoundSize && ScanRect.Height < m_maxBoundSize)
            {
                Point2D CrossPoint = firstLargeSegment.AbsoluteCross(lastLargeSegment);
                if (Point2D.IsNaN(CrossPoint) || !Scan.ApproximateContains(CrossPoint))
                {
                    return Scan;
                }

                var Part = new GeneralPath();
                Part.MoveTo(firstLargeSegment.P2);
                Part.LineTo(CrossPoint);
                Part.LineTo(lastLargeSegment.P1);
                Part.ClosePath();

                return new Area(Part);
            }

            if (!m_fullCleaning)
            {
                return innerSegments.ToArea();
            }

            // An empty run yields no patch, and the caller skips null.
            if (innerSegments.Count < 1)
            {
                return null;
            }

            // The box corners, in order, are (X,Y), (X+W,Y), (X+W,Y+H) and (X,Y+H). The run's two
            // ends are each snapped to the nearest of these.
            var ScanPoints = new Point2DCollection
                                 {
                                     {ScanRect.X, ScanRect.Y},
                                     {ScanRect.X + ScanRect.Width, ScanRect.Y},
                                     {ScanRect.X + ScanRect.Width, ScanRect.Y + ScanRect.Height},
                                     {ScanRect.X, ScanRect.Y + ScanRect.Height}
                                 };

            Point2D BaseP1 = SearchNearestPoint(ScanPoints, innerSegments[0].P1);
            Point2D BaseP2 = SearchNearestPoint(ScanPoints, innerSegments[innerSegments.Count - 1].P2);
            var ScanLineStart1 = new StreightLine2D(BaseP1, Vector2D.OrtX);
            var ScanLineStart2 = new StreightLine2D(BaseP1, Vector2D.OrtY);
            var ScanLineEnd1 = new StreightLine2D(BaseP2, Vector2D.OrtX);
            var ScanLineEnd2 = new StreightLine2D(BaseP2, Vector2D.OrtY);

            // P1 is where the OrtX line through BaseP1 meets the OrtY line through BaseP2, and P2
            // is the reverse pairing. These are the two further corners of the rectangle spanned
            // by the snapped ends.
            Point2D P1 = ScanLineStart1.AbsoluteCross(ScanLineEnd2);
            Point2D P2 = ScanLineStart2.AbsoluteCross(ScanLineEnd1);

            bool CrossedFirstPoint = checkArea.Contains(P1);
            bool CrossedSecondPoint = checkArea.Contains(P2);
            // Picks a candidate the part does not contain. P1 is chosen when neither candidate is
            // inside or only P2 is; P2 is chosen whenever P1 is inside. The choice is then snapped
            // to a box corner.
            Point2D CrossBasePoint = !CrossedFirstPoint && !CrossedSecondPoint ? P1 : (CrossedFirstPoint ? P2 : P1);
            CrossBasePoint = SearchNearestPoint(ScanPoints, CrossBasePoint);

            // The sum of the vectors from the corner to both base points. When the two are equally
            // far away, this is the bisector of the corner.
            Vector2D ScanDirection = new Vector2D(CrossBasePoint, BaseP1) + new Vector2D(CrossBasePoint, BaseP2);
            ScanDirection = ScanDirection.Rotate(0.0);
            ScanDirection.Normalize();

            var ScanFirstLine = new StreightLine2D(CrossBasePoint, ScanDirection);
            double MaxDistance = Double.MaxValue;
            Point2D NearBasePoint = Point2D.NaN;
            // Each joint of the run (the end of every segment except the last) is projected onto
            // the bisector line, and the projection nearest the corner is kept. A failed
            // projection falls back to the line's P1.
            for (int I = 0; I < innerSegments.Count - 1; ++I)
            {
                Point2D TestPoint = innerSegments[I].P2;
                Point2D PP = ScanFirstLine.Project(TestPoint);
                if (PP.IsNaN())
                {
                    PP = ScanFirstLine.P1;
                }

                double Distance = CrossBasePoint.DistanceSqr(PP);
                if (Distance < MaxDistance)
                {
                    MaxDistance = Distance;
                    NearBasePoint = PP;
                }
            }

            // With no inner joints there is nothing to cut, so the whole box is the patch.
            if (Point2D.IsNaN(NearBasePoint))
            {
                return Scan;
            }

            // A quarter turn in radians makes the cut line perpendicular to the bisector, passing
            // through the nearest projection. Example: corner (0,0), base points (300,0) and
            // (0,300), nearest projection (75,75). The cut meets the sides at (150,0) and (0,150),
            // and that triangle is removed from the box.
            Vector2D ScanDircetionSC = ScanDirection.Rotate(1.5707963267948966);
            var ScanSecondLine = new StreightLine2D(NearBasePoint, ScanDircetionSC);
            var LineCB = new StreightLine2D(CrossBasePoint, BaseP1);
            var LineCE = new StreightLine2D(CrossBasePoint, BaseP2);
            Point2D ScanSC = ScanSecondLine.AbsoluteCross(LineCB);
            Point2D ScanSE = ScanSecondLine.AbsoluteCross(LineCE);

            var Result = new Area(ScanRect);
            var MyPart = new GeneralPath();
            MyPart.MoveTo(CrossBasePoint);
            MyPart.LineTo(ScanSC);
            MyPart.LineTo(ScanSE);
            MyPart.ClosePath();

            var P3Patr = new Area(MyPart);
            Result.Subtract(P3Patr);

            return Result;
        }

        /// <summary>
        /// A linear scan by squared distance. On a tie the earlier point is kept, and an empty
        /// collection returns checkPoint itself.
        /// </summary>
        private static Point2D SearchNearestPoint(IEnumerable<Point2D> points, Point2D checkPoint)
        {
            double Len = Double.MaxValue;
            Point2D NearestPoint = Point2D.NaN;
            foreach (Point2D Point in points)
            {
                double L = Point.DistanceSqr(checkPoint);
                if (L < Len)
                {
                    Len = L;
                    NearestPoint = Point;
                }
            }

            return !Point2D.IsNaN(NearestPoint) ? NearestPoint : checkPoint;
        }

        /// <summary>
        /// Fills notches at the corners of the area's bounding box. For each box corner, it finds
        /// the outline vertex nearest that corner on each of the two box edges meeting there. If
        /// both vertices exist, differ, and lie within 60 units of the corner, the polygon from the
        /// corner through the outline between them is added to a copy of the area.
        /// </summary>
        private static Area RemoveSmallCorners(Area area)
        {
            Area Result = area.Clone();

            Rectangle2D Bounds = area.GetBounds();
            var BorderSegments = new Line2DCollection
                                     {
                                         {Bounds.X, Bounds.Y, Bounds.X + Bounds.Width, Bounds.Y},
                                         {Bounds.X + Bounds.Width, Bounds.Y, Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height},
                                         {Bounds.X + Bounds.Width, Bounds.Y + Bounds.Height, Bounds.X, Bounds.Y + Bounds.Height},
                                         {Bounds.X, Bounds.Y + Bounds.Height, Bounds.X, Bounds.Y}
                                     };
            Point2DCollection Points = ShapeTools.CreatePointsFromShape(area, null, 1.0);

            for (int I = 0; I < BorderSegments.Count; ++I)
            {
                Line2D CurLine = BorderSegments[I];
                Line2D NextLine = I < BorderSegments.Count - 1 ? BorderSegments[I + 1] : BorderSegments[0];

                Point2D CommonPoint = CurLine.GetP2();
                Point2D CornerPoint = SearchNearestPoint(Points, CommonPoint);
                double DistanceToCorner = CommonPoint.DistanceSqr(CornerPoint);
                // 0.1 is a squared distance, so an outline vertex within about 0.32 of the corner
                // means the corner is already filled.
                if (DistanceToCorner < 0.1)
                {
                    continue;
                }

                int StartIndex = DetermineNearestPointOnLine(Points, CurLine, CommonPoint);
                int FinishIndex = DetermineNearestPointOnLine(Points, NextLine, CommonPoint);
                if (StartIndex < 0 || FinishIndex < 0)
                {
                    continue;
                }

                if (StartIndex == FinishIndex)
                {
                    continue;
                }

                double Dist1 = CommonPoint.Distance(Points[StartIndex]);
                double Dist2 = CommonPoint.Distance(Points[FinishIndex]);

                // Example: a notch whose edge vertices sit 40 and 25 units from the corner is
                // filled. A notch with either vertex 60 or more units away is left as it is.
                if (Dist1 >= 60.0 || Dist2 >= 60.0)
                {
                    continue;
                }

                var Path = BuildRecursivePath(Points, StartIndex, FinishIndex, CommonPoint);
                Result.Add(new Area(Path));
            }

            return Result;
        }

        /// <summary>
        /// Builds a closed polygon from checkPoint through points[min..max] inclusive, whichever
        /// order the two indices arrive in. It follows the outline's index order.
        /// </summary>
        private static GeneralPath BuildRecursivePath(IList<Point2D> points, int index1, int index2, Point2D checkPoint)
        {
            var Result = new GeneralPath();
            Result.MoveTo(checkPoint);
            int MinIndex = index1 > index2 ? index2 : index1;
            int MaxIndex = index1 > index2 ? index1 : index2;
            for (int I = MinIndex; I <= MaxIndex; ++I)
            {
                Result.LineTo(points[I]);
            }

            Result.ClosePath();

            return Result;
        }

        /// <summary>
        /// Returns the index in points of the vertex nearest checkPoint, among the vertices that
        /// checkLine accepts with tolerance 1.0, or -1 when there is none. The index is found by a
        /// second scan that matches within squared distance 0.00001, so a repeated vertex resolves
        /// to its first occurrence.
        /// </summary>
        private static int DetermineNearestPointOnLine(IList<Point2D> points, Line2D checkLine, Point2D checkPoint)
        {
            var LinePoints = new Point2DCollection();
            foreach (Point2D Point in points)
            {
                if (checkLine.IsPointBelongToLine(Point, 1.0))
                {
                    LinePoints.Add(Point);
                }
            }

            if (LinePoints.Count == 0)
            {
                return -1;
            }

            double MinDist = double.MaxValue;
            Point2D Nearest = Point2D.NaN;
            for (int I = 0; I < LinePoints.Count; ++I)
            {
                Point2D Point = LinePoints[I];
                double CurDist = Point.DistanceSqr(checkPoint);
                if (CurDist < MinDist)
                {
                    MinDist = CurDist;
                    Nearest = LinePoints[I];
                }
            }

            if (Point2D.IsNaN(Nearest))
            {
                return -1;
            }

            for (int I = 0; I < points.Count; ++I)
            {
                Point2D Point = points[I];
                if (Point.DistanceSqr(Nearest) < 0.00001)
                {
                    return I;
                }
            }

            return -1;
        }

        /// <summary>
        /// Keeps long segments as they are and replaces each maximal run of consecutive short
        /// segments (length up to m_minSegmentLength) with its resampled version, preserving order.
        /// Runs are not joined across the end of the list, so a short run at the very end and one
        /// at the very start are resampled as two separate groups.
        /// </summary>
        private Segment2DCollection CorrectSegmentation(Segment2DCollection segments)
        {
            var Result = new Segment2DCollection();
            var SmoothGroup = new Segment2DCollection();
            for (int I = 0; I < segments.Count; ++I)
            {
                double Length = segments[I].Length;
                if (Length > m_minSegmentLength)
                {
                    if (SmoothGroup.Count > 0)
                    {
                        var SmoothGroupResult = CorrectSegmentationForGroup(SmoothGroup);
                        Result.AddRange(SmoothGroupResult);
                        SmoothGroup.Clear();
                    }

                    Result.Add(segments[I]);
                    continue;
                }

                SmoothGroup.Add(segments[I]);
            }

            if (SmoothGroup.Count > 0)
            {
                Result.AddRange(CorrectSegmentationForGroup(SmoothGroup));
            }

            return Result;
        }

        /// <summary>
        /// Walks along a run starting from its first point. Each step intersects the run with an
        /// Ellipse2D built from the current point and SegmentLength, then moves to one of the
        /// crossing points. The walk stops when there is no crossing, when a later step finds fewer
        /// than two crossings, or when the new point is back within SegmentLength of the start. The
        /// run's last point is then appended and the collected points become segments.
        /// </summary>
        private IEnumerable<Segment2D> CorrectSegmentationForGroup(IList<Segment2D> group)
        {
            // Writes the run size to standard output on every call.
            Console.WriteLine("CorrectSegmentationForGroup. Segments to correct: " + group.Count);

            if (group.Count == 0)
            {
                return new Segment2DCollection();
            }

            Point2D BasePoint = group[0].P1;
            var SeggmentationPoints = new Point2DCollection {BasePoint};
            Boolean IsFirst = true;
            do
            {
                var Ellipse = new Ellipse2D(BasePoint, SegmentLength);
                Point2DCollection IntersectionPoints = FindIntersectionPoints(group, Ellipse);
                if (IntersectionPoints.Count == 0)
                {
                    break;
                }

                // Because later steps need at least two crossings, the single-crossing branch
                // below can only run on the first step.
                if (!IsFirst && IntersectionPoints.Count < 2)
                {
                    break;
                }

                Point2D CurBasePoint;
                if (IntersectionPoints.Count == 1)
                {
                    CurBasePoint = IntersectionPoints[0];
                    SeggmentationPoints.Add(CurBasePoint);
                }
                else
                {
                    // Both crossings are offered to the collected points, and the one AddUnique
                    // reports as added becomes the next base, with IntersectionPoints[0]
                    // preferred. If neither was added, the next base is NaN.
                    Boolean First = SeggmentationPoints.AddUnique(IntersectionPoints[1], m_linearizeCoefficient);
                    Boolean Second = SeggmentationPoints.AddUnique(IntersectionPoints[0], m_linearizeCoefficient);
                    if (Second)
                    {
                        CurBasePoint = IntersectionPoints[0];
                    }
                    else if (First)
                    {
                        CurBasePoint = IntersectionPoints[1];
                    }
                    else
                    {
                        CurBasePoint = Point2D.NaN;
                    }
                }

                BasePoint = CurBasePoint;

                if (!IsFirst)
                {
                    if (SeggmentationPoints.Count > 1)
                    {
                        double Distance = SeggmentationPoints[0].Distance(BasePoint);
                        if (Distance <= SegmentLength)
                        {
                            break;
                        }
                    }
                }

                IsFirst = false;
            }
            while (true);

            SeggmentationPoints.Add(group[group.Count - 1].P2);
            var SegmentsResult = new Segment2DCollection();
            // Consecutive pairs of points, (0,1), (2,3) and so on, each become one segment.
            for (int I = 0; I < SeggmentationPoints.Count - 1; I += 2)
            {
                SegmentsResult.Add(SeggmentationPoints[I], SeggmentationPoints[I + 1]);
            }

            return SegmentsResult;
        }

        /// <summary>
        /// Flattens the circle outline with flatness 1.0 and collects where each run segment
        /// crosses each outline piece that CrossedWith accepts. Results are grouped by outline
        /// piece in outline order, and that order decides which crossing the caller sees as [0] and
        /// which as [1].
        /// </summary>
        private static Point2DCollection FindIntersectionPoints(IList<Segment2D> collection, Shape circle)
        {
            var Result = new Point2DCollection();

            Segment2DCollection CircleSegments = ShapeTools.CreateSegmentsFromShape(circle, null, 1.0);

            for (int C = 0; C < CircleSegments.Count; ++C)
            {
                for (int I = 0; I < collection.Count; ++I)
                {
                    if (!collection[I].CrossedWith(CircleSegments[C], true))
                    {
                        continue;
                    }

                    Point2D CrossedPoint = collection[I].AbsoluteCross(CircleSegments[C]);
                    if (CrossedPoint.IsNaN())
                    {
                        continue;
                    }

                    Result.Add(CrossedPoint);
                }
            }

            return Result;
        }
    }
}
