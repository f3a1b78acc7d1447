/*
 * Turns on typed wall length input while the wall create tool is active, and does nothing
 * otherwise.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Shared;
using Priteza.WP.ViewModel.Commands.CopyPaste;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Constraints;

namespace Priteza.WP.ViewModel.Commands.Walls
{
    class UEnableWallLengthInput : InteractionCommand
    {
        public UEnableWallLengthInput()
        {
        }

        public override void Run(UiCommandContext context)
        {
            if (context.UiState.IsCreateModeToolActive)
            {
                // The length is captured before input is enabled and assigned again afterwards, so
                // the input starts from the value the drawing had.
                var drawingWallLength = context.UiState.RightPanel.WallTab.WallLength;
                context.UiState.RightPanel.WallTab.WallLengthInputEnabled = true;
                context.UiState.RightPanel.WallTab.WallLength = drawingWallLength;
            }
        }

    }
}
