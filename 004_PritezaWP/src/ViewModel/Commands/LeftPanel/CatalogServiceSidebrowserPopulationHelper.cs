/*
 * Fills the left-panel sidebrowser from a catalog service through a chain of asynchronous loads:
 * manufacturers, then the series of one manufacturer, then the items of one series. The three
 * public entry points join that chain at different depths (from the top, after a manufacturer is
 * picked, or after a series is picked), and all of them end in PopulateElements. Each load step
 * returns a token that may already be finished, so its completion code runs either at once or on
 * the DownloadFinished event. Results can arrive after the user has moved on, so the callbacks
 * compare the left panel's active tab with the tab that started the load and drop results for any
 * other tab.
 */
using System;
using System.Collections.Generic;
using FrontEnd.UnityGL.UI.Containers;
using Priteza.WP.Annotations;
using Priteza.WP.Resources;
using Priteza.WP.Shared.WebProtocol;


namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
	internal static class CatalogServiceSidebrowserPopulationHelper
	{
		/// <summary>
		/// Bundles what each item built in GetItems does on interaction, so a tab can pass its
		/// behaviour through the whole load chain as one value.
		/// </summary>
		public class SidebrowserItemInteractionData
		{
			public readonly StandardSidebrowserItem.ClickInteractionMode ClickInteractionMode;

			public readonly Action<ICatalogItem> SingleClickCallback;

			public readonly Action<ICatalogItem> WorkAreaDropCallback;


			public SidebrowserItemInteractionData(
				Action<ICatalogItem> workAreaDropCallback,
				StandardSidebrowserItem.ClickInteractionMode clickInteractionMode, Action<ICatalogItem> singleClickCallback)
			{
				WorkAreaDropCallback = workAreaDropCallback;
				ClickInteractionMode = clickInteractionMode;
				SingleClickCallback = singleClickCallback;
			}
		}

		/// <summary>
		/// Starts the full chain. It shows the loading state. When the manufacturers arrive, it
		/// fills the vendor list and selects the default root item. It then loads that item's
		/// series, fills the series list and populates the items of the default child. vendorTitle
		/// and seriesTitle only label the two lists.
		/// </summary>
		public static void GetDefaultSidebrowserItems(
			UiCommandContext context, ICatalogService catalogService, UiState.Tab activeTab,
			SidebrowserItemInteractionData data, string vendorTitle, string seriesTitle)
		{
			var resourceProvider = context.Framework.ResourceDownloadManager.MakeResourceProvider();

			context.UiState.Sidebrowser.ShowSidebrowserLoading();

			GetManufacturers(
				catalogService, resourceProvider,
				manufacturers =>
				{
					// A tab switch while the manufacturers were loading makes this result stale,
					// and returning here also stops the series and item loads.
					if (context.UiState.LeftPanel.ActiveTab != activeTab)
					{
						return;
					}
					var defaultItem = manufacturers.GetDefaultRootItem();
					context.UiState.Sidebrowser.FillVendorList(manufacturers, vendorTitle);
					context.UiState.Sidebrowser.SetSelectedVendor(defaultItem);
					GetSeries(
						catalogService, resourceProvider, defaultItem,
						series =>
						{
							if (context.UiState.LeftPanel.ActiveTab != activeTab)
							{
								return;
							}
							var defaultChildItem = series.GetDefaultChildItem();
							context.UiState.Sidebrowser.FillSeriesList(series, seriesTitle);
							PopulateElements(context, catalogService, resourceProvider, activeTab, defaultItem, defaultChildItem, data);
						});
				}
				);
		}

		public static void SelectManufacturerAndGetDefaultItems(
			UiCommandContext context, ICatalogService catalogService, UiState.Tab activeTab,
			RootSidebrowserCategoryNode manufacturer, SidebrowserItemInteractionData data, string seriesTitle)
		{
			var resourceProvider = context.Framework.ResourceDownloadManager.MakeResourceProvider();
			// The tab is checked before any UI change, so a call made for an inactive tab does
			// nothing at all.
			if (context.UiState.LeftPanel.ActiveTab != activeTab)
			{
				return;
			}
			context.UiState.Sidebrowser.ShowSidebrowserLoading();
			context.UiState.Sidebrowser.SetSelectedVendor(manufacturer);
			GetSeries(
				catalogService, resourceProvider, manufacturer,
				series =>
				{
					if (context.UiState.LeftPanel.ActiveTab != activeTab)
					{
						return;
					}
					var defaultItem = series.GetDefaultChildItem();
					context.UiState.Sidebrowser.FillSeriesList(series, seriesTitle);
					PopulateElements(context, catalogService, resourceProvider, activeTab, manufacturer, defaultItem, data);
				});
		}

		public static void SelectSeriesAndGetItems(
			UiCommandContext context, ICatalogService catalogService, UiState.Tab activeTab,
			RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series, SidebrowserItemInteractionData data)
		{
			var resourceProvider = context.Framework.ResourceDownloadManager.MakeResourceProvider();
			if (context.UiState.LeftPanel.ActiveTab != activeTab)
			{
				return;
			}
			context.UiState.Sidebrowser.ShowSidebrowserLoading();
			context.UiState.Sidebrowser.SetSelectedVendor(manufacturer);
			// There is no series load here because the caller already holds the series node, so
			// only its items are fetched.
			PopulateElements(context, catalogService, resourceProvider, activeTab, manufacturer, series, data);
		}

		private static void PopulateElements(
			UiCommandContext context, ICatalogService catalogService, IResourcesProvider resourceProvider,
			UiState.Tab activeTab, RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series,
			SidebrowserItemInteractionData data)
		{
			// The displayed series list is narrowed to just the chosen series before its items
			// arrive.
			context.UiState.Sidebrowser.FillDisplayedSeriesList(
				new[] { series });
			context.UiState.Sidebrowser.SetSelectedSeries(series);
			GetItems(
				context, catalogService, activeTab, resourceProvider, manufacturer, series, data.WorkAreaDropCallback,
				data.ClickInteractionMode, data.SingleClickCallback,
				items =>
				{
					// Filling the items and hiding the loading state happen only when GetItems
					// calls back, and it skips that callback if the tab changed.
					context.UiState.Sidebrowser.FillSidebrowserItems(series, items);
					context.UiState.Sidebrowser.HideSidebrowserLoading();
				});
		}

		private static void GetManufacturers(
			ICatalogService catalogService, IResourcesProvider resourceProvider,
			Action<RootSidebrowserCategoryNode[]> onDone)
		{
			// If the token is already downloaded, finish runs synchronously inside this call;
			// otherwise it runs later from DownloadFinished.
			var manufacturerToken = resourceProvider.StartLoadingManufacturers(catalogService);
			Action finish = () =>
			{
				// This is an 'as' cast, so a result of another type reaches onDone as null.
				var manufacturers = manufacturerToken.Result as RootSidebrowserCategoryNode[];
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

		private static void GetSeries(
			ICatalogService catalogService, IResourcesProvider resourceProvider,
			RootSidebrowserCategoryNode defaultItem, Action<ChildSidebrowserCategoryNode[]> onDone)
		{
			var seriesToken = resourceProvider.StartLoadingSeries(catalogService, defaultItem);
			Action finish = () =>
			{
				var series = seriesToken.Result as ChildSidebrowserCategoryNode[];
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

		private static void GetItems(
			UiCommandContext context, ICatalogService catalogService, UiState.Tab activeTab,
			IResourcesProvider resourceProvider, RootSidebrowserCategoryNode defaultVendor,
			ChildSidebrowserCategoryNode defaultSeries, Action<ICatalogItem> workAreaDropCallback,
			StandardSidebrowserItem.ClickInteractionMode clickMode, [CanBeNull]Action<ICatalogItem> singleClickCallback,
			Action<SidebrowserItem[]> onDone)
		{
			var itemsToken = resourceProvider.StartLoadingItems(catalogService, defaultVendor, defaultSeries);
			Action finish = () =>
			{
				var items = itemsToken.Result as ICatalogItem[];
				// The tab is checked after the download, since that is when a stale result can
				// appear; in that case onDone is never called.
				if (context.UiState.LeftPanel.ActiveTab != activeTab)
				{
					return;
				}
				var downloadedItems = items;
				var tooltips = new List<SidebrowserItem>();
				foreach (var item in downloadedItems)
				{
					// This per-iteration local gives each item's two callbacks their own catalog
					// item.
					var catalogItemCallback = item;
					// Each entry is labelled with the item's Name. The first lambda forwards to
					// the work-area drop callback and the last to the single-click callback, both
					// with this item.
					tooltips.Add(new StandardSidebrowserItem(
						catalogService, item, item.Name, () => { workAreaDropCallback(catalogItemCallback); }, clickMode, false,
						() => { singleClickCallback(catalogItemCallback); }));
				}
				onDone(tooltips.ToArray());
			};
			if (itemsToken.IsDownloaded)
			{
				finish();
			}
			else
			{
				itemsToken.DownloadFinished += finish;
			}
		}
	}
}
