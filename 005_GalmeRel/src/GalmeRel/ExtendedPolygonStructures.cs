/*
 * Models polygon outlines as closed rings of Edge objects and offers operations that clip, cut,
 * split and probe them against lines, rays and points. Every Polygon is built by BuildEdges, which
 * rounds the vertices, links each edge to its neighbours in a circle and records the bounding-box
 * centre that Normalize later subtracts. Most operations pick a starting edge and follow NextEdge
 * until they come back to it by reference, collecting vertices and crossing points into a new
 * Polygon rather than changing this one. PolygonNode and Link add a graph layer in which a link
 * edge joins two nodes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;

namespace GalmeRel
{
    public class ExtendedPolygonStructures
    {
        /// <summary>
        /// A line segment that also knows its neighbours in a polygon ring; NextEdge and
        /// PreviousEdge stay null unless Polygon.BuildEdges sets them, so the walking methods of
        /// Polygon need edges taken from a built ring.
        /// </summary>
        public class Edge : LineSegment
        {
            public Edge NextEdge;
            public Edge PreviousEdge;

            public Edge(Float2 p0, Float2 p1) : base(p0, p1)
            {
            }

            /// <summary>
            /// Measures the distance from point to the infinite line through the edge, not to the
            /// segment: the Start-to-point offset minus its projection on the unit direction leaves
            /// the perpendicular part. Example: Start (0,0), End (2,0) and point (5,3) give d
            /// (1,0), ap (-5,-3), t -5 and f (0,-3), so 3 is returned although the point lies past
            /// End.
            /// </summary>
            public float DistanceToPoint(Float2 point)
            {
                var d = new Float2(End.X - Start.X, End.Y - Start.Y).Normalize();

                var ap = new Float2(Start.X - point.X, Start.Y - point.Y);

                // The projection length is kept as a float, so the result is the perpendicular
                // distance.
                float t = ap.X * d.X + ap.Y * d.Y;

                var f = new Float2(ap.X - t * d.X, ap.Y - t * d.Y);

                var distance = MathF.Sqrt(f.X * f.X + f.Y * f.Y);

                return distance;
            }

            public bool IsPointLeft(Float2 point)
            {
                return FindSide(point) > 0;
            }

            /// <summary>
            /// Classifies point against the line through Start and End as +1, -1 or 0, where +1 is
            /// the left of the direction of travel in a y-up frame and 0 means on the line with no
            /// tolerance. Vertical and horizontal edges are handled first so the slope below never
            /// divides by zero.
            /// </summary>
            private int FindSide(Float2 point)
            {
                if (MathHelper.EpsilonEquals(End.X, Start.X, 0f))
                {
                    // For an edge running upward, smaller X is its left side; a downward edge
                    // swaps the signs.
                    if (point.X < End.X)
                    {
                        return End.Y > Start.Y ? 1 : -1;
                    }
                    else if (point.X > End.X)
                    {
                        return End.Y > Start.Y ? -1 : 1;
                    }
                    else
                    {
                        return 0;
                    }
                }

                if (MathHelper.EpsilonEquals(End.Y, Start.Y, 0f))
                {
                    // For an edge running toward larger X, smaller Y is its right side; an edge
                    // running the other way swaps the signs.
                    if (point.Y < End.Y)
                    {
                        return End.X > Start.X ? -1 : 1;
                    }
                    else if (point.Y > End.Y)
                    {
                        return End.X > Start.X ? 1 : -1;
                    }
                    else
                    {
                        return 0;
                    }
                }

                // Slope-intercept form y = a*x + b, compared with the point's Y at its X. Example:
                // Start (0,0), End (2,2) give a 1 and b 0; point (0,1) has p 0, lies above, and
                // with End.X greater than Start.X returns +1, the left side.
                var a = (End.Y - Start.Y) / (End.X - Start.X);
                var b = Start.Y - Start.X * a;

                var p = a * point.X + b;

                if (a != 0)
                {
                    if (point.Y > p)
                    {
                        // For an edge running toward smaller X, above the line is the right side,
                        // hence the reversed signs.
                        return End.X > Start.X ? 1 : -1;
                    }
                    else if (point.Y < p)
                    {
                        return End.X > Start.X ? -1 : 1;
                    }
                    else
                    {
                        return 0;
                    }
                }

                return default;
            }

            /// <summary>
            /// Rotates the edge direction a quarter turn counter-clockwise without normalising, so
            /// its length equals the edge length; for (0,0) to (1,0) it is (0,1), pointing to the
            /// side IsPointLeft reports.
            /// </summary>
            public Float2 Normal()
            {
                var dir = End - Start;

                return new Float2(-dir.Y, dir.X);
            }

            public bool IsPointRight(Float2 point)
            {
                return FindSide(point) < 0;
            }

            public bool IsPointOn(Float2 point)
            {
                return FindSide(point) == 0;
            }
        }

        /// <summary>
        /// A polygon that can hold graph links; its Links list starts empty and grows through
        /// Link.SetLink.
        /// </summary>
        public class PolygonNode : Polygon
        {
            public List<Link> Links = new List<Link>();

            public PolygonNode(IList<Float2> points) : base(points)
            {
            }
        }

        public class Polygon
        {
            /// <summary>
            /// Centre of the bounding box of the input points as given, before rounding; left at
            /// its default when fewer than three points were passed.
            /// </summary>
            private Float2 _polygonPosition;

            /// <summary>
            /// Edges[j] runs from Points[j] to Points[j+1], wrapping at the end; both are filled
            /// together by BuildEdges and are not kept in step if either is edited later.
            /// </summary>
            public List<Edge> Edges;
            public Float2[] Points;

            public Polygon(IList<Float2> points)
            {
                BuildEdges(points);
            }

            public bool ContainsPoint(Float2 point)
            {
                return PolygonTools.ContainsPoint(Points, point);
            }

            /// <summary>
            /// True as soon as one edge reports the point within 0.001 of it; an empty outline
            /// gives false.
            /// </summary>
            public bool OnEdges(Float2 point)
            {
                foreach (var edge in Edges)
                {
                    if (edge.ContainsPoint(point, 0.001f))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Splits a self-crossing outline into simple pieces by recursion. It looks for the
            /// first pair of non-adjacent edges that cross, cuts the ring there into two loops that
            /// both begin at the crossing, and fractures each loop again; an outline without such a
            /// pair comes back as a single rebuilt copy. Example, bow-tie (0,0),(2,2),(2,0),(0,2):
            /// the first edge crosses the third at (1,1), giving loops (1,1),(2,2),(2,0) and
            /// (1,1),(0,2),(0,0), which have no further crossings.
            /// </summary>
            private static List<Polygon> TryFracturePolygon(Polygon poly)
            {
                var polygons = new List<Polygon>();

                bool intersected = false;

                foreach (var e0 in poly.Edges)
                {
                    // Starting two edges ahead and stopping at the previous edge skips the
                    // neighbours, which meet e0 at a shared vertex; for a triangle this loop ends
                    // at once.
                    var e1 = e0.NextEdge.NextEdge;

                    while (true)
                    {
                        if (ReferenceEquals(e1, e0.PreviousEdge))
                        {
                            break;
                        }

                        if (e0.TryGetLineSegmentIntersection(e1, out var intersectionPoint))
                        {
                            // The first branch is empty, so a crossing whose e1 neighbours lie on
                            // opposite sides of e0 goes straight to the split, and so does every
                            // crossing the nested checks below do not skip.
                            if (!ReferenceEquals(e1.NextEdge, e0.PreviousEdge) && e0.IsPointLeft(e1.Start) != e0.IsPointLeft(e1.NextEdge.End))
                            {
                                // разносторонние связки
                            }
                            else if (e0.Start.Equals(intersectionPoint))
                            {
                                // The nested checks only skip a crossing when both edges shrink to
                                // the crossing point itself; such a skip moves on to the next e1.
                                if (e0.End.Equals(intersectionPoint))
                                {
                                    if (e1.Start.Equals(intersectionPoint))
                                    {
                                        if (e1.End.Equals(intersectionPoint))
                                        {
                                            e1 = e1.NextEdge;
                                            continue;
                                        }
                                    }
                                }
                            }

                            // First loop: the crossing, then the start of each edge after e0 up to
                            // and including e1.
                            var edge0 = e0;
                            var p0 = new List<Float2>();
                            p0.Add(intersectionPoint);

                            while (true)
                            {
                                edge0 = edge0.NextEdge;
                                p0.Add(edge0.Start);

                                if (ReferenceEquals(edge0, e1))
                                {
                                    break;
                                }
                            }

                            // Second loop: carries on from e1 with the same edge0, taking the
                            // starts of the edges after e1 round to e0 inclusive, so each edge
                            // start lands in exactly one loop besides the shared crossing.
                            var p1 = new List<Float2>();
                            p1.Add(intersectionPoint);

                            while (true)
                            {
                                edge0 = edge0.NextEdge;
                                p1.Add(edge0.Start);

                                if (ReferenceEquals(edge0, e0))
                                {
                                    break;
                                }
                            }

                            polygons.AddRange(TryFracturePolygon(new Polygon(p0)));
                            var newpolygons = TryFracturePolygon(new Polygon(p1));
                            polygons.AddRange(newpolygons);

                            intersected = true;
                            // Stops after the first split; the recursive calls deal with any other
                            // crossings.
                            break;
                        }

                        e1 = e1.NextEdge;
                    }

                    if (intersected)
                    {
                        break;
                    }
                }

                if (!intersected)
                {
                    // The edge starts are the already rounded vertices, so the copy passes them
                    // through BuildEdges a second time.
                    var points = new List<Float2>();

                    foreach (var edge in poly.Edges)
                    {
                        points.Add(edge.Start);
                    }

                    polygons.Add(new Polygon(points));
                }

                return polygons;
            }

            /// <summary>
            /// Fractures the outline and keeps the pieces whose signed area is above -1, so
            /// counter-clockwise pieces stay and clockwise ones are dropped unless their area is
            /// below 1. In the bow-tie example the piece (1,1),(2,2),(2,0) has area -1 and is
            /// dropped, while (1,1),(0,2),(0,0) has area 1 and is kept.
            /// </summary>
            public List<Polygon> Optimize()
            {
                var polygons = TryFracturePolygon(this);

                var rr = new List<Polygon>();

                foreach (var polygon in polygons)
                {
                    float area = polygon.GetArea();

                    if (area > -1f)
                    {
                        rr.Add(polygon);
                    }
                }

                return rr;
            }

            /// <summary>
            /// Shoelace sum over the edges: positive for counter-clockwise vertex order in a y-up
            /// frame, negative for clockwise, and 0 for an empty outline.
            /// </summary>
            private float GetArea()
            {
                var area = 0.0f;

                foreach (Edge edge in Edges)
                {
                    area += 0.5f * (edge.Start.X * edge.End.Y - edge.Start.Y * edge.End.X);
                }

                return area;
            }

            /// <summary>
            /// Finds where moveLine crosses the outline, ordered along its direction, and returns
            /// the start of the span between consecutive crossings that holds controlPoint.
            /// Example: crossings at x 0, 4, 6 and 10 along +X with the control point at x 5 keep
            /// only 4, since 1 + 1 &lt;= 2 + 0.001 while the other spans fail. On false, result
            /// stays Float2.NaN.
            /// </summary>
            public bool GetPointOnLineBeforeConstrolPoint(LineN<Float2> moveLine, Float2 controlPoint, out Float2 result)
            {
                result = Float2.NaN;

                var intersectionPoints = FindLineIntersectionPoints(moveLine);

                if (!intersectionPoints.Any())
                {
                    return false; // нет пересечений
                }

                var newPoints = new List<Float2>();

                // чтобы двигать только по разрешенным точкам (тем, которых не дальше чем точка сетки)
                for (int i = 0; i < intersectionPoints.Length - 1; i++)
                {
                    // The triangle inequality becomes an equality, within a small rounding
                    // tolerance, only when the control point lies between the two crossings, so
                    // this test keeps the start of the span that holds the point.
                    if (intersectionPoints[i + 1].DistanceTo(controlPoint) + intersectionPoints[i].DistanceTo(controlPoint)
                        <= intersectionPoints[i + 1].DistanceTo(intersectionPoints[i]) + 0.001f)
                    {
                        newPoints.Add(intersectionPoints[i]);
                    }
                }

                // для возможности переместить объект за границу фигуры
                if (controlPoint.DistanceTo(intersectionPoints[intersectionPoints.Length - 1]) < 0.1f)
                {
                    newPoints.Add(intersectionPoints[intersectionPoints.Length - 1]);
                }

                if (newPoints.Any())
                {
                    // When several candidates qualify, the last one added wins, which is the one
                    // furthest along the line; a control point exactly on the crossing at 4 keeps
                    // both 0 and 4 and returns 4.
                    result = newPoints.Last();
                    return true;
                }

                return false;
            }

            /// <summary>
            /// Turns the input into a ring: edge i joins point i to point i+1, with the last edge
            /// joining back to point 0, and every point passes through Round(4). Fewer than three
            /// points give empty Edges and Points and skip the rest.
            /// </summary>
            private void BuildEdges(IList<Float2> ppoints)
            {
                Edges = new List<Edge>();

                if (ppoints.Count < 3)
                {
                    Points = new Float2[] { };

                    return;
                }

                // i and index hold the same value throughout; i picks the edge's points, index the
                // list slots to link and the point fed to the bounding box.
                var i = 0;
                var minX = ppoints[0].X;
                var maxX = ppoints[0].X;
                var minY = ppoints[0].Y;
                var maxY = ppoints[0].Y;

                var index = 0;
                while (i < ppoints.Count)
                {
                    var p0 = ppoints[i].Round(4);

                    var ii = i + 1;

                    if (ii >= ppoints.Count)
                    {
                        ii = 0;
                    }

                    var p1 = ppoints[ii].Round(4);

                    Edges.Add(new Edge(p0, p1));

                    // Links each new edge to the one before; the first edge gets its PreviousEdge
                    // when the ring is closed below.
                    if (index > 0)
                    {
                        Edges[index].PreviousEdge = Edges[index - 1];
                        Edges[index - 1].NextEdge = Edges[index];
                    }

                    i++;

                    minX = MathF.Min(minX, ppoints[index].X);
                    maxX = MathF.Max(maxX, ppoints[index].X);
                    minY = MathF.Min(minY, ppoints[index].Y);
                    maxY = MathF.Max(maxY, ppoints[index].Y);

                    index++;
                }

                // Closing the ring is what lets the walking loops elsewhere stop by coming back to
                // their start edge.
                Edges.Last().NextEdge = Edges[0];
                Edges[0].PreviousEdge = Edges.Last();

                Points = new Float2[Edges.Count];

                for (int j = 0; j < Edges.Count; j++)
                {
                    Points[j] = Edges[j].Start;
                }

                // Bounding-box centre: half the size plus the minimum corner. Example: (0,0),
                // (4,0), (4,2) give (2,1) + (0,0) = (2,1).
                _polygonPosition = new Float2(maxX - minX, maxY - minY) * 0.5f + new Float2(minX, minY);
            }

            /// <summary>
            /// Starts from the nearest point on the first edge, then checks every edge the point is
            /// not left of, taking a nearer or equally near point, so later edges win ties. With
            /// fewer than three input points Edges is empty and Edges[0] throws
            /// ArgumentOutOfRangeException.
            /// </summary>
            public Float2 FindClosestPointToPoint(Float2 point)
            {
                Float2 resultPoint = Edges[0].GetNearestPointOnLineSegment(point);

                var distance = point.DistanceTo(resultPoint);

                foreach (var edge in Edges)
                {
                    if (edge.IsPointLeft(point))
                    {
                        continue;
                    }

                    Float2 p = edge.GetNearestPointOnLineSegment(point);

                    if (point.DistanceTo(p) <= distance)
                    {
                        distance = point.DistanceTo(p);

                        resultPoint = p;
                    }
                }

                return resultPoint;
            }

            /// <summary>
            /// True when any vertex of poly1 lies inside this outline; the test runs over poly1's
            /// vertices alone, not over this outline's vertices or edge crossings.
            /// </summary>
            internal bool IntersectWith(Polygon poly1)
            {
                foreach (var point in poly1.Points)
                {
                    if (PolygonTools.ContainsPoint(this.Points, point))
                    {
                        return true;
                    }
                }

                return false;
            }

            /// <summary>
            /// Looks for an edge the line meets within 0.01 of line.Start. For ltr false it tries
            /// the previous edge: if that edge's full line meets the line while the segment itself
            /// does not, vertex i moves to that meeting point p1 and the crossing is inserted after
            /// it; for ltr true the next edge and vertex i+1 are used. The returned Polygon is new
            /// and redge runs from the crossing to p1; if nothing matches, this and null come back.
            /// </summary>
            public Polygon AddBuildUpToNextIntersectionPoint(LineN<Float2> line, bool ltr, out Edge redge)
            {
                for (int i = 0; i < Edges.Count; i++)
                {
                    var edge = Edges[i];

                    if (edge.TryGetLineIntersection(line, out Float2 p0))
                    {
                        if (p0.EpsilonEquals(line.Start, 0.01f))
                        {
                            if (!ltr)
                            {
                                // The previous edge extended both ways, built from its start and
                                // its direction End - Start.
                                LineN<Float2> fullLinePrev = new LineN<Float2>(edge.PreviousEdge.Start, edge.PreviousEdge.End - edge.PreviousEdge.Start);
                                if (line.TryGetIntersection(fullLinePrev, out Float2 p1, 1e-06f) && !edge.PreviousEdge.TryGetLineIntersection(line, out Float2 p2))
                                {

                                    var x = Points.ToList();
                                    x[i] = p1;

                                    // The start point is inserted only when it is more than 0.1
                                    // from the next vertex, to avoid near-duplicate points. The
                                    // next vertex wraps round to the first when i is the last edge.
                                    if (x[(i + 1) % x.Count].DistanceTo(p0) > 0.1f)
                                    {
                                        x.Insert(i + 1, p0);
                                    }

                                    redge = new Edge(p0, p1);

                                    return new Polygon(x);
                                }
                            }
                            else
                            {
                                LineN<Float2> fullLinePrev = new LineN<Float2>(edge.NextEdge.Start, edge.NextEdge.End - edge.NextEdge.Start);
                                if (line.TryGetIntersection(fullLinePrev, out Float2 p1, 1e-06f) && !edge.NextEdge.TryGetLineIntersection(line, out Float2 p2))
                                {
                                    var x = Points.ToList();
                                    x[i + 1] = p1;

                                    if (x[i].DistanceTo(p0) > 0.1f)
                                    {
                                        x.Insert(i + 1, p0);
                                    }

                                    redge = new Edge(p0, p1);

                                    return new Polygon(x);
                                }
                            }
                        }
                    }
                }

                redge = null;
                return this;
            }

            /// <summary>
            /// Returns a copy moved so its bounding-box centre sits at the origin; (0,0), (4,0),
            /// (4,2) become (-2,-1), (2,-1), (2,1).
            /// </summary>
            public Polygon Normalize()
            {
                return new Polygon(Points.Select(t => t - _polygonPosition).ToArray());
            }

            /// <summary>
            /// Keeps the part of the outline on the Down side of the line together with the
            /// crossings, in ring order, leaving out any point within 0.1 of the last one kept. The
            /// crossings are also gathered separately, and the first two become resultingEdge.
            /// </summary>
            public Polygon Slice(LineN<Float2> line, bool ltr, out Edge resultingEdge)
            {
                var rr = new List<Float2>();
                var points = new List<Float2>();

                LineN<Float2> fullLine;
                // Reversing the direction swaps which side GetLineSide calls Down, so ltr picks
                // the half that is kept.
                if (ltr)
                {
                    fullLine = new LineN<Float2>(line.Start, line.Direction);
                }
                else
                {
                    fullLine = new LineN<Float2>(line.Start, line.Direction * -1);
                }

                foreach (var edge in Edges)
                {
                    if (fullLine.GetLineSide(edge.Start) == LineExtensions.LineSide.Down)
                    {
                        if (points.Count > 0)
                        {
                            if (points.Last().DistanceTo(edge.Start) > 0.1f)
                            {
                                points.Add(edge.Start);
                            }
                        }
                        else
                        {
                            points.Add(edge.Start);
                        }
                    }

                    if (edge.TryGetLineIntersection(fullLine, out Float2 p0))
                    {
                        if (points.Count > 0)
                        {
                            if (points.Last().DistanceTo(p0) > 0.1f)
                            {
                                points.Add(p0);
                            }
                        }
                        else
                        {
                            points.Add(p0);
                        }

                        rr.Add(p0);
                    }
                }

                // Drops the first point when the ring closes onto itself.
                if (points.Count > 0 && points[0].DistanceTo(points.Last()) < 0.1f)
                {
                    points.RemoveAt(0);
                }

                // The edge needs two crossings; a line that touches the outline at one edge only
                // leaves none, as does one that misses it.
                if (rr.Count > 1)
                {
                    resultingEdge = new Edge(rr[0], rr[1]);
                }
                else
                {
                    resultingEdge = null;
                }

                return new Polygon(points.ToArray());
            }

            /// <summary>
            /// Picks the crossing of the ray with any edge that is closest to ray.Origin. It
            /// returns true in every case; with no crossing, ipoint is Float2.Zero.
            /// </summary>
            public bool GetIntersectionPoint(GalmeRel.Shapes2.Ray<Float2> ray, out Float2 ipoint)
            {
                var resultPoint = Float2.Zero;

                // Initial bound; a crossing 5E7 or more from the origin is not taken.
                float distance = 5E7f;

                foreach (var edge in Edges)
                {
                    Float2 rr = GalmeRel._2d.Shapes2.RayExtensions.LineSegmentIntersection(ray, edge);

                    if (!rr.IsNaN())
                    {
                        var d = rr.DistanceTo(ray.Origin);

                        if (d < distance)
                        {
                            distance = d;
                            resultPoint = rr;
                        }
                    }
                }

                ipoint = resultPoint;

                return true;
            }

            /// <summary>
            /// Collects part of the outline starting at r0, with r1 and w1 used as directions from
            /// r0. It finds an edge whose crossing with the r1 line lies on the perpendicular
            /// through r0, that is at r0 itself, then follows the ring forward adding edge ends
            /// until an edge meets the w1 line on the Down side of its perpendicular; that meeting
            /// point closes the list. No matching edge leaves just r0, so BuildEdges gives an empty
            /// polygon.
            /// </summary>
            public Polygon Cut(Float2 r0, Float2 r1, Float2 w1)
            {
                List<Float2> points = new List<Float2>();
                points.Add(r0);

                LineN<Float2> fullLine = new LineN<Float2>(r0, r1);
                LineN<Float2> rfullLine = new LineN<Float2>(r0, r1.CwOrt());

                LineN<Float2> wfullLine = new LineN<Float2>(r0, w1);
                LineN<Float2> wrfullLine = new LineN<Float2>(r0, w1.CwOrt());

                Float2 p0;

                foreach (var edge in Edges)
                {
                    // первую точку
                    if (edge.TryGetLineIntersection(fullLine, out p0))
                    {
                        if (rfullLine.GetLineSide(p0) == LineExtensions.LineSide.OnTheLine)
                        {
                            points.Add(p0);

                            // Exact equality check that keeps a crossing at the edge end from
                            // being added twice.
                            if (!points.Last().Equals(edge.End))
                            {
                                points.Add(edge.End);
                            }

                            var cedge = edge.NextEdge;

                            // The walk also stops after a full lap back to the starting edge, so a
                            // w1 line that is never met does not loop forever.
                            while (true)
                            {
                                if (cedge.TryGetLineIntersection(wfullLine, out p0) && wrfullLine.GetLineSide(p0) == LineExtensions.LineSide.Down)
                                {
                                    if (!points.Last().Equals(p0))
                                    {
                                        points.Add(p0);
                                    }

                                    break;
                                }

                                if (!points.Last().Equals(cedge.End))
                                {
                                    points.Add(cedge.End);
                                }

                                cedge = cedge.NextEdge;

                                if (ReferenceEquals(edge, cedge))
                                {
                                    break;
                                }
                            }

                            break;
                        }
                    }
                }

                return new Polygon(points);
            }

            /// <summary>
            /// Starting at the first edge the line crosses, walks once round the ring adding every
            /// crossing and every edge end that is not on the Down side of the line. If the line
            /// crosses no edge, the result is a copy of all vertices.
            /// </summary>
            public Polygon Slice(LineN<Float2> line)
            {
                var points = new List<Float2>();

                foreach (var edge0 in Edges)

                {
                    if (edge0.TryGetLineIntersection(line, out Float2 p0))
                    {
                        points.Add(p0);

                        if (line.GetLineSide(edge0.End) != LineExtensions.LineSide.Down)
                        {
                            points.Add(edge0.End);
                        }

                        var nextEdge = edge0.NextEdge;

                        while (true)
                        {

                            if (nextEdge.TryGetLineIntersection(line, out Float2 p1))
                            {
                                // первая точка может оказаться в одной из линий сетки, поэтому нужно ещё добавить
                                // первую точку ребра фигуры

                                points.Add(p1);

                                var side1 = line.GetLineSide(nextEdge.End);

                                if (side1 != LineExtensions.LineSide.Down)
                                {
                                    points.Add(nextEdge.End);
                                }
                            }
                            else
                            {
                                if (line.GetLineSide(nextEdge.End) != LineExtensions.LineSide.Down)
                                {
                                    points.Add(nextEdge.End);
                                }
                            }

                            nextEdge = nextEdge.NextEdge;

                            // The walk covers the edges after edge0 up to its previous edge, whose
                            // end is edge0's start.
                            if (ReferenceEquals(nextEdge, edge0))
                            {
                                break;
                            }
                        }

                        break;
                    }
                }

                if (points.Count == 0)
                {
                    points.AddRange(Points);
                }

                return new Polygon(points);
            }

            /// <summary>
            /// Crossings of the line with every edge of length 0.0001 or more, kept in order along
            /// line.Direction by InsertValue.
            /// </summary>
            public Float2[] FindLineIntersectionPoints(LineN<Float2> line)
            {
                var points = new List<Float2>();

                foreach (var edge in Edges)
                {
                    if (edge.Length() < 0.0001f)
                    {
                        continue;
                    }

                    if (edge.TryGetLineIntersection(line, out Float2 p0))
                    {
                        InsertValue(points, p0, line.Direction);
                    }
                }

                return points.ToArray();
            }

            /// <summary>
            /// Puts value just before the first existing point it lies behind with respect to
            /// direction, and otherwise appends it, so the list stays sorted.
            /// </summary>
            void InsertValue(IList<Float2> list, Float2 value, Float2 direction)
            {
                for (int i = 0; i < list.Count; i++)
                {
                    // Together the two tests hold when value is nearer list[i] than list[i] +
                    // direction and not between them. Example, direction (1,0) and list [(2,0)]:
                    // value (0,0) gives 3 > 2 and 5 > 1, so it goes first; value (5,0) gives 2 >
                    // 3, which is false, so it is appended.
                    if ((list[i] + direction).DistanceTo(value) > list[i].DistanceTo(value))
                    {
                        if ((list[i] + direction).DistanceTo(value) + list[i].DistanceTo(value) > (list[i] + direction).DistanceTo(list[i]))
                        {
                            list.Insert(i, value);
                            return;
                        }
                    }
                }

                list.Add(value);
            }
        }

        /// <summary>
        /// An edge that joins two PolygonNodes.
        /// </summary>
        public class Link : Edge
        {
            public PolygonNode Poly0;
            public PolygonNode Poly1;

            public Link(Float2 p0, Float2 p1, PolygonNode poly0, PolygonNode poly1) : base(p0, p1)
            {
                Poly0 = poly0;
                Poly1 = poly1;
            }

            public Link(Edge edge, PolygonNode poly0, PolygonNode poly1) :
                base(edge.Start, edge.End)
            {
                Poly0 = poly0;
                Poly1 = poly1;
            }

            /// <summary>
            /// Registers the link in Poly0.Links; Poly1's list is left as it is.
            /// </summary>
            public void SetLink()
            {
                Poly0.Links.Add(this);
            }
        }
    }
}
