/*
 * Forwards a scroll to the target view's listener, then has the base class record the world
 * position, so the position is taken after the listener has acted on the scroll.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    class UMouseScrollCommand : UMouseEventBase
    {
        public UMouseScrollCommand(FrontendMouseEvent e)
            : base(e)
        { }

        public UMouseScrollCommand()
        { }

        public override void Run(UiCommandContext context)
        {
            context.GetInputEventsListener(Event.TargetView).OnMouseScroll(Event);
            base.Run(context);
        }
    }
}
