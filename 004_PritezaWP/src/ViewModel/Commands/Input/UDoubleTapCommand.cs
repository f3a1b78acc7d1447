using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    public class UDoubleTapCommand : InteractionCommand
    {
        private TouchEvent _event;

        /// <summary>
        /// Replayable double tap gesture; like UTapCommand, the recorded event goes back to the
        /// listener of its target view.
        /// </summary>
        public UDoubleTapCommand(TouchEvent @event)
        {
            _event = @event;
        }

        /// <summary>
        /// Parameterless constructor for rebuilding from JSON; Init throws before filling _event.
        /// </summary>
        public UDoubleTapCommand()
        {
        }

        public override void Run(UiCommandContext context)
        {
            context.GetInputEventsListener(_event.TargetView).OnDoubleTap(_event);
        }

        protected override void Init(JObject dataObject)
        {
            _event = dataObject.ToObject<TouchEvent>();
        }

        protected override JObject SerializeData()
        {
            // Only the event's screen data: its view and world positions do not serialize.
            return JObject.FromObject(new { _event.GestureDelta, _event.Phase, _event.PixelSpacePosition, _event.PositionDelta });
        }
    }
}
