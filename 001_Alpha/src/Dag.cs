using System.Collections.Generic;

namespace Alpha
{
    /// <summary>
    /// The directed acyclic graph of the given items and everything they depend on, found
    /// through GetDependees. The graph is read when built; later changes to the items are not
    /// seen.
    /// </summary>
    public class Dag<T> where T : class, IWithDependencies<T>
    {
        private readonly List<T> _ordered = new List<T>();

        public Dag(IEnumerable<T> roots)
        {
            var visited = new HashSet<T>(ReferenceEqualityComparer<T>.Instance);
            foreach (var root in roots)
            {
                Visit(root, visited);
            }
        }

        /// <summary>
        /// Each item once, after all the items it depends on: reversed, dependers come first.
        /// </summary>
        public IEnumerable<T> EnumerateDependeesToDependers()
        {
            return _ordered;
        }

        /// <summary>
        /// Depth first; an item is listed once its dependees are. A cycle is not reported: the
        /// item met again while its own dependees are walked is skipped.
        /// </summary>
        private void Visit(T item, HashSet<T> visited)
        {
            if (!visited.Add(item))
            {
                return;
            }

            foreach (var dependee in item.GetDependees())
            {
                Visit(dependee, visited);
            }

            _ordered.Add(item);
        }
    }
}
