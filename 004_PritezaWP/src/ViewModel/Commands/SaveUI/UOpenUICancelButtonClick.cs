/*
 * Closes the open-room UI when its cancel button is clicked, with no other state change.
 */
using Priteza.WP.Commands;

namespace Priteza.WP.ViewModel.Commands.SaveUI
{
    public class UOpenUICancelButtonClick : InteractionCommand
    {
        public UOpenUICancelButtonClick()
        {
        }


        public override void Run(UiCommandContext context)
        {
            context.UiState.Misc.HideOpenUI();
        }
    }

}
