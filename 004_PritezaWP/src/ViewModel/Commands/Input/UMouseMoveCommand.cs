using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    /// <summary>
    /// Forwards pointer movement to the target view's listener, then records it for replay.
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
            context.GetInputEventsListener(Event.TargetView).OnMouseMove(Event);
            // Runs after the listener, capturing the world position of the move as it was handled.
            base.Run(context);
        }
    }
}
