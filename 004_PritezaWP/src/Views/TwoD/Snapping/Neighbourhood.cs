/*
 * An open disc used to filter candidate snap positions; a point exactly Radius from Center is
 * outside.
 */
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class Neighbourhood
	{
		public readonly Float2 Center;
		public readonly float Radius;

		public Neighbourhood(Float2 center, float radius)
		{
			Center = center;
			Radius = radius;
		}

		public bool Contains(Float2 point)
		{
			return Center.DistanceTo(point) < Radius;
		}
	}
}
