using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    /// <summary>
    /// Replayable pinch gesture: the event is stored so the command can be serialized and later
    /// re-dispatched to the listener of the same target view.
    /// </summary>
    public class UPinchCommand : InteractionCommand
    {
        private TouchEvent _event;

        /// <summary>
        /// Parameterless constructor used when the command is rebuilt from JSON; Init must run
        /// before Run or _event stays null.
        /// </summary>
        public UPinchCommand()
        {
        }

        public UPinchCommand(TouchEvent @event)
        {
            _event = @event;
        }

        public override void Run(UiCommandContext context)
        {
            // NOTE: could be OPTIMISATION because this is done twice: in view handling function and here
            var inputEventsListener = context.GetInputEventsListener(_event.TargetView);
            inputEventsListener.OnPinch(_event);
        }

        protected override void Init(JObject dataObject)
        {
            _event = dataObject.ToObject<TouchEvent>();
        }

        protected override JObject SerializeData()
        {
            // Only the event's screen data: its view and world positions do not serialize.
            var dataObject = JObject.FromObject(new { _event.GestureDelta, _event.Phase, _event.PixelSpacePosition, _event.PositionDelta });
            return dataObject;
        }
    }
}
