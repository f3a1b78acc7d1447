/*
 * Holds a ray's origin and direction as readonly fields that cannot change after construction.
 */
namespace GalmeRel.Shapes2
{
	public class Ray<TVector> where TVector : IVector<TVector>
	{
		public readonly TVector Origin;
		public readonly TVector Direction;

		public Ray(TVector origin, TVector direction)
		{
			Origin = origin;
			Direction = direction;
		}
	}
}
