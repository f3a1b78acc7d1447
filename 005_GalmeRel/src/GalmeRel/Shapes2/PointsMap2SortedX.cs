/*
 * Maps 2D points to items in a sorted dictionary whose comparer, built with half the epsilon,
 * alone decides which points count as the same key. GetOrAdd looks the key up and adds the
 * callback's item only when it is missing.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace GalmeRel.Shapes2
{
	public class PointsMap2SortedX<TItem> : IPointsMapN<Float2, TItem>
	{
		private SortedDictionary<Float2, TItem> _items;

		public PointsMap2SortedX(float epsilon)
		{
			_items = new SortedDictionary<Float2, TItem>(Float2.ComponentsSumComparer.WithEpsilon(epsilon / 2));
		}

		public IEnumerator<Alpha.KeyValuePair<Float2, TItem>> GetEnumerator()
		{
			return _items.Select(t => new Alpha.KeyValuePair<Float2, TItem>(new Float2(t.Key[0], t.Key[1]), t.Value)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool TryGetValue(Float2 vector, out TItem item)
		{
			return _items.TryGetValue(vector, out item);
		}

		public void Add(Float2 point, TItem item)
		{
			// SortedDictionary.Add throws if the comparer finds an equal key already stored.
			_items.Add(point, item);
		}

		public TItem GetOrAdd(Float2 point, Func<TItem> onAdd)
		{
			TItem result;
			if (!TryGetValue(point, out result))
			{
				var item = onAdd();
				Add(point, item);

				return item;
			}
			return result;
		}
	}
}
