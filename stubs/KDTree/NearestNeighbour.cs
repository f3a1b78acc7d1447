// Stands in for the third-party KDTree library: the result of a nearest-neighbour query.
using System;
using System.Collections;
using System.Collections.Generic;

namespace KDTree
{
	/// <summary>
	/// Walks the found values from the nearest to the farthest. It is its own enumerable, so it
	/// can be walked once.
	/// </summary>
	public class NearestNeighbour<T> : IEnumerator<T>, IEnumerable<T>
	{
		private readonly List<T> _values;
		private int _index = -1;

		internal NearestNeighbour(List<T> values)
		{
			_values = values;
		}

		public T Current
		{
			get
			{
				if (_index < 0 || _index >= _values.Count)
					throw new InvalidOperationException("The enumerator is not on a value.");
				return _values[_index];
			}
		}

		object IEnumerator.Current => Current;

		public bool MoveNext()
		{
			if (_index < _values.Count)
				_index++;
			return _index < _values.Count;
		}

		public void Reset()
		{
			_index = -1;
		}

		public void Dispose()
		{
		}

		public IEnumerator<T> GetEnumerator()
		{
			return this;
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}
	}
}
