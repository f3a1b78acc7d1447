/*
 * Holds two wall commands. UButtonOrthoModeClick flips the right panel's orthogonal-mode flag and
 * tells the current 2D view's tool event bus the new value. UCloseRoom adds a closing wall between
 * the first two WallKnot1 knots of an open room and reports failed checks through message dialogs.
 * It then selects the room's last wall and frames the view.
 */
using System;
using Alpha;
using Priteza.WP.Views.TwoD.FloorView;
using Newtonsoft.Json.Linq;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Commands;
using GalmeRel;
using Priteza.WP.Shared;
using System.Linq;
using Priteza.WP.DataModel.Helpers;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.NavigationView;
using Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors;
using Priteza.WP.Presentation;
using Priteza.WP.Resources;
using Priteza.WP.Views.TwoD.Output;
using Priteza.WP.Presentation.PdfOutput;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.Shared.WebProtocol;

namespace Priteza.WP.ViewModel.Commands.Walls
{
    class UButtonOrthoModeClick : InteractionCommand
    {
        public UButtonOrthoModeClick()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // The event carries the negated value before the flag is stored, so the view and the
            // panel both end up with the new state. Without a 2D view, only the flag changes.
            bool orthoModeOn = context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled;
            if (context.CurrentView2D != null)
            {
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(!orthoModeOn));
            }
            context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled = !orthoModeOn;
        }

    }

    class UCloseRoom : InteractionCommand
    {
        public UCloseRoom()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // Nothing happens when there is no 2D view or when the room is already closed.
            if (context.CurrentView2D == null)
                return;

            if (context.Framework.Room.IsClosed())
                return;

            // With fewer than two walls, a dialog reports too few walls and the room is left as it
            // is.
            if (context.Framework.Room.Walls.Count < 2)
            {
                var dialogP = new DialogParameters
                {
                    Type = DialogParameters.DialogType.Message,
                    DialogConfirmAction = () =>
                    {
                        context.UiState.HideDialog();
                    },
                    DialogText = Localization.Get("CORE_MESSAGEBOX_CLOSE_ROOM_NOT_ENOUGHT_WALLS_TEXT"),
                    DialogTitle = Localization.Get("CORE_MESSAGEBOX_CLOSE_ROOM_NOT_ENOUGHT_WALLS_TITLE")
                };
                context.UiState.DisplayDialog(dialogP);
                return;
            }


            var roomKnots = context.Framework.Room.EnumerateKnots().OfType<WallKnot1>().ToList();
            // With more than two WallKnot1 knots the command stops at a second dialog, so a
            // closing wall is only attempted when at most two such knots remain.
            if (roomKnots.Count > 2)
            {
                var dialogP = new DialogParameters
                {
                    Type = DialogParameters.DialogType.Message,
                    DialogConfirmAction = () =>
                    {
                        context.UiState.HideDialog();
                    },
                    DialogText = Localization.Get("CORE_MESSAGEBOX_CLOSE_ROOM_CANT_FIND_WALLS_TEXT"),
                    DialogTitle = Localization.Get("CORE_MESSAGEBOX_CLOSE_ROOM_CANT_FIND_WALLS_TITLE")
                };
                context.UiState.DisplayDialog(dialogP);
                return;
            }

            // In the wall drawing view the command first switches back to the edit tool and
            // re-sends the orthogonal state. It then reads the knots again so the wall is built
            // from the list as it stands after the switch.
            if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallDrawingView))
            {
                UHelper.SwitchFromRegionOrWallDrawingView(context);
                UHelper.SetWallEditModeTool(context);
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
                roomKnots = context.Framework.Room.EnumerateKnots().OfType<WallKnot1>().ToList();
            }

            // The new wall joins the first knot's location to the second's, using the default wall
            // thickness.
            var createWallCommand = new CreateAttachedWallCommand(
                context.Framework.Room,
                roomKnots[0].Location,
                roomKnots[1].Location,
                Settings.DefaultWallThickness);

            context.CommandsManager.DoAndCommit(createWallCommand);

            context.Framework.UpdatesManager.InvalidateRoom();

            // The room's last wall is queued for selection, and the whole room is then framed with
            // a 1.2 factor.
            context.Framework.SelectionManager.QueueForSelection(context.Framework.Room.Walls.LastOrDefault());

            ZoomOffsetHelper.FrameAll(context.CurrentView2D, context.Framework.Animator, false, 1.2f);
        }
    }
}
