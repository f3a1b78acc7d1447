/*
 * Builds the side walls of a 2D Area as a triangle mesh by sweeping each outline point along the
 * base plane normal between two cut planes. CalculatePointsAndNormals walks the area's path,
 * flattening line, quadratic and cubic segments into per-contour point lists and one flat list of
 * 2D normals. Extrude maps each point to two 3D vertices, one per cut plane, and adds each normal
 * twice. It then emits two triangles per consecutive point pair in a contour. The index arithmetic
 * relies on vertices being stored contour by contour, two per point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using GalmeRel._2d.Priteza.Geom2D;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom3D.Objects3d
{
    public class ExtrudeMaker
    {
        /// <summary>
        /// Maps outline coordinates into 3D and supplies Normal as the sweep direction.
        /// </summary>
        public CoordinateSpace2d BasePlane;

        public Plane EndCutPlane;
        public Plane StartCutPlane;

        /// <summary>
        /// Passed as the flatness argument when curves are flattened through GetPathIterator.
        /// </summary>
        private const float FLATNESS = 1;

        /// <summary>
        /// Extrude compares these with the X coordinates of edge endpoints to skip certain edges;
        /// with the default extremes, nothing matches.
        /// </summary>
        public double MaxY = double.MaxValue;
        public double MinY = double.MinValue;

        /// <summary>
        /// Both cut planes are the base space shifted by the given offsets.
        /// </summary>
        public ExtrudeMaker(CoordinateSpace2d baseSpace, float startCutPlane, float endCutPlane)
        {
            BasePlane = baseSpace;
            StartCutPlane = baseSpace.Shift(startCutPlane).ToPlane();
            EndCutPlane = baseSpace.Shift(endCutPlane).ToPlane();
        }

        public ExtrudeMaker(CoordinateSpace2d baseSpace, Plane startCutPlane, Plane endCutPlane)
        {
            BasePlane = baseSpace;
            StartCutPlane = startCutPlane;
            EndCutPlane = endCutPlane;
        }

        public TriangleMesh Extrude(Area area)
        {
            TriangleMesh mesh = new TriangleMesh();

            // An area with empty bounds yields an empty mesh.
            if (area.GetBounds().IsEmpty())
                return mesh;

            Vector2DCollection normals = new Vector2DCollection();
            List<Point2DCollection> pointsInContours = CalculatePointsAndNormals(area, normals, FLATNESS);

            List<Float3> vertices = new List<Float3>(); // 2 intersections on each point
            List<Float3> normales = new List<Float3>(); // 2 normals on each point
            List<int> indices = new List<int>(); // 2 triangles on each point

            foreach (Point2DCollection contour in pointsInContours)
                foreach (Point2D point in contour)
                {
                    if (point.IsNaN())
                        continue;

                    Float3 b, e;

                    // b (start-plane point) and e (end-plane point) are stored as an adjacent pair
                    // for each outline point.
                    IntersectWithPlanes(point.ToWebPlannerPoint(), out b, out e);

                    vertices.Add(b);
                    vertices.Add(e);
                }
            foreach (Vector2D vector in normals)
            {

                // Each 2D normal is mapped into 3D once and added twice, once for each vertex of
                // the pair.
                Float3 normal = BasePlane.ToGlobalSpaceNormal(vector.ToWebPlannerVector());
                normales.Add(normal);
                normales.Add(normal);
            }

            #region alcl Indices

            // index is the first vertex of the current contour: point i owns vertex index + 2i on
            // the start plane and index + 2i + 1 on the end plane.
            int index = 0;
            foreach (Point2DCollection contour in pointsInContours)
            {
                int contourLength = contour.Count;
                for (int i = 1; i < contourLength; i++)
                {
                    Point2D p = contour[i - 1];
                    Point2D p1 = contour[i];
                    // Zero-length edges produce no triangles.
                    if (p == p1)
                        continue;
                    // An edge with equal X at both ends is skipped when its X equals MinY or MaxY.
                    if (p.X == p1.X)
                        if ((p1.X == MinY) || (p.X == MaxY))
                            continue;
                    // For i = 1 in a contour starting at index 0, these are 0, 2, 1 and 3. The
                    // triangles added below are (0,1,2) and (1,3,2), which together cover the quad
                    // between the two points. The casts to ushort make indices above 65535 wrap.
                    ushort vertexInd0 = ((ushort)(i * 2 - 2 + index));
                    ushort vertexInd1 = ((ushort)(i * 2 + index));
                    ushort vertexInd2 = ((ushort)(i * 2 - 1 + index));
                    ushort vertexInd3 = ((ushort)(i * 2 + 1 + index));

                    indices.Add(vertexInd0);
                    indices.Add(vertexInd2);
                    indices.Add(vertexInd1);
                    indices.Add(vertexInd2);
                    indices.Add(vertexInd3);
                    indices.Add(vertexInd1);
                }
                // Advances by two vertices per point, so the next contour's indices start after
                // this one's.
                index += contourLength * 2;
            }
            #endregion

            return new TriangleMesh(vertices.ToArray(), normales.ToArray(), indices.ToArray());
        }

        /// <summary>
        /// Builds a line through the mapped point and that point plus the base normal. The out
        /// values come from Intersect.s with StartCutPlane and then EndCutPlane. If either call
        /// returns false, an ArgumentException is thrown, which aborts the whole Extrude.
        /// </summary>
        private void IntersectWithPlanes(Float2 start, out Float3 bottomIntersection, out Float3 topIntersection)
        {
            Float3 pBase = BasePlane.ToGlobalSpace(start);
            Float3 directionBase = pBase + BasePlane.Normal;
            LineN<Float3> line = LineN.FromPoints(pBase, directionBase);

            if (!Intersect.s(StartCutPlane, line, out bottomIntersection) || !Intersect.s(EndCutPlane, line, out topIntersection))
                throw new ArgumentException("No intersection with clipping plane.");
        }


        /// <summary>
        /// MoveTo starts a new point collection and records first. LineTo, QuadTo and CubicTo each
        /// append the segment from last to their end point. Close appends the line back to first
        /// and only then stores the collection, so a subpath without Close is not returned. The
        /// three segment objects are created once and reset for each segment. normals is shared
        /// across all contours as one flat list.
        /// </summary>
        protected static List<Point2DCollection> CalculatePointsAndNormals(Area area, Vector2DCollection normals, double flatness)
        {
            List<Point2DCollection> pointInContours = new List<Point2DCollection>();

            Line2D linePoints = null;
            QuadCurve2D quadPoints = null;
            CubicCurve2D cubicPoints = null;

            Point2D first = Point2D.NaN;
            Point2D last = Point2D.NaN;

            // Six slots hold the up to three points a cubic segment reports.
            double[] coords = new double[6];

            PathIterator it = area.GetPathIterator(null);

            Point2DCollection points = null;
            while (!it.IsDone())
            {
                switch (it.CurrentSegment(coords))
                {
                    case PathIteratorSeg.MoveTo:
                        last = first = new Point2D(coords[0], coords[1]);
                        points = new Point2DCollection();
                        break;
                    case PathIteratorSeg.LineTo:
                        Point2D p1 = new Point2D(coords[0], coords[1]);
                        if (linePoints == null)
                            linePoints = new Line2D();
                        linePoints.SetLine(last, p1);
                        CalculatePoints(linePoints, points, normals);
                        last = p1;
                        break;
                    case PathIteratorSeg.QuadTo:
                        Point2D cP1 = new Point2D(coords[0], coords[1]);
                        Point2D p2 = new Point2D(coords[2], coords[3]);

                        if (quadPoints == null)
                            quadPoints = new QuadCurve2D();
                        quadPoints.SetCurve(last, cP1, p2);
                        CalculatePoints(quadPoints, flatness, points, normals);
                        last = p2;
                        break;
                    case PathIteratorSeg.CubicTo:
                        Point2D cP11 = new Point2D(coords[0], coords[1]);
                        Point2D cP2 = new Point2D(coords[2], coords[3]);
                        Point2D p3 = new Point2D(coords[4], coords[5]);

                        if (cubicPoints == null)
                            cubicPoints = new CubicCurve2D();
                        cubicPoints.SetCurve(last, cP11, cP2, p3);
                        CalculatePoints(cubicPoints, flatness, points, normals);
                        last = p3;
                        break;
                    case PathIteratorSeg.Close:
                        if (linePoints == null)
                            linePoints = new Line2D();
                        linePoints.SetLine(last, first);
                        CalculatePoints(linePoints, points, normals);
                        pointInContours.Add(points);
                        break;
                    default:
                        throw new Exception("Wrong state");
                }
                it.Next();
            }

            return pointInContours;
        }
        
        /// <summary>
        /// After flattening, the first and last normals added for this curve are replaced with
        /// normals of the control-polygon end legs (P1 to CtrlP1, CtrlP2 to P2). nInd is the index
        /// of the first normal CalculateSmoothPoints adds.
        /// </summary>
        public static void CalculatePoints(CubicCurve2D cubic, double flatness, Point2DCollection points, Vector2DCollection normals)
        {
            int nInd = normals.Count;
            CalculateSmoothPoints(cubic, flatness, points, normals);
            Vector2D ortInFirst = -(cubic.GetCtrlP1() - cubic.GetP1()).Normal();
            ortInFirst.Normalize();
            normals[nInd] = ortInFirst;
            Vector2D ortInSecond = -(cubic.GetP2() - cubic.GetCtrlP2()).Normal();
            ortInSecond.Normalize();
            normals[normals.Count - 1] = ortInSecond;

        }

        /// <summary>
        /// Adds both endpoints and the same normal twice. Consecutive lines therefore repeat their
        /// shared corner point, each copy carrying its own segment's normal.
        /// </summary>
        public static void CalculatePoints(Line2D line, Point2DCollection points, Vector2DCollection normals)
        {
            points.Add(line.GetP1());
            points.Add(line.GetP2());
            Vector2D ort = -(line.GetP2() - line.GetP1()).Normal();
            ort.Normalize();
            normals.Add(ort);
            normals.Add(ort);
        }

        /// <summary>
        /// Same end-normal replacement as the cubic overload, using the single control point for
        /// both end legs.
        /// </summary>
        public static void CalculatePoints(QuadCurve2D quard, double flatness, Point2DCollection points, Vector2DCollection normals)
        {
            int nInd = normals.Count;

            CalculateSmoothPoints(quard, flatness, points, normals);
            Vector2D ortInFirst = -(quard.GetCtrlPt() - quard.GetP1()).Normal();
            ortInFirst.Normalize();
            normals[nInd] = ortInFirst;
            Vector2D ortInSecond = -(quard.GetP2() - quard.GetCtrlPt()).Normal();
            ortInSecond.Normalize();
            normals[normals.Count - 1] = ortInSecond;
        }

        /// <summary>
        /// Appends every point the flattened iterator reports. It then adds one normal per
        /// consecutive pair, each normalized and negated from the Normal() of the pair's
        /// difference.
        /// </summary>
        public static void CalculateSmoothPoints(Shape shape, double flatness, Point2DCollection points, Vector2DCollection normals)
        {
            double[] coords = new double[2];
            int start = points.Count;
            PathIterator it = shape.GetPathIterator(null, flatness);
            while (!it.IsDone())
            {
                PathIteratorSeg res = it.CurrentSegment(coords);
                points.Add(coords[0], coords[1]);
                it.Next();
            }
            for (int i = start + 1; i < points.Count; i++)
            {
                Vector2D ort = -(points[i] - points[i - 1]).Normal();
                ort.Normalize();
                normals.Add(ort);
            }
            // Copying the last normal gives the final point one too, so each point added here has
            // exactly one normal.
            normals.Add(normals[normals.Count - 1]);
        }
    }
}
