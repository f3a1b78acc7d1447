namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// This command is used to toggle the navigation view state, which is a state of the view, that shows the edit and
    /// 3D viewing tool bars next to it
    /// </summary>
    internal class UNavigationViewButtonClick : InteractionCommand
    {
        public UNavigationViewButtonClick()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // Pure toggle: running the command twice restores the previous state.
            context.UiState.BottomStrip.NavigationViewState = !context.UiState.BottomStrip.NavigationViewState;
        }
    }
}
