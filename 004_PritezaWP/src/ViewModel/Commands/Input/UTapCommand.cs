using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    public class UTapCommand : InteractionCommand
    {
        private TouchEvent _event;

        /// <summary>
        /// Replayable tap gesture; the recorded event is handed back to the listener of its target
        /// view when the command runs.
        /// </summary>
        public UTapCommand(TouchEvent @event)
        {
            _event = @event;
        }

        /// <summary>
        /// Parameterless constructor for rebuilding from JSON; Init must fill _event before Run is
        /// called.
        /// </summary>
        public UTapCommand()
        {
        }

        public override void Run(UiCommandContext context)
        {
            // NOTE: could be OPTIMISATION because this is done twice: in view handling function and here
            var inputEventsListener = context.GetInputEventsListener(_event.TargetView);
            inputEventsListener.OnTap(_event);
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
