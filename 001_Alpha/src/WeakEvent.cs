using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// An event that does not keep its subscribers alive. T is the handler's delegate type. Each
    /// subscription is owned by a WeakEventHandle; the event refers to it only weakly, so when
    /// the handle (and the object holding it) is collected, the handler is dropped.
    /// </summary>
    public class WeakEvent<T> : IWeakEventOut<T>
    {
        private readonly List<WeakReference<Subscription>> _subscriptions = new List<WeakReference<Subscription>>();

        public WeakEvent()
        {
        }

        /// <summary>
        /// Disposing the result ends this one subscription.
        /// </summary>
        public IDisposable Subscribe(WeakEventHandle handle, T subscriber)
        {
            var subscription = new Subscription(this, handle, subscriber);
            handle.Add(subscription);
            _subscriptions.Add(new WeakReference<Subscription>(subscription));
            return subscription;
        }

        /// <summary>
        /// Calls the invoker once for each live subscriber, in subscription order; the invoker
        /// does the call, e.g. <c>Raise(t => t(value))</c>. Subscribers added while raising wait
        /// for the next raise; one unsubscribed while raising is not called any more.
        /// </summary>
        public void Raise(Action<T> invoker)
        {
            var live = new List<Subscription>();
            _subscriptions.RemoveAll(reference =>
            {
                var subscription = reference.Target;
                if (subscription == null)
                {
                    return true;
                }

                live.Add(subscription);
                return false;
            });

            foreach (var subscription in live)
            {
                if (subscription.IsActive)
                {
                    invoker(subscription.Subscriber);
                }
            }
        }

        private void Remove(Subscription subscription)
        {
            _subscriptions.RemoveAll(reference =>
            {
                var target = reference.Target;
                return target == null || ReferenceEquals(target, subscription);
            });
        }

        private sealed class Subscription : IDisposable
        {
            private readonly WeakEvent<T> _owner;
            private readonly WeakEventHandle _handle;

            public Subscription(WeakEvent<T> owner, WeakEventHandle handle, T subscriber)
            {
                _owner = owner;
                _handle = handle;
                Subscriber = subscriber;
                IsActive = true;
            }

            public T Subscriber { get; private set; }

            public bool IsActive { get; private set; }

            public void Dispose()
            {
                if (!IsActive)
                {
                    return;
                }

                IsActive = false;
                _owner.Remove(this);
                _handle.Remove(this);
            }
        }
    }
}
