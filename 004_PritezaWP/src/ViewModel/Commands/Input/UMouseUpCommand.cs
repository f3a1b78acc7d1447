/*
 * Forwards a mouse release to the target view's listener, then has the base class record the world
 * position after the listener has reacted.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    class UMouseUpCommand : UMouseEventBase
    {
        public UMouseUpCommand(FrontendMouseEvent e)
            : base(e)
        { }

        public UMouseUpCommand()
        {}

        public override void Run(UiCommandContext context)
        {
            context.GetInputEventsListener(Event.TargetView).OnMouseUp(Event);
            base.Run(context);
        }
    }
}
