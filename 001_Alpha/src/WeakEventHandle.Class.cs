using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// Owns the weak event subscriptions made with it. The events hold the subscriptions only
    /// weakly, so a subscription lives as long as its handle: keep the handle in the subscribing
    /// object (IWeakEventHandleOwner), and once that object is collected its handlers are no
    /// longer called. Dispose or UnsubscribeAll ends all of them at once.
    /// </summary>
    public class WeakEventHandle : IDisposable
    {
        private readonly List<IDisposable> _subscriptions = new List<IDisposable>();

        public WeakEventHandle()
        {
        }

        public void Dispose()
        {
            UnsubscribeAll();
        }

        internal void Add(IDisposable subscription)
        {
            _subscriptions.Add(subscription);
        }

        internal void Remove(IDisposable subscription)
        {
            _subscriptions.Remove(subscription);
        }

        /// <summary>
        /// Each subscription removes itself from the list when disposed, so a copy is walked.
        /// </summary>
        internal void UnsubscribeAll()
        {
            foreach (var subscription in _subscriptions.ToArray())
            {
                subscription.Dispose();
            }

            _subscriptions.Clear();
        }
    }
}
