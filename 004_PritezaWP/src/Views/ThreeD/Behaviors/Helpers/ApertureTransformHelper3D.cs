/*
 * Works out where an aperture of a room sits on a wall from a 3D point. The point is projected
 * into the floor's coordinate space and snapped to a constrained point on a wall. Rotation comes
 * from the wall angle, depth from the wall thickness, and the centre height is clamped so that
 * half the aperture's height fits between the floor and the wall top. TryPlaceAperture picks the
 * nearest wall and may shrink the width. TryTransform moves the aperture along a wall given by the
 * caller and keeps its width.
 */
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils;
using Priteza.WP.Views.ThreeD.Scene.Components;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.ThreeD.Scene;

namespace Priteza.WP.Views.ThreeD.Behaviors.Helpers
{
    public class ApertureTransformHelper3D
    {
        private readonly Aperture _aperture;
        private readonly Room _room;

        public ApertureTransformHelper3D(Room room, Aperture aperture)
        {
            _room = room;
            _aperture = aperture;
        }

        /// <summary>
        /// Only hits whose scene object carries an ItemCarrierComponent are tried, and only their
        /// intersection points are used. The first successful placement wins. On failure the
        /// outputs are reset to an empty info and a null wall.
        /// </summary>
        public bool TryPlaceAperture(HitTestResult3D[] results, out BoxObjectPositionInfo newInfo, out Wall wall)
        {
            foreach (var hitTestResult in results)
            {
                var itemCarrier = hitTestResult.BoundObject.GetComponentOfType<ItemCarrierComponent>();
                if (itemCarrier == null)
                {
                    continue;
                }

                if (TryPlaceAperture(hitTestResult.IntersectionPoint, out newInfo, out wall))
                {
                    return true;
                }
            }

            newInfo = new BoxObjectPositionInfo();
            wall = null;
            return false;
        }

        public bool TryPlaceAperture(Float3 intersectionPoint, out BoxObjectPositionInfo newInfo, out Wall wall)
        {
            newInfo = new BoxObjectPositionInfo();

            // Drops the 3D point onto the floor plane as 2D coordinates for the wall search.
            Float2 perpendicularPositionInMetricCoordinates = _room.Floor.Face.CoordinateSpace.Project(intersectionPoint);
            if (_room.TryGetNearestWall(Distance2.FromNativeUnits(perpendicularPositionInMetricCoordinates), out wall))
            {
                Distance placeableSegmentLength = AperturePlacementHelper.GetPlaceableSegmentLength(wall);

                // Half-width is used throughout. For a 1.2 wide aperture on a 0.8 placeable
                // segment, the half-width becomes 0.4 and the final width 0.8. On a 2.0 segment it
                // stays 0.6, giving width 1.2.
                Distance newWidth = _aperture.Position.Scale.X/2;
                if (placeableSegmentLength <= _aperture.Position.Scale.X)
                {
                    newWidth = placeableSegmentLength/2;
                }

                //Try to get point on wall
                Distance2 newWallPoint;
                if (AperturePlacementHelper.TryGetNearestConstrainedWallPoint(wall, Distance2.FromNativeUnits(perpendicularPositionInMetricCoordinates), newWidth, out newWallPoint))
                {
                    newInfo.Rotation = wall.Angle();
                    // Depth (Y) matches the wall thickness. Width (X) is then set from the
                    // possibly shrunken half-width.
                    newInfo.Scale = _aperture.Position.Scale.SetY(wall.Thickness);
                    newInfo.Scale = newInfo.Scale.SetX(newWidth * 2);

                    Distance newZ = Distance.FromNativeUnits(intersectionPoint.Z);

                    // Clamps the centre using the data's base height. With base height 2.0 and
                    // wall height 2.5, the centre stays between 1.0 and 1.5, so a hit at 0.3 gives
                    // 1.0.
                    if (newZ < (_aperture.Data.BaseHeight/2))
                    {
                        newZ = _aperture.Data.BaseHeight/2;
                    }
                    else if(newZ > (_room.WallHeight - _aperture.Data.BaseHeight / 2))
                    {
                        newZ = _room.WallHeight - _aperture.Data.BaseHeight / 2;
                    }

                    newInfo.Location = new Distance3(newWallPoint, newZ);
                    return true;
                }
            }
            // A false result can still leave wall set, to the nearest wall found when no
            // constrained point on it exists.
            return false;
        }

        /// <summary>
        /// The wall is supplied by the caller. Width is never reduced here, and the half of the
        /// current X scale is used as the constraint margin.
        /// </summary>
        public bool TryTransform(Wall wall, Float3 currentPosition, out BoxObjectPositionInfo newInfo)
        {
            newInfo = new BoxObjectPositionInfo();

            Float2 perpendicularPositionInMetricCoordinates = _room.Floor.Face.CoordinateSpace.Project(currentPosition);
                
                //Try to get point on wall
            Distance2 newWallPoint;
            if (AperturePlacementHelper.TryGetNearestConstrainedWallPoint(wall, Distance2.FromNativeUnits(perpendicularPositionInMetricCoordinates), _aperture.Position.Scale.X / 2, out newWallPoint))
            {
                newInfo.Rotation = wall.Angle();
                newInfo.Scale = _aperture.Position.Scale.SetY(wall.Thickness);

                Distance newZ = Distance.FromNativeUnits(currentPosition.Z);

                // Clamps with the current Z scale, unlike placement, which uses the data's base
                // height.
                if (newZ < _aperture.Position.Scale.Z/2)
                {
                    newZ = _aperture.Position.Scale.Z/2;
                }
                else if (newZ > (_room.WallHeight - _aperture.Position.Scale.Z/2))
                {
                    newZ = _room.WallHeight - _aperture.Position.Scale.Z / 2;
                }

                newInfo.Location = new Distance3(newWallPoint, newZ);
                return true;
            }
            
            return false;
        }
    }
}
