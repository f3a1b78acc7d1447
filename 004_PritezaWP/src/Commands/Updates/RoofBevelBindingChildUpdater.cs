/*
 * Binding child updater for a roof bevel that records no offset and moves nothing: when the parent
 * changes, it only reports the bevel as invalidated to the roof bevel updates.
 */
using Priteza.WP.Shared.DataModel.Bindings;
using GalmeRel.Measurements;

namespace Priteza.WP.Commands.Updates
{
    public class RoofBevelBindingChildUpdater : IBindingChildUpdater
    {
        private readonly RoofBevelBindingChild _bindingChild;
        
        public RoofBevelBindingChildUpdater(RoofBevelBindingChild bindingChild)
        {
            _bindingChild = bindingChild;
        }

        public object DataModelTarget => _bindingChild.Item;
        
        public void UpdateBinding(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager) {}

        public void UpdateTarget(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager) {
            updatesManager.RoofBevel.NotifyInvalidated(_bindingChild.Item);
        }
    }

}
