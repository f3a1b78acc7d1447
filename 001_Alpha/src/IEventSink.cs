/*
 * Defines a receiver that accepts IEvent objects pushed to it one at a time.
 */
namespace Alpha {
    public interface IEventSink {
        void PushEvent( IEvent busEvent );
    }
}
