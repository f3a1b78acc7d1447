/*
 * Computes, for each wall of a room, the outline areas of its front, back, top and bottom faces,
 * trims them at the wall ends and by the room's roof bevels, and caches them in static
 * dictionaries keyed by wall. CalculateCuttedWalls rebuilds all four dictionaries from scratch, so
 * it must run for a room before any Get…FaceArea accessor is used. The accessors only index those
 * dictionaries. Front and back faces start as wide horizontal bands between the bevel cutting
 * height and the wall height, and then lose end regions and roof-bevel triangles. The top face
 * starts as the wall's top-view polygon minus every bevel's roof area, and is moved into the
 * wall's top-face space last.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Utils;
using Priteza.WP.Views.TwoD.Helpers;
using GalmeRel;
using GalmeRel._2d;
using static GalmeRel.Intersect;
using GalmeRel.Measurements;
using GalmeRel.Shapes2;
using GalmeRel._2d.Shapes2;

namespace Priteza.WP.DataModel.Helpers
{
    /// <summary>
    /// All results live in static fields, so each call to CalculateCuttedWalls replaces whatever an
    /// earlier room produced.
    /// </summary>
    public static class WallHelper
    {
        /// <summary>
        /// Each wall goes through the same steps. It builds its bands and polygons, applies the end
        /// cuts, and then runs every room bevel against it. A room whose Walls list holds the same
        /// wall twice would make the first Dictionary.Add throw.
        /// </summary>
        public static void CalculateCuttedWalls(Room room) 
        {
            // New dictionaries are assigned rather than cleared, so Area objects returned before
            // this call are not mutated by it.
            FrontSide = new Dictionary<Wall, Area>(); 
            BackSide = new Dictionary<Wall, Area>();
            BotSide = new Dictionary<Wall, Area>(); 
            TopSide = new Dictionary<Wall, Area>();
            for (int index = 0; index < room.Walls.Count; index++) 
            {
                Wall wall = room.Walls[index];
                CoordinateSpace2d roomSpace = room.GetFloorCoordinateSpace();
                CoordinateSpace2d wallFrontSide = wall.GetWallFrontFaceCoordinateSpace(room);
                CoordinateSpace2d wallBackSide = wall.GetWallBackFaceCoordinateSpace(room);
                float wallLength = wall.StartKnot.Location.DistanceTo(wall.EndKnot.Location).ToNativeUnits();
                LineSegment wallSeg = wall.GetExternalSegmentInNativeUnits();
                // Half-width of the starting bands. They span from -externalAreaSize to
                // +externalAreaSize in x, which reaches past both wall ends until the end cuts
                // trim them.
                float externalAreaSize = Distance.FromCM(10000).ToNativeUnits();
                // Stays 0 when the wall has no bound bevel, so the band's lower edge is y = 0.
                // With a bevel whose DistanceFromWallTop is 300 and a WallHeight of 2500 (native
                // units), the band runs from y = 300 to y = 2500.
                float roofBevelCuttingLimit = 0;
                RoofBevel roofBevel = wall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();
                CoordinateSpace2d roomSpace2 = room.GetFloorCoordinateSpace();
                // The bottom face is the top-view polygon moved from floor space into the wall's
                // bottom-face space. Nothing below cuts it further.
                Area wallBotSide = AreaTools.ReprojectAreaOnTarget(AreaBuilder.FromPolygonPoints(WallDrawer.GetTopViewWallPolygon(wall).ToNativeArray()).ToArea(), room.GetFloorCoordinateSpace(), wall.GetWallBottomFaceCoordinateSpace(room));
                Area wallTopSide = AreaBuilder.FromPolygonPoints(WallDrawer.GetTopViewWallPolygon(wall).ToNativeArray()).ToArea();
                if (roofBevel != null)
                {
                    roofBevelCuttingLimit = roofBevel.DistanceFromWallTop.ToNativeUnits();
                }
                // Rectangle corners in order: (-E, H), (-E, limit), (E, limit), (E, H). Here E is
                // externalAreaSize and H is the wall height.
                var wallFrontFaceArea =
                AreaBuilder.FromPolygonPoints(new[] { new Float2(-externalAreaSize, room.WallHeight.ToNativeUnits()), new Float2(-externalAreaSize, roofBevelCuttingLimit), new Float2(externalAreaSize, roofBevelCuttingLimit), new Float2(externalAreaSize, room.WallHeight.ToNativeUnits()) }).ToArea();
                // Same band as the front, built as a separate object because the front and back
                // are then cut differently.
                var wallBackSideArea =
                    AreaBuilder.FromPolygonPoints(new[] { new Float2(-externalAreaSize, room.WallHeight.ToNativeUnits()), new Float2(-externalAreaSize, roofBevelCuttingLimit), new Float2(externalAreaSize, roofBevelCuttingLimit), new Float2(externalAreaSize, room.WallHeight.ToNativeUnits()) }).ToArea();
                FrontSide.Add(wall, wallFrontFaceArea);
                BackSide.Add(wall, wallBackSideArea);
                BotSide.Add(wall, wallBotSide);

                // For a wall without its own bevel, each room bevel may add a triangle to the back
                // face. Its vertices are the points where the wall back face's meeting line with
                // that bevel crosses y = -thickness and y = 0.
                if (roofBevel == null)
                {
                    foreach (var otherRoofBevel in room.RoofBevels)
                    {
                        var otherWall = otherRoofBevel.GetParentOfType<Wall>(room);
                        if (otherRoofBevel == null)
                            continue;
                        // Direction, in back-face coordinates, of the line where this wall's back
                        // plane meets the bevel's back plane: the cross product of the two plane
                        // normals, projected into the face.
                        var wallToWallDir = wallBackSide.ProjectNormal(Float3Extensions.Cross(wall.GetWallBackFaceCoordinateSpace(room).Normal, otherRoofBevel.GetRoofBevelBackFaceCoordinateSpace(room, otherWall).Normal));
                        // The single point shared by this wall's back plane, the bevel parent
                        // wall's back plane and the bevel's back plane; it is negated before being
                        // projected into this wall's back face.
                        var wallPoint = -RoofBevelHelper.GetThreePlanesIntersectionPoint(wall.GetWallBackFaceCoordinateSpace(room).ToPlane(), otherWall.GetWallBackFaceCoordinateSpace(room).ToPlane(), otherRoofBevel.GetRoofBevelBackFaceCoordinateSpace(room, otherWall).ToPlane());
                        var wallLine = new LineN<Float2>(wallBackSide.Project(wallPoint), wallToWallDir);

                        // A horizontal line one default wall thickness below y = 0, paired with
                        // the y = 0 line, bounds the triangle vertically.
                        var cuttingLine = new LineN<Float2>(new Float2(0f, -Settings.DefaultWallThickness.ToMM()), Float2.UnitX);
                        var zeroLine = new LineN<Float2>(Float2.Zero, Float2.UnitX);
                        Float2 intersectionPoint = new Float2();
                        // A wall line parallel to the cutting line gives no intersection, and then
                        // no triangle is added for this bevel.
                        if (wallLine.TryGetIntersection(cuttingLine, out intersectionPoint))
                        {
                            var zeroIntersectionPoint = wallLine.GetIntersection(zeroLine);
                            // Moving up by the wall thickness from a point on y = -thickness lands
                            // on y = 0 directly above it.
                            var secondCutPoint = intersectionPoint + new Float2(0, Settings.DefaultWallThickness.ToMM());
                            // The sign of wallToWallDir.Y decides which of the first two vertices
                            // comes first; swapping them reverses the triangle's winding.
                            var area = AreaTools.FromPolygonPoints(wallToWallDir.Y > 0 ? new[] { secondCutPoint, intersectionPoint, zeroIntersectionPoint } : new[] { intersectionPoint, secondCutPoint, zeroIntersectionPoint });

                            BackSide[wall].Add(area);
                        }
                        
                    }
                }

                FrontSide[wall].Subtract(GetCuttingArea(Float2.Zero, -Float2.UnitY));

                // The back face uses the external segment's endpoints, lifted from floor space to
                // global space and projected into the back face, because its x range is not the
                // front face's 0 to wallLength.
                var startLocation = wallBackSide.Project(roomSpace2.ToGlobalSpace(wallSeg.Start));
                BackSide[wall].Subtract(
                    GetCuttingArea(startLocation, Float2.UnitY)
                    );

                FrontSide[wall].Subtract(GetCuttingArea(new Float2(wallLength, 0), Float2.UnitY));

                var endLocation = wallBackSide.Project(roomSpace2.ToGlobalSpace(wallSeg.End));
                BackSide[wall].Subtract(
                    GetCuttingArea(endLocation, -Float2.UnitY)
                    );

                // This loop visits every room bevel, including the wall's own. Each bevel's roof
                // area is subtracted from the top face before the ReferenceEquals check, so the
                // wall's own bevel trims the top face but not the front or back.
                for (int roofBevelIndex = 0; roofBevelIndex < room.RoofBevels.Count; roofBevelIndex++)
                {
                    var currentRoofBevel = room.RoofBevels[roofBevelIndex];
                    var currentWall = currentRoofBevel.GetParentOfType<Wall>(room);
                    var roofBevelBackFaceProjection = currentRoofBevel.GetRoofBevelBackFaceCoordinateSpace(room, currentWall);
                    var roofBevelFaceProjection = currentRoofBevel.GetRoofBevelFrontFaceCoordinateSpace(room, currentWall);
                    wallTopSide.Subtract(
                        AreaTools.ReprojectAreaOnTarget(RoofBevelHelper.GetRoofArea(currentRoofBevel, room, currentWall, false), roofBevelBackFaceProjection, roomSpace));
                    if (ReferenceEquals(wall, currentWall))
                        continue;

                    // If both ends of this wall lie on the Down side of the bevel parent wall's
                    // internal line, that bevel makes no front or back cut here.
                    var sideToCheck = currentWall.GetInternalLineNative().GetLineSide(wall.StartKnot.Location.ToMM()); 
                    var sideToCheck2 = currentWall.GetInternalLineNative().GetLineSide(wall.EndKnot.Location.ToMM()); 
                    if (sideToCheck == LineExtensions.LineSide.Down && sideToCheck2 == LineExtensions.LineSide.Down)
                        continue;


                    // The meeting line of the wall front plane and the bevel front plane,
                    // normalized and flipped so its Z is never negative.
                    var wallToWallDir2 = Float3Extensions.Cross(wallFrontSide.Normal, roofBevelFaceProjection.Normal);
                    wallToWallDir2 = wallToWallDir2.Normalize();
                    if (wallToWallDir2.Z < 0)
                        wallToWallDir2 *= -1;
                    // When that meeting line matches the bevel face's X axis, no cut is made for
                    // this bevel.
                    if (wallToWallDir2.Equals(roofBevelFaceProjection.DirectionX))
                        continue;
                        

                    // These planes, built in native units, are the targets of the vertical ray
                    // casts below.
                    Plane backSidePlane = new Plane(roofBevelBackFaceProjection.OriginNative, roofBevelBackFaceProjection.Normal);
                    Plane frontSidePlane = new Plane(roofBevelFaceProjection.OriginNative, roofBevelFaceProjection.Normal);

                    var area = RoofBevelHelper.GetRoofFrontArea(currentRoofBevel, currentWall, room);
                    var reprojectedToGlobalSpace = AreaTools.ReprojectAreaOnTarget(area, roofBevelFaceProjection, roomSpace);
                    // A bevel whose front area, in floor space, neither overlaps the top face nor
                    // comes within 1 unit of either wall end is skipped. For example, end
                    // distances of 0.5 and 40 still go on to the cuts.
                    if (!reprojectedToGlobalSpace.IntersectsArea(wallTopSide))
                    {
                        var start = reprojectedToGlobalSpace.GetDistanceFromPoint(wall.StartKnot.Location.ToPriteZaPoint());
                        var end = reprojectedToGlobalSpace.GetDistanceFromPoint(wall.EndKnot.Location.ToPriteZaPoint());
                        if (start > 1 && end > 1)
                        {
                            continue;
                        }
                    }

                    var roofBevelIntersectionLineDir = Float3Extensions.Cross(roofBevelFaceProjection.Normal, wallFrontSide.Normal);
                    var wallLine = wall.GetInternalLineNative();
                    var otherWallLine = currentWall.GetInternalLineNative();

                    Float2 wallPoint = new Float2();
                    // If the internal lines of the two walls intersect, the front face loses a
                    // triangle at that corner. If they do not, it loses a whole side of the
                    // projected bevel line passing above the wall start.
                    if (wallLine.TryGetIntersection(otherWallLine, out wallPoint))
                    {
                        var wallPoint3d = roomSpace.ToGlobalSpace(wallPoint);
                        // A vertical ray from the corner hits the bevel front plane. The hit,
                        // projected into the front face, is the top vertex of the cut.
                        var wallPointRay = new Ray<Float3>(wallPoint3d, Float3.UnitZ);
                        RayExtensions.RayPlaneIntersection(wallPointRay, frontSidePlane, out RayHitResult<Float3> result);
                        var projectedWallPoint = wallFrontSide.Project(result.HitPoint);
                        var projectedDir = wallFrontSide.ProjectNormal(roofBevelIntersectionLineDir);

                        // Despite its name, this is a point: the projected corner moved down by
                        // the wall height.
                        var verticalLine = projectedWallPoint - room.WallHeight.ToMM() * Float2.UnitY;
                        Float2 secondWallPlannarPoint = new Float2();
                        // The third vertex is where the projected bevel line crosses a horizontal
                        // line through that lowered point. If they are parallel, a vertical line
                        // is tried, and if that also fails an InvalidOperationException is thrown.
                        if (!new LineN<Float2>(verticalLine, Float2.UnitX).TryGetIntersection(new LineN<Float2>(projectedWallPoint, projectedDir), out secondWallPlannarPoint))
                        {
                            if (!new LineN<Float2>(verticalLine, Float2.UnitY).TryGetIntersection(new LineN<Float2>(projectedWallPoint, projectedDir), out secondWallPlannarPoint))
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        var area2 = AreaTools.FromPolygonPoints(new[] { projectedWallPoint, verticalLine, secondWallPlannarPoint });
                        FrontSide[wall].Subtract(area2);
                        // CleanShape returns a new area that replaces the stored entry, so later
                        // iterations subtract from the cleaned shape.
                        FrontSide[wall] = AreaTools.CleanShape(FrontSide[wall]);
                    }
                    else
                    {
                        var wallPoint3d = roomSpace.ToGlobalSpace(wall.StartKnot.Location.ToMM());
                        var wallPointRay = new Ray<Float3>(wallPoint3d, Float3.UnitZ);
                        RayExtensions.RayPlaneIntersection(wallPointRay, frontSidePlane, out RayHitResult<Float3> result);
                        var projectedWallPoint = wallFrontSide.Project(result.HitPoint);
                        var projectDir = wallFrontSide.ProjectNormal(roofBevelIntersectionLineDir);
                        var cuttingArea = GetCuttingArea(projectedWallPoint, projectDir);
                        FrontSide[wall].Subtract(cuttingArea);
                        FrontSide[wall] = AreaTools.CleanShape(FrontSide[wall]);
                    }


                    // The back face repeats the front-face steps using back-face normals, the
                    // external wall lines and the bevel's back plane.
                    roofBevelIntersectionLineDir = Float3Extensions.Cross(roofBevelBackFaceProjection.Normal, wallBackSide.Normal);
                    
                    var extIntWallLine = wall.GetExternalLine();
                    var extIntOtherWallLine = currentWall.GetExternalLine();
                    Float2 extIntWallPoint = new Float2();
                    if (extIntWallLine.TryGetIntersection(extIntOtherWallLine, out extIntWallPoint))
                    {
                        var dir1 = extIntWallLine.Direction;
                        // External lines whose directions differ by no more than 0.1 per component
                        // end this bevel's processing with no back-face cut.
                        if (dir1.EpsilonEquals(extIntOtherWallLine.Direction, 0.1f))
                        {
                            continue;
                        }
                        var wallPoint3d2 = roomSpace.ToGlobalSpace(extIntWallPoint);
                            
                        var wallPointRay2 = new Ray<Float3>(wallPoint3d2, Float3.UnitZ);
                        RayExtensions.RayPlaneIntersection(wallPointRay2, backSidePlane, out RayHitResult<Float3> secondResult);
                        var projectedWallPoint2 = wallBackSide.Project(secondResult.HitPoint);
                        var projectedDir2 = wallBackSide.ProjectNormal(roofBevelIntersectionLineDir);
              
                        var verticalLine = projectedWallPoint2 - room.WallHeight.ToMM() * Float2.UnitY;
                        Float2 secondWallPlannarPoint = new Float2();
                        if (!new LineN<Float2>(verticalLine, Float2.UnitX).TryGetIntersection(new LineN<Float2>(projectedWallPoint2, projectedDir2), out secondWallPlannarPoint))
                        {
                            if (!new LineN<Float2>(verticalLine, Float2.UnitY).TryGetIntersection(new LineN<Float2>(projectedWallPoint2, projectedDir2), out secondWallPlannarPoint))
                            {
                                throw new InvalidOperationException();
                            }
                        }
                        var area2 = AreaTools.FromPolygonPoints(new[] { projectedWallPoint2, verticalLine, secondWallPlannarPoint });
                        BackSide[wall].Subtract(area2);
                        BackSide[wall] = AreaTools.CleanShape(BackSide[wall]);
                    }
                    else
                    {
                        // With no intersection, the half-plane cut is anchored at the start of the
                        // external segment.
                        var wallPoint3d = roomSpace.ToGlobalSpace(wallSeg.Start);
                        var wallPointRay = new Ray<Float3>(wallPoint3d, Float3.UnitZ);
                        RayExtensions.RayPlaneIntersection(wallPointRay, backSidePlane, out RayHitResult<Float3> result);
                        var projectedWallPoint = wallBackSide.Project(result.HitPoint);

                        var projectDir = wallBackSide.ProjectNormal(roofBevelIntersectionLineDir);
                        var cuttingArea = GetCuttingArea(projectedWallPoint, projectDir);
                        BackSide[wall].Subtract(cuttingArea);
                        BackSide[wall] = AreaTools.CleanShape(BackSide[wall]);
                    }
                }

                // The top face is stored only after every bevel has been subtracted, moved from
                // floor space into the wall's top-face space.
                TopSide.Add(wall, AreaTools.ReprojectAreaOnTarget(wallTopSide, room.GetFloorCoordinateSpace(), wall.GetWallTopFaceCoordinateSpace(room)));
            }

        }

        /// <summary>
        /// Builds a rectangle whose edge lies on the line through point along vector, reaching
        /// 1000000 vector lengths either way and 1000000 along vector.CcwOrt(). Subtracting it
        /// removes one side of that line; negating vector flips the side.
        /// </summary>
        static Area GetCuttingArea(Float2 point, Float2 vector)
        {
            var extrudeVector = vector.CcwOrt();
            var p1 = point - vector * 1000000;
            var p2 = point + vector * 1000000;
            var p3 = point + vector * 1000000 + extrudeVector * 1000000;
            var p4 = point - vector * 1000000 + extrudeVector * 1000000;

            return AreaTools.FromPolygonPoints(new[] { p1, p2, p3, p4 });
        }

        /// <summary>
        /// Builds a five-corner region starting at point. It runs 1000000 lengths out along vector
        /// and along vector2, and both ends are pushed 1000000 along extrudeVector.
        /// </summary>
        static Area GetCuttingArea(Float2 point, Float2 vector, Float2 vector2, Float2 extrudeVector)
        {
            var p1 = point;
            var p2 = point + vector * 1000000;
            var p3 = point + vector * 1000000 + extrudeVector * 1000000;
            var p4 = point + vector2 * 1000000 + extrudeVector * 1000000;
            var p5 = point + vector2 * 1000000;

            return AreaTools.FromPolygonPoints(new[] { p1, p2, p3,p4,p5 });
        }

        /// <summary>
        /// Each accessor indexes the cache, so a wall absent from the last CalculateCuttedWalls
        /// call throws KeyNotFoundException.
        /// </summary>
        public static Area GetWallFrontFaceArea(Wall wall)
        {
            return FrontSide[wall];
        }

        public static Area GetWallBackFaceArea(Wall wall)
        {
            return BackSide[wall];
        }

        public static Area GetWallTopFaceArea(Wall wall)
        {
            return TopSide[wall];
        }

        public static Area GetWallBotFaceArea(Wall wall)
        {
            return BotSide[wall];
        }

        /// <summary>
        /// The caches start empty and are reassigned at the start of every CalculateCuttedWalls
        /// call.
        /// </summary>
        static Dictionary<Wall, Area> FrontSide = new Dictionary<Wall, Area>();
        static Dictionary<Wall, Area> BackSide = new Dictionary<Wall, Area>();
        static Dictionary<Wall, Area> BotSide = new Dictionary<Wall, Area>();
        static Dictionary<Wall, Area> TopSide = new Dictionary<Wall, Area>();
    }
}
