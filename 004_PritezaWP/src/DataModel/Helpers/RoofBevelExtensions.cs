/*
 * Builds the placement frames for a roof bevel on a wall: a sloped back face and front face, four
 * end faces at the wall's start and end, and a center point. Each method is a stateless extension
 * that reads the wall's knot locations and the room's wall height. The main faces and the center
 * also read the bevel's Angle and DistanceFromWallTop. The end-face methods never read the bevel;
 * they orient their frame from the neighbouring wall when there is one, otherwise from the wall's
 * own front-face frame.
 */
using System;
using GalmeRel;
using GalmeRel.Shapes2;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.DataModel.Helpers
{
    public static class RoofBevelExtensions
    {
        /// <summary>
        /// Gets the back face position on a plane containing the starting point of the side wall.
        /// </summary>
        public static GalmeRel.CoordinateSpace2d GetRoofBevelBackFaceCoordinateSpace(this RoofBevel roofBevel, Room room, Wall wall)
        {
            // Start and end are swapped here, so the facade direction runs from the wall's end
            // knot to its start knot, the reverse of the front face.
            var startNative = wall.EndKnot.Location.ToNativeUnits();
            var endNative = wall.StartKnot.Location.ToNativeUnits();

            var groundView = new GalmeRel.Float3(startNative.DirectionTo(endNative), 0);
            // UnitZ crossed with the horizontal facade direction gives a horizontal vector
            // perpendicular to the wall, a quarter turn counter-clockwise from it seen from above.
            var outer = GalmeRel.Float3Extensions.Cross(GalmeRel.Float3.UnitZ, groundView);
            var facadeDirrection = groundView;
            // Horizontal run of the bevel is its drop below the wall top divided by tan(angle): a
            // 300 drop at 45° gives 300, and at 60° about 173.
            var extentnsionXY = roofBevel.DistanceFromWallTop / System.MathF.Tan(roofBevel.Angle.ToRadians());
            // The origin is the start point at wall height, moved back by the run along the
            // perpendicular and raised by the default wall thickness.
            var extentsionRish = new GalmeRel.Measurements.Distance3(GalmeRel.Measurements.Distance2.FromMM(startNative), room.WallHeight) - GalmeRel.Measurements.Distance3.FromNativeUnits(extentnsionXY.ToNativeUnits() * outer)
                + new GalmeRel.Measurements.Distance3(GalmeRel.Measurements.Distance.Zero, GalmeRel.Measurements.Distance.Zero, Settings.DefaultWallThickness);

            // Target point at the start location at mounting height, pushed out by the wall
            // thickness along the perpendicular.
            var zProjection = new GalmeRel.Float3(startNative, roofBevel.GetMountingHeight(room.WallHeight).ToMM()) + (outer * wall.Thickness.ToMM());
            // The second axis becomes the unit direction from the origin to that target, so this
            // face's slope follows those two points rather than rotating by the bevel angle.
            outer = (extentsionRish.ToMM().DirectionTo(zProjection)).Normalize();
            return new GalmeRel.CoordinateSpace2d(extentsionRish, facadeDirrection, outer);
        }

        public static GalmeRel.CoordinateSpace2d GetRoofBevelFrontFaceCoordinateSpace(this RoofBevel roofBevel, Room room, Wall wall)
        {
            var startNative = wall.StartKnot.Location;
            var endNative = wall.EndKnot.Location;

            // Here the facade direction runs from start to end, and the perpendicular is again
            // UnitZ crossed with it.
            var groundView = new GalmeRel.Float3(startNative.ToNativeUnits().DirectionTo(endNative.ToNativeUnits()), 0);
            var outer = GalmeRel.Float3Extensions.Cross(GalmeRel.Float3.UnitZ, groundView);
            var facadeDirrection = groundView;

            var extentnsionXY = roofBevel.DistanceFromWallTop / System.MathF.Tan(roofBevel.Angle.ToRadians());
            // Unlike the back face, the run is added along the perpendicular, so the origin lies
            // on the other side of the start point at wall height.
            var extentsionRish = new GalmeRel.Measurements.Distance3(startNative.X, startNative.Y, room.WallHeight) + GalmeRel.Measurements.Distance3.FromNativeUnits(extentnsionXY.ToNativeUnits() * outer);
            // The second axis is the reversed perpendicular, tilted about the facade direction by
            // the bevel angle.
            outer = GalmeRel.Float3Extensions.RotateAround(-outer, groundView, roofBevel.Angle);
            return new GalmeRel.CoordinateSpace2d(extentsionRish, facadeDirrection, outer);
        }

        public static GalmeRel.Float3 GetCenterInNativeUnits(this RoofBevel roofBevel, Room room)
        {
            // The wall is looked up as the bevel's parent in the room instead of being passed in.
            var wall = roofBevel.GetParentOfType<Wall>(room);

            var start = wall.EndKnot.Location.ToNativeUnits();
            var end = wall.StartKnot.Location.ToNativeUnits();
            var direction = start.DirectionTo(end);
            var axis = new GalmeRel.Float3(direction, 0);
            var groundView = new GalmeRel.Float3(0f, 0f, 1f);
            // The vertical unit vector is tilted about the horizontal end-to-start wall axis by
            // the bevel angle, giving the direction along which the center is offset.
            groundView = groundView.RotateAround(axis, roofBevel.Angle);

            var internalLine = wall.GetInternalLineNative();
            // Shifting the internal line by half the wall thickness along its counter-clockwise
            // orthogonal, then taking the point at half the wall length, gives a point halfway
            // along the wall and half a thickness off its internal line.
            var position = internalLine
                .Shift(WallTools.GetDirection(wall).CcwOrt().Scale(wall.Thickness.ToNativeUnits() * 0.5f))
                .CalculatePoint(wall.Length().ToNativeUnits() * 0.5f);


            // For a 300 drop at 45°, zCenterOffset is 300 and the hypotenuse below is about 424,
            // so the center moves about 212 along the tilted direction.
            var zCenterOffset = (roofBevel.DistanceFromWallTop * System.MathF.Tan(roofBevel.Angle.ToRadians())).ToNativeUnits();
            var distanceFromTop = roofBevel.DistanceFromWallTop.ToNativeUnits();
            var xz = groundView * System.MathF.Sqrt(zCenterOffset * zCenterOffset + distanceFromTop * distanceFromTop) * 0.5f;
            // Base height is the wall height minus the bevel's drop below the wall top.
            var zOffset = room.WallHeight - roofBevel.DistanceFromWallTop;
            return new GalmeRel.Float3(position, zOffset.ToNativeUnits()) + xz;
        }

        public static GalmeRel.CoordinateSpace2d GetRoofBevelLeftFrontFaceCoordinateSpace2D(this RoofBevel roofBevel, Room room, Wall wall)
        {
            var previousWall = wall.GetPreviousWall();
            if (previousWall != null)
            {
                // The Z of the cross product of this wall's and the previous wall's horizontal
                // directions shows which way the corner turns. Its sign decides whether the
                // previous wall's direction is flipped to become the first axis.
                var cross = GalmeRel.Float3Extensions.Cross(new GalmeRel.Float3(wall.GetDirection(), 0f), new GalmeRel.Float3(previousWall.GetDirection(), 0f));
                var normal = new GalmeRel.Float3(previousWall.GetDirection() * (cross.Z > 0f ? 1 : -1), 0f);
                // The origin is the start knot at wall height, and the second axis points straight
                // down.
                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(wall.StartKnot.Location.ToNativeUnits(), room.WallHeight.ToNativeUnits()), normal, -GalmeRel.Float3.UnitZ);
            }
            else
            {
                // Without a previous wall, the wall's own front-face normal becomes the first
                // axis.
                var CS = wall.GetWallFrontFaceCoordinateSpace(room);
                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(wall.StartKnot.Location.ToNativeUnits(), room.WallHeight.ToNativeUnits()), CS.Normal, -GalmeRel.Float3.UnitZ);
            }
        }

        public static GalmeRel.CoordinateSpace2d GetRoofBevelLeftBackFaceCoordinateSpace2D(this RoofBevel roofBevel, Room room, Wall wall)
        {
            // The front-face frame is used only when there is no previous wall: the origin then
            // moves along its X direction by the wall thickness, and the reversed normal becomes
            // the first axis.
            var CS = wall.GetWallFrontFaceCoordinateSpace(room);
            var previousWall = wall.GetPreviousWall();
            var seg = wall.GetExternalSegmentInNativeUnits();
            if (previousWall != null)
            {
                var cross = GalmeRel.Float3Extensions.Cross(new GalmeRel.Float3(wall.GetDirection(), 0f), new GalmeRel.Float3(previousWall.GetDirection(), 0f));
                // Same turn test as the left front face but with the opposite sign; the origin is
                // the start of the external segment.
                var normal = new GalmeRel.Float3(previousWall.GetDirection() * (cross.Z > 0f ? -1 : 1), 0f);
                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(seg.Start, room.WallHeight.ToNativeUnits()), normal, -GalmeRel.Float3.UnitZ);
            }
            else
                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(seg.Start, room.WallHeight.ToNativeUnits()) + (CS.DirectionX * wall.Thickness.ToNativeUnits()), -CS.Normal, -GalmeRel.Float3.UnitZ);
        }

        public static GalmeRel.CoordinateSpace2d GetRoofBevelRightFrontFaceCoordinateSpace2D(this RoofBevel roofBevel, Room room, Wall wall)
        {
            var next = wall.GetNextWall();
            if (next != null)
            {
                var cross = GalmeRel.Float3Extensions.Cross(new GalmeRel.Float3(wall.GetDirection(), 0f), new GalmeRel.Float3(next.GetDirection(), 0f));
                // Mirror of the left front case at the wall's end: a positive turn flips the next
                // wall's direction, the reverse of the left sign choice.
                var normal = new GalmeRel.Float3(next.GetDirection() * (cross.Z > 0f ? -1 : 1), 0f);

                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(wall.EndKnot.Location.ToNativeUnits(), room.WallHeight.ToNativeUnits()), normal, -GalmeRel.Float3.UnitZ);
            }
            else
            {
                var CS = wall.GetWallFrontFaceCoordinateSpace(room);
                // Without a next wall, the reversed front-face normal is used, opposite to the
                // left front face.
                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(wall.EndKnot.Location.ToNativeUnits(), room.WallHeight.ToNativeUnits()), -CS.Normal, -GalmeRel.Float3.UnitZ);
            }
        }

        public static GalmeRel.CoordinateSpace2d GetRoofBevelRightBackFaceCoordinateSpace2D(this RoofBevel roofBevel, Room room, Wall wall)
        {
            var next = wall.GetNextWall();
            var CS = wall.GetWallFrontFaceCoordinateSpace(room);
            var seg = wall.GetExternalSegmentInNativeUnits();
            if (next != null)
            {
                var cross = GalmeRel.Float3Extensions.Cross(new GalmeRel.Float3(wall.GetDirection(), 0f), new GalmeRel.Float3(next.GetDirection(), 0f));
                // The origin is the end of the external segment, and the sign is opposite to the
                // right front face.
                var normal = new GalmeRel.Float3(next.GetDirection() * (cross.Z > 0f ? 1 : -1), 0f);

                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(seg.End, room.WallHeight.ToNativeUnits()), normal, -GalmeRel.Float3.UnitZ);
            }
            else
            {
                // Without a next wall, the origin steps back along the front-face X direction by
                // the wall thickness, and the unreversed normal is used.
                return new GalmeRel.CoordinateSpace2d(new GalmeRel.Float3(seg.End, room.WallHeight.ToNativeUnits()) - (CS.DirectionX * wall.Thickness.ToNativeUnits()), CS.Normal, -GalmeRel.Float3.UnitZ);
            }
        }
    }
}
