/*
 * A leaf of the hierarchical container that stores items in a HashSet. Membership follows the
 * item's equality, and enumeration order is unspecified. AddItem and RemoveItem are strict: adding
 * an item already present or removing one that is absent throws InvalidOperationException.
 */
using System.Collections.Generic;

namespace Alpha.HierarchicalContainer
{
    public class HierarchicalContainerLeaf<T> : IHierarchicalContainer<T>
    {
        private readonly HashSet<T> _items;

        public HierarchicalContainerLeaf(string name)
        {
            _items = new HashSet<T>();
            Name = name;
        }

        public HierarchicalContainerLeaf()
            : this(string.Empty)
        {
        }

        /// <summary>
        /// Returns the set itself, so changing the leaf while a caller is enumerating Items makes
        /// that enumeration throw.
        /// </summary>
        public virtual IEnumerable<T> Items => _items;

        public string Name { get; set; }

        /// <summary>
        /// Items are added one at a time. If a duplicate throws partway, the items before it stay
        /// added. RemoveItems behaves the same way when it reaches an absent item.
        /// </summary>
        public void AddItems(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                AddItem(item);
            }
        }

        public void AddItem(T shape)
        {
            if (_items.Contains(shape))
            {
                throw new System.InvalidOperationException("Layer already contains shape.");
            }

            _items.Add(shape);
        }

        public void RemoveItems(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                RemoveItem(item);
            }
        }

        public void RemoveItem(T shape)
        {
            if (!_items.Remove(shape))
            {
                throw new System.InvalidOperationException("Layer does not contain shape.");
            }
        }

        public void Clear()
        {
            _items.Clear();
        }
    }
}
