/*
 * Passes each pushed event synchronously to the EventPushed subscribers. If there are no
 * subscribers, the event is dropped.
 */
using System;

namespace Alpha
{
    public class EventBus : IEventSink
    {
        protected virtual void OnEventPushed(IEvent obj)
        {
            EventPushed?.Invoke(obj);
        }

        public void PushEvent(IEvent busEvent)
        {
            OnEventPushed(busEvent);
        }

        public event Action<IEvent> EventPushed;
    }
}
