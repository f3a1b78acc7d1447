using System.Collections.Generic;
using System.Runtime.CompilerServices;

namespace Alpha
{
    /// <summary>
    /// Compares by identity, ignoring any Equals override, so two equal but distinct objects are
    /// kept apart as keys.
    /// </summary>
    public sealed class ReferenceEqualityComparer<T> : IEqualityComparer<T> where T : class
    {
        public static readonly ReferenceEqualityComparer<T> Instance = new ReferenceEqualityComparer<T>();

        private ReferenceEqualityComparer()
        {
        }

        public bool Equals(T x, T y)
        {
            return ReferenceEquals(x, y);
        }

        public int GetHashCode(T obj)
        {
            return RuntimeHelpers.GetHashCode(obj);
        }
    }
}
