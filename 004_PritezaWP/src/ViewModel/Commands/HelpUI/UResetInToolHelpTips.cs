/*
 * Clears every stored in-tool tooltip state by removing the whole tooltip section from the
 * persistent configuration store.
 */
using Priteza.WP.DataModel;

namespace Priteza.WP.ViewModel.Commands.HelpUI
{
    class UResetInToolHelpTips : InteractionCommand
    {
        public UResetInToolHelpTips()
        {
        }

        public override void Run(UiCommandContext context)
        {
            context.UiState.PersitentConfigurationProvider.RemoveSection(Settings.ToolTipPermanentStorageSectionName);
        }
    }
}
