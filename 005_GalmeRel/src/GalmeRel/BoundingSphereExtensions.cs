/*
 * Moves a 3D point onto a BoundingSphere's surface along its direction from the center, and
 * ConstrainPointOnSphere does this only for points outside the sphere.
 */
using JetBrains.Annotations;

namespace GalmeRel
{
	public static class BoundingSphereExtensions
	{
		public static Float3 GetNearestPoint(this BoundingSphere sphere, Float3 point)
		{
			point -= sphere.Center;
			point = point.Normalize();
			point *= sphere.Radius;
			point += sphere.Center;
			return point;
		}

		public static Float3 ConstrainPointOnSphere(this BoundingSphere sphere, Float3 point)
		{
			if (sphere.Contains(point) == ContainmentType.Disjoint)
			{
				return sphere.GetNearestPoint(point);
			}

			return point;
		}
	}
}
