/*
 * Builds the ceiling outline of a room as polygons from its walls, taken in direct order, using
 * either the knot positions or each wall's external segment. Each wall contributes an infinite
 * line and a matching segment. A wall with a roof bevel has its edge moved to where rays along the
 * bevel face meet the horizontal plane at wall height. Where a wall has no next wall, a connecting
 * edge is added to the following wall's start, or to the first wall's start after the loop.
 * Neighbouring infinite lines are intersected to get the corners, and the resulting polygon is
 * optimized and returned.
 */
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using static GalmeRel.ExtendedPolygonStructures;
using static GalmeRel.Intersect;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel.Shapes2;
using GalmeRel.Measurements;

namespace Priteza.WP.DataModel.Helpers
{
    public static class CeilingHelper
    {
        /// <summary>
        /// Passed to TryGetIntersection as the threshold below which two lines are treated as not
        /// intersecting, which triggers the segment-endpoint fallback.
        /// </summary>
        const float _denominatorThreshold = 1e-6f;

        public static List<GalmeRel.ExtendedPolygonStructures.Polygon> GetCeilingPolygonPoints2(Room room, bool inner)
        {
            // Horizontal plane at the wall height in millimetres; bevel rays are intersected with
            // it to find where a sloped face reaches the ceiling.
            Plane plane = new Plane(Float3.UnitZ * room.WallHeight.ToMM(), -Float3.UnitZ);
            // infiniteLines and lines are always appended in pairs, so index i in both refers to
            // the same edge, which the corner loop relies on.
            List<LineN<Float2>> infiniteLines = new List<LineN<Float2>>();    // 削除しないこと　polygons の生成にしようする
            // isInit marks that the previous wall ended a chain, and init holds that wall's end
            // point, so the next wall adds a connecting edge from init.
            bool isInit = false;
			IEnumerable<Wall> walls = room.EnumerateWallsInDirectOrder();

            List<LineSegment> lines = new List<LineSegment>();
            Float2 init = Float2.Zero;
            foreach (Wall wall in walls)
            {
                Float2 startPoint = inner ? wall.StartKnot.Location.ToNativeUnits() : WallExtensions.GetExternalSegmentInNativeUnits(wall).Start;
                Float2 endPoint = inner ? wall.EndKnot.Location.ToNativeUnits() : WallExtensions.GetExternalSegmentInNativeUnits(wall).End;
                // Only the first RoofBevel bound to the wall is considered.
                var roofBevel = wall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();

                LineN<Float2> line;
                LineSegment segment;
                if (roofBevel != null)
                {
                    // With a bevel, the knot locations are used even when inner is false.
                    startPoint = wall.StartKnot.Location.ToNativeUnits();
                    endPoint = wall.EndKnot.Location.ToNativeUnits();

                    Distance height = room.WallHeight - roofBevel.DistanceFromWallTop;
                    CoordinateSpace2d space = roofBevel.GetRoofBevelFrontFaceCoordinateSpace(room, wall);
                    // Rays start above each knot at WallHeight minus DistanceFromWallTop and run
                    // along the face's Y direction. For example, a 2400 mm wall with a 300 mm
                    // distance starts them at Z = 2100.
                    Ray<Float3> ray3d0 = new Ray<Float3>(new Float3(startPoint, height.ToMM()), space.DirectionY);
                    Ray<Float3> ray3d1 = new Ray<Float3>(new Float3(endPoint, height.ToMM()), space.DirectionY);

                    RayHitResult<Float3> rayHit0;
                    RayHitResult<Float3> rayHit1;
                    GalmeRel._2d.Shapes2.RayExtensions.RayPlaneIntersection(ray3d0, plane, out rayHit0);
                    GalmeRel._2d.Shapes2.RayExtensions.RayPlaneIntersection(ray3d1, plane, out rayHit1);
                    // The infinite line passes through the start hit along the face's X direction,
                    // and the segment joins the two hit points.
                    Float2 pp0 = rayHit0.HitPoint.XY();
                    Float2 pp1 = (rayHit0.HitPoint + space.DirectionX).XY();
                    line = new LineN<Float2>(pp0, pp1 - pp0);

                    Float2 p00 = rayHit0.HitPoint.XY();
                    Float2 p11 = rayHit1.HitPoint.XY();
                    segment = new LineSegment(p00, p11);
                    // The connecting edge runs from the previous chain's end to this wall's
                    // shifted start at ceiling level.
                    if (isInit)
                    {
                        Float2 dir = rayHit0.HitPoint.XY() - init;
                        dir = dir.Normalize();
                        LineN<Float2> line2 = new LineN<Float2>(init, dir);
                        infiniteLines.Add(line2);
                        lines.Add(new LineSegment(init, rayHit0.HitPoint.XY()));
                        isInit = false;
                    }
                }
                else
                {
                    line = new LineN<Float2>(startPoint, endPoint - startPoint);
                    // In outer mode startPoint and endPoint are the ends of the external segment,
                    // so the line and the segment describe the same edge.
                    segment = inner ? new LineSegment(startPoint, endPoint) : WallExtensions.GetExternalSegmentInNativeUnits(wall);
                    if (isInit)
                    {
                        Float2 dir = startPoint - init;
                        dir = dir.Normalize();
                        LineN<Float2> line2 = new LineN<Float2>(init, dir);
                        infiniteLines.Add(line2);
                        lines.Add(new LineSegment(init, startPoint));
                        isInit = false;
                    }
                }
                // A wall with no next wall ends a chain, and its end point is kept so the next
                // wall, or the first wall after the loop, gets a connecting edge.
                if (Priteza.WP.Shared.DataModel.Helpers.WallExtensions.NextWall(wall) == null)
                {
                    isInit = true;
                    init = endPoint;
                }
                infiniteLines.Add(line);
                lines.Add(segment);
            }
            // If isInit is still set here, the last wall ended a chain, so the outline is closed
            // back to the first wall.
            if (isInit)
            {
				var firstWall = walls.FirstOrDefault();
                Float2 startPoint = inner ? firstWall.StartKnot.Location.ToNativeUnits() : WallExtensions.GetExternalSegmentInNativeUnits(firstWall).Start;
                var roofBevel2 = firstWall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();
                if (roofBevel2 != null)
                {
                    Distance height = room.WallHeight - roofBevel2.DistanceFromWallTop;
                    CoordinateSpace2d space = roofBevel2.GetRoofBevelFrontFaceCoordinateSpace(room, firstWall);
                    Ray<Float3> ray3d0 = new Ray<Float3>(new Float3(startPoint, height.ToMM()), space.DirectionY);

                    RayHitResult<Float3> rayHit0;
                    GalmeRel._2d.Shapes2.RayExtensions.RayPlaneIntersection(ray3d0, plane, out rayHit0);

                    if (isInit)
                    {
                        Float2 dir = rayHit0.HitPoint.XY() - init;
                        dir = dir.Normalize();
                        LineN<Float2> line2 = new LineN<Float2>(init, dir);
                        infiniteLines.Add(line2);
                        lines.Add(new LineSegment(init, rayHit0.HitPoint.XY()));
                    }
                }
                else
                {
                    // The connecting edge is skipped when the first wall already starts at init
                    // within float.Epsilon, which avoids normalizing a zero-length direction.
                    if (isInit && !startPoint.EpsilonEquals(init, float.Epsilon))
                    {
                        Float2 dir = startPoint - init;
                        dir = dir.Normalize();
                        LineN<Float2> line2 = new LineN<Float2>(init, dir);
                        infiniteLines.Add(line2);
                        lines.Add(new LineSegment(init, startPoint));
                    }
                }
            }

            // Fewer than two lines cannot form a corner, so an empty list is returned.
            if (infiniteLines.Count < 2) return new List<GalmeRel.ExtendedPolygonStructures.Polygon>();
            List<Float2> corners = new List<Float2>();
            Float2 inter = new Float2();

            // The first corner joins the last edge to the first and closes the ring. With four
            // edges around a rectangle, lines [3] and [0] meet at the corner before edge 0.
            if (LineExtensions.TryGetIntersection(infiniteLines[0], infiniteLines[infiniteLines.Count - 1], out inter, _denominatorThreshold))
            {
                corners.Add(inter);
            }
            else
            {
                // When neighbouring lines do not meet, both segment ends are kept, giving two
                // corners instead of one.
                corners.Add(lines[infiniteLines.Count - 1].End);
                corners.Add(lines[0].Start);
            }

            // Each later corner is where edge i meets edge i-1, so the corners follow the edge
            // order.
            for (int i = 1; i < infiniteLines.Count; ++i)
            {
                if (LineExtensions.TryGetIntersection(infiniteLines[i], infiniteLines[i - 1], out inter, _denominatorThreshold))
                {
                    corners.Add(inter);
                }
                else
                {
                    corners.Add(lines[i - 1].End);
                    corners.Add(lines[i].Start);
                }
            }

            // The list that Optimize produces for the corner polygon is what the method returns.
            GalmeRel.ExtendedPolygonStructures.Polygon p = new GalmeRel.ExtendedPolygonStructures.Polygon(corners);
            return p.Optimize();
        }
    }
}
