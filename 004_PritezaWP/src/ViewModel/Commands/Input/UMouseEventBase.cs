/*
 * Base for mouse commands that can be saved and replayed independently of pixel layout. Running a
 * command converts the event's pixel position into a world position and keeps the two together.
 * Serializing writes that world position, the scroll delta, both buttons, and whether the main or
 * the navigation view was the target. A loaded command has no usable Event, so UpdateMouseEvent
 * must be called before Run to map the world position back into a pixel position in the matching
 * current view.
 */
using Newtonsoft.Json.Linq;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Serialization;
using Priteza.WP.Views;
using Priteza.WP.Views.Input;

namespace Priteza.WP.ViewModel.Commands.Input
{
     class UMouseEventBase : InteractionCommand, IMouseEvent
    {
        /// <summary>
        /// Ties an event to a world position and a view kind, which stay meaningful when pixel
        /// positions or view instances change.
        /// </summary>
        private class SerializableMouseEvent
        {
            public enum ViewTarget
            {
                Main,
                Navigation
            }

            public readonly FrontendMouseEvent Event;
            public readonly Distance3 WorldPosition;
            public ViewTarget Target;

            public SerializableMouseEvent(FrontendMouseEvent @event, Distance3 worldPosition)
            {
                Event = @event;
                WorldPosition = worldPosition;
            }
        }

        protected FrontendMouseEvent Event;
        private UiCommandContext _context;

        private SerializableMouseEvent _serializableMouseEvent;

        public UMouseEventBase() { }

        public UMouseEventBase(FrontendMouseEvent e)
        {
            Event = e;
        }

        /// <summary>
        /// Rebuilds Event for replay. For example, a stored world point that now falls at pixel
        /// (120, 80) in the navigation view yields an event at (120, 80) targeting that view, and
        /// (120, 80) is returned.
        /// </summary>
        public Float2 UpdateMouseEvent(UiCommandContext context)
        {
            IView targetView = null;
            if(_serializableMouseEvent.Target == SerializableMouseEvent.ViewTarget.Main)
            {
                targetView = context.CurrentView;
            }
            else if(_serializableMouseEvent.Target == SerializableMouseEvent.ViewTarget.Navigation)
            {
                targetView = context.CurrentNavigationView;
            }
            else
            {
                throw new System.InvalidOperationException("This view is not supported!");
            }
            
            var newPixelPosition = targetView.CalculateWorldPosition(_serializableMouseEvent.WorldPosition).PixelPosition;
            Event = new FrontendMouseEvent(_serializableMouseEvent.Event.ChangedButton,
                                           _serializableMouseEvent.Event.Pressed, _serializableMouseEvent.Event.ScrollDelta,
                                           newPixelPosition, targetView);
            return newPixelPosition;
        }

        public IView TargetView
        {
            get { return Event.TargetView; }
        }

        /// <summary>
        /// Subclasses forward the event and call this, after it or, for a move, before it; it
        /// records the world position for serialization.
        /// </summary>
        public override void Run(UiCommandContext context)
        {
            // The context is kept for SerializeData, which needs it to tell the main view from the
            // navigation view, so serializing requires a prior Run.
            _context = context;
            PointEventPosition position = TargetView.CalculateWorldPosition(Event.PixelSpacePosition);
            _serializableMouseEvent = new SerializableMouseEvent(Event, position.WorldPosition);
        }

        protected override void Init(JObject dataObject)
        {
            _serializableMouseEvent = DeserializeMouseEvent(dataObject);
        }

        protected override JObject SerializeData()
        {
            return SerializeMouseEvent(_context, _serializableMouseEvent);
        }

        private static SerializableMouseEvent DeserializeMouseEvent(JObject dataObject)
        {
            Distance3 pos = dataObject.ReadLength3("pos");
            float scrollDelta = dataObject.ReadFloat("scr");
            MouseButton pressedButton = dataObject["pb"].ToObject<MouseButton>();
            MouseButton changedButton = dataObject["cb"].ToObject<MouseButton>();

            // The pixel position is zero and the view is null until UpdateMouseEvent rebuilds the
            // event.
            return new SerializableMouseEvent(new FrontendMouseEvent(changedButton, pressedButton, scrollDelta, Float2.Zero, null),
                                   pos) {Target = dataObject["view"].ToObject<SerializableMouseEvent.ViewTarget>()};
        }

        /// <summary>
        /// Builds a new event with the same fields, so the caller gets a separate instance.
        /// </summary>
        public static FrontendMouseEvent PrepareForExecution(FrontendMouseEvent e)
        {
            return new FrontendMouseEvent(e.ChangedButton, e.Pressed, e.ScrollDelta, e.PixelSpacePosition, e.TargetView);
        }

        private static JObject SerializeMouseEvent(UiCommandContext context, SerializableMouseEvent e)
        {
            JObject res = new JObject();
            res.WriteLength3("pos", e.WorldPosition);
            res.WriteFloat("scr", e.Event.ScrollDelta);
            res["pb"] = new JValue(e.Event.Pressed);
            res["cb"] = new JValue(e.Event.ChangedButton);
            
            // Views are matched by reference against the context's current views, and an event for
            // any other view throws instead of being serialized.
            if(ReferenceEquals(e.Event.TargetView, context.CurrentView))
            {
                res["view"] = new JValue(SerializableMouseEvent.ViewTarget.Main);
            }
            else if(ReferenceEquals(e.Event.TargetView, context.CurrentNavigationView))
            {
                res["view"] = new JValue(SerializableMouseEvent.ViewTarget.Navigation);
            }
            else
            {
                throw new System.InvalidOperationException("This view is not supported!");
            }
            return res;
        }
    }
}
