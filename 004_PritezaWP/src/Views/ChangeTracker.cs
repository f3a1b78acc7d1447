using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace Priteza.WP.Views
{
    /// <summary>
    /// Compares the items of each frame with those of the last one and reports what was added,
    /// what was removed, and which of the remaining items raised Changed in between.
    /// </summary>
    public class ChangeTracker<T> where T : ITrackable<T>
    {
        private HashSet<T> _items;
        private HashSet<T> _changed;

        public ChangeTracker() : this(null)
        {
        }

        /// <param name="comparer">Decides item identity; null uses the items' own equality.</param>
        public ChangeTracker(IEqualityComparer<T> comparer)
        {
            _items = new HashSet<T>(comparer ?? EqualityComparer<T>.Default);
            _changed = new HashSet<T>(_items.Comparer);
        }

        /// <summary>
        /// onChanges runs on every call, with what was added, removed or changed since the last one.
        /// </summary>
        public void Update(IEnumerable<T> current, Action<ChangeInfo> onChanges)
        {
            var currentItems = new HashSet<T>(current, _items.Comparer);

            var added = currentItems.Where(t => !_items.Contains(t)).ToList();
            var removed = _items.Where(t => !currentItems.Contains(t)).ToList();
            var changed = _changed.Where(t => currentItems.Contains(t) && _items.Contains(t)).ToList();

            foreach (var item in removed)
            {
                item.Changed -= OnItemChanged;
            }
            foreach (var item in added)
            {
                item.Changed += OnItemChanged;
            }

            _items = currentItems;
            _changed.Clear();

            onChanges(new ChangeInfo(added, changed, removed));
        }

        private void OnItemChanged(T sender)
        {
            _changed.Add(sender);
        }

        public class ChangeInfo
        {
            public ChangeInfo(IEnumerable<T> addedItems, IEnumerable<T> changedItems, IEnumerable<T> removedItems)
            {
                AddedItems = addedItems;
                ChangedItems = changedItems;
                RemovedItems = removedItems;
            }

            public IEnumerable<T> AddedItems { get; private set; }
            public IEnumerable<T> ChangedItems { get; private set; }
            public IEnumerable<T> RemovedItems { get; private set; }
        }
    }
}
