using System;
using Alpha;

namespace Priteza.WP.Commands
{
    /// <summary>
    /// Defines an update event source.
    /// </summary>
    /// <typeparam name="T">The type of the event source</typeparam>
    public interface ICollectionUpdates<T>
    {
        /// <summary>
        /// Occurs when an item has been added.
        /// </summary>
        IWeakEventOut<Action<T>> Added
        {
            // Listeners are held through a weak event, so subscribers do not need to outlive the
            // source.
            get;
        }

        /// <summary>
        /// Occurs when an item has been updated.
        /// </summary>
        IWeakEventOut<Action<T>> Invalidated
        {
            get;
        }

        /// <summary>
        /// Occurs when an item has been removed.
        /// </summary>
        IWeakEventOut<Action<T>> Removed
        {
            get;
        }

        /// <summary>
        /// Adds a new item
        /// </summary>
        /// <param name="item">The the item to add</param>
        void NotifyAdded(T item);

        /// <summary>
        /// Indicates that an item has been invalidated
        /// </summary>
        /// <param name="item">The item affected</param>
        void NotifyInvalidated(T item);

        /// <summary>
        /// Removes an item
        /// </summary>
        /// <param name="item">The item to remove</param>
        void NotifyRemoved(T item);
    }
}
