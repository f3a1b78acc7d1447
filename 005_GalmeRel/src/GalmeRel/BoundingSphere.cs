using System;

namespace GalmeRel
{
	[Serializable]
	public struct BoundingSphere
	{
		public Float3 Center;
		public float Radius;

		public BoundingSphere(Float3 center, float radius)
		{
			Center = center;
			Radius = radius;
		}

		/// <summary>
		/// A point on the surface counts as contained; a point has no volume, so the result is
		/// never Intersects.
		/// </summary>
		public ContainmentType Contains(Float3 point)
		{
			var distanceSquared = Float3.DistanceSquared(Center, point);
			return distanceSquared <= Radius * Radius ? ContainmentType.Contains : ContainmentType.Disjoint;
		}
	}
}
