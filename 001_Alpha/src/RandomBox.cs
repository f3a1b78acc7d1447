/*
 * A bag that hands back stored items in pseudo-random order and removes each one as it is taken.
 */
using System;
using System.Collections.Generic;

namespace Alpha
{
    public class RandomBox<T>
    {
        private readonly Random _random;
        private readonly List<T> _items;

        public RandomBox()
        {
            // The fixed seed makes the order repeat across runs for the same sequence of puts and
            // takes.
            _random = new Random(42);
            _items = new List<T>();
        }

        public void Put(T item)
        {
            _items.Add(item);
        }

        public T Take()
        {
            // On an empty box, Next(0) returns 0 and the indexer throws
            // ArgumentOutOfRangeException, so callers should check IsEmpty first.
            int i = _random.Next(_items.Count);
            T item = _items[i];
            _items.RemoveAt(i);
            return item;
        }

        public bool IsEmpty => _items.Count == 0;
    }
}
