/*
 * Maps 2D points to items through a k-d tree, treating points within the epsilon as the same key.
 * TryGetValue asks the tree for at most one neighbour inside the epsilon radius. Add refuses a
 * point that already has such a neighbour, and GetOrAdd calls the callback only when none is
 * found.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using KDTree;

namespace GalmeRel.Shapes2
{
	public class PointsMap2KdTree<TItem> : IPointsMapN<Float2, TItem> where TItem : class
	{
		private readonly float _epsilon;
		private KDTree<TItem> _tree;

		/// <summary>
		/// Squared Euclidean distance, so the epsilon radius is squared before it is compared against squared lengths.
		/// </summary>
		private DistanceFunctions _distance = new SquareEuclideanDistanceFunction();

		public PointsMap2KdTree(float epsilon)
		{
			_epsilon = epsilon;
			_tree = new KDTree<TItem>(2, 4);
		}

		public IEnumerator<Alpha.KeyValuePair<Float2, TItem>> GetEnumerator()
		{
			return _tree.Select(t => new Alpha.KeyValuePair<Float2, TItem>(new Float2(t.Key[0], t.Key[1]), t.Value)).GetEnumerator();
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		public bool TryGetValue(Float2 point, out TItem item)
		{
			var nearest = _tree.NearestNeighbors(point.AsArray(), _distance, 1, _epsilon * _epsilon).Enumerate<TItem>();
			// Only one neighbour is requested, so the array holds zero or one item, and
			// SingleOrDefault yields that item or null.
			var enumerate = nearest.Take(2).ToArray();

			item = enumerate.SingleOrDefault();

			return enumerate.Length == 1;
		}

		public void Add(Float2 point, TItem item)
		{
			TItem temp;
			if (TryGetValue(point, out temp))
				throw new ArgumentException("point already added.");

			_tree.AddPoint(point.AsArray(), item);
		}

		public TItem GetOrAdd(Float2 point, Func<TItem> onAdd)
		{
			var nearest = _tree.NearestNeighbors(point.AsArray(), _distance, 1, _epsilon * _epsilon);

			// Creates and stores an item only when nothing lies within the radius; otherwise it
			// returns the found item without calling onAdd.
			if (!nearest.MoveNext())
			{
				var created = onAdd();
				_tree.AddPoint(point.AsArray(), created);
				return created;
			}

			return nearest.Current;
		}
	}
}
