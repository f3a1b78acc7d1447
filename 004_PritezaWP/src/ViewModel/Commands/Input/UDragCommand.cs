using Newtonsoft.Json.Linq;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
    /// <summary>
    /// Replays a single-finger drag by forwarding the stored touch event to the target view's
    /// listener.
    /// </summary>
    public class UDragCommand : InteractionCommand
    {
        private TouchEvent _event;

        public UDragCommand() {}

        public UDragCommand(TouchEvent @event)
        {
            _event = @event;
        }

        public override void Run(UiCommandContext context)
        {
            // The target view selects the listener; a deserialized event needs a usable view.
            context.GetInputEventsListener(_event.TargetView).OnDrag(_event);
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
