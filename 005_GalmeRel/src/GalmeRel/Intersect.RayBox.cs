using System;
using GalmeRel.Shapes2;

namespace GalmeRel
{
	public static partial class Intersect
	{
		/// <summary>
		/// Slab test that also gives the entry point: Distance is the ray parameter where the ray
		/// enters the box (zero when it starts inside), HitPoint = Origin + Direction * Distance.
		/// A box entirely behind the origin is a miss.
		/// </summary>
		public static bool s(Ray<Float3> ray, BoundingBoxN<Float3> box, out RayHitResult<Float3> result)
		{
			var near = float.NegativeInfinity;
			var far = float.PositiveInfinity;

			for (var dim = 0; dim < 3; dim++)
			{
				var origin = ray.Origin[dim];
				var direction = ray.Direction[dim];
				var min = box.Minimum[dim];
				var max = box.Maximum[dim];

				if (direction == 0f)
				{
					// Parallel to this slab: a miss unless the origin lies between its bounds.
					if (origin < min || origin > max)
					{
						result = null;
						return false;
					}

					continue;
				}

				var t1 = (min - origin) / direction;
				var t2 = (max - origin) / direction;
				if (t1 > t2)
					MathHelper.Swap(ref t1, ref t2);

				near = Math.Max(near, t1);
				far = Math.Min(far, t2);
			}

			if (near > far || far < 0f)
			{
				result = null;
				return false;
			}

			var distance = Math.Max(near, 0f);
			result = new RayHitResult<Float3>(ray.Origin + ray.Direction * distance, distance);
			return true;
		}
	}
}
