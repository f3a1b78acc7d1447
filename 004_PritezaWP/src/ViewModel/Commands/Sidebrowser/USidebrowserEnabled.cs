using System;
using Priteza.WP.Commands;
using Priteza.WP.Shared.WebProtocol;
using Priteza.WP.Shared.WebProtocol.MaterialLibrary;
using Priteza.WP.Shared.WebProtocol.RoomsCatalog;
using Priteza.WP.Shared.WebProtocol.Tiles;
using Priteza.WP.ViewModel.Commands.LeftPanel;
using FrontEnd.UnityGL.UI.Containers;

namespace Priteza.WP.ViewModel.Commands.Sidebrowser
{
    /// <summary>
    /// Fills the sidebrowser when it is turned on; only the Empty tab is supported.
    /// </summary>
    class USidebrowserEnabled : InteractionCommand
    {
        public USidebrowserEnabled()
        {
        }

        public override void Run(UiCommandContext context)
        {
            switch (context.UiState.LeftPanel.ActiveTab)
            {
                case UiState.Tab.Empty:
                    // With the Empty tab, the wall mural items fill the sidebrowser.
                    UWallMuralTabClick.GetSidebrowserItems(
                        context,
                        (series, items) => context.UiState.Sidebrowser.FillSidebrowserItems(series, items));
                    break;
                default:
                    // Any other tab throws.
                    throw new NotImplementedException();
            }
        }
    }
}
