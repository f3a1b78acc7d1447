using System.Linq;
using Alpha;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.WallView;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.DataModel.Helpers;

namespace Priteza.WP.ViewModel.Commands.TopStrip
{
	/// <summary>
	/// Changes UI state to be 2D view of a wall.
	/// Selects a wall if there is a face selected.
	/// </summary>
	public class UWallViewButtonClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			// Does nothing when wall view is already active.
			if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallView)) { return; }

			// extra checks if user is pressing this button while within 2D view
			if (context.UiState.LeftPanel.ActiveTab == UiState.Tab.Tile ||
			    context.UiState.LeftPanel.ActiveTab == UiState.Tab.Region ||
			    context.UiState.LeftPanel.ActiveTab == UiState.Tab.Joint ||
				context.UiState.LeftPanel.ActiveTab == UiState.Tab.Material)
			{
				// find last selected wall and set the view
				var targetWall = GetTargetWallFromRegion(context);
				// Stays null when the room has no walls; the region view is then given no face.
				ConstructionFace constructionFace = null;
				if (targetWall != null) { constructionFace = targetWall.FrontFace; }
				var regionLining = new WallLining(context.Framework, targetWall, context.Framework.UpdatesManager);

				UHelper.SetRegionView(context, constructionFace, targetWall, regionLining,
					UiState.ViewType.WallView | UiState.ViewType.RegionView | UiState.ViewType.View2D);

				UHelper.SetRegionEditModeTool(context);
			}
			else
			{
				// if we are on 3D view try to find selected wall and display it to 2D view
				var target_wall = context.Framework.SelectionManager.GetBoundSelection<Wall>(context.Framework.Room);
				if (target_wall == null)
				{
					// else try to find proximity object if it is selected and display that
					target_wall = context.Framework.Room.Indicators.GetProximityObjectOfType<Wall>(context.Framework.SelectionManager.Selection);
					if (target_wall == null)
					{
						// use last used/displayed wall or just any wall
						target_wall = context.UiState.Misc.LastSelectedWall ?? context.Framework.Room.Walls.FirstOrDefault();
					}
				}

				// update last selected wall
				context.UiState.Misc.LastSelectedWall = target_wall;

				SetWallView(context, target_wall);
			}
		}

		private Wall GetTargetWallFromRegion(UiCommandContext context)
		{
			// find last selected wall and set the view
			var surfaceRegion = context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
			if (surfaceRegion != null)
			{
				// ReSharper disable once PossibleNullReferenceException
				var constructionFace = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(surfaceRegion);
				var wall = constructionFace.Parent as Wall;
				if (wall != null)
				{
					return wall;
				}
			}

			// if we don't know which wall to display try found our last selected wall - otherwise use first one
			if (context.UiState.Misc.LastSelectedWall != null)
			{
				return context.UiState.Misc.LastSelectedWall;
			}
			return context.Framework.Room.Walls.FirstOrDefault();
		}

		/// <summary>
		/// The wall can be null when the room has no walls.
		/// </summary>
		public static void SetWallView(UiCommandContext context, Wall selectedWall)
		{
			var view = new WallView(context.Framework, context.UiState.UiAdapter);
			view.ChangeWall(selectedWall);
			context.UiState.SetViewAndTryFrameAll(UiState.ViewType.WallView | UiState.ViewType.View2D, view, context.Framework.Animator, false);
			context.Clipboard.Acceptor = new CopyPaste.Acceptors.WallViewAcceptor();

			context.UiState.RightPanel.WallTab.CloseRoomButtonEnabled = false;
			context.UiState.RightPanel.WallTab.WallOrthogonalModeButtonEnabled = false; // Will be disabled (free) always in 2D view
			context.UiState.RightPanel.WallTab.WallDrawButtonHeld = false;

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
				if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Mural) { UHelper.SetBlockEditModeTool(context); }
				else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Wall) { UHelper.SetWallEditModeTool(context); }
				else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.RoofBevel) { UHelper.SetRoofBevelEditModeTool(context); }
				else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Aperture) { UHelper.SetApertureEditModeTool(context); }
				else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Sani) { UHelper.SetRoomObjectEditModeTool(context); }
				// region tool defaults to this
				else if (context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Region ||
						 context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Tile ||
						 context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Joint ||
						 context.UiState.RightPanel.ActiveTabPage == UiState.TabPage.Material) { UHelper.SetRegionEditModeTool(context); }
				else { throw new System.NotImplementedException(); }
			}

			context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new FreeMovementModeChangeEvent(context.UiState.BottomStrip.FreePositionEnabled));
			context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new OrthogonalModeChangeEvent(context.UiState.RightPanel.WallTab.WallOrthogonalModeEnabled));
			// The navigation view is told the wall so it marks the same wall that is displayed.
			context.CurrentNavigationView.ToolManager2D.EventBus.PushEvent(new NavigationViewWallChangedNotificationEvent(selectedWall));

			context.Framework.UpdatesManager.InvalidateRoom();

			ZoomOffsetHelper.FrameAll(context.CurrentNavigationView, context.Framework.Animator, true, Settings.NavigationViewAdditionalScale);
		}
	}
}
