/*
 * Handles a click on the joints tab. It switches the panels to the joint page, fills the
 * sidebrowser with grout catalog entries, previews the grout of a selected tiled region, and moves
 * the view into region editing for the wall or floor it came from. Dropping a sidebrowser item on
 * the work area starts the joint colour assign tool. A single click applies the grout to the
 * selected tiled region, and also to similar wall background regions when that region is one.
 */
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Grouts;
using Priteza.WP.Utils;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.WallView;


namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	public class UJointsTabClick : InteractionCommand
	{
		/// <summary>
		/// Both the drop callback and the single-click callback treat the catalog item as a
		/// GroutInfo.
		/// </summary>
		internal static CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData
			GetSidebrowserItemIterationData(UiCommandContext context)
		{
			return new CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData(
				item => { var groutInfo = (GroutInfo)item; UHelper.SetJointColorAssignTool(context, groutInfo); },
				StandardSidebrowserItem.ClickInteractionMode.OneClick,
				item => { AssignGroutToSelectedRegion(context, item); });
		}


		public override void Run(UiCommandContext context)
		{
			if (context.UiState.RightPanel.ActiveTabPage != UiState.TabPage.Joint)
			{
				UHelper.ResetTabPageState(UiState.TabPage.Joint, context);
				context.UiState.LeftPanel.ActiveTab = UiState.Tab.Joint;
				context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Joint;
				context.UiState.RightPanel.ClearSelectedObjectInfo();
				// The vendor-list title passed here is the categories string, and the series-list
				// title is the vendors string.
				CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(
					context, context.UiState.GroutCatalogService, UiState.Tab.Joint, GetSidebrowserItemIterationData(context),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_CATEGORIES_TITLE"),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
			}
			SurfaceRegion surfaceRegion;
			// surfaceRegion receives any region the selection resolves to, while
			// tiledSurfaceRegion is non-null only when that region is tiled.
			var tiledSurfaceRegion = SelectionTypeHelper.TryGetSurfaceRegionFromCurrentSelection<TiledSurfaceRegion>(
				context.Framework.SelectionManager, out surfaceRegion);
			if (tiledSurfaceRegion != null)
			{
				UiProxyEventHandlers.ShowItemPreview(context, context.UiState.GroutCatalogService, tiledSurfaceRegion.Grout.Metadata);
			}

			// When a region view is already active, only the selection and the tool are adjusted,
			// and the method returns before the clipboard update.
			if (context.UiState.ActiveViewType.Has(
				UiState.ViewType.RegionView))
			{
				if (surfaceRegion == null)
				{
					context.Framework.SelectionManager.QueueForDeselect();
				}
				UHelper.SetRegionEditModeTool(context);
				return;
			}
			if (context.UiState.ActiveViewType.Has(
				UiState.ViewType.WallView))
			{
				// In a wall view, CurrentView2D is a WallView. The region view opens on the wall's
				// front face, and the earlier region is reselected only if that face contains it.
				var wall = ((context.CurrentView2D as WallView).Wall);
				UHelper.SetRegionView(
					context, wall.FrontFace, wall, new WallLining(context.Framework, wall, context.Framework.UpdatesManager),
					UiState.ViewType.WallView | UiState.ViewType.RegionView | UiState.ViewType.View2D);
				SelectionTypeHelper.SelectSurfaceRegionIfAppropriate(wall.FrontFace, surfaceRegion, context.Framework.SelectionManager);
			}
			else if (context.UiState.ActiveViewType.Has(
				UiState.ViewType.FloorView) ||
				context.UiState.ActiveViewType.Has(UiState.ViewType.WallDrawingView))
			{
				// The wall-drawing view also leads to the floor's region view.
				UHelper.SetRegionView(
					context, context.Framework.Room.Floor.Face, context.Framework.Room.Floor, new FloorLining(context.Framework, context.Framework.UpdatesManager),
					UiState.ViewType.FloorView | UiState.ViewType.RegionView | UiState.ViewType.View2D);
				SelectionTypeHelper.SelectSurfaceRegionIfAppropriate(context.Framework.Room.Floor.Face, surfaceRegion,
					context.Framework.SelectionManager);
			}
			else if (context.UiState.ActiveViewType == UiState.ViewType.View3D)
			{
				// Only a pure 3D view reaches here, since the test is an equality check rather
				// than Has. The region drawing buttons are disabled and the resolved region, which
				// may be null, is queued for selection.
				context.CurrentView.ToolManager.EventBus.PushEvent(
					new ThreeDViewPickFilterChangeEvent(
						new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));
				context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = false;
				context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled = false;
				context.Framework.SelectionManager.QueueForSelection(surfaceRegion);
			}
			else
			{
				throw new System.NotImplementedException("Source view is not implemented");
			}

			UHelper.SetRegionEditModeTool(context);

			context.Clipboard.UpdateAcceptance();
		}

		private static void AssignGroutToSelectedRegion(UiCommandContext context, ICatalogItem item)
		{
			var groutInfo = (GroutInfo)item;
			var selectedRegion = context.Framework.SelectionManager.GetSelection<TiledSurfaceRegion>();
			if (selectedRegion != null)
			{
				// The old grout is read before the command runs, because the wall-wide command
				// needs to know which grout is being replaced.
				var oldGrout = selectedRegion.Grout;
				var newGrout = new Grout(groutInfo.Metadata, groutInfo.Color);
				var command = new SetTiledRegionGroutCommand(selectedRegion, newGrout);
				context.CommandsManager.Do(command);
				context.UiState.RightPanel.JointTab.LastAssignedGrout = newGrout;
				// Only a background region on a wall extends the change to similar wall background
				// regions, through the framework's commands acceptor.
				if (TilingHelper.IsRegionOnWall(context.Framework.Room, selectedRegion) && TilingHelper.IsRegionBackground(context.Framework.Room, selectedRegion))
				{
					var extCommand = TilingHelper.CreateApplyGroutToSimilarWallBackgroundRegionsCommand(
						context.Framework.Room, oldGrout, groutInfo);
					context.Framework.CommandsAcceptor.Do(extCommand);
				}
				// Commit runs last, after the region command and any wall-wide command have both
				// been issued.
				context.CommandsManager.Commit();
			}
		}
	}
}
