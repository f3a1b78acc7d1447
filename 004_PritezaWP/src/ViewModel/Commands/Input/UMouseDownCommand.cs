/*
 * Forwards a mouse press to the target view's listener, then has the base class record the world
 * position after the listener has reacted.
 */
using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    class UMouseDownCommand : UMouseEventBase
    {
        public UMouseDownCommand(FrontendMouseEvent e)
            : base(e)
        { }

        public UMouseDownCommand()
        {}

        public override void Run(UiCommandContext context)
        {
            context.GetInputEventsListener(Event.TargetView).OnMouseDown(Event);
            base.Run(context);
        }
    }
}
