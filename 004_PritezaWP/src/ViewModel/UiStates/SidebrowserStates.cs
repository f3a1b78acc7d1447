/*
 * Forwards sidebrowser content and selection to views by raising the owner's sidebrowser events
 * with the given arguments. It stores nothing, so nothing can be read back from it. Vendor lists
 * use root category nodes, while series lists and the item fill use child nodes. The loading
 * indicator is toggled by a separate show/hide pair that callers must balance themselves.
 */
using Priteza.WP.Shared.WebProtocol;
using FrontEnd.UnityGL.UI.Containers;

namespace Priteza.WP.ViewModel.UiStates
{
    public class SidebrowserStates
    {
        private readonly UiProxy _owner;

        public SidebrowserStates(UiProxy owner)
        {
            _owner = owner;
        }

        public void FillSidebrowserItems(ChildSidebrowserCategoryNode series, SidebrowserItem[] items)
        {
            // Arrays are passed to handlers by reference, not copied, so later changes by the
            // caller are seen by any handler that keeps them.
            _owner.WeakEvents.Sidebrowser.FillSidebrowserItems.Raise(t => t(series, items));
        }

        public void FillVendorList(RootSidebrowserCategoryNode[] items, string listTitle)
        {
            _owner.WeakEvents.Sidebrowser.FillSidebrowserVendorList.Raise(t => t(items, listTitle));
        }

        public void FillSeriesList(ChildSidebrowserCategoryNode[] items, string listTitle)
        {
            _owner.WeakEvents.Sidebrowser.FillSidebrowserSeriesList.Raise(t => t(items, listTitle));
        }

        public void FillDisplayedSeriesList(ChildSidebrowserCategoryNode[] items)
        {
            _owner.WeakEvents.Sidebrowser.FillSidebrowserDisplayedSeriesList.Raise(t => t(items));
        }

        public void SetSelectedVendor(RootSidebrowserCategoryNode item)
        {
            _owner.WeakEvents.Sidebrowser.SetSelectedVendor.Raise(t => t(item));
        }

        public void SetSelectedSeries(ChildSidebrowserCategoryNode item)
        {
            _owner.WeakEvents.Sidebrowser.SetSelectedSeries.Raise(t => t(item));
        }

        public void ShowSidebrowserLoading()
        {
            _owner.WeakEvents.Sidebrowser.ShowSidebrowserLoading.Raise(t => t());
        }

        public void HideSidebrowserLoading()
        {
            _owner.WeakEvents.Sidebrowser.HideSidebrowserLoading.Raise(t => t());
        }
    }
}
