/*
 * Flips the bottom strip's free-position flag and, when a 2D view is open, tells its tool manager
 * the new mode through a FreeMovementModeChangeEvent.
 */
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.WallView;

namespace Priteza.WP.ViewModel.Commands.BottomStrip
{
    /// <summary>
    /// This command is called when the freeway mode is toggled.
    /// </summary>
    internal class USetFreeMovement : InteractionCommand
    {
        public USetFreeMovement()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // The old value is read once so the event and the stored flag both get its negation;
            // with no 2D view only the flag flips.
            var wasFreeWayEnabled = context.UiState.BottomStrip.FreePositionEnabled;

            if (context.CurrentView2D != null)
            {
                context.CurrentView2D.ToolManager2D.EventBus.PushEvent(new FreeMovementModeChangeEvent(!wasFreeWayEnabled));
            }
            context.UiState.BottomStrip.FreePositionEnabled = !wasFreeWayEnabled;
        }
    }
}
