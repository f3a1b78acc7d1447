using System;

namespace Alpha
{
    /// <summary>
    /// Matches values of TBase that are TCarrier and pass the optional predicate, and hands out
    /// the item the carrier holds. A null predicate accepts every carrier.
    /// </summary>
    public class ItemCarrierMatcher<TBase, TCarrier, TItem>
        where TCarrier : IItemCarrier<TItem>
    {
        private readonly Func<TCarrier, bool> _predicate;

        public ItemCarrierMatcher()
            : this(null)
        {
        }

        public ItemCarrierMatcher(Func<TCarrier, bool> predicate)
        {
            _predicate = predicate;
        }

        public bool Matches(TBase value)
        {
            TItem item;
            return TryMatch(value, out item);
        }

        /// <summary>
        /// On no match, item is left at its default value.
        /// </summary>
        public bool TryMatch(TBase value, out TItem item)
        {
            if (value is TCarrier carrier && (_predicate == null || _predicate(carrier)))
            {
                item = carrier.Item;
                return true;
            }

            item = default(TItem);
            return false;
        }
    }
}
