/*
 * Toggles the pan tool from the bottom strip. Turning it off puts back the edit tool that fits the
 * right panel's active tab and clears the pan flag. Turning it on first leaves a wall-drawing
 * view, then selects the pan tool and clears the ruler and wall-draw flags, so that none of these
 * stays shown as held next to pan. The UiState flags pick the branch and are written last in each
 * branch.
 */
using System;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.WallDrawingView;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// Toggles the pan tool. This command is used when the toggle button is pressed and can change the tool to any other
    /// tool if the region editing mode currently is enabled.
    /// This command only works in a 2d view.
    /// </summary>
    internal class USetPanTool : InteractionCommand
    {
        public USetPanTool()
        {
        }

        public override void Run(UiCommandContext context)
        {
            if (context.UiState.BottomStrip.PanButtonState)
            {
                // Sani, Mural, Wall and Aperture each have their own edit tool; Tile, Region,
                // Joint and Material all share the region edit tool.
                if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Sani)
                {
                    UHelper.SetRoomObjectEditModeTool(context);
                }
                else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Mural)
                {
                    UHelper.SetBlockEditModeTool(context);
                }
                else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Wall)
                {
                    UHelper.SetWallEditModeTool(context);
                    // After the wall edit tool is set, this event passes on the wall tab's current
                    // orthogonal setting; it goes through CurrentView2D, so a 2D view is needed
                    // here.
                    context.CurrentView2D.ToolManager2D.EventBus.PushEvent(
                        new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
                }
                else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Aperture)
                {
                    UHelper.SetApertureEditModeTool(context);
                }
                else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Tile ||
                         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Region ||
                         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Joint ||
                         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Material)
                {
                    UHelper.SetRegionEditModeTool(context);
                }
                else
                {
                    // An unlisted tab throws before the flag is cleared, so PanButtonState stays
                    // true.
                    throw new NotImplementedException($"This tab is not implemented");
                }

                context.UiState.BottomStrip.PanButtonState = false;
            }
            else
            {
                // A wall-drawing view is switched away from before the pan tool is set.
                if (context.CurrentView is WallDrawingView)
                {
                    UHelper.SwitchFromRegionOrWallDrawingView(context);
                }

                // Enable Pan tool
                UHelper.SetPanTool(context);
                context.UiState.BottomStrip.PanButtonState = true;
                context.UiState.BottomStrip.RulerButtonState = false;
                context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;
            }
        }
    }
}
