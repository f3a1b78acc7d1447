using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    /// <summary>
    /// Replays a three-finger drag by forwarding the stored touch event to the listener of its
    /// target view.
    /// </summary>
    public class UDrag3FingersCommand : InteractionCommand
    {
        private TouchEvent _event;

        public UDrag3FingersCommand() {}
        public UDrag3FingersCommand(TouchEvent @event)
        {
            _event = @event;
        }

        public override void Run(UiCommandContext context)
        {
            // The target view picks the listener, so a deserialized event must still provide a
            // view.
            context.GetInputEventsListener(_event.TargetView).OnDrag3Fingers(_event);
        }

        protected override void Init(JObject dataObject)
        {
            // Always throws: TouchEvent has no constructor Newtonsoft.Json can use.
            _event = dataObject.ToObject<TouchEvent>();
        }

        protected override JObject SerializeData()
        {
            // Only the event's screen data: its view and world positions do not serialize.
            var obj = JObject.FromObject(new { _event.GestureDelta, _event.Phase, _event.PixelSpacePosition, _event.PositionDelta });
            return obj;
        }
    }
}
