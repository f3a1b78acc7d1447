/*
 * Switches the UI to the floor in 2D, either as a region-editing view or as the plain floor plan
 * view. Run does nothing when the FloorView flag is already active; otherwise it calls
 * SetFloorView, which UDeleteAllCommand also calls directly after resetting the room. The Tile,
 * Region, Joint and Material tabs get a region view of the floor face with a FloorLining. Any
 * other tab gets a FloorView, a floor clipboard acceptor and a tool chosen from the bottom strip
 * and the right panel.
 */
using Alpha;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.RegionView.Linings;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	public class UFloorViewButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			if (context.UiState.ActiveViewType.Has(UiState.ViewType.FloorView)) { return; }

			SetFloorView(context);
		}

		public static void SetFloorView(UiCommandContext context)
		{
			if (context.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile ||
			    context.UiState.LeftPanel.ActiveTab == UiState.Tab.Region ||
			    context.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint || 
				context.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
			{
				// stop selecting object (shapes)
				context.Framework.SelectionManager.QueueForDeselect();

				// An empty room has no floor, so both the face and the floor object reach
				// SetRegionView as null.
				var floorFace = context.Framework.Room.IsEmpty() ? null : context.Framework.Room.Floor.Face;
				var floor = context.Framework.Room.IsEmpty() ? null : (object) context.Framework.Room.Floor;
				var floorLining = new FloorLining(context.Framework, context.Framework.UpdatesManager);
				// The view type is a flag combination that includes FloorView, which is the flag
				// Run's Has check looks for.
				UHelper.SetRegionView(context, floorFace, floor, floorLining, UiState.ViewType.FloorView | UiState.ViewType.RegionView | UiState.ViewType.View2D);
				UHelper.SetRegionEditModeTool(context);
			}
			else
			{
				var view2d = new FloorView(context.Framework, context.UiState.UiAdapter);
				context.UiState.SetViewAndTryFrameAll(UiState.ViewType.FloorView | UiState.ViewType.View2D, view2d, context.Framework.Animator, false);
				context.Clipboard.Acceptor = new CopyPaste.Acceptors.FloorViewAcceptor();

				context.UiState.RightPanel.WallTab.CloseRoomButtonEnabled = true;
				context.UiState.RightPanel.WallTab.WallOrthogonalModeButtonEnabled = true;	// was disabled due to how can moves handled
				context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;
				// Tool priority is the pan button, then the ruler button, then the tool matching
				// the right panel's active page; a page not listed throws NotImplementedException.
				if (context.UiState.BottomStrip.PanButtonState)
				{
					UHelper.SetPanTool(context);
				}
				else if (context.UiState.BottomStrip.RulerButtonState)
				{
					UHelper.SetRulerTool(context);
				}
				else
				{
					// sets last active tool as the one active as if user has clicked on item in right panel
					if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Wall) { UHelper.SetWallEditModeTool(context); }
					else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Mural) { UHelper.SetBlockEditModeTool(context); }
					else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Aperture) { UHelper.SetApertureEditModeTool(context); }
					else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Sani) { UHelper.SetRoomObjectEditModeTool(context); }
					else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.RoofBevel) { UHelper.SetRoofBevelEditModeTool(context); }
					// region tool defaults to this
					else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Region ||
					         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Tile ||
					         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Joint ||
					         context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Material) { UHelper.SetRegionEditModeTool(context); }
					else 	{ throw new System.NotImplementedException(); }
				}
				// Sent after the tool is set, so the 2D tool manager gets the bottom strip's
				// free-position flag and the wall tab's orthogonal flag.
				context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
				context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));

				context.Framework.UpdatesManager.InvalidateRoom();

				// Frames the navigation view rather than the main view, using the shared
				// additional scale setting.
				Views.TwoD.Universal.WallFloor.ZoomOffsetHelper.FrameAll(context.CurrentNavigationView, context.Framework.Animator, true, Settings.NavigationViewAdditionalScale);
			}
		}
	}
}
