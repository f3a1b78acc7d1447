using System;
using System.Collections.Generic;
using Alpha;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.ViewModel.Commands.Shared
{
    /// <summary>
    /// Steps from one room item to its neighbour in a list that wraps around, so the last item's
    /// next is the first one.
    /// </summary>
    internal static class IterationHelper
    {
        /// <summary>
        /// Returns the item that step picks from the node of current. When current is null or not
        /// in the list, the first item is returned; an empty list gives null.
        /// </summary>
        public static T IterateObjects<T>(IEnumerable<T> items, T current, Func<ILinkedListNode<IPickableItem>, IPickableItem> step)
            where T : class, IPickableItem
        {
            var ring = new CircularLinkedList<IPickableItem>();
            foreach (var item in items)
            {
                ring.Add(item);
            }
            if (ring.Count == 0)
                return null;

            foreach (var node in ring.Nodes)
            {
                if (current != null && ReferenceEquals(node.Item, current))
                    return (T)step(node);
            }
            return (T)ring.Head.Item;
        }
    }
}
