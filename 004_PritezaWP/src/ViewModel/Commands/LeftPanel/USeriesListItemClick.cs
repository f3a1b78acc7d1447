/*
 * Handles a click on a series entry under a manufacturer in the left panel's list. It forwards
 * both nodes to the catalog sidebrowser helper so that it selects that series and fills the list
 * with its items. The active left tab chooses the catalog service and the iteration data. The
 * pairing of tab to service is the same as for the manufacturer click: Sani to
 * RoomObjectCatalogService, Tile to TileCatalogService, Joint to GroutCatalogService and Material
 * to MaterialLibraryCatalogService.
 */
using Priteza.WP.Commands;
using Priteza.WP.ViewModel.Commands.Tiles;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.Tiles;
using GalmeRel;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.FloorView;
using Priteza.WP.Views.TwoD;
using Priteza.WP.Views.TwoD.Output;
using Priteza.WP.Views.TwoD.NavigationView;
using Priteza.WP.Shared;
using Priteza.WP.Views.TwoD.Helpers;
using FrontEnd.UnityGL.UI.Containers;

namespace Priteza.WP.ViewModel.Commands.LeftPanel
{
    class USeriesListItemClick : InteractionCommand
    {
        /// <summary>
        /// Series node that was clicked. It is passed along with its parent manufacturer, and both
        /// stay null on an instance built through the parameterless constructor.
        /// </summary>
        private ChildSidebrowserCategoryNode _series;

        private RootSidebrowserCategoryNode _manufacturer;

        public USeriesListItemClick()
        {
            //required for inflation
        }

        public USeriesListItemClick(RootSidebrowserCategoryNode manufacturer, ChildSidebrowserCategoryNode series)
        {
            _manufacturer = manufacturer;
            _series = series;
        }

        public override void Run(UiCommandContext context)
        {
            // Wall/mural, Region and Aperture have no catalog, so clicks there do nothing.
            switch (context.UiState.LeftPanel.ActiveTab)
            {
                case UiState.Tab.WallMural:
                    break;
                case UiState.Tab.Region:
                    break;
                case UiState.Tab.Aperture:
                    break;
                case UiState.Tab.Sani:
                    // Unlike the manufacturer click, no selector title is passed here; the helper
                    // gets only the manufacturer, the series and the tab's iteration data. Any tab
                    // without a case does nothing.
                    CatalogServiceSidebrowserPopulationHelper.SelectSeriesAndGetItems(context,
                        context.UiState.RoomObjectCatalogService, UiState.Tab.Sani, _manufacturer, _series,
                        USaniTabClick.GetSidebrowserItemIterationData(context));
                    break;
                case UiState.Tab.Tile:
                    CatalogServiceSidebrowserPopulationHelper.SelectSeriesAndGetItems(context,
                        context.UiState.TileCatalogService, UiState.Tab.Tile, _manufacturer, _series,
                        UTileTabClick.GetSidebrowserItemIterationData(context));
                    break;
                case UiState.Tab.Joint:
                    CatalogServiceSidebrowserPopulationHelper.SelectSeriesAndGetItems(context,
                        context.UiState.GroutCatalogService, UiState.Tab.Joint, _manufacturer, _series,
                        UJointsTabClick.GetSidebrowserItemIterationData(context));
                    break;
                case UiState.Tab.Material:
                    CatalogServiceSidebrowserPopulationHelper.SelectSeriesAndGetItems(context,
                        context.UiState.MaterialLibraryCatalogService, UiState.Tab.Material, _manufacturer,
                        _series, UMaterialTabClick.GetSidebrowserItemIterationData(context));
                    break;
            }
        }
    }

}
