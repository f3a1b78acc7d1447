/*
 * Hands out increasing ids starting at 1. The counter is static per closed generic type, so each
 * Id type counts on its own. Interlocked keeps concurrent constructions distinct.
 */
using System.Threading;

namespace Alpha
{
    public class Id<T>
    {
        private static long _current;

        public Id()
        {
            Value = Interlocked.Increment(ref _current);
        }

        public long Value { get; private set; }

        public override string ToString()
        {
            return $"{Value}";
        }
    }
}
