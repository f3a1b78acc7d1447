/*
 * Closes the save UI when its cancel button is clicked, changing nothing else.
 */
using Priteza.WP.Commands;
namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    public class USaveUICancelButtonClick : InteractionCommand
    {
        public USaveUICancelButtonClick()
        {
        }


        public override void Run(UiCommandContext context)
        {
            context.UiState.Misc.HideSaveUI();
        }
    }
}
