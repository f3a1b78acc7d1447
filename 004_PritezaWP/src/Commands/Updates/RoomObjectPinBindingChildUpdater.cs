/*
 * Attaches a room object by a pin to a parent's socket. The relative angle is recorded through the
 * shared helper, but placement ignores the stored relative location: the location is recomputed
 * from the pin, the item's scale and the parent's current location and rotation.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands.Updates
{
    public class RoomObjectPinBindingChildUpdater : IBindingChildUpdater
    {
        private readonly RoomObjectPinBindingChild _bindingChild;

        public RoomObjectPinBindingChildUpdater(RoomObjectPinBindingChild bindingChild)
        {
            _bindingChild = bindingChild;
        }

        public object DataModelTarget => _bindingChild.Item;

        public void UpdateBinding(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager) {
            RectangularObjectBindingChildUpdaterHelper.UpdateBinding(updateInfo, _bindingChild);
        }

        public void UpdateTarget(BindingUpdateInfo updateInfo, IUpdatesManager updateManager)
        {
            _bindingChild.Item.Position.Rotation = updateInfo.CurrentLocation.Rotation + _bindingChild.RelativeAngle;
            _bindingChild.Item.Position.Location = _bindingChild.Pin.GetPinToSocketLocation(_bindingChild.Item.Position.Scale, updateInfo.CurrentLocation.Location, updateInfo.CurrentLocation.Rotation);
            // Marks the item invalidated only after both rotation and location are set.
            updateManager.RoomObject.NotifyInvalidated(_bindingChild.Item);
        }
    }

}
