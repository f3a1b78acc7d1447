/*
 * Collects points and answers whether any stored point lies within the epsilon of a query, using a
 * linear scan; AddPoint does not reject near duplicates.
 */
using System.Collections.Generic;
using System.Linq;

namespace GalmeRel.Shapes2
{
	public class PointSet<TEquatable> where TEquatable : IEpsilonEquatable<TEquatable ,float>
	{
		private readonly float _epsilon;
		private readonly List<TEquatable> _points = new List<TEquatable>();

		public PointSet(float epsilon)
		{
			_epsilon = epsilon;
		}

		public void AddPoint(TEquatable point)
		{
			_points.Add(point);
		}

		public bool Contains(TEquatable point)
		{
			return _points.Any(vector => vector.EpsilonEquals(point, _epsilon));
		}
	}
}
