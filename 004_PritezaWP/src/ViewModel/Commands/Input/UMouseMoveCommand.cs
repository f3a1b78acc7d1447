using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    /// <summary>
    /// Records pointer movement for replay, then forwards it to the target view's listener.
    /// </summary>
    class UMouseMoveCommand : UMouseEventBase
    {
        public UMouseMoveCommand(FrontendMouseEvent e)
            : base(e)
        { }

        public UMouseMoveCommand()
        { }

        public override void Run(UiCommandContext context)
        {
            // Runs before the listener, so the world position is taken before a pan or zoom that
            // the move causes.
            base.Run(context);
            context.GetInputEventsListener(Event.TargetView).OnMouseMove(Event);
        }
    }
}
