/*
 * Turns a placement position into a room object's mounting point: X and Y pass through unchanged,
 * and Z comes from the object's mounting height, pivot location and height dimension.
 */
namespace Priteza.WP.Views.Helpers
{
    using GalmeRel.Measurements;
    using Priteza.WP.Shared.DataModel;

    public static class RoomObjectPlacementHelper
    {
        public static Distance3 GetRoomObjectMountingPosition(Distance3 position, RoomObjectData data)
        {
            Distance mountingX = position.X;
            Distance mountingY = position.Y;
            var dataMountingHeightZ = data.MountingHeight;
            var dataMountingPivotLocation = data.MountingPivotLocation;
            Distance3 dataDimensions = data.Dimensions;
            var mountingZ = dataMountingHeightZ - dataMountingPivotLocation * dataDimensions.Z;
            // E.g. MountingHeight 1.0, pivot 0.5, Dimensions.Z 0.4: 1.0 - 0.5 * 0.4 = 0.8, plus
            // 0.4 / 2 gives Z = 1.0.
            return new Distance3(mountingX, mountingY, mountingZ + data.Dimensions.Z / 2f);
        }
    }
}
