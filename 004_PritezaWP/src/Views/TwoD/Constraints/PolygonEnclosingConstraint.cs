/*
 * Keeps a dragged 2D object inside an enclosing polygon, and tests whether an object sticks out of
 * one. The containment tests turn both outlines into native Float2 arrays, build areas from them,
 * and measure how much of the object is left after subtracting the enclosing area.
 * ConstrainPolygon treats the moving outline as offsets from a reference point and first tests the
 * outline placed at the mouse position. If that placement fails, it builds free-movement polygons
 * of allowed reference positions through CalculateFreeMovementArea and CalculatePointsOfLines,
 * then picks the closest point in them or slides along their edges with MovePointToTheDestination.
 * ConstrainObjectInsidePolygon and its debug twin use a simpler rule that clamps the position
 * along the enclosing edge nearest the mouse.
 */
namespace Priteza.WP.Views.TwoD.Constraints
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using Geom2D.Shapes;
    using Geom2D.Shapes.Tools;
    using Drawing;
    using Drawing.Shapes;
    using Helpers;
    using Shared;
    using Shared.DataModel;
    using GalmeRel;
    using static GalmeRel.ExtendedPolygonStructures;
    using Polygon = GalmeRel.ExtendedPolygonStructures.Polygon;
    using GalmeRel.Measurements;
    using GalmeRel.Shapes2;

    /// <summary>
    /// Stateless helpers; every method works only on its arguments and local values, so calls need
    /// no set order.
    /// </summary>
    public static class PolygonEnclosingConstraint
    {
        /// <summary>
        /// Outcome of a constraint call: whether the position was changed, and the position to use.
        /// </summary>
        public struct ConstraintResult
        {
            /// <summary>
            /// Set to the unchanged mouse position when IsConstrained is false.
            /// ConstrainObjectInsidePolygon leaves it null when it cannot find a corrected point.
            /// </summary>
            public readonly Nullable<Distance2> ConstrainedPosition;

            /// <summary>
            /// False means the requested position was accepted as is. True means
            /// ConstrainedPosition was computed by the constraint, or is null.
            /// </summary>
            public readonly Boolean IsConstrained;

            public ConstraintResult(Boolean isConstrained, Nullable<Distance2> constrainedPosition)
            {
                this.IsConstrained = isConstrained;
                this.ConstrainedPosition = constrainedPosition;
            }
        }

        /// <summary>
        /// Tests the object's wall-view outline in the given coordinate space against the enclosing
        /// polygon. Returns true when more than 5 square native units of the object lie outside it.
        /// </summary>
        public static Boolean IsConstrainedObjectInsidePolygon(BoxObjectPositionInfo objectInfo, Distance2[] enclosingPolygon, CoordinateSpace2d coordinateSpace)
        {
            Distance2[] objectPolygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(objectInfo, coordinateSpace);
            return IsConstrainedObjectInsidePolygonImpl(objectPolygon, enclosingPolygon);
        }

        /// <summary>
        /// Same test as the overload above, but with the object's top-view outline instead of a
        /// wall-view one.
        /// </summary>
        public static Boolean IsConstrainedObjectInsidePolygon(BoxObjectPositionInfo objectInfo, Distance2[] enclosingPolygon)
        {
            Distance2[] objectPolygon = BoxObjectPositionedItemDrawer.GetTopViewPolygon(objectInfo);
            return IsConstrainedObjectInsidePolygonImpl(objectPolygon, enclosingPolygon);
        }

        /// <summary>
        /// Wraps the edit info in a BoxObjectPositionInfo so the same top-view outline code can be
        /// reused for it.
        /// </summary>
        public static Boolean IsConstrainedObjectInsidePolygon(RectangularObjectEditInfo objectInfo, Distance2[] enclosingPolygon)
        {
            // The 2D location gets a zero third coordinate, and Size becomes the X/Y scale with
            // zero height, which is enough for a top-view outline.
            Distance2[] objectPolygon = BoxObjectPositionedItemDrawer.GetTopViewPolygon(new BoxObjectPositionInfo() { Location = new Distance3(objectInfo.Location, Distance.Zero),
                                                                                                                     Rotation = objectInfo.Rotation, Scale = new Distance3(objectInfo.Size, Distance.Zero) });

            return IsConstrainedObjectInsidePolygonImpl(objectPolygon, enclosingPolygon);
        }

        /// <summary>
        /// Converts both outlines to native-unit Float2 arrays before the area arithmetic.
        /// </summary>
        private static Boolean IsConstrainedObjectInsidePolygonImpl(Distance2[] objectPolygon, Distance2[] enclosingPolygon)
        {
            Float2[] objectPolygonInMM = Distance2.ToNativeArray(objectPolygon);
            Float2[] enclosingPolygonInMM = Distance2.ToNativeArray(enclosingPolygon);
            return IsConstrainedObjectInsidePolygonImpl(objectPolygonInMM, enclosingPolygonInMM);
        }

        /// <summary>
        /// Subtracts the enclosing area from the object area and measures what remains, in squared
        /// native units.
        /// </summary>
        private static Boolean IsConstrainedObjectInsidePolygonImpl(Float2[] objectPolygon, Float2[] enclosingPolygon)
        {
            Area polygonArea1 = AreaTools.FromPolygonPoints(objectPolygon);
            Area polygonArea2 = AreaTools.FromPolygonPoints(enclosingPolygon);
            Area result = new Area();
            // The result holds only the parts of the object outside the enclosing polygon, so a
            // fully contained object leaves zero area.
            result.curves = (new AreaOp.SubOp()).Calculate(polygonArea1.curves, polygonArea2.curves);
            Double difference = result.CalculateArea();
            // The threshold of 5 absorbs slivers from touching or nearly shared borders. A 1×4
            // overhang (area 4) gives false, while a 2×3 overhang (area 6) gives true.
            if (difference > 5)
                return true;
            return false;
        }

        /// <summary>
        /// Entry point for dragging. movingPolygon holds offsets from the object's reference point,
        /// and mousePosition is where that reference point is requested to go.
        /// </summary>
        public static ConstraintResult ConstrainPolygon(Float2[] movingPolygon, Float2[] enclosingPolygon, Float2 objectClickPosition, Float2 mousePosition, Boolean calculateClosestConstrainedPosition)
        {
            Polygon polygon = new Polygon(movingPolygon);
            Polygon enclosingPolygonInMM = new Polygon(enclosingPolygon);
            // Fewer than 3 edges cannot enclose anything, so the mouse position is returned
            // unconstrained.
            if (enclosingPolygonInMM.Edges.Count >= 3)
                return MovePolygonInsidePolygon(enclosingPolygonInMM, polygon, objectClickPosition, mousePosition, calculateClosestConstrainedPosition);
            else
                return new ConstraintResult(false, Distance2.FromNativeUnits(mousePosition));
        }

        /// <summary>
        /// Accepts endPoint if the moved outline fits. Otherwise it returns a constrained reference
        /// position taken from the free-movement areas: the nearest point in them, or the end of a
        /// slide from startPoint toward endPoint.
        /// </summary>
        private static ConstraintResult MovePolygonInsidePolygon(Polygon constrainedPolygon, Polygon movablePolygon, Float2 startPoint, Float2 endPoint, Boolean isCalculateCloserConstrainedPosition)
        {
			// The outline is normalized with Polygon.Normalize before its points are used as
			// offsets.
			movablePolygon = movablePolygon.Normalize();
			// Adding endPoint to each offset places the outline with its reference point at the
			// requested position.
			Polygon translatedMovablePolygon = new Polygon(movablePolygon.Points.Select(t => t + endPoint).ToArray());
			Boolean isTrueNoIntersection = true;
			// Any crossing between an enclosing edge and a moved edge means the placement is
			// rejected. The loops do not stop early, so every pair is tested.
			foreach (Edge cornerEdge in constrainedPolygon.Edges)
			{
				foreach (Edge edge in translatedMovablePolygon.Edges)
				{
					if (cornerEdge.IntersectsWith(edge))
						isTrueNoIntersection = false;
				}
			}

			// The placement also needs every moved vertex to be inside the enclosing polygon. The
			// first vertex outside clears the flag.
			Boolean pointNotContained = true;
			foreach (Float2 point in translatedMovablePolygon.Points)
			{
				if (constrainedPolygon.ContainsPoint(point))
					continue;
				pointNotContained = false;
				break;
			}

			// Both checks passed, so the outline fits where requested.
			if (pointNotContained && isTrueNoIntersection)
				return new ConstraintResult(false, Distance2.FromNativeUnits(endPoint));

            // A drag shorter than 0.01 native units is treated as no move and returned
            // unconstrained, which skips the costly area construction.
            if (Math.Abs((endPoint - startPoint).Length()) < 0.01f)
            {
                return new ConstraintResult(false, Distance2.FromNativeUnits(endPoint));
            }

            // Each returned polygon is a region of reference positions where the outline stays
            // inside.
            List<Polygon> freeMovementAreas = CalculateFreeMovementArea(constrainedPolygon, movablePolygon);
			// The first vertex of the first area is the starting candidate. If there are no areas,
			// the candidate stays at the origin.
			Float2 possibleConstrainedPosition = Float2.Zero;
			if (freeMovementAreas.Count > 0)
				possibleConstrainedPosition = freeMovementAreas[0].Points[0];

			// Closest-position mode: pick the point of any free area nearest to endPoint instead
			// of sliding from startPoint.
			if (isCalculateCloserConstrainedPosition)
			{
				foreach (Polygon freeMovementArea in freeMovementAreas)
				{
					// endPoint already lies in a free area, so it is returned unconstrained even
					// though the outline test above failed.
					if (freeMovementArea.ContainsPoint(endPoint))
						return new ConstraintResult(false, Distance2.FromNativeUnits(endPoint));
					// Nearest point of this area to endPoint. It replaces the candidate only when
					// strictly closer, so on ties the earlier area wins.
					Float2 constError = freeMovementArea.FindClosestPointToPoint(endPoint);

					if (endPoint.DistanceTo(constError) < endPoint.DistanceTo(possibleConstrainedPosition))
					{
						possibleConstrainedPosition = constError;
					}
				}
				return new ConstraintResult(true, Distance2.FromNativeUnits(possibleConstrainedPosition));
			}

			// Sliding mode. If there are no free areas, the result stays at startPoint, flagged as
			// constrained.
			Float2 constrainedPoint = startPoint;
			for (Int32 i = 0; i < freeMovementAreas.Count; i++)
			{
				Polygon freeMovementArea = freeMovementAreas[i];
				Float2 currentConstrainedPoint = MovePointToTheDestination(freeMovementArea, startPoint, endPoint);
				// The first area's result is always taken, so there is always a candidate to
				// compare later areas against.
				if (i == 0)
				{
					constrainedPoint = currentConstrainedPoint;
				}
				else if (currentConstrainedPoint.DistanceTo(endPoint) < constrainedPoint.DistanceTo(endPoint))
				{
					constrainedPoint = currentConstrainedPoint;
				}
			}
			return new ConstraintResult(true, Distance2.FromNativeUnits(constrainedPoint));
        }

        /// <summary>
        /// Moves a point from start toward end within polygon. Returns end if it is inside;
        /// otherwise returns a point on the boundary reached by sliding along edges toward end.
        /// </summary>
        private static Float2 MovePointToTheDestination(Polygon polygon, Float2 start, Float2 end)
        {
            const float accurateError = 0.001f;
            // The destination is allowed as is, so no sliding is needed.
            if (polygon.ContainsPoint(end))
                return end;

            Float2 newDirection = end - start;
            newDirection = newDirection.Normalize();
            LineN<Float2> line = new LineN<Float2>(start, newDirection);
            Float2 constError;
            // A start outside the polygon is first moved onto it, so that the later ray search
            // starts from a valid place.
            if (!polygon.ContainsPoint(start))
            {
                // GetPointOnLineBeforeConstrolPoint supplies a point on the start-to-end line. If
                // it fails, the closest polygon point is used instead.
                if (polygon.GetPointOnLineBeforeConstrolPoint(line, start, out constError)) start = constError;
                else
                {
                    Float2 newStart = polygon.FindClosestPointToPoint(start);

                    // If the closest point equals end, the direction end − start would be zero, so
                    // start is set one unit back along the old direction.
                    if (!newStart.DistanceTo(end).Equals(0f))
                        start = newStart;
                    else
                        start = end - newDirection;
                }
            }

            // The direction is recomputed because start may have moved.
            newDirection = end - start;
            newDirection = newDirection.Normalize();
            line = new LineN<Float2>(start, newDirection);
            Float2 result;
            Float2 testNearestPoint;
            // Large sentinel distance. If no edge qualifies, the first edge is used.
            Single min = 10000000;
            Edge testEdge = polygon.Edges[0];
            foreach (Edge edge in polygon.Edges)
            {
                // Edges shorter than 0.001 are skipped, since their direction and intersection are
                // not stable.
                if (Math.Abs(edge.Length()) < 0.001f)
                    continue;
                if (edge.TryGetLineIntersection(line, out result))
                {
                    testNearestPoint = result;
                    Single t = testNearestPoint.DistanceTo(start);
                    // Only edges with end on their right side are kept. Among those hit by the
                    // ray, the one nearest start is the edge where sliding begins.
                    Boolean isPointRight = edge.IsPointRight(end);
                    if (t < min && isPointRight)
                    {
                        min = t;
                        testEdge = edge;
                    }
                }
            }

            // Walks from edge to edge until end projects onto the current edge, or a corner is
            // found where sliding must stop. The nearest point of that edge is then returned.
            while (true)
            {
                Float2 newEndDir = (testEdge.End - testEdge.Start).Normalize();
                // Despite the variable name, this holds the following edge; the branch below may
                // swap in the previous edge.
                Edge prevEdge = testEdge.NextEdge;

                // A zero-length following edge ends the walk at the current edge.
                if (prevEdge.Length().Equals(0f))
                    return testEdge.GetNearestPointOnLineSegment(end);

                // A degenerate current edge has no direction to project on, so the walk skips to
                // the next edge.
                if (newEndDir.Equals(Float2.Zero))
                {
                    testEdge = prevEdge;
                    continue;
                }

                // Infinite line carrying the current edge, used to project end perpendicularly.
                LineN<Float2> perpendicularLine = new LineN<Float2>(testEdge.Start, newEndDir);
                Float2 intersectionPoint = perpendicularLine.GetNearestPoint(end);

                // The projection falls within the edge (tolerance 0.001), so it is the slide
                // result.
                if (testEdge.ContainsPoint(intersectionPoint, accurateError))
                    return intersectionPoint;

                // Unit vector from the projection toward end, turned by CwOrt, is compared with
                // the direction of the adjacent edge.
                Float2 vectorToPerpendicular = (end - intersectionPoint).Normalize();
                Float2 vectorToPerpendicularCcw = vectorToPerpendicular.CwOrt();

                Float2 nextVector = (prevEdge.End - prevEdge.Start).Normalize();

                // The projection is past the start of the edge, so the walk turns back. It uses
                // the previous edge, reversed so that its direction points away from the shared
                // corner.
                if (end.DistanceTo(testEdge.Start) < end.DistanceTo(testEdge.End))
                {
                    prevEdge = testEdge.PreviousEdge;
                    nextVector = -(prevEdge.End - prevEdge.Start).Normalize();
                    if (nextVector.Equals(Float2.Zero)) return prevEdge.GetNearestPointOnLineSegment(end);
                }

                Float3 nextvec3 = new Float3(nextVector, 0);

                // A positive Z of the 2D cross product means the adjacent edge turns away from
                // end. The corner is then as far as the slide can go, so the nearest point of the
                // current edge is returned.
                var crossResult = (new Float3(vectorToPerpendicularCcw, 0)).Cross(nextvec3);
                if (crossResult.Z > 0)
                {
                    return testEdge.GetNearestPointOnLineSegment(end);
                }

                // Otherwise the walk continues on the chosen neighbour, either the next or the
                // previous edge.
                testEdge = prevEdge;
            }
        }
        /// <summary>
        /// Loose segment test: true when point is no farther from either end than the segment
        /// length plus 0.1. With ends (0,0) and (10,0), the point (5,3) gives 5.83 against 10.1,
        /// which is true.
        /// </summary>
        private static bool IsLinePointOnSegment(Float2 start, Float2 end, Float2 point)
        {
            float distance1 = start.DistanceTo(point), distance2 = end.DistanceTo(point), distanceTotal = start.DistanceTo(end) + 0.1f;
            if (distance1 > distanceTotal || distance2 > distanceTotal)
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Builds the polygon of reference positions where the moving outline stays inside. Each
        /// enclosing edge is shifted inward by the outline's extreme vertex, and corners are then
        /// clipped with lines that model moving edges sliding past enclosing corners. Needs at
        /// least one enclosing edge of nonzero length, or indexing the empty group list throws.
        /// </summary>
        private static List<Polygon> CalculateFreeMovementArea(Polygon constrainedPolygon, Polygon movablePolygon)
        {
            // Largest offset magnitude of the outline. It is used as a distance large enough to
            // place a line beyond every vertex.
            float divider = 0;
            foreach (Float2 point in movablePolygon.Points)
            {
                if (divider < point.Length())
                    divider = point.Length();
            }
            List<GroupData> groupDatas = new List<GroupData>();
            // One GroupData per non-degenerate enclosing edge, in polygon order.
            foreach (Edge edge in constrainedPolygon.Edges)
            {
                if (edge.Length().Equals(0))
                    continue;
                // The line parallel to the edge sits divider units along the negated normal, so
                // the vertex of the outline nearest it is the one that reaches farthest in that
                // direction.
                Float2 normVector = edge.Normal().Normalize();
                LineN<Float2> line = new LineN<Float2>(-normVector * divider, edge.End - edge.Start);
                Float2 min = Float2.Zero;
                // Starting just above divider ensures that a nearer vertex replaces the default
                // zero offset.
                float distance = divider + 1;
                foreach (Float2 point in movablePolygon.Points)
                {
                    float dist = line.DistanceTo(point);
                    if (distance > dist)
                    {
                        distance = dist;
                        min = point;
                    }
                }
                // The edge is shifted by the extreme vertex offset. A reference point on
                // movingSegment puts that vertex exactly on the original edge.
                Edge movingSegment = new Edge(edge.Start - min, edge.End - min);
                GroupData data = new GroupData();
                data.OriginEdge = edge;
                data.NewEdge = movingSegment;
                data.NewSlidingEdges = new List<LineN<Float2>>();
                data.NewPoints = new List<Float2>();
                // For the corner at edge.Start, each moving edge that can slide across that corner
                // contributes a line of reference positions.
                foreach (Edge vectorEdge in movablePolygon.Edges)
                {
                    if (vectorEdge.Length().Equals(0))
                        continue;
                    LineN<Float2> vectorMoveLine = new LineN<Float2>(
                        vectorEdge.Start,
                        vectorEdge.End - vectorEdge.Start);
                    // Lines here are relative to the corner: edge.Start − edge.Start is the
                    // origin. edgeMoveLine follows this edge, and vectorConstLine follows the
                    // previous edge.
                    LineN<Float2> edgeMoveLine = new LineN<Float2>(edge.Start - edge.Start, edge.End - edge.Start);
                    LineN<Float2> vectorConstLine = new LineN<Float2>(edge.PreviousEdge.Start - edge.Start,
                        edge.PreviousEdge.End - edge.PreviousEdge.Start);
                    float vectorDistance = vectorEdge.DistanceToPoint(Float2.Zero);
                    Float2 vectorEdgeNormal = vectorEdge.Normal().Normalize();
                    Float2 edgeVector = vectorEdge.End - vectorEdge.Start;
                    Edge overlappingSegment = new Edge(edge.Start - edge.Start, edge.End - edge.Start);
                    Edge constrainingSegment = new Edge(edge.PreviousEdge.Start - edge.Start, edge.PreviousEdge.End - edge.Start);
                    // A moving edge parallel to either corner edge lies flat against it, and the
                    // shifted edges already cover that case.
                    if (!vectorMoveLine.IsParallelTo(edgeMoveLine) && !vectorMoveLine.IsParallelTo(vectorConstLine))
                    {
                        LineN<Float2> centerLine = new LineN<Float2>(Float2.Zero, edgeVector);
                        // Both corner arms must lie on the same side of a line through the origin
                        // along the moving edge, and not on its Down side; otherwise this edge
                        // does not meet the corner from inside.
                        LineExtensions.LineSide edgeStartSide = LineExtensions.GetLineSide(centerLine, constrainingSegment.Start);
                        LineExtensions.LineSide prevEdgeStartSide = LineExtensions.GetLineSide(centerLine, overlappingSegment.End);
                        if (edgeStartSide == LineExtensions.LineSide.Down || edgeStartSide != prevEdgeStartSide)
                            continue;

                        // Where the moving edge's line crosses each corner arm. These are used to
                        // decide which arm it reaches first.
                        Float2 vectorToConstEdgeIntersection = LineExtensions.GetIntersection(vectorMoveLine, vectorConstLine);
                        Float2 vectorToCurEdgeIntersection = LineExtensions.GetIntersection(vectorMoveLine, edgeMoveLine);
                        float distToConstEdge = vectorEdge.Start.DistanceTo(vectorToConstEdgeIntersection);
                        float distToCurEdge = vectorEdge.Start.DistanceTo(vectorToCurEdgeIntersection);
                        Float2 vectorCcw = edgeVector.Normalize().CcwOrt();
                        LineN<Float2> centerCurEdge = new LineN<Float2>(
                            vectorEdge.Start - vectorCcw, vectorCcw);
                        LineExtensions.LineSide problemSide = LineExtensions.GetLineSide(centerCurEdge, vectorToConstEdgeIntersection);
                        LineExtensions.LineSide currentSide = LineExtensions.GetLineSide(centerCurEdge, vectorToCurEdgeIntersection);
                        // The remaining tests compare the sides and distances of the two crossings
                        // along the moving edge, dropping configurations where the current arm
                        // would be met before the constraining one.
                        if (problemSide == currentSide)
                        {
                            if (problemSide == LineExtensions.LineSide.Down)
                            {
                                if (distToCurEdge < distToConstEdge)
                                    continue;
                            }
                            else
                            {
                                if (distToCurEdge > distToConstEdge)
                                    continue;
                            }
                        }
                        else if (problemSide == LineExtensions.LineSide.Down)
                            continue;

                        // Reference positions that keep this moving edge on the corner: a line
                        // through the corner, offset by the edge's distance from the reference
                        // origin, and running along the edge.
                        LineN<Float2> newVectorLine = new LineN<Float2>(
                            edge.Start + vectorEdgeNormal * vectorDistance, edgeVector.Normalize()
                            );
                        data.NewSlidingEdges.Add(newVectorLine);
                    }
                }
                groupDatas.Add(data);
            }

            // Each group's Point becomes the crossing of its shifted edge line with that of the
            // previous group, i.e. a vertex of the offset polygon. Parallel neighbours fall back
            // to the previous shifted edge's end.
            for (Int32 i = 1; i < groupDatas.Count; i++)
            {
                LineN<Float2> line1 = new LineN<Float2>(
                        groupDatas[i - 1].NewEdge.Start,
                        groupDatas[i - 1].NewEdge.End - groupDatas[i - 1].NewEdge.Start);
                LineN<Float2> line2 = new LineN<Float2>(
                    groupDatas[i].NewEdge.Start,
                    groupDatas[i].NewEdge.End - groupDatas[i].NewEdge.Start);
                Float2 intersection = new Float2(0.0f);
                if (!LineExtensions.TryGetIntersection(line1, line2, out intersection))
                {
                    groupDatas[i].Point = groupDatas[i - 1].NewEdge.End;
                }
                else
                {
                    groupDatas[i].Point = intersection;
                }
            }

            // Closes the ring: group 0's Point comes from the last and the first shifted edges.
            LineN<Float2> closeExtensionLine1 = new LineN<Float2>(
                groupDatas[groupDatas.Count - 1].NewEdge.Start,
                groupDatas[groupDatas.Count - 1].NewEdge.End - groupDatas[groupDatas.Count - 1].NewEdge.Start);
            LineN<Float2> closeExtensionLine2 = new LineN<Float2>(
                groupDatas[0].NewEdge.Start,
                groupDatas[0].NewEdge.End - groupDatas[0].NewEdge.Start);
            Float2 closeIntersection = new Float2(0.0f);

            if (!LineExtensions.TryGetIntersection(closeExtensionLine1, closeExtensionLine2, out closeIntersection))
            {
                groupDatas[0].Point = groupDatas[groupDatas.Count - 1].NewEdge.End;
            }
            else
            {
                groupDatas[0].Point = closeIntersection;
            }

            // Second pass: each corner is replaced by a chain of points from
            // CalculatePointsOfLines. Points of the neighbouring groups are updated along the way,
            // so later iterations see earlier results.
            for (Int32 i = 0; i < groupDatas.Count; i++)
            {
                Int32 prev = i - 1;
                Int32 next = i + 1;
                if (prev < 0)
                    prev = groupDatas.Count - 1;
                if (next >= groupDatas.Count)
                    next = 0;
                // pprev is two groups back, since prevOriginLine below uses that group's shifted
                // line.
                Int32 pprev = prev - 1;
                Int32 nnext = next + 1;
                if (pprev < 0)
                    pprev = groupDatas.Count - 1;
                if (nnext >= groupDatas.Count)
                    nnext = 0;
                List<LineSegment> edges = new List<LineSegment>();
                List<LineN<Float2>> vectors = new List<LineN<Float2>>();
                // If the previous group already has a chain, its segments are passed as edges that
                // this corner's line may hit directly.
                if (groupDatas[prev].NewPoints.Count > 0)
                {
                    for (Int32 j = 0; j < groupDatas[prev].NewPoints.Count - 1; j++)
                    {
                        LineSegment edge1 = new LineSegment(
                        groupDatas[prev].NewPoints[j], groupDatas[prev].NewPoints[j + 1]);
                        edges.Add(edge1);
                    }
                    // The guiding line for the corner starts at the end of the previous chain, or
                    // at the previous Point, and follows the previous enclosing edge.
                    LineN<Float2> vector1 = new LineN<Float2>(
                        groupDatas[prev].NewPoints[groupDatas[prev].NewPoints.Count - 1],
                        groupDatas[i].OriginEdge.PreviousEdge.End - groupDatas[i].OriginEdge.PreviousEdge.Start);
                    vectors.Add(vector1);
                }
                else
                {
                    LineN<Float2> vector1 = new LineN<Float2>(
                    groupDatas[prev].Point,
                    groupDatas[i].OriginEdge.PreviousEdge.End - groupDatas[i].OriginEdge.PreviousEdge.Start);
                    vectors.Add(vector1);
                }
                // This group's shifted edge line through its Point. CalculatePointsOfLines adds it
                // to vectors when no chain segment crosses it.
                LineN<Float2> line = new LineN<Float2>(
                    groupDatas[i].Point,
                    groupDatas[i].OriginEdge.End - groupDatas[i].OriginEdge.Start);
                for (Int32 j = 0; j < groupDatas[i].NewSlidingEdges.Count; j++)
                {
                    LineN<Float2> vector1 = groupDatas[i].NewSlidingEdges[j];
                    vectors.Add(vector1);
                }
                LineSegment intersectionEdge;

                // Angles are measured around the enclosing corner, from the direction toward the
                // previous corner, so the returned points come out in order around it.
                List<Float2> newConstrainedPositions = CalculatePointsOfLines(edges, vectors, line, groupDatas[i].OriginEdge.Start,
                    groupDatas[prev].OriginEdge.Start - groupDatas[i].OriginEdge.Start, out intersectionEdge);

                // The chain is trimmed against the shifted edge lines of group pprev and group
                // next, so that it joins the neighbouring edges instead of overshooting them.
                LineN<Float2> prevOriginLine = new LineN<Float2>(groupDatas[pprev].Point,
                    groupDatas[pprev].OriginEdge.End - groupDatas[pprev].OriginEdge.Start);

                LineN<Float2> nextOriginLine = new LineN<Float2>(
                    groupDatas[next].Point,
                    groupDatas[next].OriginEdge.End - groupDatas[next].OriginEdge.Start);

                // A hit on the earlier line replaces the segment start and moves prev's Point; a
                // hit on the later line replaces the segment end and moves next's Point.
                for (Int32 j = 0; j < newConstrainedPositions.Count - 1; j++)
                {
                    LineSegment lineSeg = new LineSegment(newConstrainedPositions[j], newConstrainedPositions[j + 1]);
                    Float2 newPoint1;
                    if (lineSeg.TryGetLineIntersection(prevOriginLine, out newPoint1))
                    {
                        newConstrainedPositions[j] = newPoint1;
                        groupDatas[prev].Point = newPoint1;
                    }
                    if (lineSeg.TryGetLineIntersection(nextOriginLine, out newPoint1))
                    {
                        newConstrainedPositions[j + 1] = newPoint1;
                        groupDatas[next].Point = newPoint1;
                    }
                }

                groupDatas[i].NewPoints = newConstrainedPositions;
            }

            // The polygon is assembled in group order, using each group's chain when it has one
            // and its single Point otherwise.
            List<Float2> vector = new List<Float2>();
            foreach (GroupData data in groupDatas)
            {
                if (data.NewPoints.Count > 0)
                    vector.AddRange(data.NewPoints);
                else
                    vector.Add(data.Point);
            }
            Polygon vecPolygon = new Polygon(vector);
            // Optimize may return several polygons; callers treat each one as a separate
            // free-movement area.
            List<Polygon> optVecPol = vecPolygon.Optimize();

            return optVecPol;
        }

        /// <summary>
        /// Returns the corner points of the region bounded by the given lines, sorted by angle
        /// around center starting from vector. A shortcut returns one point when line hits one of
        /// edges. It also appends line to slidingLines, which changes the caller's list.
        /// </summary>
        private static List<Float2> CalculatePointsOfLines(List<LineSegment> edges, List<LineN<Float2>> slidingLines, LineN<Float2> line, Float2 center, Float2 vector, out LineSegment intersectionEdge)
        {
            List<Float2> vertexes = new List<Float2>();
            Float2 refPoint;
            Boolean isfound = false;
            // The first edge crossed by line wins, and its crossing point is the whole result.
            foreach (LineSegment edge in edges)
            {
                if (edge.TryGetLineIntersection(line, out refPoint))
                {
                    isfound = true;
                    intersectionEdge = edge;
                    return new List<Float2>() { refPoint };
                }
            }
            intersectionEdge = null;
            // isfound is always false here, because a found edge has already returned.
            if (!isfound)
                slidingLines.Add(line);
            // Each pair of lines gives a candidate vertex. Parallel pairs use the start of the
            // second line instead of a crossing.
            for (Int32 i = 0; i < slidingLines.Count; i++)
            {
                for (Int32 j = i + 1; j < slidingLines.Count; j++)
                {
                    if (j == i)
                        continue;
                    LineN<Float2> lineOne = slidingLines[j];
                    Float2 interPoint;
                    if (!LineExtensions.TryGetIntersection(slidingLines[i], lineOne, out interPoint))
                        interPoint = lineOne.Start;
                    Boolean isCorrect = true;

                    // The candidate is kept only if it is not on the Down side of any other line,
                    // so only vertices of the region where all lines agree survive.
                    for (Int32 k = 0; k < slidingLines.Count; k++)
                    {
                        if (k == j)
                            continue;


                        if (k == i)
                            continue;
                        LineN<Float2> lineTwo = slidingLines[k];
                        LineExtensions.LineSide side = LineExtensions.GetLineSide(lineTwo, interPoint);
                        if (side == LineExtensions.LineSide.Down)
                        {
                            isCorrect = false;
                            break;
                        }
                    }
                    if (isCorrect)
                    {
                        vertexes.Add(interPoint);
                    }
                }
            }

            // Maps each distinct point to its angle. Points that are exactly equal are kept once.
            Dictionary<Float2, float> dict = new Dictionary<Float2, float>();
            foreach (Float2 point in vertexes)
            {
                // Negative angles are wrapped to [0, 2π): for example −π/2 becomes 3π/2, so
                // ordering goes once around the circle.
                float angle = vector.GetAngle(point - center).ToRadians();
                if (angle < 0)
                    angle = (float)Math.PI * 2 + angle;
                if (dict.ContainsKey(point))
                    continue;
                dict.Add(point, angle);
            }
            List<Float2> sortedList = new List<Float2>();
            // Insertion sort by angle. A point with an angle equal to one already placed goes
            // after it.
            foreach (KeyValuePair<Float2, float> pair in dict)
            {
                if (sortedList.Count == 0)
                {
                    sortedList.Add(pair.Key);
                    continue;
                }
                for (Int32 i = 0; i < sortedList.Count; i++)
                {
                    if (pair.Value < dict[sortedList[i]])
                    {
                        sortedList.Insert(i, pair.Key);
                        break;
                    }
                    if (i == sortedList.Count - 1)
                    {
                        sortedList.Add(pair.Key);
                        break;
                    }
                }
            }
            return sortedList;
        }

        /// <summary>
        /// Simpler constraint: the object slides along the enclosing edge nearest the mouse, kept
        /// far enough from that edge's ends for its bounding box to fit. Positions are in Distance2
        /// and converted to native units for the arithmetic.
        /// </summary>
        public static ConstraintResult ConstrainObjectInsidePolygon(Distance2[] movingPolygon, Distance2[] enclosingPolygon, Distance2 objectPosition, Distance2 mousePosition)
        {
            Float2[] movingPolygonFloat = Distance2.ToNativeArray(movingPolygon);
            Float2[] enclosingPolygonFloat = Distance2.ToNativeArray(enclosingPolygon);
            Float2 mouseFloat = mousePosition.ToNativeUnits();
            Float2 objectPositionFloat = objectPosition.ToNativeUnits();

            // Only the single enclosing segment closest to the mouse is used.
            LineSegment nearestSegment = VectorExtensions.GetNearestSegment(enclosingPolygonFloat, mouseFloat);
            LineN<Float2> nearestLine = new LineN<Float2>(nearestSegment.Start, nearestSegment.Start.DirectionTo(nearestSegment.End));

            Float2 nearestPolygonPoint;
            Float2 nearestSegmentPoint;
            // The outline vertex nearest to that segment is the one that would touch it.
            FindNearestPolygonEdge(movingPolygonFloat, nearestSegment, out nearestPolygonPoint, out nearestSegmentPoint);

            // The perpendicular distance from the object position to a line through that vertex
            // parallel to the segment is how far the reference point sits from the touching side.
            LineN<Float2> objectPositionParallelLine = new LineN<Float2>(nearestPolygonPoint, nearestLine.Direction);
            Float2 objectPositionParallelNearestPoint = objectPositionParallelLine.GetNearestPoint(objectPositionFloat);
            Single parallelObjectPositionDistance = objectPositionFloat.DistanceTo(objectPositionParallelNearestPoint);

            // The segment's line is shifted by that distance, negated, giving the line the
            // reference point travels along when the vertex touches the segment.
            nearestLine = nearestLine.Shift(-parallelObjectPositionDistance);

            BoundingBoxN<Float2> polygonBoundingBox = BoundingBoxN.FromPoints(movingPolygonFloat);

            List<Float2> intersectionPoints = new List<Float2>();
            LineN<Float2> constrainedObjectPositionLine = new LineN<Float2>(objectPositionFloat, nearestLine.Direction);
            // The line through the object position along the segment direction is crossed with the
            // outline's bounding-box sides. Two hits give the box extent along the segment.
            foreach (LineSegment line in polygonBoundingBox.GetPolygon().GetSegments(true))
            {
                Float2 tmp;
                if (line.TryGetLineIntersection(constrainedObjectPositionLine, out tmp))
                    intersectionPoints.Add(tmp);
            }

            // Any other number of hits gives a constrained result with a null position.
            if (intersectionPoints.Count == 2)
            {
                Single correctionOfferDistanceWithoutCollision = intersectionPoints[0].DistanceTo(intersectionPoints[1]);

                // Half the extent is kept clear at each end. With a segment of length 1000 and an
                // extent of 200, the allowed points are CalculatePoint(100) and
                // CalculatePoint(900).
                Float2 intOne = nearestLine.CalculatePoint(correctionOfferDistanceWithoutCollision / 2);
                Float2 intTwo = nearestLine.CalculatePoint(nearestSegment.Length() - correctionOfferDistanceWithoutCollision / 2);

                LineSegment intSeg = new LineSegment(intOne, intTwo);

                Float2 nearestLinePoint = intSeg.GetNearestPointOnLineSegment(mouseFloat);
                return new ConstraintResult(true, Distance2.FromNativeUnits(nearestLinePoint));
            }
            else
            {
                // Flagged as constrained but without a position, so callers must handle null.
                return new ConstraintResult(true, null);
            }
        }

        /// <summary>
        /// Same computation as ConstrainObjectInsidePolygon. It also draws the chosen segment in
        /// green and the parallel line through the touching vertex in red on a separate layer.
        /// </summary>
        public static ConstraintResult ConstrainObjectInsidePolygonDebug(Distance2[] movingPolygon, Distance2[] enclosingPolygon, Distance2 objectPosition, Distance2 mousePosition, CompositeDrawingLayer2D debugLayer)
        {
            // Slot 15 of the composite layer is cleared first, so a stale drawing does not remain
            // while this one is built.
            debugLayer[15] = null;

            SimpleDrawingLayer2D drawingLayer = new SimpleDrawingLayer2D("Constraint debug layer");
            Float2[] movingPolygonFloat = Distance2.ToNativeArray(movingPolygon);
            Float2[] enclosingPolygonFloat = Distance2.ToNativeArray(enclosingPolygon);
            Float2 mouseFloat = mousePosition.ToNativeUnits();
            Float2 objectPositionFloat = objectPosition.ToNativeUnits();

            LineSegment nearestSegment = VectorExtensions.GetNearestSegment(enclosingPolygonFloat, mouseFloat);
            LineN<Float2> nearestLine = new LineN<Float2>(nearestSegment.Start, nearestSegment.Start.DirectionTo(nearestSegment.End));

            Float2 nearestPolygonPoint;
            Float2 nearestSegmentPoint;
            FindNearestPolygonEdge(movingPolygonFloat, nearestSegment, out nearestPolygonPoint, out nearestSegmentPoint);

            LineN<Float2> objectPositionParallelLine = new LineN<Float2>(nearestPolygonPoint, nearestLine.Direction);
            Float2 objectPositionParallelNearestPoint = objectPositionParallelLine.GetNearestPoint(objectPositionFloat);
            Single parallelObjectPositionDistance = objectPositionFloat.DistanceTo(objectPositionParallelNearestPoint);

            nearestLine = nearestLine.Shift(-parallelObjectPositionDistance);

            // Both shapes carry a RulerMarkerTag and the Dimension z-hint.
            UiAdapterShape<Path> path = new UiAdapterShape<Path>(
                new Path() { Points = new[] { nearestSegment.Start, nearestSegment.End }, Pen = new Pen(Colors.Green, 2f) },
                ZIndexHint.Dimension,
                new IShapeTag[] { new RulerMarkerTag() });

            UiAdapterShape<LineShape> line1 = new UiAdapterShape<LineShape>(
                new LineShape() { Line = objectPositionParallelLine, Pen = new Pen(Colors.Red, 2f) },
                ZIndexHint.Dimension,
                new IShapeTag[] { new RulerMarkerTag() });
            
            drawingLayer.AddItem(path);
            drawingLayer.AddItem(line1);

            BoundingBoxN<Float2> polygonBoundingBox = BoundingBoxN.FromPoints(movingPolygonFloat);
            List<Float2> intersectionPoints = new List<Float2>();
            LineN<Float2> constrainedObjectPositionLine = new LineN<Float2>(objectPositionFloat, nearestLine.Direction);
            foreach (LineSegment line in polygonBoundingBox.GetPolygon().GetSegments(true))
            {
                Float2 tmp;
                if (line.TryGetLineIntersection(constrainedObjectPositionLine, out tmp))
                    intersectionPoints.Add(tmp);
            }

            if (intersectionPoints.Count == 2)
            {
                Single correctionOfferDistanceWithoutCollision = intersectionPoints[0].DistanceTo(intersectionPoints[1]);

                Float2 intersectionOne = nearestLine.CalculatePoint(correctionOfferDistanceWithoutCollision / 2);
                Float2 intersectionTwo = nearestLine.CalculatePoint(nearestSegment.Length() - correctionOfferDistanceWithoutCollision / 2);

                LineSegment intSeg = new LineSegment(intersectionOne, intersectionTwo);

                Float2 nearestLinePoint = intSeg.GetNearestPointOnLineSegment(mouseFloat);
                // The layer is published in slot 15 on both return paths, so the drawing shows
                // even when no position was found.
                debugLayer[15] = drawingLayer;
                return new ConstraintResult(true, Distance2.FromNativeUnits(nearestLinePoint));
            }

            debugLayer[15] = drawingLayer;
            return new ConstraintResult(true, null);
        }

        /// <summary>
        /// Finds the polygon vertex closest to segment, and that vertex's nearest point on the
        /// segment. An empty polygon returns default points.
        /// </summary>
        private static void FindNearestPolygonEdge(Float2[] polygon, LineSegment segment, out Float2 polygonPoint, out Float2 segmentPoint)
        {
            Single min = Single.PositiveInfinity;
            Float2 targetPolygonPoint = new Float2(), targetSegmentPoint = new Float2();
            foreach (Float2 point in polygon)
            {
                Float2 nearestSegmentPoint = segment.GetNearestPointOnLineSegment(point);
                // Rounding to one decimal makes near ties count as ties, and strict < keeps the
                // earlier vertex. For example, 12.34 and 12.31 both round to 12.3, so the first
                // vertex stays.
                Single currentDistance = MathF.Round(point.DistanceTo(nearestSegmentPoint), 1);

                if (currentDistance < min)
                {
                    min = currentDistance;
                    targetPolygonPoint = point;
                    targetSegmentPoint = nearestSegmentPoint;
                }
            }

            polygonPoint = targetPolygonPoint;
            segmentPoint = targetSegmentPoint;
        }

        /// <summary>
        /// Per-edge working data for CalculateFreeMovementArea, filled in by its passes in order.
        /// </summary>
        private class GroupData
        {
            /// <summary>
            /// The enclosing edge shifted by the outline's extreme vertex offset.
            /// </summary>
            public Edge NewEdge;

            /// <summary>
            /// Chain of free-area vertices for this corner. It starts empty and is filled by the
            /// corner pass.
            /// </summary>
            public List<Float2> NewPoints;

            /// <summary>
            /// Lines of reference positions where a moving edge slides across the corner at
            /// OriginEdge.Start.
            /// </summary>
            public List<LineN<Float2>> NewSlidingEdges;

            /// <summary>
            /// The enclosing polygon edge this group was built from.
            /// </summary>
            public Edge OriginEdge;

            /// <summary>
            /// Crossing of this group's shifted edge line with the previous group's. The corner
            /// pass may move it.
            /// </summary>
            public Float2 Point;
        }
    }
}
