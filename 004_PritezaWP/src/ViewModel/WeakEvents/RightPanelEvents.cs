/*
 * Roots the right panel's weak events: six events of its own for the selected object and for copy,
 * paste and tab page changes, plus one event group per tab. WallTabStates reaches its events
 * through the WallTab group.
 */
using System;
using Alpha;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.UiStates;


namespace Priteza.WP.ViewModel.WeakEvents
{
    public class RightPanelEvents
    {
        public readonly WeakEvent<Action> ClearSelectedObjectInfoEvent = new WeakEvent<Action>();

        public readonly WeakEvent<Action<IPreviewableMetadata>> ShowSelectedObjectInfoEvent =
            new WeakEvent<Action<IPreviewableMetadata>>();

        public readonly WeakEvent<Action<ITexture>> ShowSelectedObjectPreviewEvent = new WeakEvent<Action<ITexture>>();

        public readonly WeakEvent<Action<UiState.TabPage>> TabPageChangedEvent = new WeakEvent<Action<UiState.TabPage>>();

        public readonly WeakEvent<Action<bool>> CopyButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        public readonly WeakEvent<Action<bool>> PasteButtonStateChangedEvent = new WeakEvent<Action<bool>>();

        /// <summary>
        /// The tab groups are public fields that are not readonly, unlike the events. Replacing a
        /// group leaves handlers attached to the old instance. Raisers such as WallTabStates look
        /// the group up again on each raise.
        /// </summary>
        public ApertureTabEvents ApertureTab = new ApertureTabEvents();

        public JointTabEvents JointTab = new JointTabEvents();

        public MuralTabEvents MuralTab = new MuralTabEvents();

        public RoofBevelTabEvents RoofBevelTab = new RoofBevelTabEvents();

        public RegionTabEvents RegionTab = new RegionTabEvents();

        public SaniTabEvents SaniTab = new SaniTabEvents();

        public TileTabEvents TileTab = new TileTabEvents();

        public WallTabEvents WallTab = new WallTabEvents();

        public MaterialTabEvents MaterialTab = new MaterialTabEvents();
    }
}
