/*
 * Handles a click on the aperture tab. It moves the selection from a surface region to its owner,
 * switches both panels to the aperture page if needed, makes sure an aperture is selected, picks
 * the matching tool, and updates the 3D pick filter and the clipboard. The sidebrowser content
 * comes from the aperture catalog database through the token pattern: manufacturers, then the
 * series of the default manufacturer, then the items of every series. Each item's action starts
 * the aperture create tool with an aperture loaded from that item's cap data.
 */
using System;
using System.Linq;

using Alpha;
using FrontEnd.UnityGL.UI.Containers;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Apertures;
using Priteza.WP.Resources;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Apertures;
using Priteza.WP.Views.ThreeD.Helpers;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
    internal class UApertureTabClick : InteractionCommand
    {
        public override void Run(UiCommandContext context)
        {
            // This runs first, so a selected surface region is replaced by its owning construction
            // before the aperture checks below read the selection.
            SelectionTypeHelper.SelectRegionOwnerIfApplicable(context.Framework.SelectionManager, context.Framework.Room);
            // Panel state is reset and the sidebrowser reloaded only when switching from another
            // page; a repeated click keeps the current lists.
            if (context.UiState.RightPanel.ActiveTabPage != UiState.TabPage.Aperture)
            {
                UHelper.ResetTabPageState(UiState.TabPage.Aperture, context);
                context.UiState.LeftPanel.ActiveTab = UiState.Tab.Aperture;
                context.UiState.RightPanel.ActiveTabPage = UiState.TabPage.Aperture;
                context.UiState.RightPanel.ClearSelectedObjectInfo();
                // Each loaded series reports back separately, so FillSidebrowserItems runs once
                // per series as its items arrive.
                GetSidebrowserItems(context, (series, items) =>
                {
                    context.UiState.Sidebrowser.FillSidebrowserItems(series, items);
                });
            }

            if (context.Framework.SelectionManager.GetSelection<Aperture>() == null)
            {
                // The last selected aperture is reused only if the room still contains it.
                // Otherwise the room's first aperture is queued, which is null when the room has
                // none.
                if (context.UiState.Misc.LastSelectedAperture != null
                    && context.Framework.Room.Apertures.Contains(context.UiState.Misc.LastSelectedAperture))
                {
                    context.Framework.SelectionManager.QueueForSelection(context.UiState.Misc.LastSelectedAperture);
                }
                else
                {
                    context.Framework.SelectionManager.QueueForSelection(context.Framework.Room.Apertures.FirstOrDefault());
                }
            }

			// The tool follows the selection manager's Selection: the empty tool when it is null,
			// and the aperture edit tool otherwise.
			if (context.Framework.SelectionManager.Selection == null)
			{
				UHelper.SetEmptyTool(context);
			}
			else
			{
                UHelper.SetApertureEditModeTool(context);
			}

            UHelper.SwitchFromRegionOrWallDrawingView(context);
            // The 3D view's pick filter is set to the types the current tab allows picking.
            context.CurrentView.ToolManager.EventBus.PushEvent(
                new ThreeDViewPickFilterChangeEvent(
                    new PickFilter(UHelper.GetCurrentTabPickFilteringTypes(context))));

            context.Clipboard.UpdateAcceptance();
        }

        /// <summary>
        /// Loads the aperture catalog items and calls onDone for each series with that series and
        /// its items. onDone can run synchronously when the tokens are already downloaded.
        /// </summary>
        public static void GetSidebrowserItems(UiCommandContext context, Action<SidebrowserSeriesItem, SidebrowserItem[]> onDone)
        {
            var resourceProvider = context.Framework.ResourceDownloadManager.MakeResourceProvider();
            GetManufacturers(context, resourceProvider, (manufacturers) =>
            {
                var defaultItem = manufacturers.GetDefaultRootItem();
                context.UiState.Sidebrowser.FillVendorList(manufacturers, Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
                context.UiState.Sidebrowser.SetSelectedVendor(defaultItem);
                GetSeries(context, resourceProvider, defaultItem, (series) =>
                {
                    // Default series are ordered first and the others keep their order: series [A,
                    // B(default), C] are shown as [B, A, C].
                    context.UiState.Sidebrowser.FillDisplayedSeriesList(series.OrderBy(e => e.Default ? 0 : 1).ToArray());
                    // Items are requested for every series, not only the default one, each through
                    // its own token.
                    foreach (var currentSeries in series)
                    {
                        GetItems(context, resourceProvider, defaultItem, currentSeries, (items) =>
                        {
                            // NOTE: Sidebrowser can be changed before items are obtained.
                            // This example shows what may happen for old pre-downloaded item list:
                            // T1 - Download metadata, download definition, download items, wait for UI
                            // T2 - Get grout frame from UI, download metadata, download definition, download items, wait for UI
                            // T3 - Get first done tasks, try set something on UI (but it is incorrect because we expect items from T2 here)
                            onDone.Invoke(currentSeries, items);
                        });
                    }
                });
            });
        }

        private static void GetManufacturers(UiCommandContext context, IResourcesProvider resourceProvider, Action<SidebrowserManufacturerItem[]> onDone)
        {
            var manufacturerToken = resourceProvider.StartLoadingManufacturers(context.UiState.ApertureCatalogDatabase);
            Action finish = () =>
            {
                var manufacturers = manufacturerToken.Result as SidebrowserManufacturerItem[];
                onDone(manufacturers);
            };
            if (manufacturerToken.IsDownloaded)
            {
                finish();
            }
            else
            {
                manufacturerToken.DownloadFinished += finish;
            }
        }

        private static void GetSeries(UiCommandContext context, IResourcesProvider resourceProvider, RootSidebrowserCategoryNode defaultItem, Action<SidebrowserSeriesItem[]> onDone)
        {
            var seriesToken = resourceProvider.StartLoadingSeries(context.UiState.ApertureCatalogDatabase, defaultItem);
            Action finish = () =>
            {
                var series = seriesToken.Result as SidebrowserSeriesItem[];
                onDone(series);
            };
            if (seriesToken.IsDownloaded)
            {
                finish();
            }
            else
            {
                seriesToken.DownloadFinished += finish;
            }
        }

        private static void GetItems(UiCommandContext context, IResourcesProvider resourceProvider, RootSidebrowserCategoryNode defaultVendor, ChildSidebrowserCategoryNode defaultSeries, Action<SidebrowserItem[]> onDone)
        {
            var defaultItemsToken = resourceProvider.StartLoadingItems(context.UiState.ApertureCatalogDatabase, defaultVendor, defaultSeries);
            Action finish = () =>
            {
                var items = defaultItemsToken.Result as ICatalogItem[];
                // Results that arrive after the user has left the aperture tab are dropped without
                // calling onDone.
                if (context.UiState.LeftPanel.ActiveTab != UiState.Tab.Aperture)
                {
                    return;
                }
                // The loading state is hidden before the list is built, as soon as an item list
                // arrives while the aperture tab is active.
                context.UiState.Sidebrowser.HideSidebrowserLoading();
                var downloadedItems = items;
                var tooltips = new System.Collections.Generic.List<SidebrowserItem>();
                foreach (var item in downloadedItems)
                {
                    // The cast runs while the list is built, so each item here is expected to be
                    // an ApertureInfo, and each item's action captures its own cap data.
                    var capData = ((ApertureInfo)item).Cap;
                    // Each time it runs, the action loads a new aperture from the captured cap
                    // data. Items use double-click mode and have no single-click callback.
                    tooltips.Add(new StandardSidebrowserItem(context.UiState.ApertureCatalogDatabase, item, item.Name, () =>
                    {
                        // Placing an aperture needs at least one wall in the room; with none, the
                        // action does nothing.
                        if (context.Framework.Room.Walls.Count > 0)
                        {
                            UHelper.SetApertureCreateModeTool(context, ApertureSerializer.LoadAperture(capData));
                        }
                    }, StandardSidebrowserItem.ClickInteractionMode.DoubleClick, false, null));
                }
                onDone(tooltips.ToArray());
            };
            if (defaultItemsToken.IsDownloaded)
            {
                finish();
            }
            else
            {
                defaultItemsToken.DownloadFinished += finish;
            }
        }
    }
}
