namespace GalmeRel.Shapes2
{
	public static class RayBoundingBoxExtensions
	{
		/// <summary>
		/// True when the ray meets the box ahead of its origin; see Intersect.s.
		/// </summary>
		public static bool Intersect<TVector>(this Ray<TVector> ray, BoundingBoxN<TVector> box) where TVector : IVector<TVector>
		{
			return GalmeRel.Intersect.s(ray, box);
		}
	}
}
