using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Drawing
{
    /// <summary>
    /// Gives every shape of a view its ZIndex. Shapes are ordered by their ZIndexHint, whose
    /// members run from the topmost (None, Dimension, gizmos, ...) down to the Grid at the bottom;
    /// shapes with the same hint keep the order in which they first appeared. A higher ZIndex is
    /// drawn later, i.e. on top.
    /// </summary>
    public class ZIndexer
    {
        private readonly Dictionary<IUiAdapterShape, long> _arrival = new Dictionary<IUiAdapterShape, long>();
        private long _nextArrival;

        /// <summary>
        /// Takes this frame's new or changed shapes and the removed ones, renumbers all shapes and
        /// returns those whose ZIndex changed.
        /// </summary>
        public IEnumerable<IUiAdapterShape> Update(IEnumerable<IUiAdapterShape> addedOrChanged, IEnumerable<IUiAdapterShape> removed)
        {
            foreach (var shape in removed)
            {
                _arrival.Remove(shape);
            }
            foreach (var shape in addedOrChanged)
            {
                if (!_arrival.ContainsKey(shape))
                {
                    _arrival.Add(shape, _nextArrival++);
                }
            }

            var ordered = _arrival
                .OrderBy(t => (int)ZIndexHint.Grid - (int)t.Key.ZIndexHint)
                .ThenBy(t => t.Value)
                .Select(t => t.Key)
                .ToList();

            var changed = new List<IUiAdapterShape>();
            for (int i = 0; i < ordered.Count; i++)
            {
                if (ordered[i].ZIndex != i)
                {
                    ordered[i].ZIndex = i;
                    changed.Add(ordered[i]);
                }
            }
            return changed;
        }
    }
}
