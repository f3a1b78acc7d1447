/*
 * Keeps an aperture placed along the host it is bound to. UpdateBinding measures and stores the
 * distance from the host's middle-left point to the aperture's middle-left point. UpdateTarget
 * later moves the aperture along the host's rotated X axis by that distance, lines its rotation
 * and Y size up with the host, and marks the aperture invalidated. The two methods share only
 * BindingChild.DistanceToStart.
 */
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel;

namespace Priteza.WP.Commands.Updates
{
    public class ApertureBindingChildUpdater : IBindingChildUpdater
    {
        public ApertureBindingChildUpdater(ApertureBindingChild bindingChild)
        {
            BindingChild = bindingChild;
        }

        public ApertureBindingChild BindingChild { get; private set; }
        public object DataModelTarget
        {
            // The model object this updater changes: the aperture item held by the binding child.
            get { return BindingChild.Item; }
        }

        public void UpdateBinding(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager)
        {
            // Records how far the aperture's start edge lies from the host's start (the wall's
            // start), so UpdateTarget can place it again later.
            var childBoundPoint = updateInfo.CurrentLocation.Get2DKeyPointLocation(KeyPoint.MiddleLeft);
            var parentHostPoint = BindingChild.Item.Position.Get2DKeyPointLocation(KeyPoint.MiddleLeft);
            BindingChild.DistanceToStart = parentHostPoint.DistanceTo(childBoundPoint);
        }

        public void UpdateTarget(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager)
        {
            var childBoundPoint = updateInfo.CurrentLocation.Get2DKeyPointLocation(KeyPoint.MiddleLeft);
            // The host's length axis, which is the unit X vector turned by the host's rotation.
            var childBoundPointDirection = Float2.UnitX.Rotate(updateInfo.CurrentLocation.Rotation);

            // Moves from the host's start along its axis by the stored distance plus half the
            // aperture's width.
            var parentHostPoint = childBoundPoint.ToNativeUnits() +
                                  childBoundPointDirection*
                                  (BindingChild.DistanceToStart.ToNativeUnits() +
                                   BindingChild.Item.Position.Scale.X.ToNativeUnits()/2f);

            // Only the plan position moves; the aperture keeps its own Z height. Example: host
            // middle-left at (0,0), rotation 0, DistanceToStart 1 and width 0.8 give a location of
            // (1.4, 0).
            BindingChild.Item.Position.Location =
                GalmeRel.Measurements.Distance3.FromNativeUnits(new Float3(
                        parentHostPoint, BindingChild.Item.Position.Location.Z.ToNativeUnits()));
            BindingChild.Item.Position.Rotation = updateInfo.CurrentLocation.Rotation;
            // The aperture keeps its own width (X) and height (Z) but takes its Y size from the
            // host's current box.
            BindingChild.Item.Position.Scale =
                new GalmeRel.Measurements.Distance3(BindingChild.Item.Position.Scale.X, updateInfo.CurrentLocation.Scale.Y, BindingChild.Item.Position.Scale.Z);

            // Invalidating the aperture lets its dependants rebuild after the move.
            updatesManager.Aperture.NotifyInvalidated(BindingChild.Item);
        }
    }
}
