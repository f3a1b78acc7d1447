using System;

namespace Alpha
{
    /// <summary>
    /// Subscribing written from the event's side: <c>someEvent.SubscribeTo(this, OnSomething)</c>.
    /// </summary>
    public static class WeakEventOutExtensions
    {
        /// <summary>
        /// The subscription belongs to the owner's handle and lives as long as the owner keeps it.
        /// </summary>
        public static IDisposable SubscribeTo<T>(this IWeakEventOut<T> e, IWeakEventHandleOwner handleOwner, T subscriber) where T : class
        {
            return e.Subscribe(handleOwner.Handle, subscriber);
        }
    }
}
