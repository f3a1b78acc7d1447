using System.Collections.Generic;

namespace Alpha.HierarchicalContainer {
    /**
     * Base interface for hierarchical containers: exposes the contained items and the container's name.
     */
    public interface IHierarchicalContainer<T> {
        /// <summary>
        /// Callers can only enumerate; this interface offers no way to add or remove items.
        /// </summary>
        IEnumerable<T> Items {
            get;
        }

        string Name {
            get;
        }
    }
}
