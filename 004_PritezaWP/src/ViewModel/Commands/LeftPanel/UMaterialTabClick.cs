/*
 * Switches the UI to the material tab and prepares the current view so surface regions can be
 * textured. When the tab is newly opened, it resets the tab state and fills the sidebrowser from
 * the material catalog service. Each catalog item gets two actions: one arms a region-assign tool
 * for that material, and the other textures the region that is already selected. Run then takes
 * the selected surface region and previews its material if it is textured. It moves a 2D wall or
 * floor view into a region view, or sets a pick filter in the 3D view. The replacement of a
 * selected region is done through the commands manager and then committed.
 */
using System;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Materials;
using Priteza.WP.Utils;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	/// <summary>
	/// Command, which is executed when user clicks on material tab.
	/// </summary>
	internal class UMaterialTabClick : InteractionCommand
	{
		/// <summary>
		/// Builds the delegates the population helper attaches to each item. The first clears the
		/// selection and arms the assign tool with a TexturedRegionFactory for the clicked
		/// material. The last replaces the currently selected region instead. The helper decides
		/// which user action fires each one, given OneClick as the mode.
		/// </summary>
		internal static CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData GetSidebrowserItemIterationData(
			UiCommandContext context)
		{
			return new CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData((item) =>
			{
				var materialInfo = item as RegionMaterialInfo;
				context.Framework.SelectionManager.QueueForDeselect();

				var regionFactory = new TexturedRegionFactory(materialInfo);
				UHelper.SetRegionAssignTool(context, regionFactory);
			},
			StandardSidebrowserItem.ClickInteractionMode.OneClick,
			(item) =>
			{
				AssignTextureToSelectedRegion(context, item);
			});
		}

		public override void Run(UiCommandContext context)
		{
			// The reset and catalog reload run only when the material page is not already active.
			// Clicking the tab again keeps the sidebrowser contents and only repeats the view and
			// tool steps below.
			if (context.UiState.RightPanel.ActiveTabPage != UiState.TabPage.Material)
			{
				UHelper.ResetTabPageState(UiState.TabPage.Material, context);
				context.UiState.LeftPanel.ActiveTab = UiState.Tab.Material;
				context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Material;
				context.UiState.RightPanel.ClearSelectedObjectInfo();

				CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(
					context,
					context.UiState.MaterialLibraryCatalogService,
					UiState.Tab.Material,
					GetSidebrowserItemIterationData(context),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_CATEGORIES_TITLE"),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
			}

			// Selecting item currently under mouse if there is no selection
			SurfaceRegion selectedRegion;
			// Two results come back: the return value is typed as TexturedSurfaceRegion and drives
			// the preview, while the out value is a plain SurfaceRegion and is what the view
			// branches below select.
			var selectedMaterialSurfaceRegion = SelectionTypeHelper.TryGetSurfaceRegionFromCurrentSelection<TexturedSurfaceRegion>(
				context.Framework.SelectionManager, out selectedRegion);

			if (selectedMaterialSurfaceRegion != null)
			{
				// The region's material metadata is the key used to show its entry from the
				// material catalog service.
				UiProxyEventHandlers.ShowItemPreview(context, context.UiState.MaterialLibraryCatalogService, selectedMaterialSurfaceRegion.MaterialInfo.Metadata);
			}

			// Select tool
			if (context.UiState.ActiveViewType.Has(UiState.ViewType.RegionView))
			{
				if (selectedRegion == null)
				{
					context.Framework.SelectionManager.QueueForDeselect();
				}

				UHelper.SetRegionEditModeTool(context);
				// Returning here skips the Clipboard.UpdateAcceptance call at the end, which the
				// other branches reach.
				return;
			}
			else if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallView))
			{
				// Relies on the WallView flag meaning CurrentView2D is a WallView; otherwise the
				// as-cast yields null and reading Wall throws.
				var wall = (context.CurrentView2D as WallView).Wall;
				// The new view type combines WallView, RegionView and View2D, so the next click on
				// this tab takes the RegionView branch above.
				UHelper.SetRegionView(
					context,
					wall.FrontFace,
					wall,
					new WallLining(context.Framework, wall, context.Framework.UpdatesManager),
					UiState.ViewType.WallView | UiState.ViewType.RegionView | UiState.ViewType.View2D);
				SelectionTypeHelper.SelectSurfaceRegionIfAppropriate(wall.FrontFace, selectedRegion, context.Framework.SelectionManager);
			}
			else if (context.UiState.ActiveViewType.Has(UiState.ViewType.FloorView)
					 || context.UiState.ActiveViewType.Has(UiState.ViewType.WallDrawingView))
			{
				UHelper.SetRegionView(
					context,
					context.Framework.Room.Floor.Face,
					context.Framework.Room.Floor,
					new FloorLining(context.Framework, context.Framework.UpdatesManager),
					UiState.ViewType.FloorView | UiState.ViewType.RegionView | UiState.ViewType.View2D);
				SelectionTypeHelper.SelectSurfaceRegionIfAppropriate(context.Framework.Room.Floor.Face, selectedRegion, context.Framework.SelectionManager);
			}
			else if (context.UiState.ActiveViewType == UiState.ViewType.View3D)
			{
				context.CurrentView.ToolManager.EventBus.PushEvent(new ThreeDViewPickFilterChangeEvent(new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));
				context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = false;
				context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled = false;

				context.Framework.SelectionManager.QueueForSelection(selectedRegion);
			}
			else
			{
				// By this point the tab state above has already been switched.
				throw new NotImplementedException("Source view is not implemented");
			}

			UHelper.SetRegionEditModeTool(context);
			context.Clipboard.UpdateAcceptance();
		}

		/// <summary>
		/// Nothing happens when no surface region is selected. Otherwise, a textured region with
		/// the same area and transform replaces it through ReplaceRegionCommand. The owning face
		/// and background flag come from the room.
		/// </summary>
		private static void AssignTextureToSelectedRegion(UiCommandContext context, ICatalogItem item)
		{
			var materialInfo = item as RegionMaterialInfo;
			var selectedRegion = context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
			if (selectedRegion != null)
			{
				var newTexturedSurfaceRegion = new TexturedSurfaceRegion(selectedRegion.OriginalArea, selectedRegion.Transform, materialInfo);
				var command = new ReplaceRegionCommand(
					selectedRegion,
					newTexturedSurfaceRegion,
					context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(selectedRegion),
					context.Framework.Room.IsRegionBackground(selectedRegion));
				context.CommandsManager.Do(command);

				context.UiState.RightPanel.MaterialTab.LastPlacedRegion = newTexturedSurfaceRegion;
				context.Framework.SelectionManager.QueueForSelection(newTexturedSurfaceRegion);

				// Propagation applies only when the old region was already textured. The old and
				// new material are then passed to the helper, but only when the new region is a
				// wall background region.
				var selectedMaterialSurfaceRegion = selectedRegion as TexturedSurfaceRegion;
				if (selectedMaterialSurfaceRegion != null)
				{
					RegionMaterialInfo oldMaterialInfo = selectedMaterialSurfaceRegion.MaterialInfo;
					if (context.Framework.Room.IsRegionOnWall(newTexturedSurfaceRegion) && context.Framework.Room.IsRegionBackground(newTexturedSurfaceRegion))
					{
						var commandWalls = TilingHelper.CreateApplyTexturingToSimilarWallBackgroundRegionsCommand(context.Framework.Room, oldMaterialInfo, materialInfo);
						context.Framework.CommandsAcceptor.Do(commandWalls);
					}
				}

				// The commit comes after every Do call of this method, including the wall command
				// sent through CommandsAcceptor.
				context.CommandsManager.Commit();
			}
		}
	}
}
