using System;
using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// An IEqualityComparer made of two functions. They must agree: items that are equal must
    /// have the same hash, or hashed collections miss them.
    /// </summary>
    public class LambdaEqualityComparer<T> : IEqualityComparer<T>
    {
        private readonly Func<T, T, bool> _equals;
        private readonly Func<T, int> _hash;

        public LambdaEqualityComparer(Func<T, T, bool> equals, Func<T, int> hash)
        {
            _equals = equals;
            _hash = hash;
        }

        public bool Equals(T x, T y)
        {
            return _equals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return _hash(obj);
        }
    }
}
