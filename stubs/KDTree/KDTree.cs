// Stands in for the third-party KDTree library: the k-d tree itself.
using System;
using System.Collections;
using System.Collections.Generic;

namespace KDTree
{
	/// <summary>
	/// Points with values in a k-d tree: each node holds one point and splits its subtree on the
	/// axis given by its depth. Every node also keeps the bounding box of its subtree, so a query
	/// skips subtrees whose box is already too far away.
	/// </summary>
	public class KDTree<T> : IEnumerable<KeyValuePair<float[], T>>
	{
		private readonly int _dimensions;
		private Node _root;

		/// <summary>
		/// Nodes hold a single point, so the bucket capacity is accepted and not used.
		/// </summary>
		public KDTree(int dimensions, int bucketCapacity)
		{
			_dimensions = dimensions;
		}

		/// <summary>
		/// The point is copied; the same point may be added more than once.
		/// </summary>
		public void AddPoint(float[] point, T value)
		{
			var node = new Node((float[]) point.Clone(), value);
			if (_root == null)
			{
				_root = node;
				return;
			}

			var current = _root;
			var depth = 0;
			while (true)
			{
				current.Include(node.Point);
				var axis = depth % _dimensions;
				if (node.Point[axis] < current.Point[axis])
				{
					if (current.Left == null)
					{
						current.Left = node;
						return;
					}
					current = current.Left;
				}
				else
				{
					if (current.Right == null)
					{
						current.Right = node;
						return;
					}
					current = current.Right;
				}
				depth++;
			}
		}

		/// <summary>
		/// Up to maxReturned values whose distance to the point is at most maxDistance, nearest
		/// first.
		/// </summary>
		public NearestNeighbour<T> NearestNeighbors(float[] point, DistanceFunctions distance, int maxReturned, float maxDistance)
		{
			// Sorted by distance, never longer than maxReturned.
			var found = new List<KeyValuePair<float, T>>();
			if (maxReturned > 0)
				Search(_root, point, distance, maxReturned, maxDistance, found);

			var values = new List<T>(found.Count);
			foreach (var item in found)
			{
				values.Add(item.Value);
			}
			return new NearestNeighbour<T>(values);
		}

		private static void Search(Node node, float[] point, DistanceFunctions distance, int maxReturned, float maxDistance,
			List<KeyValuePair<float, T>> found)
		{
			if (node == null)
				return;

			// The farthest distance that can still make it into the result.
			var limit = found.Count == maxReturned ? Math.Min(maxDistance, found[found.Count - 1].Key) : maxDistance;
			if (distance.DistanceToRectangle(point, node.Min, node.Max) > limit)
				return;

			var d = distance.Distance(point, node.Point);
			if (d <= limit)
			{
				var index = 0;
				while (index < found.Count && found[index].Key <= d)
				{
					index++;
				}
				found.Insert(index, new KeyValuePair<float, T>(d, node.Value));
				if (found.Count > maxReturned)
					found.RemoveAt(found.Count - 1);
			}

			Search(node.Left, point, distance, maxReturned, maxDistance, found);
			Search(node.Right, point, distance, maxReturned, maxDistance, found);
		}

		public IEnumerator<KeyValuePair<float[], T>> GetEnumerator()
		{
			var pending = new Stack<Node>();
			if (_root != null)
				pending.Push(_root);

			while (pending.Count > 0)
			{
				var node = pending.Pop();
				yield return new KeyValuePair<float[], T>(node.Point, node.Value);
				if (node.Right != null)
					pending.Push(node.Right);
				if (node.Left != null)
					pending.Push(node.Left);
			}
		}

		IEnumerator IEnumerable.GetEnumerator()
		{
			return GetEnumerator();
		}

		private class Node
		{
			public readonly float[] Point;
			public readonly T Value;
			public readonly float[] Min;
			public readonly float[] Max;
			public Node Left;
			public Node Right;

			public Node(float[] point, T value)
			{
				Point = point;
				Value = value;
				Min = (float[]) point.Clone();
				Max = (float[]) point.Clone();
			}

			/// <summary>
			/// Grows the subtree's box to take in a point added below this node.
			/// </summary>
			public void Include(float[] point)
			{
				for (var i = 0; i < point.Length; i++)
				{
					Min[i] = Math.Min(Min[i], point[i]);
					Max[i] = Math.Max(Max[i], point[i]);
				}
			}
		}
	}
}
