/*
 * Keeps the roof bevel tab in step with the selected roof bevel. On selection it runs the same
 * tab-click command as murals, enables the bevel inputs through a single flag, remembers the bevel
 * and shows a preview built from new roof metadata, then calls RoofBevelInvalidated.
 * RoofBevelInvalidated copies mounting height, depth and angle only for the currently selected
 * bevel. A placement-finished event switches to the roof bevel edit-mode tool.
 */
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using static Priteza.WP.Views.CrossBehaviorInteractionEvents;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal class RoofBevelEventHandlers : UiProxyEventHandlerBase
    {
        private readonly UiCommandContext _context;

        public RoofBevelEventHandlers(UiCommandContext context)
        {
            _context = context;

            _context.Framework.UpdatesManager.RoofBevel.Invalidated.SubscribeTo(this, RoofBevelInvalidated);
            _context.Framework.UpdatesManager.RoofBevel.Removed.SubscribeTo(this, RoofBevelRemoved);

            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
        }

        void SelectionChanged()
        {
            var selection = _context.Framework.SelectionManager.GetSelection<RoofBevel>();
            if (selection != null)
            {
                // Runs the same command as mural selection, so the bevel is edited from that tab.
                new UWallMuralTabClick().Run(_context);
             
				// One flag enables or disables every bevel input together.
				_context.UiState.RightPanel.RoofBevelTab.RoofBevelInputFieldsState = true;
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;

                _context.UiState.Misc.LastSelectedRoofBevel = selection;

                // The preview uses a freshly created RoofMetadata rather than metadata taken from
                // the selected bevel.
                UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.ProjectFilesCatalogService, new RoofBevel.RoofMetadata());

                RoofBevelInvalidated(selection);
            }
            else
            {
                _context.UiState.RightPanel.RoofBevelTab.RoofBevelInputFieldsState = false;
            }
        }

        void RoofBevelRemoved(RoofBevel roofBevel)
        {
            // Clears the remembered bevel only if it is the removed object.
            if (ReferenceEquals(_context.UiState.Misc.LastSelectedRoofBevel, roofBevel))
                _context.UiState.Misc.LastSelectedRoofBevel = null;
        }
        
        void RoofBevelInvalidated(RoofBevel roofBevel)
        {
            // Invalidations of bevels other than the selected one are ignored.
            if (ReferenceEquals(_context.Framework.SelectionManager.GetSelection<RoofBevel>(), roofBevel))
            {
                // The mounting height is computed by the bevel from the room's wall height.
                _context.UiState.RightPanel.RoofBevelTab.RoofBevelMountingheight =
                    roofBevel.GetMountingHeight(_context.Framework.Room.WallHeight);
                _context.UiState.RightPanel.RoofBevelTab.RoofBevelDepth = roofBevel.Depth;
                _context.UiState.RightPanel.RoofBevelTab.RoofBevelAngle = roofBevel.Angle;
            }
        }

        /// <summary>
        /// Static matcher shared by all instances; the carried bevel is not used.
        /// </summary>
        static readonly ItemCarrierMatcher<IEvent, RoofBevelPlaceBehaviorDeactivateEvent, RoofBevel> RoofBevelPlaceCarrierMatcher = new();

        public override void EventBusOnEventPushed(IEvent @event)
        {
            if (RoofBevelPlaceCarrierMatcher.TryMatch(@event, out _))
                UHelper.SetRoofBevelEditModeTool(_context);
        }
    }
}
