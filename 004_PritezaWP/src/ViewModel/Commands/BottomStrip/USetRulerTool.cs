/*
 * Toggles the ruler tool from the bottom strip, mirroring the pan toggle. Turning it off restores
 * the edit tool that matches the right panel's active tab and clears the ruler flag. Turning it on
 * first leaves a wall-drawing view, then selects the ruler tool and clears the pan and wall-draw
 * flags, so the ruler is the only one of these modes shown as held. The UiState flags decide the
 * branch and are updated last.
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
    /// Toggles the ruler tool. This command is used when the toggle button is pressed and can change the tool to any other
    /// tool if the region editing mode currently is enabled.
    /// This command only works in a 2d view.
    /// </summary>
    internal class USetRulerTool : InteractionCommand
    {
        public USetRulerTool()
        {
        }

        public override void Run(UiCommandContext context)
        {
            if (context.UiState.BottomStrip.RulerButtonState)
            {
                // Sani, Mural, Wall and Aperture map to their own edit tools; Tile, Region, Joint
                // and Material share the region edit tool.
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
                    // The wall tab's orthogonal setting is pushed again once the wall edit tool is
                    // active; the push goes through CurrentView2D, so a 2D view must be current.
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
                    // Any other tab throws here, before RulerButtonState is reset, leaving the
                    // ruler shown as on.
                    throw new NotImplementedException($"This tab is not implemented");
                }

                context.UiState.BottomStrip.RulerButtonState = false;
            }
            else
            {
                // Leaving a wall-drawing view comes before the ruler tool is selected.
                if (context.CurrentView is WallDrawingView)
                {
                    UHelper.SwitchFromRegionOrWallDrawingView(context);
                }

                // Enable Ruler tool
                UHelper.SetRulerTool(context);
                context.UiState.BottomStrip.RulerButtonState = true;
                context.UiState.BottomStrip.PanButtonState = false;
                context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;
            }
        }
    }
}
