/*
 * Switches the UI to the tile tab and lets the user tile surface regions with catalog tiles. Each
 * catalog item builds a SimpleTilingSchema from its tile size, its inside offset and the default
 * outside distance. One action arms a region-assign tool with that schema, and the other retiles
 * the selected region. Run previews the first tile of a selected tiled region. It routes
 * non-region views into a region view, or sets a pick filter in 3D, and an existing region view is
 * left as it is. Retiling replaces the region, optimizes the tiling, may spread the change to
 * similar wall background regions, and then commits.
 */
using System;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.DataModel.Tiles;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.Utils;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.TwoD.RegionView;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	/// <summary>
	/// Command, which is executed when user clicks on tile tab.
	/// </summary>
	internal class UTileTabClick : InteractionCommand
	{
		internal static CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData GetSidebrowserItemIterationData(
			UiCommandContext context)
		{
			return new CatalogServiceSidebrowserPopulationHelper.SidebrowserItemInteractionData((item) =>
			{
				var tileInfo = item as TileInfo;
				context.Framework.SelectionManager.QueueForDeselect();

				// Example: a tile whose TileSize is (X, Y) becomes one Tile of X by Y carrying the
				// item's metadata, with the item's InsideOffset and
				// Settings.DefaultTilingOutsideDistance.
				var tilingSchema = new SimpleTilingSchema(
					new Tile(tileInfo.Metadata, tileInfo.TileSize.X, tileInfo.TileSize.Y),
					tileInfo.InsideOffset,
					Settings.DefaultTilingOutsideDistance);
				var regionFactory = new TiledRegionFactory(tilingSchema);
				UHelper.SetRegionAssignTool(context, regionFactory);
			},
			StandardSidebrowserItem.ClickInteractionMode.OneClick,
			(item) =>
			{
				AssignTilingToSelectedRegion(context, item);
			});
		}

		public override void Run(UiCommandContext context)
		{
			if (context.UiState.RightPanel.ActiveTabPage != UiState.TabPage.Tile)
			{
				UHelper.ResetTabPageState(UiState.TabPage.Tile, context);
				context.UiState.LeftPanel.ActiveTab = UiState.Tab.Tile;
				context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Tile;
				context.UiState.RightPanel.ClearSelectedObjectInfo();

				CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(
					context,
					context.UiState.TileCatalogService,
					UiState.Tab.Tile,
					GetSidebrowserItemIterationData(context),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"),
					Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
			}

			// Selecting item currently under mouse if there is no selection
			SurfaceRegion selectedRegion;
			var selectedTiledSurfaceRegion = SelectionTypeHelper.TryGetSurfaceRegionFromCurrentSelection<TiledSurfaceRegion>(context.Framework.SelectionManager, out selectedRegion);

			if (selectedTiledSurfaceRegion != null)
			{
				// Only the first tile of the region's schema is previewed.
				UiProxyEventHandlers.ShowItemPreview(context, context.UiState.TileCatalogService, selectedTiledSurfaceRegion.TilingSchema.Tiles[0].Metadata);
			}

			// Select tool
			if (!context.UiState.ActiveViewType.Has(UiState.ViewType.RegionView))
			{
				if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallView))
				{
					var wall = (context.CurrentView2D as WallView).Wall;
					// When the wall is null, face stays null and the selection step is skipped,
					// but SetRegionView still runs with the null face and wall.
					ConstructionFace face = null;
					if (wall != null)
					{
						face = wall.FrontFace;
						SelectionTypeHelper.SelectSurfaceRegionIfAppropriate(wall.FrontFace, selectedRegion, context.Framework.SelectionManager);
					}

					UHelper.SetRegionView(
						context,
						face,
						wall,
						new WallLining(context.Framework, wall, context.Framework.UpdatesManager),
						UiState.ViewType.WallView | UiState.ViewType.RegionView | UiState.ViewType.View2D);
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
					// Reached only when the view type is exactly View3D; here selectedRegion is
					// queued even when null.
					context.CurrentView.ToolManager.EventBus.PushEvent(new ThreeDViewPickFilterChangeEvent(new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));
					context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = false;
					context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled = false;

					context.Framework.SelectionManager.QueueForSelection(selectedRegion);
				}
				else
				{
					throw new NotImplementedException("Source view is not implemented");
				}
			}

			UHelper.SetRegionEditModeTool(context);
			UHelper.DisplayHelpTip(context, Localization.Get("UI_HELPTIP_TILE_TAB"), Localization.Get("UI_HELPTIP_TILE_TAB"));
			context.Clipboard.UpdateAcceptance();
		}

		/// <summary>
		/// Finds the face that owns the selected region. In a region view this is the view's Face.
		/// In 3D the room's faces are searched. Any other view leaves it null, so nothing is
		/// changed.
		/// </summary>
		private static void AssignTilingToSelectedRegion(UiCommandContext context, ICatalogItem item)
		{
			var tileInfo = item as TileInfo;
			var selectedRegion = context.Framework.SelectionManager.GetSelection<SurfaceRegion>();
			if (selectedRegion != null)
			{
				ConstructionFace region = null;
				var regionView2 = context.CurrentView2D as RegionView;
				if (regionView2 != null)
				{
					if (regionView2.Face != null)
					{
						region = regionView2.Face;
					}
				}
				else if (context.CurrentView3D != null)
				{
					region = context.Framework.Room.GetAllConstructions().GetAllFaces().GetRegionOwner(selectedRegion);
				}

				// The face must actually contain the selected region, or no command is issued.
				if (region != null && region.ContainsRegion(selectedRegion))
				{
					var tiledRegion = selectedRegion as TiledSurfaceRegion;
					ITilingSchema tilingSchema;
					if (tiledRegion != null)
					{
						var tiles = new[] { new Tile(tileInfo.Metadata, tileInfo.TileSize.X, tileInfo.TileSize.Y) };
						// Choosing the same tile again returns before any command, so no
						// replacement or commit happens.
						if (tiledRegion.TilingSchema.HasSameTiles(tiles))
						{
							return;
						}

						// The existing schema is cloned before its tiles are replaced, so the
						// selected region's own schema object stays unchanged while its other
						// settings carry over.
						tilingSchema = tiledRegion.TilingSchema.Clone();
						tilingSchema.ReplaceTiles(tiles);
					}
					else
					{
						tilingSchema = new SimpleTilingSchema(
							new Tile(tileInfo.Metadata, tileInfo.TileSize.X, tileInfo.TileSize.Y),
							tileInfo.InsideOffset,
							Settings.DefaultTilingOutsideDistance);
					}

					// Area and transform are cloned so the new region shares neither object with
					// the region it replaces.
					var newTiledRegion = new TiledSurfaceRegion(selectedRegion.OriginalArea.Clone(), selectedRegion.Transform.Clone(), tilingSchema);

					// The background flag is true only when the selected region is the very
					// instance held as the face's BackgroundRegion.
					var command = new ReplaceRegionCommand(selectedRegion, newTiledRegion, region, ReferenceEquals(region.BackgroundRegion, selectedRegion));
					context.CommandsManager.Do(command);

					// Optimization runs after the replacement, on the new region within the same
					// face and room.
					var optimizeCommand = new OptimizeTilingCommand(newTiledRegion, region, context.Framework.Room);
					context.CommandsManager.Do(optimizeCommand);

					context.Framework.SelectionManager.QueueForSelection(newTiledRegion);
					context.UiState.RightPanel.TileTab.LastPlacedRegion = newTiledRegion;

					if (tiledRegion != null)
					{
						// Spreading to other wall backgrounds needs a previously tiled region with
						// a SimpleTilingSchema, a wall location and a background role. The old
						// first tile and the new tile info are handed to the helper.
						if (context.Framework.Room.IsRegionOnWall(newTiledRegion) && context.Framework.Room.IsRegionBackground(newTiledRegion)
							&& tiledRegion.TilingSchema is SimpleTilingSchema)
						{
							var commandWalls =
								TilingHelper.CreateApplyTilingToSimilarWallBackgroundRegionsCommand(
									context.Framework.Room, tiledRegion.TilingSchema.Tiles[0], tileInfo);
							context.Framework.CommandsAcceptor.Do(commandWalls);
						}
					}

					// The commit runs only when a replacement was made, after the replace,
					// optimize and any wall commands.
					context.Framework.CommandsAcceptor.Commit();
				}
			}
		}
	}
}
