/*
 * Keeps a box-positioned child in a fixed pose relative to its binding parent. UpdateBinding
 * records the child's offset in the parent's unrotated frame around CurrentOrigin; UpdateTarget
 * replays it against the parent's current rotation and origin.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands.Updates {
internal static class RectangularObjectBindingChildUpdaterHelper {
    public static void UpdateBinding<T>(BindingUpdateInfo updateInfo, RectangularObjectBindingChildBase<T> bindingChild) where T : IBoxPositionedItem {
        Angle relativeAngle = updateInfo.CurrentLocation.Rotation;
        bindingChild.RelativeAngle = bindingChild.Item.Position.Rotation - relativeAngle;
        Distance3 relativeLocation = bindingChild.Item.Position.Location - updateInfo.CurrentOrigin;
        // Rotating by minus the parent angle stores an unrotated offset, so UpdateTarget with
        // unchanged info puts the child back.
        Distance3 zeroRotationLocation = relativeLocation.RotateAround(Float3.UnitZ, -relativeAngle);
        bindingChild.RelativeLocation = zeroRotationLocation;
    }

    public static void UpdateTarget<T>(BindingUpdateInfo updateInfo, RectangularObjectBindingChildBase<T> bindingChild) where T : IBoxPositionedItem {
        Angle currentAngle = updateInfo.CurrentLocation.Rotation;
        Distance3 currentRotatedPoint = bindingChild.RelativeLocation.RotateAround(Float3.UnitZ, currentAngle);
        bindingChild.Item.Position.Rotation = currentAngle + bindingChild.RelativeAngle;
        bindingChild.Item.Position.Location = (updateInfo.CurrentOrigin + currentRotatedPoint);
    }
}
}
