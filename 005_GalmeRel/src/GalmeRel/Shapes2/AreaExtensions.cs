/*
 * Computes containment, intersection and separation for 2D areas bounded by closed loops of Bezier
 * curves. Contains casts a ray from the point and counts crossings on the nearest closed loop.
 * Intersection builds one linked ring of vertices and edges per boundary, splits both rings where
 * they cross, binds each crossing pair, and marks every edge as inside or outside the other area
 * using Contains on the edge's middle point. It then walks only inside edges, switching rings at
 * bound vertices. CalculateIntersectionAvoidDirection calls Intersection repeatedly to shorten a
 * translation that separates two areas. Consistency checks throw ProbableAlgorithmErrorException,
 * which Intersection rewraps with both input areas attached.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Alpha;
using GalmeRel.Measurements;

namespace GalmeRel.Shapes2
{
    public static class AreaExtensions
    {
        /// <summary>
        /// Internal signal for a broken ring or crossing graph; Intersection catches it and
        /// rethrows it as FindAreaIntersectionException.
        /// </summary>
        private class ProbableAlgorithmErrorException : Exception
        {
            public ProbableAlgorithmErrorException()
            {
            }

            public ProbableAlgorithmErrorException(string message) : base(message)
            {
            }
        }

        /// <summary>
        /// Returns zero when the areas do not overlap, or when the bounding-box push is near zero.
        /// Otherwise it starts from the bounding-box push and tries angles over a range that covers
        /// both the push direction and the direction between centers. For each angle it first tests
        /// the current best length; only when that clears the overlap does it bisect for a shorter
        /// clearing length. The best length found so far becomes the trial length for the remaining
        /// angles, so the result can only be replaced by a candidate that clears at that length.
        /// </summary>
        public static Float2 CalculateIntersectionAvoidDirection(this Area<Float2> movingArea, Area<Float2> staticArea, float epsilon)
        {
            if (!Intersection(movingArea, staticArea, epsilon).Any())
            {
                return new Float2(0, 0);
            }

            var movingBounds = movingArea.GetBounds();
            var staticBounds = staticArea.GetBounds();
            
            var movingCenter = movingBounds.GetCenter();
            var staticCenter = staticBounds.GetCenter();

            // The seed comes from the bounding boxes alone and gives both the first candidate
            // direction and the first trial length.
            var initialResult = movingBounds.CalculateIntersectionAvoidDirection(staticBounds);
            var result = initialResult;
            if (MathHelper.EpsilonEquals(initialResult.LengthSquared(), 0, epsilon))
            {
                return new Float2(0);
            }
            var minDirection = initialResult.GetPolarAngle().ToRadians();
            var knownAvoidDirectionDistance = initialResult.Length();
            var centersDirection = staticCenter.Subtract(movingCenter).GetPolarAngle().ToRadians();

            // Ordering the two angles makes the sweep run upward from the smaller one.
            var minCenterDirection = Math.Min(centersDirection, minDirection);
            var maxCenterDirection = Math.Max(centersDirection, minDirection);


            // Widens the sweep past both angles by the same fixed amount on each side.
            var startAngle = minCenterDirection - 1.5707964f;
            var endAngle = maxCenterDirection + 1.5707964f;

            // Every sampled angle goes into the box first and is taken back out until the box is
            // empty.
            var box = new RandomBox<float>();
            for (var angle = startAngle; angle <= endAngle; angle += 0.06981317f)
            {
                box.Put(angle);
            }

            while(!box.IsEmpty)
            {
                var angle = box.Take();
                var direction = Float2.FromPolarCoordinates(Angle.FromRadians(angle), 1);
                // Quick test at the current best length; angles that still overlap at that length
                // cannot improve the result.
                var movedArea = movingArea.Transform(float2 => float2.Add(direction * knownAvoidDirectionDistance));
                var intersections = Intersection(movedArea, staticArea, epsilon).ToArray();
                if (intersections.Length == 0)
                {
                    // The predicate is true when the shifted area no longer intersects. The search
                    // range runs from the current best length down to a small negative bound. The
                    // closure also overwrites movedArea and intersections.
                    var foundIntersection = BisectionHelper.BinarySearchOpen(f =>
                    {
                        var delta = direction * f;
                        movedArea = movingArea.Transform(float2 => float2.Add(delta));
                        intersections = Intersection(movedArea, staticArea, epsilon).ToArray();
                        return intersections.Length == 0;
                    }, knownAvoidDirectionDistance, -knownAvoidDirectionDistance / 10, epsilon);

                    // The shorter length becomes the bar that later angles must clear.
                    knownAvoidDirectionDistance = foundIntersection;
                    result = direction * foundIntersection;
                }
            }
            return result;
        }

        /// <summary>
        /// One crossing of a test ray with a curve: its distance from the ray origin, the crossing
        /// point, and the orientation of the loop it lies on.
        /// </summary>
        private class RayIntersectionInfo
        {
            public readonly float Distance;
            public readonly bool IsCcw;
            public readonly Float2 Point;

            public RayIntersectionInfo(bool isCcw, float distance, Float2 point)
            {
                IsCcw = isCcw;
                Distance = distance;
                Point = point;
            }
        }

        /// <summary>
        /// Returns the closest point across all curves, using each curve's own nearest point and
        /// comparing squared distances.
        /// </summary>
        private static TVector FindNearestPoint<TVector>(this IEnumerable<IBezier<TVector>> area, TVector point, float epsilon) where TVector : IVector<TVector>
        {
            return area.Select(t => t.FindNearestPoint(point, epsilon)).Min2(v => v.DistanceToSquared(point));
        }

        /// <summary>
        /// Cast the ray along +X first. A null result means the ray ran parallel to a curve or
        /// grazed a curve endpoint, so random directions are tried until one gives a clean count.
        /// </summary>
        public static bool Contains(this Area<Float2> area, Float2 point, float epsilon)
        {
            var ray = new Ray<Float2>(point, new Float2(1, 0).Normalize());
            var intersections = FindRayIntersections(area, point, ray, epsilon);
            while (intersections == null)
            {
                ray = new Ray<Float2>(point, Float2.MakeRandom().Normalize());
                intersections = FindRayIntersections(area, point, ray, epsilon);
            }

            // Reached only when the area yields no closed loops at all, because
            // FindRayIntersections adds an entry for every loop even when it has no hits.
            if (intersections.Count == 0)
            {
                return area.GetSegments().IsCcw();
            }

            var nearestSequence = intersections.First().Key;
            var nearestDistance = float.PositiveInfinity;
            var nearestSequenceHits = intersections.First().Value.Count;
            // With several loops, only the loop nearest the point decides the answer. Its nearest
            // point is measured with FindNearestPoint, not by ray distance.
            if (intersections.Count > 1)
            {
                foreach (var pair in intersections)
                {
                    var nearestPoint = pair.Key.FindNearestPoint(point, epsilon);
                    var distance = nearestPoint.DistanceTo(point);
                    if (distance < nearestDistance)
                    {
                        nearestDistance = distance;
                        nearestSequence = pair.Key;
                        nearestSequenceHits = pair.Value.Count;
                    }
                }
            }

            // Odd parity means the point is inside that loop. A CCW loop flips the result: a point
            // outside a CCW loop gets zero hits, which gives false, which is flipped to true. A
            // point inside a clockwise loop gets one hit, which gives true.
            var tempResult = nearestSequenceHits % 2 != 0;
            var result = nearestSequence.IsCcw() ? !tempResult : tempResult;

            return result;
        }

        /// <summary>
        /// Returns one entry per closed loop, each holding its ray hits, possibly none. Returns
        /// null to demand a new ray direction.
        /// </summary>
        private static List<System.Collections.Generic.KeyValuePair<IEnumerable<IBezier<Float2>>, List<RayIntersectionInfo>>> FindRayIntersections(Area<Float2> area, Float2 point, Ray<Float2> ray, float epsilon)
        {
            var intersections =
                new List<System.Collections.Generic.KeyValuePair<IEnumerable<IBezier<Float2>>, List<RayIntersectionInfo>>>();
            foreach (var sequence in area.GetSegments().Split(epsilon))
            {
                var isCcw = sequence.IsCcw();
                var intersectionInfos = new List<RayIntersectionInfo>();
                foreach (var bezier in sequence)
                {
                    var direction = bezier.GetDirection();
                    // A curve whose direction matches the ray could overlap it along a stretch, so
                    // the crossing count would be ambiguous.
                    if (direction.EpsilonEquals(ray.Direction, epsilon))
                    {
                        return null;
                    }
                    foreach (var rayIntersection in bezier.FindIntersections(ray, epsilon))
                    {
                        var intersectionPoint = rayIntersection.CalculatePoint();
                        var start = bezier.GetControlPoints().First();
                        var end = bezier.GetControlPoints().Last();
                        var startDistance = intersectionPoint.DistanceTo(start);
                        var endDistance = intersectionPoint.DistanceTo(end);
                        // A hit within epsilon of a curve endpoint would be seen by both
                        // neighbouring curves and counted twice. The only exception is when that
                        // endpoint is the query point itself.
                        if ((startDistance < epsilon && !point.EpsilonEquals(start, epsilon)) || (endDistance < epsilon && !point.EpsilonEquals(end, epsilon)))
                        {
                            return null;
                        }
                        var rayIntersectionInfo = new RayIntersectionInfo(isCcw, intersectionPoint.DistanceTo(point),
                            intersectionPoint);
                        intersectionInfos.Add(rayIntersectionInfo);
                    }
                }

                intersections.Add(new System.Collections.Generic.KeyValuePair<IEnumerable<IBezier<Float2>>, List<RayIntersectionInfo>>(sequence, intersectionInfos));
            }

            return intersections;
        }

        /// <summary>
        /// Builds C# source text for a test that rebuilds both areas, intersects them, expects
        /// exactly one result, and renders the areas if InvalidOperationException is thrown.
        /// Doubled braces are literal braces under AppendFormat, and the test name ends with the
        /// current time in the given format.
        /// </summary>
        private static string MakeIntersectionTestCode(Area<Float2> area1, Area<Float2> area2, float epsilon)
        {
            var sb = new StringBuilder();
            sb.AppendFormat("[Test] public void SemiSyntheticIntersectionTest{1}() {{var epsilon = {0}f; var area1 = new Area<Float2>(",
                epsilon, DateTime.Now.ToString("yyMMddhhmmss"));
            sb.Append(Bezier.ToCsharpConstruction(area1.GetSegments()));
            sb.Append(");");
            sb.Append("var area2 = new Area<Float2>(");
            sb.Append(Bezier.ToCsharpConstruction(area2.GetSegments()));
            sb.Append("); try{var intersection = area1.Intersection(area2, epsilon).ToArray(); Assert.AreEqual(1, intersection.Length);}" +
                      "catch(InvalidOperationException){Bezier2DRenderer.Render(area1, area2);throw;}}");
            return sb.ToString();
        }

        /// <summary>
        /// The result is built eagerly into a list, so structure errors surface at this call rather
        /// than during enumeration.
        /// </summary>
        public static IEnumerable<Area<Float2>> Intersection(this Area<Float2> thisArea, Area<Float2> otherArea, float epsilon)
        {
            try
            {
                var start = BuildStructure(thisArea, otherArea, epsilon);
                CheckCircularity(start);
                var processedPoints = new PointSet<Float2>(epsilon);
                var result = new List<Area<Float2>>();
                Traverse(start, vertex =>
                {
                    // Start a loop only at a vertex whose outgoing edge lies inside the other
                    // area. Points already visited by an earlier loop are skipped, so each
                    // intersection loop is emitted once.
                    if (vertex.NextEdge.IsInsideAnother && !processedPoints.Contains(vertex.Point))
                    {
                        result.Add(new Area<Float2>(
                            TraverseIntersection(vertex, processedPoints.AddPoint).Select(t => t.GetBezier())));
                    }
                });

                return result;
            } catch(ProbableAlgorithmErrorException exception)
            {
                throw new FindAreaIntersectionException<Float2>(epsilon, exception, thisArea, otherArea);
            }
        }

        /// <summary>
        /// Follows GetIntersectingNext from the start vertex and yields each edge taken; every edge
        /// taken must be inside the other area. The walk ends on returning to the start, or to its
        /// bound partner when the loop closes on the other ring.
        /// </summary>
        private static IEnumerable<Edge> TraverseIntersection(Vertex start, Action<Float2> onPointVisit)
        {
            var current = start;
            do
            {
                onPointVisit(current.Point);

                var next = current.GetIntersectingNext();
                if (!next.Item2.IsInsideAnother)
                {
                    throw new ProbableAlgorithmErrorException();
                }
                yield return next.Item2;
                current = next.Item1;
            } while (!ReferenceEquals(current, start) && !ReferenceEquals(current, start.BoundVertex));
        }

        /// <summary>
        /// A node in one boundary ring. Original vertices sit at curve starts; the others are
        /// inserted at crossings. BoundVertex links a crossing to its twin on the other ring.
        /// </summary>
        private class Vertex
        {
            public bool IsOriginalVertex;
            public Float2 Point;
            public Edge PreviousEdge;
            public Edge NextEdge;
            public bool IsThis;
            public IBezier<Float2> NextBezier;
            public Vertex BoundVertex;

            public Vertex Next => NextEdge.End;

            /// <summary>
            /// A vertex without a partner just follows its own ring. A crossing stays on its own
            /// ring if its outgoing edge is inside the other area; otherwise it jumps to the
            /// partner and takes the partner's outgoing edge.
            /// </summary>
            public Alpha.Tuple<Vertex, Edge> GetIntersectingNext()
            {
                if (BoundVertex == null)
                {
                    return Alpha.Tuple.Create(NextEdge.End, NextEdge);
                }
                if (NextEdge.IsInsideAnother)
                {
                    return Alpha.Tuple.Create(NextEdge.End, NextEdge);
                }
                return Alpha.Tuple.Create(BoundVertex.NextEdge.End, BoundVertex.NextEdge);
            }

            /// <summary>
            /// Merges the two edges around this vertex into one edge that spans both parameter
            /// ranges. This is allowed only when both edges lie on the same curve and share the
            /// same insideness. The neighbours are relinked; this vertex's own links are left as
            /// they are.
            /// </summary>
            public void Remove()
            {
                if (PreviousEdge.IsInsideAnother != NextEdge.IsInsideAnother)
                {
                    throw new ProbableAlgorithmErrorException();
                }

                if (!ReferenceEquals(PreviousEdge.OwnerBezier, NextEdge.OwnerBezier))
                {
                    throw new ProbableAlgorithmErrorException();
                }

                var newEdge = new Edge
                {
                    Start = PreviousEdge.Start,
                    StartT = PreviousEdge.StartT,
                    End = NextEdge.End,
                    EndT = NextEdge.EndT,
                    OwnerBezier = PreviousEdge.OwnerBezier,
                    IsInsideAnother = PreviousEdge.IsInsideAnother
                };
                PreviousEdge.Start.NextEdge = newEdge;
                NextEdge.End.PreviousEdge = newEdge;
            }

            public override string ToString()
            {
                return BoundVertex == null ? Point.ToString() : String.Format("{0}. bound.", Point);
            }
        }

        /// <summary>
        /// A stretch of OwnerBezier between parameters StartT and EndT, with EndT not below StartT.
        /// IsInsideAnother stays false until MarkEdgesInsideness sets it.
        /// </summary>
        private class Edge
        {
            public Vertex Start;
            public Vertex End;
            public IBezier<Float2> OwnerBezier;
            public float StartT;
            public float EndT;
            public bool IsInsideAnother;

            public IBezier<Float2> GetBezier()
            {
                // After cutting at StartT, the second piece starts at StartT, so EndT is rescaled
                // into that piece. For example, StartT 0.2 and EndT 0.6 give 0.4 / 0.8 = 0.5.
                var endT = StartT < 1 ? (EndT - StartT) / (1 - StartT) : 1;
                var intermediate = OwnerBezier.Subdivide(StartT, 0).Item2;
                intermediate = intermediate.Subdivide(endT, 0).Item1;
                return intermediate;
            }

            public Float2 GetMiddlePoint()
            {
                // The midpoint is taken at the mean parameter, not at half the arc length.
                var middleT = MathHelper.Lerp(StartT, EndT, 0.5f);
                return OwnerBezier.CalculatePoint(middleT);
            }

            /// <summary>
            /// Replaces this edge with two edges that meet at a new non-original vertex at
            /// parameter t. That vertex must be bound before the next CheckCircularity, or that
            /// check throws.
            /// </summary>
            public Vertex Split(float t, bool isThis)
            {
                if (t < StartT || t > EndT)
                {
                    throw new ProbableAlgorithmErrorException();
                }
                var middleVertex = new Vertex
                {
                    IsThis = isThis,
                    NextBezier = OwnerBezier,
                    Point = OwnerBezier.CalculatePoint(t)
                };
                var left = new Edge
                {
                    Start = Start,
                    StartT = StartT,
                    End = middleVertex,
                    EndT = t,
                    OwnerBezier = OwnerBezier,
                };
                var right = new Edge
                {
                    Start = middleVertex,
                    StartT = t,
                    End = End,
                    EndT = EndT,
                    OwnerBezier = OwnerBezier,
                };
                middleVertex.PreviousEdge = left;
                middleVertex.NextEdge = right;

                Start.NextEdge = left;
                End.PreviousEdge = right;
                
                return middleVertex;
            }

            public override string ToString()
            {
                return Start + " : " + End;
            }
        }

        /// <summary>
        /// Builds both rings. It splits them at every crossing of a this-curve with an other-curve
        /// and binds the pairs. It then marks insideness and undoes bindings where insideness does
        /// not change across the vertex, which happens at touching points. Non-original vertices
        /// whose bindings were undone are merged away.
        /// </summary>
        private static Vertex BuildStructure(Area<Float2> thisShape, Area<Float2> otherShape, float epsilon)
        {
            // Captured before any split, so each array entry is an original vertex whose
            // NextBezier is still the whole curve.
            var thisVertices = BuildUncrossedStructure(thisShape.GetSegments(), true, otherShape, epsilon).ToArray();
            var otherVertices = BuildUncrossedStructure(otherShape.GetSegments(), false, thisShape, epsilon).ToArray();

            foreach (var thisVertex in thisVertices)
            {
                foreach (var otherVertex in otherVertices)
                {
                    // Uses a tighter tolerance than the vertex matching below, so a crossing at a
                    // curve end snaps to that existing original vertex.
                    var intersections = thisVertex.NextBezier.FindIntersections(otherVertex.NextBezier, epsilon / 4);
                    foreach (var intersection in intersections)
                    {
                        intersection.AssertEpsilon(epsilon / 4);
                        var intersectionPoint = intersection.CalculatePoint();
                        Vertex first;
                        TryFindVertex(thisVertex, intersectionPoint, epsilon, out first);
                        Vertex second;
                        TryFindVertex(otherVertex, intersectionPoint, epsilon, out second);

                        // A matching vertex that is already bound was created by an earlier curve
                        // pair, so the same crossing is not bound twice.
                        if (first != null && first.BoundVertex != null)
                        {
                            continue;
                        }

                        if (second != null && second.BoundVertex != null)
                        {
                            continue;
                        }

                        if (first == null)
                        {
                            // Curve parameters T1 and T2 place the split on the correct ring's
                            // edge.
                            first = FindEdgeAndSplit(thisVertex, intersection.T1, true);
                        }

                        if (second == null)
                        {
                            second = FindEdgeAndSplit(otherVertex, intersection.T2, false);
                        }
                        first.BoundVertex = second;
                        second.BoundVertex = first;
                        CheckCircularity(thisVertex);
                        CheckCircularity(otherVertex);
                    }
                }
            }
            CheckCircularity(thisVertices.First());
            CheckCircularity(otherVertices.First());
            MarkEdgesInsideness(thisVertices.First(), otherShape, epsilon);
            MarkEdgesInsideness(otherVertices.First(), thisShape, epsilon);

            var verticesToRemove = new List<Vertex>();
            Traverse(thisVertices.First(), vertex =>
            {
                // Equal insideness on both sides means the rings touch here without crossing, so
                // switching rings at this vertex would leave the inside region.
                if (vertex.BoundVertex != null && vertex.NextEdge.IsInsideAnother == vertex.PreviousEdge.IsInsideAnother)
                {
                    var boundVertex = vertex.BoundVertex;
                    boundVertex.BoundVertex = null;
                    vertex.BoundVertex = null;
                    if (!boundVertex.IsOriginalVertex && boundVertex.NextEdge.IsInsideAnother == boundVertex.PreviousEdge.IsInsideAnother)
                    {
                        verticesToRemove.Add(boundVertex);
                    }
                    
                    if (!vertex.IsOriginalVertex)
                    {
                        verticesToRemove.Add(vertex);
                    }
                }
            });
            Traverse(otherVertices.First(), vertex =>
            {
                if (vertex.BoundVertex != null && vertex.NextEdge.IsInsideAnother == vertex.PreviousEdge.IsInsideAnother)
                {
                    var boundVertex = vertex.BoundVertex;
                    boundVertex.BoundVertex = null;
                    vertex.BoundVertex = null;
                    if (!boundVertex.IsOriginalVertex && boundVertex.NextEdge.IsInsideAnother == boundVertex.PreviousEdge.IsInsideAnother)
                    {
                        verticesToRemove.Add(boundVertex);
                    }

                    if (!vertex.IsOriginalVertex)
                    {
                        verticesToRemove.Add(vertex);
                    }
                }
            });
            foreach (var vertexToRemove in verticesToRemove)
            {
                vertexToRemove.Remove();
                CheckCircularity(thisVertices.First());
                CheckCircularity(otherVertices.First());
            }

            // Returns a this-ring vertex that is still linked, as the entry point for traversal.
            var finalThisVertex = thisVertices.First(t=>!verticesToRemove.Contains(t));
            return finalThisVertex;
        }

        private static void MarkEdgesInsideness(Vertex startVertex, Area<Float2> other, float epsilon)
        {
            Traverse(startVertex, vertex =>
            {
                var middle = vertex.NextEdge.GetMiddlePoint();
                vertex.NextEdge.IsInsideAnother = Contains(other, middle, epsilon);
            });
        }

        /// <summary>
        /// Scans the whole ring for an original vertex within epsilon of the point. Leaves result
        /// null when none is found and throws when more than one matches.
        /// </summary>
        private static void TryFindVertex(Vertex startFrom, Float2 point, float epsilon, out Vertex result)
        {
            result = null;
            var start = startFrom;
            var current = start;
            do
            {
                if (current.Point.EpsilonEquals(point, epsilon) && current.IsOriginalVertex)
                {
                    if (result != null)
                    {
                        throw new ProbableAlgorithmErrorException();
                    }
                    result = current;
                }
                current = current.NextEdge.End;
            } while (!ReferenceEquals(start, current));
        }

        /// <summary>
        /// Visits each vertex once by following NextEdge until it returns to start, so the ring
        /// must be closed.
        /// </summary>
        private static void Traverse(Vertex start, Action<Vertex> action)
        {
            var current = start;
            do
            {
                action(current);
                current = current.NextEdge.End;
            } while (!ReferenceEquals(start, current));
        }

        /// <summary>
        /// Earlier splits on the same curve leave edges in rising parameter order, so the walk
        /// moves forward until the edge containing t. For example, splits at 0.3 and 0.7 with t
        /// 0.5: [0, 0.3] is passed and [0.3, 0.7] is split.
        /// </summary>
        private static Vertex FindEdgeAndSplit(Vertex vertex, float t, bool isThis)
        {
            var edge = vertex.NextEdge;
            while (edge.EndT < t)
            {
                edge = edge.End.NextEdge;
                if (!ReferenceEquals(edge.OwnerBezier, vertex.NextBezier))
                {
                    throw new ProbableAlgorithmErrorException();
                }
            }

            return edge.Split(t, isThis);
        }

        /// <summary>
        /// Makes one original vertex per curve at its first control point. Each vertex is linked to
        /// the next by an edge that covers its whole curve from t 0 to 1, and the last vertex wraps
        /// to the first.
        /// </summary>
        private static IEnumerable<Vertex> BuildUncrossedStructure(IEnumerable<IBezier<Float2>> shape, bool isThis, Area<Float2> other, float epsilon)
        {
            var list = new CircularLinkedList<Vertex>();
            foreach (var bezier in shape)
            {
                var point = bezier.GetControlPoints().First();
                var vertex = new Vertex
                {
                    Point = point,
                    IsThis = isThis,
                    NextBezier = bezier,
                    IsOriginalVertex = true
                };
                list.Add(vertex);
            }  

            foreach (var node in list.Nodes)
            {
                var previous = node.Item;
                var next = node.Next.Item;
                var edge = new Edge
                {
                    Start = previous,
                    StartT = 0,
                    OwnerBezier = previous.NextBezier,
                    End = next,
                    EndT = 1
                };
                previous.NextEdge = edge;
                next.PreviousEdge = edge;
            }

            CheckCircularity(list.First());
            return list;
        }

        /// <summary>
        /// Throws if a vertex repeats before the walk returns to start, if a vertex's previous edge
        /// does not end at that vertex, or if a non-original vertex has no partner.
        /// </summary>
        private static void CheckCircularity(Vertex start)
        {
            var processed = new HashSet<Vertex>(ReferenceEqualityComparer<Vertex>.Instance);
            var current = start;
            do
            {
                if (processed.Contains(current))
                {
                    throw new ProbableAlgorithmErrorException("Vertex already processed.");
                }
                processed.Add(current);

                if (!ReferenceEquals(current.PreviousEdge.End, current))
                {
                    throw new ProbableAlgorithmErrorException("Invalid link.");
                }
                current = current.NextEdge.End;
                if (!current.IsOriginalVertex && current.BoundVertex == null)
                {
                    throw new ProbableAlgorithmErrorException();
                }
            } while (!ReferenceEquals(start, current));
        }

        private static int CountVertices(Vertex start)
        {
            var result = 0;
            Traverse(start, vertex => result++);
            return result;
        }

        /// <summary>
        /// A shoelace-style sum with the term (x_cur − x_prev)(y_cur + y_prev) over each range's
        /// Min and the Min of the range before it, wrapping around. A negative total counts as CCW.
        /// </summary>
        private static bool IsCcw(this IEnumerable<IBezier<Float2>> beziers)
        {
            var nonLinked = beziers.Select(t => new Range<Float2>(t.CalculatePoint(0f), t.CalculatePoint(1f)));
            var list = new CircularLinkedList<Range<Float2>>(nonLinked);

            var sum = 0f;
            foreach (var node in list.Nodes)
            {
                var point1 = node.Item.Min;
                var point2 = node.Previous.Item.Min;
                sum += (point1.X - point2.X) * (point1.Y + point2.Y);
            }
            return sum < 0;
        }

        /// <summary>
        /// Reverses the curve order within each closed loop and inverts each curve, which reverses
        /// the direction of travel around every loop.
        /// </summary>
        public static IEnumerable<IBezier<TVector>> Invert<TVector>(this IEnumerable<IBezier<TVector>> shapes, float epsilon) 
            where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
        {
            foreach (var shape in shapes.Split(epsilon))
            {
                foreach (var bezier in shape.Reverse())
                {
                    yield return bezier.Invert();
                }
            }
        }

        /// <summary>
        /// Groups consecutive curves into closed loops; a loop closes when a curve ends within
        /// epsilon of the start of the loop's first curve. For example, four square edges followed
        /// by three triangle edges give two groups. Curves left over throw, but only once
        /// enumeration reaches the end.
        /// </summary>
        public static IEnumerable<IEnumerable<IBezier<TVector>>> Split<TVector>(this IEnumerable<IBezier<TVector>> shape, float epsilon)
            where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
        {
            var previousStartPoint = default(TVector);
            var hasStartPoint = false;
            var result = new List<IBezier<TVector>>();
            foreach (var bezier in shape)
            {
                if (!hasStartPoint)
                {
                    hasStartPoint = true;
                    previousStartPoint = bezier.GetStartPoint();
                }

                result.Add(bezier);

                var endPoint = bezier.GetEndPoint();
                if (endPoint.EpsilonEquals(previousStartPoint, epsilon))
                {
                    yield return result;
                    result = new List<IBezier<TVector>>();
                    hasStartPoint = false;
                }
            }
            if (hasStartPoint)
            {
                throw new InvalidOperationException("Unclosed shape.");
            }
        }

        /// <summary>
        /// Builds a new area by applying the point mapping to every segment;
        /// CalculateIntersectionAvoidDirection uses it for translations.
        /// </summary>
        public static Area<TVector> Transform<TVector>(this Area<TVector> area, Func<TVector, TVector> transform)
            where TVector : IVector<TVector>, IEpsilonEquatable<TVector, float>
        {
            return new Area<TVector>(area.GetSegments().Select(t => t.Transform(transform)));
        }
    }
}
