/*
 * Finds where openings can be placed on a wall and at what heights. It derives a placeable segment
 * on the wall's centre line, using whichever end of each wall is nearer the wall's centre. It
 * shrinks that segment by the opening's half length and moves it onto the line offset by half the
 * wall thickness, so positions can be tested and snapped there. The height helpers cap openings
 * under a roof bevel and give default mounting heights for windows and doors.
 */
using System;
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers
{
    public static class AperturePlacementHelper
    {
        /// <summary>
        /// Uses the mounting height of the first roof bevel bound to the wall if there is one;
        /// otherwise uses the room's full wall height.
        /// </summary>
        public static GalmeRel.Measurements.Distance GetMaximumAperturePlacementHeightForWall(Room room, Wall wall)
        {
            var roofBevel = wall.GetBoundChildren<RoofBevel>(room).FirstOrDefault();

            if (roofBevel != null)
                return roofBevel.GetMountingHeight(room.WallHeight);

            return room.WallHeight;
        }

        public static bool ConstrainedWallSegmentContainsPoint(Wall wall, GalmeRel.Measurements.Distance2 point, GalmeRel.Measurements.Distance halfLength)
        {
            GetSegmentPointsNative(wall, out var unconstrainedPoint1, out var unconstrainedPoint2);

            var segment = GetConstrainedSegmentNative(wall, unconstrainedPoint1, unconstrainedPoint2, halfLength.ToNativeUnits());

            // Counts a point as on the segment within a 0.5 native-unit tolerance.
            return segment.ContainsPoint(point.ToNativeUnits(), 0.5f);
        }

        public static bool TryGetNearestConstrainedWallPoint(Wall wall, GalmeRel.Measurements.Distance2 mousePosition, GalmeRel.Measurements.Distance halfLength, out GalmeRel.Measurements.Distance2 point)
        {
            GetSegmentPointsNative(wall, out var unconstrainedPoint1, out var unconstrainedPoint2);

            // A wall shorter than two half-lengths cannot hold the opening; for example, a length
            // of 1000 with a half length of 600 needs 1200, so the method returns false with
            // `point` set to zero.
            if (unconstrainedPoint1.DistanceTo( unconstrainedPoint2) < halfLength.ToNativeUnits() * 2)
            {
                point = GalmeRel.Measurements.Distance2.Zero;
                return false;
            }

            var segment = GetConstrainedSegmentNative(wall, unconstrainedPoint1, unconstrainedPoint2, halfLength.ToNativeUnits());

            // Clamps the mouse position onto the constrained segment and converts it back to a
            // `Distance2`.
            point = GalmeRel.Measurements.Distance2.FromNativeUnits(segment.GetNearestPointOnLineSegment(mousePosition.ToNativeUnits()));
            return true;
        }

        private static GalmeRel.LineSegment GetConstrainedSegmentNative(Wall wall, GalmeRel.Float2 point1, GalmeRel.Float2 point2, float halfLength)
        {
            // The wall direction is turned counter-clockwise, normalised and scaled to half the
            // thickness, giving an offset that moves the knot line sideways onto one wall face.
            var middleOfWallLine = wall.StartKnot.Location.ToNativeUnits().DirectionTo(wall.EndKnot.Location.ToNativeUnits()).CcwOrt().Normalize()
                .Scale(wall.Thickness.ToNativeUnits() / 2f);

            GalmeRel.Float2 point3 = middleOfWallLine + wall.StartKnot.Location.ToNativeUnits();
            GalmeRel.Float2 point4 = middleOfWallLine + wall.EndKnot.Location.ToNativeUnits();
            var middleLine = GalmeRel.LineN.FromPoints(point3, point4);

            var direction1 = point1.DirectionTo(point2);
            var direction2 = point2.DirectionTo(point1);

            // Each endpoint is moved along its direction towards the other by `halfLength`, so an
            // opening centred anywhere on the result still fits between the ends.
            var toCheck1 = direction1.Scale(halfLength) + point1;
            var toCheck2 = direction2.Scale(halfLength) + point2;

            // Both pulled-in points are projected onto the offset line, so the segment lies on
            // that line even if the inputs were on the centre line.
            return new GalmeRel.LineSegment(middleLine.GetNearestPoint(toCheck1), middleLine.GetNearestPoint(toCheck2));
        }

        /// <summary>
        /// For each end, picks the wall knot or the external segment's endpoint, whichever is
        /// nearer the centre of the top-view polygon's bounding box (the external endpoint wins a
        /// tie). It then projects both picks onto the line through the start knot in the wall's
        /// direction.
        /// </summary>
        private static void GetSegmentPointsNative(Wall wall, out GalmeRel.Float2 point1, out GalmeRel.Float2 point2)
        {
            var centerLine =
                new GalmeRel.LineN<GalmeRel.Float2>(wall.StartKnot.Location.ToNativeUnits(), WallTools.GetDirection(wall));

            var center = GalmeRel.BoundingBoxN.FromPoints(
                    GalmeRel.Measurements.Distance2.ToNativeArray(WallDrawer.GetTopViewWallPolygon(wall)))
                .GetCenter();
            var extSegment = Priteza.WP.DataModel.Helpers.WallExtensions.GetExternalSegmentInNativeUnits(wall);

            GalmeRel.Float2 point3;
            GalmeRel.Float2 point4;
            if (center.DistanceTo(extSegment.Start) > center.DistanceTo(wall.StartKnot.Location.ToNativeUnits()))
            {
                point3 = wall.StartKnot.Location.ToNativeUnits();
            }
            else
            {
                point3 = extSegment.Start;
            }

            if (center.DistanceTo(extSegment.End) > center.DistanceTo(wall.EndKnot.Location.ToNativeUnits()))
            {
                point4 = wall.EndKnot.Location.ToNativeUnits();
            }
            else
            {
                point4 = extSegment.End;
            }

            point1 = centerLine.GetNearestPoint(point3);
            point2 = centerLine.GetNearestPoint(point4);
        }

        public static GalmeRel.LineSegment GetPlacableSegment(Wall wall)
        {
            GetSegmentPointsNative(wall, out var point1, out var point2);

            return new GalmeRel.LineSegment(point1, point2);
        }

        /// <summary>
        /// Length of the same segment that `GetPlacableSegment` returns, converted back from native
        /// units.
        /// </summary>
        public static GalmeRel.Measurements.Distance GetPlaceableSegmentLength(Wall wall)
        {
            GetSegmentPointsNative(wall, out var point1, out var point2);

            return GalmeRel.Measurements.Distance.FromNativeUnits(point1.DistanceTo(point2));
        }

        /// <summary>
        /// Gives the height of the opening's centre, which is the mounting height from
        /// `GetApertureMountingHeight` plus half the opening height. If a window at the default
        /// height would end above `aperturableHeight` minus the top offset T, its top is pinned at
        /// that limit. For example, with `aperturableHeight` 2500 and a window 1600 high, the
        /// result becomes 2500 − T − 800.
        /// </summary>
        public static GalmeRel.Measurements.Distance GetApertureMountingHeightPoint(OpeningType apertureType, GalmeRel.Measurements.Distance apertureHeight,
            GalmeRel.Measurements.Distance aperturableHeight)
        {
            if (apertureType == OpeningType.Window)
            {
                var overHeight = apertureHeight + Settings.DefaultWindowApertureMountingHeight + Settings.DefaultApertureMountingHeightTopOffset;
                if (overHeight > aperturableHeight)
                {
                    // Simplifies to `aperturableHeight` − T − `apertureHeight` / 2.
                    var height = apertureHeight / 2f + aperturableHeight - apertureHeight - Settings.DefaultApertureMountingHeightTopOffset;
   
                    return height;
                }

                return Settings.DefaultWindowApertureMountingHeight + apertureHeight / 2f;
            }

            // Any type other than `Window` is treated as a door: its default mounting height plus
            // half its height.
            return apertureHeight / 2f + Settings.DefaultDoorApertureMountingHeight;
        }

        /// <summary>
        /// Gives the bottom edge height; the same overflow test as `GetApertureMountingHeightPoint`
        /// applies, but here the result is `aperturableHeight` − `apertureHeight` − T, without the
        /// half-height term.
        /// </summary>
        public static GalmeRel.Measurements.Distance GetApertureMountingHeight(OpeningType apertureType, GalmeRel.Measurements.Distance apertureHeight,
            GalmeRel.Measurements.Distance aperturableHeight)
        {
            if (apertureType == OpeningType.Window)
            {
                var overHeight = apertureHeight + Settings.DefaultWindowApertureMountingHeight + Settings.DefaultApertureMountingHeightTopOffset;
                if (overHeight > aperturableHeight)
                {
                    var height = aperturableHeight - apertureHeight - Settings.DefaultApertureMountingHeightTopOffset;
    
                    return height;
                }

                return Settings.DefaultWindowApertureMountingHeight;
            }

            return Settings.DefaultDoorApertureMountingHeight;
        }
    }
}
