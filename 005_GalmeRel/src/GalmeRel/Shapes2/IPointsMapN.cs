using System;
using System.Collections.Generic;

namespace GalmeRel.Shapes2
{
    /// <summary>
    /// Map keyed by points, where a key matches any stored point within the map's epsilon.
    /// </summary>
    public interface IPointsMapN<TVector, TItem> : IEnumerable<Alpha.KeyValuePair<TVector, TItem>>
    {
        bool TryGetValue(TVector point, out TItem item);

        void Add(TVector point, TItem item);

        TItem GetOrAdd(TVector point, Func<TItem> onAdd);
    }
}
