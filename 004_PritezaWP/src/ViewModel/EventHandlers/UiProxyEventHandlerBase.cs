/*
 * Gives every handler its own WeakEventHandle for subscriptions and requires an event bus
 * callback.
 */
using Alpha;

namespace Priteza.WP.ViewModel.EventHandlers
{
    internal abstract class UiProxyEventHandlerBase : IWeakEventHandleOwner
    {
        public abstract void EventBusOnEventPushed(IEvent @event);

        public UiProxyEventHandlerBase()
        {
            Handle = new WeakEventHandle();
        }

        public WeakEventHandle Handle { get; private set; }
    }
}
