/*
 * Maps vectors of any dimension to items in a list scanned linearly, with keys within the epsilon
 * counting as equal. Add rejects a key close to an existing one, and GetOrAdd calls the callback
 * only after TryGetValue finds no match, so each lookup costs time in proportion to the entry
 * count.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;

namespace GalmeRel.Shapes2
{
	public class PointsMapN<TVector , TItem> : IPointsMapN<TVector,TItem> where TVector : IEpsilonEquatable<TVector,Single>
	{
		private readonly float _epsilon;
		private readonly List<Alpha.Tuple<TVector,TItem>> _items;

		public PointsMapN(float epsilon)
		{
			_epsilon = epsilon;
			_items = new List<Alpha.Tuple<TVector, TItem>>();
		}

		public void Add(TVector vector, TItem item)
		{
			if (ContainsKey(vector))
				throw new InvalidOperationException();

			_items.Add(new Alpha.Tuple<TVector, TItem>(vector, item));
		}

		public TItem GetOrAdd(TVector point, Func<TItem> onAdd)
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

		public bool TryGetValue(TVector v, out TItem item)
		{
			item = default(TItem);
			Alpha.Tuple<TVector, TItem> eItem = null;

			// The scan does not stop at a match, so when several stored keys lie within the
			// epsilon of v, the last one added wins.
			for (var i = 0; i < _items.Count; i++)
			{
				if (_items[i].Item1.EpsilonEquals(v, _epsilon))
					eItem = _items[i];
			}

			if (eItem == null)
				return false;

			item = eItem.Item2;

			return true;
		}

		public IEnumerator<Alpha.KeyValuePair<TVector, TItem>> GetEnumerator()
		{
			return _items.Select(t => new Alpha.KeyValuePair<TVector, TItem>(t.Item1, t.Item2)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool ContainsKey(TVector v)
		{
			return _items.Any(t => t.Item1.EpsilonEquals(v, _epsilon));
		}
	}
}
