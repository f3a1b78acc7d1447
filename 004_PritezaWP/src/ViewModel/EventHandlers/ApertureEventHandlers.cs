/*
 * Keeps the right-panel aperture tab in step with the aperture the framework has selected. The
 * constructor subscribes to aperture invalidation, aperture removal and selection changes. When an
 * aperture becomes selected, SelectionChanged opens the aperture tab, enables its inputs,
 * remembers the aperture and shows its catalog preview, then calls ApertureInvalidated to copy the
 * values. ApertureInvalidated writes only when the invalidated aperture is the currently selected
 * object. A placement-finished event on the event bus switches to the aperture edit-mode tool.
 */
using Alpha;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using static Priteza.WP.Views.CrossBehaviorInteractionEvents;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal class ApertureEventHandlers : UiProxyEventHandlerBase
    {
        /// <summary>
        /// Gives access to both the framework (selection, updates, room) and the UI state that
        /// these handlers write into.
        /// </summary>
        private readonly UiCommandContext _context;

        public ApertureEventHandlers(UiCommandContext context)
        {
            _context = context;
            // Each subscription passes this handler as owner, and the base class supplies its
            // WeakEventHandle.
            _context.Framework.UpdatesManager.Aperture.Invalidated.SubscribeTo(this, ApertureInvalidated);
            _context.Framework.UpdatesManager.Aperture.Removed.SubscribeTo(this, ApertureRemoved);
            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
        }

        public override void EventBusOnEventPushed(IEvent @event)
        {
            // Only the event type matters here; the aperture carried by the event is discarded.
            if (AperturePlaceCarrierMatcher.TryMatch(@event, out _))
                UHelper.SetApertureEditModeTool(_context);
        }

        /// <summary>
        /// Static, so one matcher is shared by every instance of this handler.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, AperturePlacedBehaviorDeactivateEvent, Aperture>
            AperturePlaceCarrierMatcher = new();

        internal void SelectionChanged()
        {
            var selection = _context.Framework.SelectionManager.GetSelection<Aperture>();
            if (selection != null)
            {
                // The aperture tab is opened before its fields are enabled and filled.
                new UApertureTabClick().Run(_context);

                _context.UiState.RightPanel.ApertureTab.ApertureWidthHeightInputEnabled = true;
                _context.UiState.RightPanel.ApertureTab.ApertureMountingHeightInputEnabled = true;
                _context.UiState.RightPanel.ApertureTab.ApertureDistanceInputEnabled = true;
                // Unlike the size and position inputs, opening direction and hinges are enabled
                // only when the aperture's catalog data allows changing them.
                _context.UiState.RightPanel.ApertureTab.ApertureOpeningDirectionInputEnabled =
                    selection.Data.CanChangeOpeningDirection;
                _context.UiState.RightPanel.ApertureTab.ApertureHingesDirectionInputEnabled =
                    selection.Data.CanChangeHinges;
                _context.UiState.RightPanel.ApertureTab.ApertureHingesDirection = selection.HingesDirection;
                _context.UiState.RightPanel.ApertureTab.ApertureMountingDepthInputEnabled = true;
                // Apertures never show the free-position button.
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;

                _context.UiState.Misc.LastSelectedAperture = selection;
                UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.ApertureCatalogDatabase, selection.Data.Metadata);

                // Fills the value fields straight away; the reference check inside passes because
                // the same selection is being handled.
                ApertureInvalidated(selection);
            }
            else
            {
                _context.UiState.RightPanel.ApertureTab.ApertureWidthHeightInputEnabled = false;
                _context.UiState.RightPanel.ApertureTab.ApertureMountingHeightInputEnabled = false;
                _context.UiState.RightPanel.ApertureTab.ApertureDistanceInputEnabled = false;
                _context.UiState.RightPanel.ApertureTab.ApertureOpeningDirectionInputEnabled = false;
                _context.UiState.RightPanel.ApertureTab.ApertureHingesDirectionInputEnabled = false;
                _context.UiState.RightPanel.ApertureTab.ApertureMountingDepthInputEnabled = false;
            }

            // Runs for both branches. The button is hidden only when nothing at all is selected,
            // so a selected item of another type leaves the button to that type's handler.
            if (_context.Framework.SelectionManager.Selection == null && !_context.UiState.IsCreateModeToolActive)
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;
        }

        internal void ApertureInvalidated(Aperture aperture)
        {
            // Invalidations of apertures other than the selected one are ignored.
            if (ReferenceEquals(_context.Framework.SelectionManager.GetSelection<Aperture>(), aperture))
            {
                // Width comes from the X scale and height from the Z scale.
                _context.UiState.RightPanel.ApertureTab.ApertureWidthHeight = aperture.Position.Scale.XZ();
                // The mounting height is the bottom edge, centre Z minus half the Z scale: a
                // centre of 1500 with a height of 1000 gives 1000.
                _context.UiState.RightPanel.ApertureTab.ApertureMountingHeight =
                    aperture.Position.Location.Z - aperture.Position.Scale.Z / 2;
                _context.UiState.RightPanel.ApertureTab.ApertureMountingDepth = aperture.MountingDepth;
                var bindingChild = aperture.GetBindingChild(_context.Framework.Room);
                // Without a binding child the distance field keeps its previous value.
                if (bindingChild != null)
                    _context.UiState.RightPanel.ApertureTab.ApertureDistance = bindingChild.DistanceToStart;
                _context.UiState.RightPanel.ApertureTab.ApertureOpeningDirection = aperture.OpeningDirection;
                _context.UiState.RightPanel.ApertureTab.ApertureHingesDirection = aperture.HingesDirection;
            }
        }

        private void ApertureRemoved(Aperture aperture)
        {
            // Clears the remembered aperture only if the removed aperture is that same object.
            if (ReferenceEquals(_context.UiState.Misc.LastSelectedAperture, aperture))
                _context.UiState.Misc.LastSelectedAperture = null;
        }
    }
}
