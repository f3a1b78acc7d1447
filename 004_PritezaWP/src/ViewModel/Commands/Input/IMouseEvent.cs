/*
 * Internal contract for a mouse event tied to one view that yields a Float2 from a command
 * context.
 */
using Priteza.WP.Views;
using Priteza.WP.Views.Input;
using GalmeRel;

namespace Priteza.WP.ViewModel.Commands.Input
{
    interface IMouseEvent
    {
        Float2 UpdateMouseEvent(UiCommandContext context);

        IView TargetView
        {
            get;
        }
    }
}
