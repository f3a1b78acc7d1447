/*
 * Keeps a room object attached to its binding parent through the shared rectangular helper, then
 * marks the moved object invalidated in the room object updates.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands.Updates
{
    public class RoomObjectBindingChildUpdater : IBindingChildUpdater
    {
        private readonly RoomObjectBindingChild _bindingChild;

        public RoomObjectBindingChildUpdater(RoomObjectBindingChild bindingChild)
        {
            _bindingChild = bindingChild;
        }

        public object DataModelTarget => _bindingChild.Item;
            
        public void UpdateBinding(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager) {
            RectangularObjectBindingChildUpdaterHelper.UpdateBinding(updateInfo, _bindingChild);
        }

        /// <summary>
        /// Relies on the relative angle and location stored by an earlier UpdateBinding, and
        /// notifies only after the object has been moved.
        /// </summary>
        public void UpdateTarget(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager)
        {
            RectangularObjectBindingChildUpdaterHelper.UpdateTarget(updateInfo, _bindingChild);
            updatesManager.RoomObject.NotifyInvalidated(_bindingChild.Item);
        }
    }

}
