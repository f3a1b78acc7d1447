/*
 * Dispatches on the active left tab to fill the sidebrowser. Wall/mural, Aperture and Region use
 * their own tab classes' item getters, passing them a delegate that forwards series and items to
 * the sidebrowser. The four catalog tabs instead go through the catalog population helper. Each
 * passes its catalog service, tab value and iteration data, plus two localized selector titles.
 */
using System;
using Priteza.WP.Commands;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using FrontEnd.UnityGL.UI.Containers;

namespace Priteza.WP.ViewModel.Commands.Sidebrowser
{
    /// <summary>
    /// Fills the sidebrowser when it is turned on, with the items of the active left tab, the
    /// same way the tab's click fills it.
    /// </summary>
    class USidebrowserEnabled : InteractionCommand
    {
        public USidebrowserEnabled()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // Only the three non-catalog cases receive this delegate.
            Action<SidebrowserSeriesItem, SidebrowserItem[]> fill = (series, items) => context.UiState.Sidebrowser.FillSidebrowserItems(series, items);
            // A tab with no case leaves the sidebrowser as it is.
            switch (context.UiState.LeftPanel.ActiveTab)
            {
                case UiState.Tab.WallMural:
                    UWallMuralTabClick.GetSidebrowserItems(context, fill);
                    break;
                case UiState.Tab.Aperture:
                    UApertureTabClick.GetSidebrowserItems(context, fill);
                    break;
                case UiState.Tab.Region:
                    URegionTabClick.GetSidebrowserItems(context, fill);
                    break;
                case UiState.Tab.Sani:
                    // Sani and Tile pass the vendors and series titles, while Joint and Material
                    // pass the categories and vendors titles, each pair in that order.
                    CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(context, context.UiState.RoomObjectCatalogService, UiState.Tab.Sani,
                        USaniTabClick.GetSidebrowserItemIterationData(context),
                        Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"), Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
                    break;
                case UiState.Tab.Tile:
                    CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(context, context.UiState.TileCatalogService, UiState.Tab.Tile,
                        UTileTabClick.GetSidebrowserItemIterationData(context),
                        Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"), Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
                    break;
                case UiState.Tab.Joint:
                    // Joint uses GroutCatalogService and Material uses
                    // MaterialLibraryCatalogService, the same services the list-item clicks use
                    // for these tabs.
                    CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(context, context.UiState.GroutCatalogService, UiState.Tab.Joint,
                        UJointsTabClick.GetSidebrowserItemIterationData(context),
                        Localization.Get("UI_SIDEBROWSER_SELECTOR_CATEGORIES_TITLE"), Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
                    break;
                case UiState.Tab.Material:
                    CatalogServiceSidebrowserPopulationHelper.GetDefaultSidebrowserItems(context, context.UiState.MaterialLibraryCatalogService, UiState.Tab.Material,
                        UMaterialTabClick.GetSidebrowserItemIterationData(context),
                        Localization.Get("UI_SIDEBROWSER_SELECTOR_CATEGORIES_TITLE"), Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
                    break;
            }
        }
    }
}
