/*
 * Builds 3D quads for a roof bevel, the sloped strip cut from the top of its parent wall. Both
 * methods find the wall through the bevel's parent binding in the room. Each quad pairs a wall
 * edge at the bevel's lower height with the same edge at full wall height, pushed along the wall's
 * front-face normal. The back version uses the mitered back edge from WallDrawer, and the front
 * version uses the knot line.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using GalmeRel;
using MathF = System.MathF;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Helpers
{
    public static class RoofBevelDrawer
    {
        // By convention back and front face are from the view of making a house
        public static Distance3[] GetBackFacePolygon(RoofBevel roofBevel, Room room)
        {
            Wall parentWall = null;
            Binding b;
            // parentWall is only assigned when the binding is found, so callers must pass a bevel
            // bound to a wall of this room.
            if (roofBevel.TryGetParentBinding(room, out b))
                parentWall = (Wall)b.Parent.DataModelParent;

            var wallCoordinateSpace = parentWall.GetWallFrontFaceCoordinateSpace(room);

            var wallOuterFace = WallDrawer.GetTopWallPolygon(parentWall);
            var outerWallSegment = wallOuterFace.Back;
            var normal = wallCoordinateSpace.Normal;
            // With WallHeight 2.5 and DistanceFromWallTop 0.5, the lower edge of the bevel sits at
            // 2.0.
            var topDist = room.WallHeight - roofBevel.DistanceFromWallTop; // Z axis points top
            // E.g. DistanceFromWallTop 0.5 at 45 degrees gives tan 1 and a 0.5 run; at 30 degrees
            // tan is about 0.577 and the run is about 0.87, so flatter bevels reach further from
            // the wall.
            var distanceToMove = roofBevel.DistanceFromWallTop / MathF.Tan(roofBevel.Angle.ToRadians()); // Because tangant of angle = distanceFromWallTop / distanceToMove
            // Corner order is start-low, start-high, end-high, end-low, the same order WallDrawer
            // uses for wall faces.
            return new[] {
                new Distance3(outerWallSegment.Start, topDist),
                new Distance3(outerWallSegment.Start, room.WallHeight) + Distance3.FromNativeUnits(normal * distanceToMove.ToNativeUnits()),
                new Distance3(outerWallSegment.End, room.WallHeight) + Distance3.FromNativeUnits(normal * distanceToMove.ToNativeUnits()),
                new Distance3(outerWallSegment.End, topDist)
            };
        }

        // By convention back and front face are from the view of making a house
        public static Distance3[] GetFrontFacePolygon(RoofBevel roofBevel, Room room)
        {
            Wall parentWall = null;
            Binding b;
            if (roofBevel.TryGetParentBinding(room, out b))
                parentWall = (Wall)b.Parent.DataModelParent;

            var pts = new Distance3[4];
            var wallCoordinateSpace = parentWall.GetWallFrontFaceCoordinateSpace(room);

            var normal = wallCoordinateSpace.Normal;

            var topDist = room.WallHeight - roofBevel.DistanceFromWallTop; // Z axis points top
            pts[0] = new Distance3(parentWall.StartKnot.Location, topDist);

            var distanceToMove = roofBevel.DistanceFromWallTop / MathF.Tan(roofBevel.Angle.ToRadians()); // Because tangant of angle = distanceFromWallTop / distanceToMove
            pts[1] = new Distance3(parentWall.StartKnot.Location, room.WallHeight) + Distance3.FromNativeUnits(normal * distanceToMove.ToNativeUnits());
            pts[2] = new Distance3(parentWall.EndKnot.Location, room.WallHeight) + Distance3.FromNativeUnits(normal * distanceToMove.ToNativeUnits());
            pts[3] = new Distance3(parentWall.EndKnot.Location, topDist);
            return pts;
        }
    }
}
