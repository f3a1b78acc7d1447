/*
 * Toggles wall drawing from the draw-wall button. A closed room gets a message dialog and no mode
 * change; otherwise the button's held state decides whether drawing starts or ends.
 */
using System;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.ViewModel.Commands.CopyPaste.Acceptors;
using Newtonsoft.Json.Linq;
using GalmeRel;
using Priteza.WP.ViewModel.Commands.CopyPaste;
using Priteza.WP.Serialization;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Helpers;

namespace Priteza.WP.ViewModel.Commands.Walls
{
    class UDrawWallButtonClick : InteractionCommand
    {
        public UDrawWallButtonClick()
        {
        }

        public override void Run(UiCommandContext context)
        {
            if (context.Framework.Room.IsClosed())
            {
                var dialog = new DialogParameters
                {
                    Type = DialogParameters.DialogType.Message,
                    DialogConfirmAction = () =>
                    {
                        context.UiState.HideDialog();
                    },
                    DialogText = Localization.Get("CORE_MESSAGEBOX_ROOM_CLOSED_TEXT"),
                    DialogTitle = Localization.Get("CORE_MESSAGEBOX_ROOM_CLOSED_TITILE")
                };
                context.UiState.DisplayDialog(dialog);
            }
            else
            {
                // Starting: if the current 2D view is not a FloorView, the floor view is set
                // first. Then the create tool is activated, the right panel switches to its Wall
                // page, and the orthogonal state is pushed to the view's tool event bus.
                if (!context.UiState.RightPanel.WallTab.WallDrawButtonHeld)
                {
                    // The as-cast gives null both for any other view type and for no view at all,
                    // so either case leads to the floor-view switch.
                    var floorView = context.CurrentView2D as FloorView;
                    if (floorView == null)
                    {
                        ViewModel.Commands.TopStrip.UFloorViewButtonClick.SetFloorView(context);
                    }
                    UHelper.SetWallCreateModeTool(context);
                    context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Wall;
                    context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
                }
                else
                {
                    // Ending: the drawing view is left and the wall edit tool restored.
                    UHelper.SwitchFromRegionOrWallDrawingView(context);
                    UHelper.SetWallEditModeTool(context);
                }
            }
        }
    }
}
