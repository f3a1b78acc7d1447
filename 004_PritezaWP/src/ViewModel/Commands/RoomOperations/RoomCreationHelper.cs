/*
 * Replaces the framework's current room with a given room and rebuilds the 2D editing setup around
 * it: a fresh floor view, the floor-view clipboard acceptor, a navigation view, and a wall
 * selection when the room has walls. The active tool is cleared and the commands manager emptied
 * before the room is swapped. Framing the view to the room is deferred until the end of the frame.
 */
using System.Linq;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Serialization;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.NavigationView;
using Priteza.WP.Views.TwoD.Universal.WallFloor;

namespace Priteza.WP.ViewModel.Commands.RoomOperations
{
    static class RoomCreationHelper
    {
        public static void CreateRoom(UiCommandContext context, Priteza.WP.Shared.DataModel.Room room)
        {
            UHelper.SetEmptyTool(context);
            context.CommandsManager.Clear();

            context.Framework.Room = room;

            var floorView = new Views.TwoD.FloorView.FloorView(context.Framework, context.UiState.UiAdapter);
            context.UiState.SetView(UiState.ViewType.FloorView | UiState.ViewType.View2D, floorView);
            context.Clipboard.Acceptor = new ViewModel.Commands.CopyPaste.Acceptors.FloorViewAcceptor();

            context.UiState.Misc.MainUiVisible = true;

            var navigationView = new NavigationView(context.Framework, context.UiState.UiAdapter);
            context.UiState.SetNavigationView(navigationView, context.Framework.Animator, Settings.NavigationViewAdditionalScale);

            context.Framework.UpdatesManager.InvalidateRoom();

            //selecting the first wall as a current one
            if (!room.IsEmpty())
            {
                // Only a non-empty room gets its first wall queued for selection and the wall edit
                // tool activated. An empty room keeps no selection and the empty tool set at the
                // start.
                context.Framework.SelectionManager.QueueForSelection(context.Framework.Room.Walls.FirstOrDefault());
                UHelper.SetWallEditModeTool(context);

            }

            context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
            floorView.ExecuteOnceOnFrameEnd(() => ZoomOffsetHelper.FrameAll(context.CurrentView2D, context.Framework.Animator, false, 1.2f));
        }
    }
}
