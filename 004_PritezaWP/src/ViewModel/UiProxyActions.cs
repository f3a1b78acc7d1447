/*
 * Groups the per-area action objects that UiProxy exposes as its Actions field. Each group
 * receives the same owning proxy and the same command context. Because of this, actions started
 * from any panel or strip act on one shared framework, UI state and clipboard. The class adds no
 * behaviour of its own beyond building the groups.
 */
using GalmeRel;
using Priteza.WP.Serialization;
using Priteza.WP.Resources;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Shared.WebProtocol.Grouts;
using Priteza.WP.Shared.WebProtocol.RoomObjects;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.Utils;
using Priteza.WP.Views.TwoD;
using Priteza.WP.ViewModel.Actions;

namespace Priteza.WP.ViewModel
{
    public class UiProxyActions
    {
        public readonly BottomStripActions BottomStrip;
        public readonly InputActions Input;
        public readonly MiscActions Misc;
        public readonly QuickRoomSelectionActions QuickRoomSelection;
        public readonly LeftPanelActions LeftPanel;
        public readonly RightPanelActions RightPanel;
        public readonly TopStripActions TopStrip;
        public readonly CameraSliderActions CameraSlider;
        public readonly SaveUIActions SaveUI;
        public readonly SidebrowserActions Sidebrowser;

        /// <summary>
        /// Every group is created once here and kept in a readonly field, so callers always reach
        /// the same instances for the life of the proxy.
        /// </summary>
        public UiProxyActions(UiProxy owner, UiCommandContext context)
        {
            LeftPanel = new LeftPanelActions(owner, context);
            BottomStrip = new BottomStripActions(owner, context);
            Input = new InputActions(owner, context);
            Misc = new MiscActions(owner, context);
            QuickRoomSelection = new QuickRoomSelectionActions(owner, context);
            TopStrip = new TopStripActions(owner, context);
            CameraSlider = new CameraSliderActions(owner, context);
            SaveUI = new SaveUIActions(owner, context);
            Sidebrowser = new SidebrowserActions(owner, context);
            RightPanel = new RightPanelActions(owner, context);
        }
    }
}
