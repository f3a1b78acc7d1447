/*
 * Keeps a sanitary mural in a fixed pose relative to its binding parent through the shared
 * rectangular helper and reports each move to the mural updates.
 */
using GalmeRel.Measurements;
using Priteza.WP.Shared.DataModel.Bindings;

namespace Priteza.WP.Commands.Updates
{
    public class SanitaryMuralBindingChildUpdater : IBindingChildUpdater
    {
        private readonly SanitaryMuralBindingChild _bindingChild;
        
        public SanitaryMuralBindingChildUpdater(SanitaryMuralBindingChild bindingChild)
        {
            _bindingChild = bindingChild;
        }

        public object DataModelTarget => _bindingChild.Item;

        public void UpdateBinding(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager) {
            RectangularObjectBindingChildUpdaterHelper.UpdateBinding(updateInfo, _bindingChild);
        }

        /// <summary>
        /// Relies on the relative angle and location stored by an earlier UpdateBinding; the
        /// notification comes after the mural is moved.
        /// </summary>
        public void UpdateTarget(BindingUpdateInfo updateInfo, IUpdatesManager updatesManager) {
            RectangularObjectBindingChildUpdaterHelper.UpdateTarget(updateInfo, _bindingChild);
            updatesManager.Mural.NotifyInvalidated(_bindingChild.Item);
        }
    }

}
