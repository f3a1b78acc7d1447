/*
 * Computes a shape's bounds by taking the first segment's box and combining it with the box of
 * each later segment.
 */
using System.Linq;
using Alpha;

namespace GalmeRel.Shapes2
{
	public static class ShapeExtensions
	{
		public static BoundingBoxN<TVector> GetBounds<TVector>(this IShape<TVector> shape) where TVector : IVector<TVector>
		{
			return shape.GetSegments().Aggregate(bezier => bezier.GetBounds(), (n, bezier) => n.Combine(bezier.GetBounds()));
		}
	}
}
