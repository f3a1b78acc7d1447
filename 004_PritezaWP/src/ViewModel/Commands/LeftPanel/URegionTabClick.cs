/*
 * Switches the UI to the region tab, whose sidebrowser content is fixed rather than loaded from a
 * catalog. The content is one vendor, one series and two toggle items that run the rectangular and
 * ellipse region drawing commands. Run then routes the view the same way as the texture tabs. An
 * existing region view is kept. Wall, floor and wall-drawing views become region views, and the 3D
 * view gets a pick filter and has the draw buttons disabled. Every branch that does not throw ends
 * by setting the region edit tool and showing the region help tip. The region view branch is the
 * only one that skips the clipboard acceptance update.
 */
using System;
using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.ViewModel.Commands.Region;
using Priteza.WP.Views;
using Priteza.WP.Views.ThreeD.Helpers;
using Priteza.WP.Views.TwoD.RegionView.Linings;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	/// <summary>
	/// Command, which is executed when user clicks on region tab
	/// </summary>
	internal class URegionTabClick : InteractionCommand
	{
		public override void Run(UiCommandContext context)
		{
			if (context.UiState.RightPanel.ActiveTabPage != UiState.TabPage.Region)
			{
				UHelper.ResetTabPageState(UiState.TabPage.Region, context);
				context.UiState.LeftPanel.ActiveTab = UiState.Tab.Region;
				context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Region;
				context.UiState.RightPanel.ClearSelectedObjectInfo();

				// GetSidebrowserItems invokes this callback directly once the items are built, and
				// the callback passes the series and items to the sidebrowser.
				GetSidebrowserItems(context, (SidebrowserSeriesItem series, SidebrowserItem[] items) =>
				{
					context.UiState.Sidebrowser.FillSidebrowserItems(series, items);
				});
			}

			// Selecting item currently under mouse if there is no selection
			var selectedRegion = SelectionTypeHelper.TryGetSurfaceRegionFromCurrentSelection(context.Framework.SelectionManager);

			// Selecting appropriate view
			if (context.UiState.ActiveViewType.Has(UiState.ViewType.RegionView))
			{
				// Inside a region view, the selection is cleared when no surface region was found.
				if (selectedRegion == null)
				{
					context.Framework.SelectionManager.QueueForDeselect();
				}

				UHelper.SetRegionEditModeTool(context);
				// The same localized key is used for both help tip arguments. The tip is shown
				// here because this branch returns before the common tail.
				UHelper.DisplayHelpTip(context, Localization.Get("UI_HELPTIP_REGION_TAB"), Localization.Get("UI_HELPTIP_REGION_TAB"));

				return;
			}
			else if (context.UiState.ActiveViewType.Has(UiState.ViewType.WallView))
			{
				// Relies on the WallView flag meaning CurrentView2D is a WallView; a different
				// view gives null and reading Wall throws.
				var wall = (context.CurrentView2D as WallView).Wall;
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
				// Only a view type exactly equal to View3D reaches here. The drawing buttons are
				// disabled and selectedRegion is queued even when it is null.
				context.CurrentView.ToolManager.EventBus.PushEvent(new ThreeDViewPickFilterChangeEvent(new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));
				context.UiState.RightPanel.RegionTab.DrawRectangularRegionButtonEnabled = false;
				context.UiState.RightPanel.RegionTab.DrawEllipseRegionButtonEnabled = false;
				context.Framework.SelectionManager.QueueForSelection(selectedRegion);
			}
			else
			{
				// The tab state switch above has already happened when this throws.
				throw new NotImplementedException("Source view is not implemented");
			}

			UHelper.SetRegionEditModeTool(context);
			UHelper.DisplayHelpTip(context, Localization.Get("UI_HELPTIP_REGION_TAB"), Localization.Get("UI_HELPTIP_REGION_TAB"));
			context.Clipboard.UpdateAcceptance();
		}

		/// <summary>
		/// Builds everything in memory with no catalog query. The vendor and series use the fixed
		/// id "0", and the two draw items use fixed ids "7" and "8". onDone is called once, before
		/// the loading indicator is hidden.
		/// </summary>
		public static void GetSidebrowserItems(UiCommandContext context, Action<SidebrowserSeriesItem, SidebrowserItem[]> onDone)
		{
			var vendor = new SidebrowserManufacturerItem("0", Localization.Get("UI_TAB_REGION_SIDEBROWSER_MANUFACTURER_NAME"), true);

			// The vendor list contains only this one vendor, and it is selected right away.
			context.UiState.Sidebrowser.FillVendorList(new[] { vendor }, Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
			context.UiState.Sidebrowser.SetSelectedVendor(vendor);

			var series = new SidebrowserSeriesItem("0", Localization.Get("UI_TAB_REGION_SIDEBROWSER_DRAW_REGION_SERIES"), true);
			context.UiState.Sidebrowser.FillDisplayedSeriesList(new[] { series });

			var rectRegionItemData = new DataModel.PredefinedCatalogItem()
			{
				Id = "7",
				Name = Localization.Get("UI_TAB_REGION_DRAW_RECTANGULAR_REGION"),
			};

			var roundRegionItemData = new DataModel.PredefinedCatalogItem()
			{
				Id = "8",
				Name = Localization.Get("UI_TAB_REGION_DRAW_ROUND_REGION"),
			};

			// Each toggle item runs a fresh draw-button command when activated. It is bound to
			// that button's held-state changed event, so the item and the button stay in the same
			// pressed state.
			var drawRectRegion = new ToggleSidebrowserItem(
				context.UiState.ProjectFilesCatalogService,
				rectRegionItemData,
				rectRegionItemData.Name,
				new Action(() =>
				{
					var buttonClick = new UDrawRectangularRegionButtonClick();
					buttonClick.Run(context);
				}),
				context.UiState.Events.RightPanel.RegionTab.DrawRectangularRegionButtonHeldStateChangedEvent);

			var drawRoundRegion = new ToggleSidebrowserItem(
				context.UiState.ProjectFilesCatalogService,
				roundRegionItemData,
				roundRegionItemData.Name,
				new Action(() =>
				{
					var buttonClick = new UDrawEllipseRegionButtonClick();
					buttonClick.Run(context);
				}),
				context.UiState.Events.RightPanel.RegionTab.DrawEllipseRegionButtonHeldStateChangedEvent);

			onDone(series, new SidebrowserItem[] { drawRectRegion, drawRoundRegion });
			// The loading indicator is hidden only after onDone has filled the sidebrowser.
			context.UiState.Sidebrowser.HideSidebrowserLoading();
		}
	}
}
