/*
 * Keeps the wall tab, the region tab and the active tool in step with wall selection and
 * wall-drawing events. The constructor subscribes to wall invalidation, wall removal and selection
 * changes. Selecting a wall opens the tile tab in region view or the wall-mural tab otherwise,
 * enables the inputs, remembers the wall, and calls WallInvalidated to fill length and thickness.
 * Bus events mirror orthogonal mode and typed lengths. When wall drawing ends or the room closes,
 * the handler leaves the drawing view, refreshes the room, switches to the wall edit tool, queues
 * the last wall for selection and frames the view. A drawing reset returns to the create tool, and
 * next/previous events run the iteration command.
 */
using System;
using System.Linq;
using Alpha;
using GalmeRel.Measurements;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using Priteza.WP.ViewModel.Commands.Shared;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal class WallEventHandlers : UiProxyEventHandlerBase
    {
        private readonly UiCommandContext _context;

        private static readonly ItemCarrierMatcher<IEvent, OrthogonalModeChangeEvent, bool> OrthogonalModeChangeEventMatcher = new ItemCarrierMatcher<IEvent, OrthogonalModeChangeEvent, bool>();
        private static readonly ItemCarrierMatcher<IEvent, NextPreviousWallChangeEvent, WallIterationType> NextPreviousWallEventMatcher = new ItemCarrierMatcher<IEvent, NextPreviousWallChangeEvent, WallIterationType>();
        private static readonly ItemCarrierMatcher<IEvent, WallLengthChangeKeyboardInputEvent, Distance> WallLengthInputChangedEventMatcher = new ItemCarrierMatcher<IEvent, WallLengthChangeKeyboardInputEvent, Distance>();

        public WallEventHandlers(UiCommandContext context)
        {
            _context = context;
            _context.Framework.UpdatesManager.Wall.Invalidated.SubscribeTo(this, WallInvalidated);
            _context.Framework.UpdatesManager.Wall.Removed.SubscribeTo(this, WallRemoved);
            _context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
        }

        internal void SelectionChanged()
        {
            var wall = _context.Framework.SelectionManager.GetSelection<Wall>();

            if (wall != null)
            {
                if (UHelper.RegionViewActive(_context))
                {
                    new UTileTabClick().Run(_context);
                }
                else
                {
                    new UWallMuralTabClick().Run(_context);
                }

                _context.UiState.RightPanel.WallTab.WallLengthInputEnabled = true;
                _context.UiState.RightPanel.WallTab.WallThicknessInputEnabled = true;

                // Walls hide the free-position button, whereas room-object selection shows it.
                _context.UiState.BottomStrip.FreePositionButtonVisible = false;

                _context.UiState.Misc.LastSelectedWall = wall;

                // The preview is given a freshly constructed WallMetadata, not data taken from the
                // selected wall.
                UiProxyEventHandlers.ShowItemPreview(_context, _context.UiState.ProjectFilesCatalogService, new Wall.WallMetadata());

                // Fills length and thickness; the selection check inside passes because wall is
                // the current selection.
                WallInvalidated(wall);
            }
            else
            {
                // With no selection, the length input is disabled only outside wall drawing view;
                // inside that view it keeps its state, while thickness is always disabled.
                if (!_context.UiState.ActiveViewType.Has(UiState.ViewType.WallDrawingView))
                {
                    _context.UiState.RightPanel.WallTab.WallLengthInputEnabled = false;
                }
                _context.UiState.RightPanel.WallTab.WallThicknessInputEnabled = false;
            }
        }

        internal void WallInvalidated(Wall wall)
        {
            // Only the selected wall updates the tab, and the length is recomputed through
            // Length() on each invalidation.
            if (_context.Framework.SelectionManager.GetSelection<Wall>() == wall)
            {
                _context.UiState.RightPanel.WallTab.WallLength = wall.Length();
                _context.UiState.RightPanel.WallTab.WallThickness = wall.Thickness;
            }
        }

        private void WallRemoved(Wall wall)
        {
            if (ReferenceEquals(_context.UiState.Misc.LastSelectedWall, wall))
            {
                _context.UiState.Misc.LastSelectedWall = null;
            }

            // After a removal in region view, a region view with no Face disables both region
            // drawing buttons.
            if (_context.UiState.ActiveViewType.Has(UiState.ViewType.RegionView))
            {
                // ActiveViewType and ActiveView2D must agree; region view type with another view
                // object throws.
                if (!(_context.UiState.ActiveView2D is RegionView regionView))
                {
                    throw new InvalidOperationException("Not region view with Region View type");
                }

                if (regionView.Face == null)
                {
                    _context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = false;
                    _context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled = false;
                }
            }
        }

        public override void EventBusOnEventPushed(IEvent @event)
        {
            if (OrthogonalModeChangeEventMatcher.TryMatch(@event, out bool orthogonalEnabled))
            {
                _context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled = orthogonalEnabled;
                // Returning here skips every later check for orthogonal events, unlike the length
                // branch below, which falls through.
                return;
            }

            if (WallLengthInputChangedEventMatcher.TryMatch(@event, out Distance len))
            {
                _context.UiState.RightPanel.WallTab.WallLength = len;
            }

            // Built anew on each call; it accepts either event type unconditionally, since both
            // predicates return true.
            var matcher = new Matcher<IEvent>();
            matcher.Add<WallDrawingBehaviorDeactivateEvent>(t => true);
            matcher.Add<RoomClosedEvent>(t => true);
            if (matcher.Matches(@event))
            {
                UHelper.SwitchFromRegionOrWallDrawingView(_context);
                // The room is refreshed immediately before the tool switch and the selection
                // request. LastOrDefault queues null when the room has no walls.
                _context.Framework.UpdatesManager.InvalidateRoomImmidiate();
                UHelper.SetWallEditModeTool(_context);
                _context.Framework.SelectionManager.QueueForSelection(_context.Framework.Room.Walls.LastOrDefault());
                ZoomOffsetHelper.FrameAll(_context.CurrentView2D, _context.Framework.Animator, false, 1.2f);
            }

            matcher = new Matcher<IEvent>();
            // A reset of wall drawing goes back to the wall create tool rather than ending
            // drawing.
            matcher.Add<WallDrawingBehaviorResetEvent>(t => true);
            if (matcher.Matches(@event))
            {
                UHelper.SetWallCreateModeTool(_context);
            }

            if (NextPreviousWallEventMatcher.TryMatch(@event, out WallIterationType wallIterationType))
            {
                // The carried iteration type selects the direction; the command itself performs
                // the move.
                new UNextPreviousWallIterationCommand(wallIterationType).Run(_context);
            }
        }
    }
}
