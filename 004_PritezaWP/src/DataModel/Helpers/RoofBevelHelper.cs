/*
 * Computes, in millimetres, the 2D outlines of the faces of the roof bevels that belong to a
 * room's walls. It works in the room's floor plane and reprojects into each face's own coordinate
 * space on demand. CalculateCuttedBevels fills six static dictionaries keyed by bevel. The front
 * and back areas start as the room's inner and outer floor polygons and are trimmed by half-plane
 * and wedge cuts at wall ends, by the bevel plane, and against every other bevel; the side areas
 * start as triangles. GetRoofArea and GetRoofSideArea only read those dictionaries, so
 * CalculateCuttedBevels must run first for the same room, while GetRoofFrontArea computes a front
 * area on its own.
 */
namespace Priteza.WP.DataModel.Helpers
{
    using Annotations;
    using Geom2D.Shapes;
    using Geom2D.Shapes.Tools;
    using Newtonsoft.Json.Utilities;
    using Shared.DataModel;
    using Shared.DataModel.Helpers;
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using GalmeRel;
    using static GalmeRel.Intersect;
    using GalmeRel.Shapes2;
    using GalmeRel._2d.Shapes2;

    /// <summary>
    /// All state is static and shared by every caller. The dictionaries hold results only for the
    /// room passed to the latest CalculateCuttedBevels call, because that call replaces them.
    /// </summary>
    public static class RoofBevelHelper
    {
        /// <summary>
        /// Front areas come from the inner floor polygon and back areas from the outer one. Both
        /// are kept in the room's floor coordinates, and GetRoofArea reprojects them into face
        /// space when they are read.
        /// </summary>
        private static Dictionary<RoofBevel, Area> FrontSide = new Dictionary<RoofBevel, Area>();
        private static Dictionary<RoofBevel, Area> BackSide = new Dictionary<RoofBevel, Area>();

        /// <summary>
        /// Left and right side triangles are kept in each side face's own 2D space. GetRoofSideArea
        /// returns them without reprojection.
        /// </summary>
        private static Dictionary<RoofBevel, Area> LeftFrontSide = new Dictionary<RoofBevel, Area>();
        private static Dictionary<RoofBevel, Area> LeftBackSide = new Dictionary<RoofBevel, Area>();

        private static Dictionary<RoofBevel, Area> RightFrontSide = new Dictionary<RoofBevel, Area>();
        private static Dictionary<RoofBevel, Area> RightBackSide = new Dictionary<RoofBevel, Area>();

        /// <summary>
        /// Builds one bevel's front area without reading or writing the static dictionaries. It
        /// starts from the inner floor polygon in floor coordinates, removes the regions beyond the
        /// wall's two ends and the region on one side of the bevel plane's trace, then reprojects
        /// what remains into the bevel's front face space.
        /// </summary>
        public static Area GetRoofFrontArea([NotNull]this RoofBevel roofBevel, [NotNull]Wall wall, [NotNull] Room room)
        {
            var roomSpace = room.GetFloorCoordinateSpace();
            var wallFrontSpace = wall.GetWallFrontFaceCoordinateSpace(room);
            // Midpoint of the wall in floor millimetres. For example, a wall starting at (0,0)
            // with direction (1,0) and length 4000 gives (2000,0). It is used below to choose
            // which side of the bevel line is cut.
            var wallCenterPoint = wall.StartKnot.Location.ToMM() +
                                  wall.GetDirection() *
                                  wall.Length().ToMM() * 0.5f;
            var floorInnerPoints = room.GetInnerFloorPolygon();
            var floorOuterPoints = room.GetOuterFloorPolygon();
            var floorInnerArea = floorInnerPoints.FromPolygonPoints();
            var floorOuterArea = floorOuterPoints.FromPolygonPoints();
            var bevelFrontSpace = roofBevel.GetRoofBevelFrontFaceCoordinateSpace(room, wall);
            var bevelPlane = new Plane(bevelFrontSpace.OriginNative, bevelFrontSpace.Normal);
            var previousWall = wall.PreviousWall();
            var nextWall = wall.NextWall();
            var externalSegment = wall.GetExternalSegmentInNativeUnits();
            // Default cut direction: the wall's front normal projected to the floor. It is used at
            // the start knot when there is no previous wall.
            var vector = roomSpace.Project(wallFrontSpace.Normal);
            if (previousWall != null)
            {
                var prevWallFrontSpace = previousWall.GetWallFrontFaceCoordinateSpace(room);
                // The Z sign of the cross product of consecutive front normals tells which way the
                // corner turns. Only the other case below cuts, with an edge through the start
                // knot running along the reversed previous wall direction.
                if (prevWallFrontSpace.Normal.Cross(wallFrontSpace.Normal).Z > 0)
                {
                    // internal corner, don't cut inner or outer area
                }
                else
                {
                    vector = -previousWall.GetDirection();
                    floorInnerArea.Subtract(GetCuttingArea(wall.StartKnot.Location.ToMM(), vector));
                }
            }
            else
            {
                // With no previous wall, the removed half-plane has its edge through the start
                // knot along the projected front normal.
                floorInnerArea.Subtract(GetCuttingArea(wall.StartKnot.Location.ToMM(), vector));
            }
            // Same default for the end knot, kept in a separate variable so the start-knot choice
            // does not leak into it.
            var directionOnScreen = roomSpace.Project(wallFrontSpace.Normal);
            if (nextWall != null)
            {
                var nextWallFrontSpace = nextWall.GetWallFrontFaceCoordinateSpace(room);
                if (wallFrontSpace.Normal.Cross(nextWallFrontSpace.Normal).Z > 0)
                {
                    // internal corner, don't cut inner or outer area
                }
                else
                {
                    // At an end corner that is not internal, both areas are cut. The outer area is
                    // cut at the end of the external segment, so its edge sits on the wall's outer
                    // side rather than on the knot.
                    directionOnScreen = -nextWall.GetDirection();
                    floorInnerArea.Subtract(GetCuttingArea(wall.EndKnot.Location.ToMM(), directionOnScreen));
                    floorOuterArea.Subtract(GetCuttingArea(externalSegment.End, directionOnScreen));
                }
            }
            else
            {
                floorInnerArea.Subtract(GetCuttingArea(wall.EndKnot.Location.ToMM(), directionOnScreen));
                floorOuterArea.Subtract(GetCuttingArea(externalSegment.End, directionOnScreen));
            }

            var endCeilingSpace = room.GetCeilingCoordinateSpace();
            // The cross product of the bevel normal and the ceiling normal lies in both planes, so
            // it runs along the line where the bevel plane meets a ceiling-parallel plane. It is
            // then normalized and projected to the floor.
            var generatedCuttingVector = bevelFrontSpace.Normal.Cross(endCeilingSpace.Normal);
            generatedCuttingVector = generatedCuttingVector.Normalize();
            var vectorOnScreen = room.GetFloorCoordinateSpace().ProjectNormal(generatedCuttingVector);
            // The ray starts at the wall's start knot raised by WallHeight and points along CwOrt
            // of the wall direction, converted to global space. Its hit on the bevel plane gives a
            // point that the bevel cut line passes through.
            var ray = new Ray<Float3>(roomSpace
                                          .ToGlobalSpace(wall.StartKnot.Location.ToMM()) +
                                      new Float3(0, 0, room.WallHeight.ToMM()), roomSpace
                                                                               .ToGlobalSpaceVector(wall.GetDirection()
                                                                                                        .CwOrt()));
            RayHitResult<Float3> hit;
            ray.RayPlaneIntersection(bevelPlane, out hit);
            var point = roomSpace.Project(hit.HitPoint);
            // The line through the hit point along vectorOnScreen splits the floor. Its sign is
            // flipped according to PointInSameHalfSpace of the offset from that point to the wall
            // center, which fixes the side GetCuttingArea removes.
            var bevelCuttingArea = GetCuttingArea(point, vectorOnScreen.PointInSameHalfSpace(wallCenterPoint - point) ? vectorOnScreen : -vectorOnScreen);
            floorInnerArea.Subtract(bevelCuttingArea);

            // The area stays in floor coordinates up to this point; here it is reprojected into
            // the bevel's front face space.
            return floorInnerArea.ReprojectAreaFromSource(roomSpace, bevelFrontSpace);
        }

        /// <summary>
        /// Rebuilds all six dictionaries for the room in two passes. The first pass cuts each bevel
        /// against its wall ends, any bevels on the adjoining walls and its own plane. The second
        /// pass compares every unordered pair of bevels and divides their overlaps. Each bevel must
        /// appear once in room.RoofBevels, because Dictionary.Add throws on a duplicate key.
        /// </summary>
        public static void CalculateCuttedBevels(Room room)
        {
            // Fresh dictionaries drop results from any earlier room, so readers only ever see
            // bevels of this room.
            FrontSide = new Dictionary<RoofBevel, Area>();
            BackSide = new Dictionary<RoofBevel, Area>();
            RightFrontSide = new Dictionary<RoofBevel, Area>();
            LeftFrontSide = new Dictionary<RoofBevel, Area>();
            RightBackSide = new Dictionary<RoofBevel, Area>();
            LeftBackSide = new Dictionary<RoofBevel, Area>();
            var roomSpace = room.GetFloorCoordinateSpace();
            foreach (var bevel in room.RoofBevels)
            {
                // The wall that owns the bevel; every cut in this iteration is measured against
                // it.
                var wall = bevel.GetParentOfType<Wall>(room);
                var wallFrontSpace = wall.GetWallFrontFaceCoordinateSpace(room);
                var wallCenterPoint = wall.StartKnot.Location.ToMM() +
                                      wall.GetDirection() *
                                      wall.Length().ToMM() * 0.5f;
                var floorInnerPoints = room.GetInnerFloorPolygon();
                var floorOuterPoints = room.GetOuterFloorPolygon();
                var floorInnerArea = floorInnerPoints.FromPolygonPoints();
                var floorOuterArea = floorOuterPoints.FromPolygonPoints();
                // Each side face starts as a right triangle in its own 2D space, with the right
                // angle at the origin, one leg of length Depth along x and one of length
                // DistanceFromWallTop along y. For example, Depth 300 and DistanceFromWallTop 500
                // give (0,0), (300,0), (0,500); right front and left back use -Depth, which
                // mirrors them.
                var sideDepth = bevel.Depth.ToMM();
                Area leftFrontSideArea = new Float2[] { new Float2(0, 0), new Float2(sideDepth, 0), new Float2(0, bevel.DistanceFromWallTop.ToMM()) }.FromPolygonPoints();
                Area rightFrontSideArea = new Float2[] { new Float2(-sideDepth, 0), new Float2(0, 0), new Float2(0, bevel.DistanceFromWallTop.ToMM()) }.FromPolygonPoints();
                Area leftBackSideArea = new Float2[] { new Float2(-sideDepth, 0), new Float2(0, 0), new Float2(0, bevel.DistanceFromWallTop.ToMM()) }.FromPolygonPoints();
                Area rightBackSideArea = new Float2[] { new Float2(0, 0), new Float2(sideDepth, 0), new Float2(0,
                                                                                                               bevel.
                                                                                                                   DistanceFromWallTop.
                                                                                                                   ToMM()) }.FromPolygonPoints();

                var bevelFrontSpace = bevel.GetRoofBevelFrontFaceCoordinateSpace(room, wall);
                var bevelPlane = new Plane(bevelFrontSpace.OriginNative, bevelFrontSpace.Normal);
                var externalSegment = wall.GetExternalSegmentInNativeUnits();
                var vector = roomSpace.Project(wallFrontSpace.Normal);
                // A WallKnot2 start knot joins this wall to another wall. Any other knot type is
                // handled in the else branch as a free end.
                if (wall.StartKnot is WallKnot2 startKnot)
                {
                    var touchedWall = startKnot.GetAnotherWall(wall);
                    // Only the first bevel bound to the touching wall is considered.
                    var touchedBevel = touchedWall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();
                    if (touchedBevel != null)
                    {
                        var touchedBevelFrontSpace = touchedBevel.GetRoofBevelFrontFaceCoordinateSpace(room, touchedWall);
                        // With a bevel on both walls, a negative Z of touched × this front normals
                        // means the two bevel planes meet along a line. Both floor areas are then
                        // trimmed by a wedge along that line; otherwise the left side triangles
                        // are emptied.
                        if (touchedBevelFrontSpace.Normal.Cross(bevelFrontSpace.Normal).Z < 0)
                        {
                            // The direction of the meeting line is flipped to non-negative Z
                            // before projection, so its floor direction does not depend on which
                            // way the cross product happened to point.
                            var newLineDirection = touchedBevelFrontSpace.Normal.Cross(bevelFrontSpace.Normal);
                            var newLineDirection2d =
                                roomSpace.ProjectNormal(newLineDirection.Z < 0 ? -newLineDirection : newLineDirection);
                            // The two front faces' x axes, projected to the floor, cross at
                            // cornerPoint. The meeting line is drawn from there.
                            var line1 = new LineN<Float2>(roomSpace.Project(bevelFrontSpace.OriginNative),
                                                  roomSpace.ProjectNormal(bevelFrontSpace.DirectionX));
                            var line2 = new LineN<Float2>(roomSpace.Project(touchedBevelFrontSpace.OriginNative),
                                                  roomSpace.ProjectNormal(touchedBevelFrontSpace.DirectionX));
                            var cornerPoint = line1.GetIntersection(line2);
                            var wallDirection = -touchedWall.GetDirection();
                            newLineDirection2d = newLineDirection2d.Normalize();
                            var line = new LineN<Float2>(cornerPoint, newLineDirection2d);
                            var touchedLine = new LineN<Float2>(touchedWall.StartKnot.Location.ToMM(), touchedWall.GetDirection());
                            // The meeting line reaches the touched wall's inner line here. The
                            // wedge at that point, between the reversed touched wall direction and
                            // the meeting line and extruded along their normalized sum, is removed
                            // from the inner area.
                            var intersection = line.GetIntersection(touchedLine);
                            floorInnerArea.Subtract(GetCuttingArea(intersection, wallDirection,
                                                                   newLineDirection2d, (wallDirection + newLineDirection2d).Normalize()));
                            // The same wedge is built against the line through the touched wall's
                            // external segment start, and is removed from the outer area.
                            touchedLine = new LineN<Float2>(touchedWall.GetExternalSegmentInNativeUnits().Start,
                                                    touchedWall.GetDirection());
                            intersection = line.GetIntersection(touchedLine);
                            floorOuterArea.Subtract(GetCuttingArea(intersection, wallDirection, newLineDirection2d, (wallDirection + newLineDirection2d).Normalize()));
                        }
                        else
                        {
                            // No meeting line is built, so this start contributes no left side
                            // triangles.
                            leftBackSideArea = Area.Empty;
                            leftFrontSideArea = Area.Empty;
                        }
                        // Removes the part of the left triangles that lies below y equal to the
                        // touched bevel's DistanceFromWallTop, because the strip's edge runs along
                        // x at that height and extends toward -y. For example, a triangle reaching
                        // y 500 that is cut at 200 keeps only its part from y 200 to 500.
                        leftBackSideArea.Subtract(GetCuttingArea(new Float2(0,
                                                             touchedBevel.DistanceFromWallTop
                                                                  .ToMM()),
                                                             Float2.UnitX, -Float2.UnitY));
                        leftFrontSideArea.Subtract(GetCuttingArea(new Float2(0,
                                                             touchedBevel.DistanceFromWallTop
                                                                  .ToMM()),
                                                             Float2.UnitX, -Float2.UnitY));
                    }
                    else
                    {
                        // No bevel on the touching wall, so the turn of the two front normals
                        // decides between emptying the side triangles and cutting the floor areas.
                        var touchedWallFrontSpace = touchedWall.GetWallFrontFaceCoordinateSpace(room);
                        if (touchedWallFrontSpace.Normal.Cross(wallFrontSpace.Normal).Z > 0)
                        {
                            leftFrontSideArea = Area.Empty;
                            leftBackSideArea = Area.Empty;
                        }
                        else
                        {
                            // The removed strip has its edge through the knot along the touched
                            // wall and extends in -wall direction, away from the wall's span. The
                            // outer area uses the external segment start.
                            vector = touchedWall.GetDirection();
                            var wallDirection = -wall.GetDirection();
                            floorInnerArea.Subtract(GetCuttingArea(wall.StartKnot.Location.ToMM(), vector, wallDirection));
                            floorOuterArea.Subtract(GetCuttingArea(externalSegment.Start, vector, wallDirection));
                        }
                    }
                }
                else
                {
                    // Free start knot: the edge of the removed half-plane passes through the knot
                    // along the projected front normal, and through the external segment start for
                    // the outer area.
                    floorInnerArea.Subtract(GetCuttingArea(wall.StartKnot.Location.ToMM(), vector));
                    floorOuterArea.Subtract(GetCuttingArea(externalSegment.Start, vector));
                }

                // Reset, because the start-knot branch may have replaced vector with the touched
                // wall direction.
                vector = roomSpace.Project(wallFrontSpace.Normal);
                if (wall.EndKnot is WallKnot2 endKnot)
                {
                    var touchedWall = endKnot.GetAnotherWall(wall);
                    var touchedBevel = touchedWall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();
                    if (touchedBevel != null)
                    {
                        var touchedBevelFrontSpace = touchedBevel.GetRoofBevelFrontFaceCoordinateSpace(room, touchedWall);
                        // Mirrors the start-knot case with the same touched × this operand order,
                        // but here a positive Z builds the wedge. The wedge runs along the touched
                        // wall's own direction instead of its reverse.
                        if (touchedBevelFrontSpace.Normal.Cross(bevelFrontSpace.Normal).Z > 0)
                        {
                            var newLineDirection = touchedBevelFrontSpace.Normal.Cross(bevelFrontSpace.Normal);
                            var newLineDirection2d =
                                roomSpace.ProjectNormal(newLineDirection.Z < 0 ? -newLineDirection : newLineDirection);
                            var line1 = new LineN<Float2>(roomSpace.Project(bevelFrontSpace.OriginNative),
                                                  roomSpace.ProjectNormal(bevelFrontSpace.DirectionX));
                            var line2 = new LineN<Float2>(roomSpace.Project(touchedBevelFrontSpace.OriginNative),
                                                  roomSpace.ProjectNormal(touchedBevelFrontSpace.DirectionX));
                            var cornerPoint = line1.GetIntersection(line2);
                            var wallDirection = touchedWall.GetDirection();
                            newLineDirection2d = newLineDirection2d.Normalize();
                            var line = new LineN<Float2>(cornerPoint, newLineDirection2d);
                            var nextLine = new LineN<Float2>(touchedWall.StartKnot.Location.ToMM(), touchedWall.GetDirection());
                            var intersection = line.GetIntersection(nextLine);
                            floorInnerArea.Subtract(GetCuttingArea(intersection, wallDirection,
                                                                   newLineDirection2d, (wallDirection + newLineDirection2d).Normalize()));
                            nextLine = new LineN<Float2>(touchedWall.GetExternalSegmentInNativeUnits().Start,
                                                    touchedWall.GetDirection());
                            intersection = line.GetIntersection(nextLine);
                            floorOuterArea.Subtract(GetCuttingArea(intersection, wallDirection, newLineDirection2d, (wallDirection + newLineDirection2d).Normalize()));

                        }
                        else
                        {
                            // No meeting line, so this end contributes no right side triangles.
                            rightFrontSideArea = Area.Empty;
                            rightBackSideArea = Area.Empty;
                        }

                        // Same height trim as on the left, using the DistanceFromWallTop of the
                        // bevel on the wall at the end knot.
                        rightBackSideArea.Subtract(GetCuttingArea(new Float2(0,
                                                             touchedBevel.DistanceFromWallTop
                                                                  .ToMM()),
                                                             Float2.UnitX, -Float2.UnitY));
                        rightFrontSideArea.Subtract(GetCuttingArea(new Float2(0,
                                                             touchedBevel.DistanceFromWallTop
                                                                  .ToMM()),
                                                             Float2.UnitX, -Float2.UnitY));
                    }
                    else
                    {
                        var touchedWallFrontSpace = touchedWall.GetWallFrontFaceCoordinateSpace(room);
                        // Operand order here is this × touched, the reverse of the start-knot
                        // test.
                        if (wallFrontSpace.Normal.Cross(touchedWallFrontSpace.Normal).Z > 0)
                        {
                            rightFrontSideArea = Area.Empty;
                            rightBackSideArea = Area.Empty;
                        }
                        else
                        {
                            // The removed strip has its edge through the end knot along the
                            // touched wall and extends along this wall's direction, past the
                            // wall's end.
                            vector = touchedWall.GetDirection();
                            var wallDirection = wall.GetDirection();
                            floorInnerArea.Subtract(GetCuttingArea(wall.EndKnot.Location.ToMM(), vector, wallDirection));
                            floorOuterArea.Subtract(GetCuttingArea(externalSegment.End, vector, wallDirection));
                        }
                    }
                }
                else
                {
                    // Free end knot: half-plane cuts at the end knot and at the external segment
                    // end, along the projected front normal.
                    floorInnerArea.Subtract(GetCuttingArea(wall.EndKnot.Location.ToMM(), vector));
                    floorOuterArea.Subtract(GetCuttingArea(externalSegment.End, vector));
                }

                // Subtract and Intersect are called for their effect on the area itself, while
                // CleanShape returns a result that has to be assigned back.
                floorInnerArea = floorInnerArea.CleanShape();
                floorOuterArea = floorOuterArea.CleanShape();
                leftBackSideArea = leftBackSideArea.CleanShape();
                leftFrontSideArea = leftFrontSideArea.CleanShape();

                var endCeilingSpace = room.GetCeilingCoordinateSpace();
                // As in GetRoofFrontArea, the floor is cut along the bevel plane's trace through
                // the ray hit. Here both the inner and the outer areas lose that region.
                var generatedCuttingVector = bevelFrontSpace.Normal.Cross(endCeilingSpace.Normal);
                generatedCuttingVector = generatedCuttingVector.Normalize();
                var vectorOnScreen = room.GetFloorCoordinateSpace().ProjectNormal(generatedCuttingVector);
                var ray = new Ray<Float3>(roomSpace
                                              .ToGlobalSpace(wall.StartKnot.Location.ToMM()) +
                                          new Float3(0, 0, room.WallHeight.ToMM()), roomSpace
                                                                                   .ToGlobalSpaceVector(wall.GetDirection()
                                                                                                            .CwOrt()));
                RayHitResult<Float3> hit;
                ray.RayPlaneIntersection(bevelPlane, out hit);
                var point = roomSpace.Project(hit.HitPoint);
                var bevelCuttingArea = GetCuttingArea(point, vectorOnScreen.PointInSameHalfSpace(wallCenterPoint - point) ? vectorOnScreen : -vectorOnScreen);
                floorInnerArea.Subtract(bevelCuttingArea);
                floorOuterArea.Subtract(bevelCuttingArea);
                // The half-plane on the CcwOrt side of the wall line is also removed, using the
                // line through the start knot for the inner area and through the external segment
                // start for the outer area.
                floorInnerArea.Subtract(GetCuttingArea(wall.StartKnot.Location.ToMM(), wall.GetDirection()));
                floorOuterArea.Subtract(GetCuttingArea(externalSegment.Start, wall.GetDirection()));
                // Each bevel gets exactly one entry per dictionary. The second pass indexes these
                // entries and reassigns them.
                FrontSide.Add(bevel, floorInnerArea);
                BackSide.Add(bevel, floorOuterArea);
                LeftFrontSide.Add(bevel, leftFrontSideArea);
                RightFrontSide.Add(bevel, rightFrontSideArea);
                LeftBackSide.Add(bevel, leftBackSideArea);
                RightBackSide.Add(bevel, rightBackSideArea);
            }

            // Visits unordered pairs, since j starts at i + 1, so each pair is handled once and
            // both members are edited together. Later pairs see areas already trimmed by earlier
            // ones, so the list order affects the result.
            for (int i = 0; i < room.RoofBevels.Count; i++)
            {
                var firstBevel = room.RoofBevels[i];
                var firstWall = firstBevel.GetParentOfType<Wall>(room);
                var firstBevelFrontSpace = firstBevel.GetRoofBevelFrontFaceCoordinateSpace(room, firstWall);
                var firstBevelBackSpace = firstBevel.GetRoofBevelBackFaceCoordinateSpace(room, firstWall);
                // Side face spaces are needed only when the two front planes are parallel, to trim
                // side triangles.
                var firstBevelLeftSpace = firstBevel.GetRoofBevelLeftFrontFaceCoordinateSpace2D(room, firstWall);
                var firstBevelRightSpace = firstBevel.GetRoofBevelRightFrontFaceCoordinateSpace2D(room, firstWall);
                var firstBevelLeftBackSpace = firstBevel.GetRoofBevelLeftBackFaceCoordinateSpace2D(room, firstWall);
                var firstBevelRightBackSpace = firstBevel.GetRoofBevelRightBackFaceCoordinateSpace2D(room, firstWall);
                var firstBevelPlane = new Plane(firstBevelFrontSpace.OriginNative, firstBevelFrontSpace.Normal);
                for (int j = i + 1; j < room.RoofBevels.Count; j++)
                {
                    var secondBevel = room.RoofBevels[j];
                    // Skips a pair when the same instance is listed at two indices.
                    if (ReferenceEquals(firstBevel, secondBevel))
                    {
                        continue;
                    }
                    var secondWall = secondBevel.GetParentOfType<Wall>(room);
                    var secondBevelFrontSpace = secondBevel.GetRoofBevelFrontFaceCoordinateSpace(room, secondWall);
                    var secondBevelBackSpace = secondBevel.GetRoofBevelBackFaceCoordinateSpace(room, secondWall);
                    var secondBevelLeftSpace = secondBevel.GetRoofBevelLeftFrontFaceCoordinateSpace2D(room, secondWall);
                    var secondBevelRightSpace = secondBevel.GetRoofBevelRightFrontFaceCoordinateSpace2D(room, secondWall);
                    var secondBevelLeftBackSpace = secondBevel.GetRoofBevelLeftBackFaceCoordinateSpace2D(room, secondWall);
                    var secondBevelRightBackSpace = secondBevel.GetRoofBevelRightBackFaceCoordinateSpace2D(room, secondWall);
                    var secondBevelPlane = new Plane(secondBevelFrontSpace.OriginNative, secondBevelFrontSpace.Normal);
                    var normal = firstBevelFrontSpace.Normal;
                    // Coplanar front faces: normals equal within 0.1 and plane offsets D within
                    // 0.1. These are split at a line across the walls instead of along a meeting
                    // line.
                    if (normal.EpsilonEquals(secondBevelFrontSpace.Normal, 0.1f) &&
                        MathF.Abs(firstBevelPlane.D - secondBevelPlane.D) < 0.1f)
                    {
                        // firstLength is the gap from the end of the first wall to the start of
                        // the second, and secondLength the span the other way round. For example,
                        // a first wall from (0,0) to (1000,0) and a second from (1500,0) to
                        // (3000,0) give 500 and 3000. The split point is the middle of the shorter
                        // one, (1250,0).
                        var firstLength = secondWall.StartKnot.Location.ToMM()
                                                   .DistanceTo(firstWall.EndKnot.Location.ToMM());
                        var secondLength = firstWall.StartKnot.Location.ToMM()
                                                    .DistanceTo(secondWall.EndKnot.Location.ToMM());
                        var point = firstWall.EndKnot.Location.ToMM() +
                                            firstWall.GetDirection() * firstLength / 2;
                        if (firstLength > secondLength)
                        {
                            point = secondWall.EndKnot.Location.ToMM() +
                                    secondWall.GetDirection() * secondLength / 2;
                        }

                        // The split line runs through point along CwOrt of the first wall
                        // direction. cuttingArea1 and cuttingArea2 lie on opposite sides of it.
                        var vector = firstWall.GetDirection().CwOrt();
                        var cuttingArea1 = GetCuttingArea(point, -vector);
                        var cuttingArea2 = GetCuttingArea(point, vector);
                        // Each copy keeps its own bevel's part on one side of the split, and that
                        // part is removed from the other bevel. Inside their overlap, each side of
                        // the line therefore goes to exactly one bevel; the back areas get the
                        // same treatment.
                        var area1Copy = FrontSide[firstBevel].Clone();
                        var area2Copy = FrontSide[secondBevel].Clone();
                        area1Copy.Subtract(cuttingArea1);
                        area2Copy.Subtract(cuttingArea2);
                        FrontSide[firstBevel].Subtract(area2Copy);
                        FrontSide[secondBevel].Subtract(area1Copy);
                        FrontSide[firstBevel] = FrontSide[firstBevel].CleanShape();
                        FrontSide[secondBevel] = FrontSide[secondBevel].CleanShape();
                        area1Copy = BackSide[firstBevel].Clone();
                        area2Copy = BackSide[secondBevel].Clone();
                        area1Copy.Subtract(cuttingArea1);
                        area2Copy.Subtract(cuttingArea2);
                        BackSide[firstBevel].Subtract(area2Copy);
                        BackSide[secondBevel].Subtract(area1Copy);
                        BackSide[firstBevel] = BackSide[firstBevel].CleanShape();
                        BackSide[secondBevel] = BackSide[secondBevel].CleanShape();
                        // Coplanar pair finished; the rest of the loop body handles non-coplanar
                        // pairs.
                        continue;
                    }

                    var nextNormal = secondBevelFrontSpace.Normal;
                    // Direction of the line where the two front planes meet.
                    var newLineDirection = firstBevelFrontSpace.Normal.Cross(nextNormal).Normalize();
                    var newLineDirection2d = roomSpace.ProjectNormal(newLineDirection);
                    var firstBevelLeftPlane = new Plane(firstBevelLeftSpace.OriginNative, firstBevelLeftSpace.Normal);
                    var firstBevelRightPlane = new Plane(firstBevelRightSpace.OriginNative, firstBevelRightSpace.Normal);
                    var secondBevelLeftPlane = new Plane(secondBevelLeftSpace.OriginNative, secondBevelLeftSpace.Normal);
                    var secondBevelRightPlane = new Plane(secondBevelRightSpace.OriginNative, secondBevelRightSpace.Normal);
                    // Taken when newLineDirection equals zero. A non-zero cross product cannot
                    // normalize to zero, so this requires the front normals to be parallel.
                    if (newLineDirection == Float3.Zero)
                    {
                        // Offsets within 0.1 mean the planes coincide, so the pair is split across
                        // the walls exactly as in the coplanar case above.
                        var isBevelsOnOneLine = MathF.Abs(firstBevelPlane.D - secondBevelPlane.D) < 0.1f;
                        if (isBevelsOnOneLine)
                        {
                            var firstLength = secondWall.StartKnot.Location.ToMM()
                                                       .DistanceTo(firstWall.EndKnot.Location.ToMM());
                            var secondLength = firstWall.StartKnot.Location.ToMM()
                                                        .DistanceTo(secondWall.EndKnot.Location.ToMM());
                            var point = firstWall.EndKnot.Location.ToMM() +
                                        firstWall.GetDirection() * firstLength / 2;
                            if (firstLength > secondLength)
                            {
                                point = secondWall.EndKnot.Location.ToMM() +
                                        secondWall.GetDirection() * secondLength / 2;
                            }

                            var vector = firstWall.GetDirection().CwOrt();
                            var cuttingArea1 = GetCuttingArea(point, -vector);
                            var cuttingArea2 = GetCuttingArea(point, vector);
                            var area1Copy = FrontSide[firstBevel].Clone();
                            var area2Copy = FrontSide[secondBevel].Clone();
                            area1Copy.Subtract(cuttingArea1);
                            area2Copy.Subtract(cuttingArea2);
                            FrontSide[firstBevel].Subtract(area2Copy);
                            FrontSide[secondBevel].Subtract(area1Copy);
                            FrontSide[firstBevel] = FrontSide[firstBevel].CleanShape();
                            FrontSide[secondBevel] = FrontSide[secondBevel].CleanShape();
                            area1Copy = BackSide[firstBevel].Clone();
                            area2Copy = BackSide[secondBevel].Clone();
                            area1Copy.Subtract(cuttingArea1);
                            area2Copy.Subtract(cuttingArea2);
                            BackSide[firstBevel].Subtract(area2Copy);
                            BackSide[secondBevel].Subtract(area1Copy);
                            BackSide[firstBevel] = BackSide[firstBevel].CleanShape();
                            BackSide[secondBevel] = BackSide[secondBevel].CleanShape();
                        }
                        else if (MathF.Abs(firstBevelPlane.D) > MathF.Abs(secondBevelPlane.D))
                        {
                            FrontSide[firstBevel].Subtract(FrontSide[secondBevel]);
                            BackSide[firstBevel].Subtract(BackSide[secondBevel]);
                            FrontSide[firstBevel] = FrontSide[firstBevel].CleanShape();
                            BackSide[firstBevel] = BackSide[firstBevel].CleanShape();
                        }
                        else
                        {
                            FrontSide[secondBevel].Subtract(FrontSide[firstBevel]);
                            BackSide[secondBevel].Subtract(BackSide[firstBevel]);
                            FrontSide[secondBevel] = FrontSide[secondBevel].CleanShape();
                            BackSide[secondBevel] = BackSide[secondBevel].CleanShape();
                        }

                        // When the first bevel's right side plane and the second's left side plane
                        // are not parallel yet have |D| within 0.1, one side triangle is cut by
                        // the other bevel's faces. The second bevel's left side is cut when the
                        // first has larger |D|; otherwise the first bevel's right side is cut.
                        var dotResult = firstBevelRightPlane.Normal.Cross(secondBevelLeftPlane.Normal);
                        if (dotResult != Float3.Zero)
                        {
                            var diff2 = MathF.Abs(MathF.Abs(firstBevelRightPlane.D) - MathF.Abs(secondBevelLeftPlane.D));
                            if (diff2 < 0.1f)
                            {
                                if (MathF.Abs(firstBevelPlane.D) > MathF.Abs(secondBevelPlane.D))
                                {
                                    // The cut edge passes through the other bevel's front origin
                                    // along its DirectionY and extends along its reversed normal,
                                    // all projected into this side face's 2D space. The back-face
                                    // cut extends along the back normal instead.
                                    LeftFrontSide[secondBevel].Subtract(GetCuttingArea(secondBevelLeftSpace
                                                                                           .Project(firstBevelFrontSpace.OriginNative),
                                                                                       secondBevelLeftSpace
                                                                                           .ProjectNormal(firstBevelFrontSpace.DirectionY),
                                                                                       secondBevelLeftSpace.ProjectNormal(-firstBevelFrontSpace.Normal)));
                                    LeftBackSide[secondBevel].Subtract(GetCuttingArea(secondBevelLeftBackSpace
                                                                                          .Project(firstBevelBackSpace.OriginNative),
                                                                                      secondBevelLeftBackSpace
                                                                                          .ProjectNormal(firstBevelBackSpace.DirectionY),
                                                                                      secondBevelLeftBackSpace.ProjectNormal(firstBevelBackSpace.Normal)));
                                    LeftFrontSide[secondBevel] = LeftFrontSide[secondBevel].CleanShape();
                                    LeftBackSide[secondBevel] = LeftBackSide[secondBevel].CleanShape();
                                }
                                else
                                {
                                    RightFrontSide[firstBevel].Subtract(GetCuttingArea(firstBevelRightSpace
                                                                                           .Project(secondBevelFrontSpace.OriginNative),
                                                                                       firstBevelRightSpace
                                                                                           .ProjectNormal(secondBevelFrontSpace.DirectionY),
                                                                                       firstBevelRightSpace
                                                                                           .ProjectNormal(-secondBevelFrontSpace.Normal)));
                                    RightBackSide[firstBevel].Subtract(GetCuttingArea(firstBevelRightBackSpace
                                                                                          .Project(secondBevelBackSpace.OriginNative),
                                                                                      firstBevelRightBackSpace
                                                                                          .ProjectNormal(secondBevelBackSpace.DirectionY),
                                                                                      firstBevelRightBackSpace.ProjectNormal(secondBevelBackSpace.Normal)));
                                    RightFrontSide[firstBevel] = RightFrontSide[firstBevel].CleanShape();
                                    RightBackSide[firstBevel] = RightBackSide[firstBevel].CleanShape();
                                }
                            }
                        }
                        // Same test with the roles swapped: the second bevel's right side plane
                        // against the first bevel's left side plane.
                        dotResult = secondBevelRightPlane.Normal.Cross(firstBevelLeftPlane.Normal);
                        if (dotResult != Float3.Zero)
                        {
                            var diff2 = MathF.Abs(MathF.Abs(secondBevelRightPlane.D) - MathF.Abs(firstBevelLeftPlane.D));
                            if (diff2 < 0.1f)
                            {
                                // The test is strict, so equal |D| values fall to the else branch
                                // and cut the second bevel's right side.
                                if (MathF.Abs(firstBevelPlane.D) < MathF.Abs(secondBevelPlane.D))
                                {
                                    LeftFrontSide[firstBevel].Subtract(GetCuttingArea(firstBevelLeftSpace
                                                                                          .Project(secondBevelFrontSpace.OriginNative),
                                                                                      firstBevelLeftSpace
                                                                                          .ProjectNormal(secondBevelFrontSpace.DirectionY),
                                                                                      firstBevelLeftSpace
                                                                                          .ProjectNormal(-secondBevelFrontSpace.Normal)));
                                    LeftBackSide[firstBevel].Subtract(GetCuttingArea(firstBevelLeftBackSpace
                                                                                         .Project(secondBevelBackSpace.OriginNative),
                                                                                     firstBevelLeftBackSpace
                                                                                         .ProjectNormal(secondBevelBackSpace.DirectionY),
                                                                                     firstBevelLeftBackSpace.ProjectNormal(secondBevelBackSpace.Normal)));
                                    LeftBackSide[firstBevel] = LeftBackSide[firstBevel].CleanShape();
                                    LeftFrontSide[firstBevel] = LeftFrontSide[firstBevel].CleanShape();
                                }
                                else
                                {
                                    RightFrontSide[secondBevel].Subtract(GetCuttingArea(secondBevelRightSpace
                                                                                            .Project(firstBevelFrontSpace.OriginNative),
                                                                                        secondBevelRightSpace
                                                                                            .ProjectNormal(firstBevelFrontSpace.DirectionY),
                                                                                        secondBevelRightSpace
                                                                                            .ProjectNormal(-firstBevelFrontSpace.Normal)));
                                    RightBackSide[secondBevel].Subtract(GetCuttingArea(secondBevelRightBackSpace
                                                                                           .Project(firstBevelBackSpace.OriginNative),
                                                                                       secondBevelRightBackSpace
                                                                                           .ProjectNormal(firstBevelBackSpace.DirectionY),
                                                                                       secondBevelRightBackSpace.ProjectNormal(firstBevelBackSpace.Normal)));
                                    RightFrontSide[secondBevel] = RightFrontSide[secondBevel].CleanShape();
                                    RightBackSide[secondBevel] = RightBackSide[secondBevel].CleanShape();
                                }
                            }
                        }
                    }
                    else
                    {
                        // The ray starts at the second wall's start knot at the bevel's mounting
                        // height and follows -DirectionY of the second front face. Its hit on the
                        // first bevel plane, projected to the floor, is the point the split line
                        // passes through.
                        var ray = new Ray<Float3>(roomSpace
                                                  .ToGlobalSpace(secondWall.StartKnot.Location.ToMM()) +
                                              new Float3(0, 0, secondBevel.GetMountingHeight(room.WallHeight).ToMM()),
                                                  -secondBevelFrontSpace.DirectionY);
                        RayHitResult<Float3> hit;
                        if (ray.RayPlaneIntersection(firstBevelPlane, out hit))
                        {
                            var point = roomSpace
                                .Project(hit.HitPoint);
                            // c1 and c2 are the two half-planes on either side of the projected
                            // meeting line through point, one extruded along CcwOrt and the other
                            // along CwOrt.
                            var c1 = GetCuttingArea(point, newLineDirection2d, newLineDirection2d.CcwOrt());
                            var c2 = GetCuttingArea(point, newLineDirection2d, newLineDirection2d.CwOrt());
                            if (newLineDirection2d == Float2.Zero)
                            {
                                var firstSpaceDirection = roomSpace.ProjectNormal(newLineDirection);
                                c1 = GetCuttingArea(point, firstSpaceDirection);
                                c2 = GetCuttingArea(point, -firstSpaceDirection);
                            }
                            // Inside c2 the first bevel keeps the overlap, and inside c1 the
                            // second one does, because each bevel loses the other's part on the
                            // other's side. The back areas are divided the same way.
                            var fa1 = FrontSide[firstBevel].Clone();
                            fa1.Intersect(c2);
                            var fa2 = FrontSide[secondBevel].Clone();
                            fa2.Intersect(c1);
                            FrontSide[firstBevel].Subtract(fa2);
                            FrontSide[secondBevel].Subtract(fa1);
                            FrontSide[firstBevel] = FrontSide[firstBevel].CleanShape();
                            FrontSide[secondBevel] = FrontSide[secondBevel].CleanShape();
                            var ba1 = BackSide[firstBevel].Clone();
                            ba1.Intersect(c2);
                            var ba2 = BackSide[secondBevel].Clone();
                            ba2.Intersect(c1);
                            BackSide[firstBevel].Subtract(ba2);
                            BackSide[secondBevel].Subtract(ba1);
                            BackSide[firstBevel] = BackSide[firstBevel].CleanShape();
                            BackSide[secondBevel] = BackSide[secondBevel].CleanShape();
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Reads the cached area, so CalculateCuttedBevels must already have run for this room. An
        /// unknown bevel makes the dictionary indexer throw KeyNotFoundException; wall and front
        /// choose the face space used for the reprojection.
        /// </summary>
        public static Area GetRoofArea(RoofBevel roofBevel, Room room, Wall wall,
                                       bool front)
        {
            var space = front ? roofBevel.GetRoofBevelFrontFaceCoordinateSpace(room, wall) :
                            roofBevel.GetRoofBevelBackFaceCoordinateSpace(room, wall);
            var area = (front ? FrontSide[roofBevel] : BackSide[roofBevel])
                .ReprojectAreaFromSource(room.GetFloorCoordinateSpace(), space);
            return area;
        }

        /// <summary>
        /// Builds a 2,000,000-wide rectangle whose long edge lies on the line through point along
        /// vector and which extends 1,000,000 toward vector.CcwOrt(). Subtracting it removes that
        /// side of the line within the rectangle's reach. For example, point (100,50) and vector
        /// (0,1) give edge corners (100,-999950) and (100,1000050).
        /// </summary>
        private static Area GetCuttingArea(Float2 point, Float2 vector)
        {
            var a = point - vector * 1000000;
            var b = point + vector * 1000000;
            var c = point + vector * 1000000 + vector.CcwOrt() * 1000000;
            var d = point - vector * 1000000 + vector.CcwOrt() * 1000000;
            return new Float2[]
            {
                a, b, c, d
            }.FromPolygonPoints();
        }

        /// <summary>
        /// Same rectangle, but extruded along extrudeVector, so the removed side need not be
        /// perpendicular to the edge.
        /// </summary>
        private static Area GetCuttingArea(Float2 point, Float2 vector, Float2 extrudeVector)
        {
            var a = point - vector * 1000000;
            var b = point + vector * 1000000;
            var c = point + vector * 1000000 + extrudeVector * 1000000;
            var d = point - vector * 1000000 + extrudeVector * 1000000;
            return new Float2[]
            {
                a, b, c, d
            }.FromPolygonPoints();
        }

        /// <summary>
        /// A five-point wedge with its apex at point and arms 1,000,000 long along vector and
        /// vector2, closed through the extrusion. For example, vector (1,0), vector2 (0,1) and
        /// extrudeVector (0.707,0.707) give (0,0), (1e6,0), (1707107,707107), (707107,1707107),
        /// (0,1e6).
        /// </summary>
        private static Area GetCuttingArea(Float2 point, Float2 vector, Float2 vector2, Float2 extrudeVector)
        {
            var a = point;
            var b = point + vector * 1000000;
            var c = point + vector * 1000000 + extrudeVector * 1000000;
            var d = point + vector2 * 1000000 + extrudeVector * 1000000;
            var e = point + vector2 * 1000000;
            return new Float2[]
            {
                a, b, c, d, e
            }.FromPolygonPoints();
        }

        /// <summary>
        /// Returns the cached side triangle in side face space, unchanged. It has the same
        /// precondition and the same KeyNotFoundException as GetRoofArea.
        /// </summary>
        public static Area GetRoofSideArea(RoofBevel roofBevel, Room room, bool right, bool front)
        {
            if (front)
            {
                return right ? RightFrontSide[roofBevel] : LeftFrontSide[roofBevel];
            }
            else
            {
                return right ? RightBackSide[roofBevel] : LeftBackSide[roofBevel];
            }
        }

        /// <summary>
        /// The closed form treats each plane as Normal·x + D = 0 and gives x = -(D1(n2×n3) +
        /// D2(n3×n1) + D3(n1×n2)) / det. For example, planes x=1, y=2, z=3, with unit-axis normals
        /// and D of -1, -2 and -3, give det 1 and the point (1,2,3).
        /// </summary>
        public static Float3 GetThreePlanesIntersectionPoint(Plane plane1, Plane plane2, Plane plane3)
        {
            // Norrmal is in form
            // A * x + B * y + D * z = -d

            // Normals of plane as lines
            // A * x + B * y + D * z + d = 0

            // transform into matrix
            //
            // line0 [A, B, C | -d ]
            // line1 [A, B, C | -d ]
            // line2 [A, B, C | -d ]
            //
            // vector
            // X [x, y, z]
            //
            // vector x matrix

            var fulldet = Determinant3x3(plane1.Normal, plane2.Normal, plane3.Normal);

            // A near-zero determinant means the normals are linearly dependent, as with two
            // parallel planes, so there is no single intersection point and Float3.Zero is
            // returned.
            if (Math.Abs(fulldet) < 0.00001f) return Float3.Zero;

            var result = (plane2.Normal.Cross(plane3.Normal) * -plane1.D +
                     plane3.Normal.Cross(plane1.Normal) * -plane2.D +
                     plane1.Normal.Cross(plane2.Normal) * -plane3.D) / fulldet;
            return result;
        }

        /// <summary>
        /// Scalar triple product line0 · (line1 × line2), expanded along line0. It is 1 for the
        /// three unit axes and 0 whenever the three vectors are coplanar.
        /// </summary>
        public static float Determinant3x3(Float3 line0, Float3 line1, Float3 line2)
        {
            return
                line0.X * (line1.Y * line2.Z - line1.Z * line2.Y)
                - line0.Y * (line1.X * line2.Z - line1.Z * line2.X)
                + line0.Z * (line1.X * line2.Y - line1.Y * line2.X);
        }
    }
}
