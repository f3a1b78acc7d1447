/*
 * Collects disposable objects so they can be disposed together. Add stores each item and returns
 * it, so an object can be created and registered in one expression. Dispose visits the items in
 * the order they were added.
 */
using System;
using System.Collections.Generic;

namespace Alpha
{
    public class DisposableAccumulator : IDisposable
    {
        readonly List<IDisposable> _children = new List<IDisposable>();

        public DisposableAccumulator()
        {
        }

        public T Add<T>(T item) where T : IDisposable
        {
            _children.Add(item);
            return item;
        }

        public void Dispose()
        {
            var exceptions = new List<Exception>();

            foreach (var disposable in _children)
            {
                try
                {
                    disposable.Dispose();
                }
                catch (Exception e)
                {
                    exceptions.Add(e);
                }
            }

            // Every child gets its Dispose call before anything is thrown, so one failing child
            // does not stop the rest.
            if (exceptions.Count > 0)
            {
                throw new AggregateExceptionCompat(exceptions);
            }
        }
    }
}
