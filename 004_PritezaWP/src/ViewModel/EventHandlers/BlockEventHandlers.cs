/*
 * Mirrors the selected mural into the right-panel mural tab and reacts to mural placement and
 * free-movement events. SelectionChanged opens the mural tab, enables its inputs, shows the
 * free-position button, remembers the mural and shows its preview from the project files catalog,
 * then calls MuralInvalidated. MuralInvalidated copies position, rotation and scale only for the
 * currently selected mural. The event bus handler switches to the block edit-mode tool after
 * placement and mirrors the free-movement flag into the bottom strip.
 */
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using static Priteza.WP.Views.CrossBehaviorInteractionEvents;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal class BlockEventHandlers : UiProxyEventHandlerBase
    {
        private readonly UiCommandContext _context;

        public BlockEventHandlers(UiCommandContext context)
        {
            _context = context;

            _context.Framework.UpdatesManager.Mural.Invalidated.SubscribeTo(this, MuralInvalidated);
            _context.Framework.UpdatesManager.Mural.Removed.SubscribeTo(this, MuralRemoved);
            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
        }

        internal void SelectionChanged()
        {
            var selection = _context.Framework.SelectionManager.GetSelection<Mural>();
            if (selection != null)
            {
                // The mural tab is opened first, then its inputs are enabled.
                new UWallMuralTabClick().Run(_context);

                _context.UiState.RightPanel.MuralTab.MuralPositionInputEnabled = true;
                _context.UiState.RightPanel.MuralTab.MuralRotationInputEnabled = true;
                _context.UiState.RightPanel.MuralTab.MuralScaleInputEnabled = true;
                // Murals, unlike apertures, show the free-position button while selected.
                _context.UiState.BottomStrip.FreePositionButtonVisible = true;

                // Remembered so it can be cleared again when this same mural is removed.
                _context.UiState.Misc.LastSelectedMural = selection;
                UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.ProjectFilesCatalogService, selection.Metadata);

                // Fills position, rotation and scale immediately; the selected mural passes the
                // reference check inside.
                MuralInvalidated(selection);
            }
            else
            {
                _context.UiState.RightPanel.MuralTab.MuralPositionInputEnabled = false;
                _context.UiState.RightPanel.MuralTab.MuralRotationInputEnabled = false;
                _context.UiState.RightPanel.MuralTab.MuralScaleInputEnabled = false;
            }

            // Hides the button only when no item of any type is selected and no create tool is
            // active.
            if (_context.Framework.SelectionManager.Selection == null && !_context.UiState.IsCreateModeToolActive)
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;
        }

        private void MuralRemoved(Mural mural)
        {
            if (ReferenceEquals(_context.UiState.Misc.LastSelectedMural, mural))
                _context.UiState.Misc.LastSelectedMural = null;
        }

        internal void MuralInvalidated(Mural mural)
        {
            // Invalidations of murals other than the selected one are ignored.
            if (ReferenceEquals(_context.Framework.SelectionManager.GetSelection<Mural>(),
                    mural))
            {
                // The position combines the 2D top-left key point (the corner USetMuralLocation
                // takes back) with the bottom edge height,
                // centre Z minus half the Z scale; centre 1200 with height 800 gives 800.
                _context.UiState.RightPanel.MuralTab.MuralPosition = new Distance3(
                    mural.Position.Get2DKeyPointLocation(KeyPoint.TopLeft),
                    mural.Position.Location.Z - mural.Position.Scale.Z / 2);
                // Rotation and scale are copied as they are, with no conversion.
                _context.UiState.RightPanel.MuralTab.MuralRotation = mural.Position.Rotation;
                _context.UiState.RightPanel.MuralTab.MuralScale = mural.Position.Scale;
            }
        }

        /// <summary>
        /// Static matcher shared by all instances; it recognises the event sent when mural
        /// placement ends.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent,
                MuralPlaceBehaviorDeactivateEvent, Mural>
            BlockPlaceCarrierMatcher = new();

        public override void EventBusOnEventPushed(IEvent @event)
        {
            // Events are checked in order and only the first match is handled; the carried mural
            // is discarded.
            if (BlockPlaceCarrierMatcher.TryMatch(@event, out _))
                UHelper.SetBlockEditModeTool(_context);
            else if (FreeMovementModeChangeEventMatcher.TryMatch(@event, out var freePositionEnabled))
                _context.UiState.BottomStrip.FreePositionEnabled = freePositionEnabled;
        }

        /// <summary>
        /// Extracts the bool carried by a free-movement change event, which is copied into
        /// FreePositionEnabled.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>
            FreeMovementModeChangeEventMatcher = new();
    }
}
