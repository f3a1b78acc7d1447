/*
 * Compares triangles vertex by vertex in order, so the same vertices listed in another order are
 * unequal; the hash combines the three in that same order.
 */
using System.Collections.Generic;

namespace GalmeRel.Triangulation
{
	public class TriangleEqualityComparer : IEqualityComparer<Triangle>
	{
		public bool Equals(Triangle x, Triangle y)
		{
			return x.P1 == y.P1 && x.P2 == y.P2 && x.P3 == y.P3;
		}

		public int GetHashCode(Triangle obj)
		{
			unchecked
			{
				var hashCode = obj.P1.GetHashCode();
				hashCode = (hashCode * 397) ^ obj.P2.GetHashCode();
				hashCode = (hashCode * 397) ^ obj.P3.GetHashCode();
				return hashCode;
			}
		}
	}
}
