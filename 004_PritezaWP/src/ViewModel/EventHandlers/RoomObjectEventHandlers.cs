/*
 * Keeps the sanitary tab and bottom strip in step with the selected room object. The constructor
 * subscribes to room-object invalidation, room-object removal and selection changes. A selection
 * change opens the sani tab and sets the field states, then calls RoomObjectInvalidated to copy
 * position, rotation and size into the tab. Bus events switch to the room-object edit tool when
 * placement ends, and mirror the free-movement flag onto the bottom strip. LastSelectedRoomObject
 * is cleared when that exact object is removed.
 */
using System.Linq;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using static Priteza.WP.Views.CrossBehaviorInteractionEvents;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal class RoomObjectEventHandlers : UiProxyEventHandlerBase
    {
        private readonly UiCommandContext _context;

        /// <summary>
        /// Static matcher that recognises the placement-deactivate event and extracts the room
        /// object it carries.
        /// </summary>
        private static readonly ItemCarrierMatcher<IEvent, RoomObjectPlaceBehaviorDeactivateEvent, RoomObject> RoomObjectPlaceCarrierMatcher = new ItemCarrierMatcher<IEvent, RoomObjectPlaceBehaviorDeactivateEvent, RoomObject>();
        private static readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> FreeMovementModeChangeEventMatcher = new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>();

        public RoomObjectEventHandlers(UiCommandContext context)
        {
            _context = context;

            // These handlers fire for every invalidated or removed room object, so each handler
            // filters by selection or by reference itself.
            _context.Framework.UpdatesManager.RoomObject.Invalidated.SubscribeTo(this, RoomObjectInvalidated);
            _context.Framework.UpdatesManager.RoomObject.Removed.SubscribeTo(this, RoomObjectRemoved);
            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
        }

        internal void SelectionChanged()
        {
            var roomObject = _context.Framework.SelectionManager.GetSelection<RoomObject>();

            if (roomObject != null)
            {
                new USaniTabClick().Run(_context);

                var mural = roomObject.GetBoundChildren<SanitaryMural>(_context.Framework.Room).FirstOrDefault();
                // The input fields are editable only when the object has no bound SanitaryMural
                // child; an object bound to a mural gets false.
                _context.UiState.RightPanel.SaniTab.SaniInputFieldsState = mural == null;
                _context.UiState.RightPanel.SaniTab.SaniObjectRotationInputFieldState = true;

                _context.UiState.BottomStrip.FreePositionButtonVisible = true;

                _context.UiState.Misc.LastSelectedRoomObject = roomObject;

                UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.RoomObjectCatalogService, roomObject.Data.Metadata);

                // Reuses the invalidation handler to fill the tab; its reference check passes
                // because roomObject is the current selection.
                RoomObjectInvalidated(roomObject);
            }
            else
                _context.UiState.RightPanel.SaniTab.SaniInputFieldsState = false;

            // Runs after both branches. With nothing selected and no create-mode tool active, the
            // button is hidden; a selection of another type leaves the button as it was.
            if (_context.Framework.SelectionManager.Selection == null && !_context.UiState.IsCreateModeToolActive)
            {
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;
            }
        }

        public override void EventBusOnEventPushed(IEvent @event)
        {
            // The early return means a placement-end event never reaches the free-movement check.
            if (RoomObjectPlaceCarrierMatcher.TryMatch(@event, out RoomObject roomObject))
            {
                UHelper.SetRoomObjectEditModeTool(_context);
                return;
            }

            if (FreeMovementModeChangeEventMatcher.TryMatch(@event, out bool item))
            {
                _context.UiState.BottomStrip.FreePositionEnabled = item;
            }
        }

        internal void RoomObjectInvalidated(RoomObject ro)
        {
            // Compares references, so only the exact selected instance updates the tab.
            if (ReferenceEquals(_context.Framework.SelectionManager.GetSelection<RoomObject>(), ro))
            {
                // The horizontal position comes from the top-left key point, and the height is
                // Location.Z minus half of Scale.Z; for example, Z 120 with scale Z 40 gives 100.
                _context.UiState.RightPanel.SaniTab.SaniObjectPosition = new Distance3(ro.Position.Get2DKeyPointLocation(KeyPoint.TopLeft), ro.Position.Location.Z - ro.Position.Scale.Z / 2f);
                _context.UiState.RightPanel.SaniTab.SaniObjectRotation = ro.Position.Rotation;
                _context.UiState.RightPanel.SaniTab.SaniObjectSize = ro.Position.Scale;
            }
        }

        private void RoomObjectRemoved(RoomObject roomObject)
        {
            // Clears the remembered object only when the removed one is that same instance.
            if (ReferenceEquals(_context.UiState.Misc.LastSelectedRoomObject, roomObject))
            {
                _context.UiState.Misc.LastSelectedRoomObject = null;
            }
        }
    }
}
