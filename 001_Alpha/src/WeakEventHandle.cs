using System;

namespace Alpha {
    public interface IWeakEventHandleOwner {
	    WeakEventHandle Handle {
		    get;
	    }
    }

    /**
     * The subscribable side of a weak event.
     **/
    public interface IWeakEventOut<T> {
        IDisposable Subscribe( WeakEventHandle handle, T subscriber );
    }

    /**
     * Extensions for WeakEventHandle
     **/
    public static class WeakEventHandleExtensions {

        /**
         * Subscribe to an event with an IWeakEventHandleOwner.
         **/
	    public static IDisposable SubscribeTo<T>( this IWeakEventHandleOwner handleOwner, IWeakEventOut<T> e, T subscriber ) where T : class {
		    // This overload allows only reference types for T, while the overload it forwards to
		    // allows any T.
		    return Subscribe( e, handleOwner, subscriber );
	    }

        /**
         * Swaps argument order to Subscribe(handle, subscriber) so that the container can easily be advised to unsubscribe.
         **/
        public static IDisposable Subscribe<T>(this IWeakEventOut<T> e, IWeakEventHandleOwner handleOwner, T subscriber) {
            // A null handleOwner throws NullReferenceException here, before the event is reached.
            return e.Subscribe( handleOwner.Handle, subscriber );
        }

        /// <summary>
        /// Forwards to WeakEvent so callers holding a handle can use extension syntax.
        /// </summary>
        public static void UnsubscribeAll( this WeakEventHandle handle ) {
            WeakEvent.UnsubscribeAll( handle );
        }
    }
}
