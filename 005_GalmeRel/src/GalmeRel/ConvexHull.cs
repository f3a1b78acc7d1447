using System.Collections.Generic;
using System.Linq;

namespace GalmeRel
{
	public static class ConvexHull
	{
		/// <summary>
		/// Monotone chain: the hull counter-clockwise from the lowest-left point, without repeated
		/// or collinear points. Fewer than three distinct points come back as they are.
		/// </summary>
		public static List<Float2> CalculateConvexHull(List<Float2> points)
		{
			var sorted = points.Distinct().OrderBy(p => p.X).ThenBy(p => p.Y).ToList();
			if (sorted.Count < 3)
				return sorted;

			var hull = new List<Float2>();

			// Lower chain left to right, then upper chain right to left; each drops points that do
			// not make a left turn.
			for (var pass = 0; pass < 2; pass++)
			{
				var start = hull.Count;
				foreach (var p in sorted)
				{
					while (hull.Count >= start + 2 && Cross(hull[hull.Count - 2], hull[hull.Count - 1], p) <= 0f)
						hull.RemoveAt(hull.Count - 1);
					hull.Add(p);
				}

				// The last point of a chain starts the next one.
				hull.RemoveAt(hull.Count - 1);
				sorted.Reverse();
			}

			return hull;
		}

		private static float Cross(Float2 o, Float2 a, Float2 b)
		{
			return (a.X - o.X) * (b.Y - o.Y) - (a.Y - o.Y) * (b.X - o.X);
		}
	}
}
