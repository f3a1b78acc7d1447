/*
 * Handles a click on a manufacturer entry in the left panel's list. It asks the shared catalog
 * sidebrowser helper to select that manufacturer and load its default items. The active left tab
 * decides which catalog service, tab value and iteration data go to the helper. Sani uses
 * RoomObjectCatalogService, Tile uses TileCatalogService, Joint uses GroutCatalogService and
 * Material uses MaterialLibraryCatalogService, each paired with the iteration data from the
 * matching tab-click class.
 */
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.Tiles;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;
using GalmeRel;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Output;
using Priteza.WP.Views.TwoD.NavigationView;
using Priteza.WP.Shared;
using Priteza.WP.Views.TwoD.Helpers;
using FrontEnd.UnityGL.UI.Containers;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
    class UManufacturersListItemClick : InteractionCommand
    {
        /// <summary>
        /// Manufacturer node the user clicked. Only the one-argument constructor sets it, so an
        /// instance made through the parameterless constructor holds null here.
        /// </summary>
        private readonly RootSidebrowserCategoryNode _manufacturer;

        public UManufacturersListItemClick()
        {
            //required for inflation
        }

        public UManufacturersListItemClick(RootSidebrowserCategoryNode manufacturer)
        {
            _manufacturer = manufacturer;
        }

        public override void Run(UiCommandContext context)
        {
            // Wall/mural, Region and Aperture have no manufacturer catalog, so clicks there do nothing.
            switch (context.UiState.LeftPanel.ActiveTab)
            {
                case UiState.Tab.WallMural:
                    break;
                case UiState.Tab.Region:
                    break;
                case UiState.Tab.Aperture:
                    break;
                case UiState.Tab.Sani:
                    // Every catalog tab uses this same helper call; only the service, the tab
                    // value, the iteration-data source and the localized selector title change
                    // between cases. A tab value without a case leaves the sidebrowser untouched.
                    CatalogServiceSidebrowserPopulationHelper.SelectManufacturerAndGetDefaultItems(context,
                        context.UiState.RoomObjectCatalogService, UiState.Tab.Sani, _manufacturer,
                        USaniTabClick.GetSidebrowserItemIterationData(context), Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
                    break;
                case UiState.Tab.Tile:
                    CatalogServiceSidebrowserPopulationHelper.SelectManufacturerAndGetDefaultItems(context,
                        context.UiState.TileCatalogService, UiState.Tab.Tile, _manufacturer,
                        UTileTabClick.GetSidebrowserItemIterationData(context), Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
                    break;
                case UiState.Tab.Joint:
                    CatalogServiceSidebrowserPopulationHelper.SelectManufacturerAndGetDefaultItems(context,
                        context.UiState.GroutCatalogService, UiState.Tab.Joint, _manufacturer,
                        UJointsTabClick.GetSidebrowserItemIterationData(context), Localization.Get("UI_SIDEBROWSER_SELECTOR_SERIES_TITLE"));
                    break;
                case UiState.Tab.Material:
                    // Material passes the vendors selector title, where the other three catalog
                    // tabs pass the series title.
                    CatalogServiceSidebrowserPopulationHelper.SelectManufacturerAndGetDefaultItems(context,
                        context.UiState.MaterialLibraryCatalogService, UiState.Tab.Material, _manufacturer,
                        UMaterialTabClick.GetSidebrowserItemIterationData(context), Localization.Get("UI_SIDEBROWSER_SELECTOR_VENDORS_TITLE"));
                    break;
            }
        }
    }
}
