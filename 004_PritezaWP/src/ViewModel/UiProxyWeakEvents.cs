/*
 * Holds one event group object for each UI area (aperture browser, bottom strip, misc, right
 * panel, save UI, side browser, top strip, left panel), each created once at construction.
 * UiProxyEventHandlers reads TopStrip and Misc from it.
 */
using Priteza.WP.ViewModel.WeakEvents;

namespace Priteza.WP.ViewModel
{
    public class UiProxyWeakEvents
    {
        public readonly ApertureBrowserEvents ApertureBrowser = new ApertureBrowserEvents();

        public readonly BottomStripEvents BottomStrip = new BottomStripEvents();

        public readonly MiscEvents Misc = new MiscEvents();

        public readonly RightPanelEvents RightPanel = new RightPanelEvents();

        public readonly SaveUIEvents SaveUI = new SaveUIEvents();

        public readonly SidebrowserEvents Sidebrowser = new SidebrowserEvents();

        public readonly TopStripEvents TopStrip = new TopStripEvents();
        public readonly LeftPanelEvents LeftPanel = new LeftPanelEvents();
    }
}
