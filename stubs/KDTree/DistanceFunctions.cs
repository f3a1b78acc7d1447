// Stands in for the third-party KDTree library: its distance function interface.
namespace KDTree
{
	/// <summary>
	/// A distance between points, and from a point to an axis-aligned box, that the tree uses to
	/// rank neighbours and to skip subtrees.
	/// </summary>
	public interface DistanceFunctions
	{
		float Distance(float[] p1, float[] p2);

		/// <summary>
		/// Zero inside the box, otherwise never more than the distance to any point in it.
		/// </summary>
		float DistanceToRectangle(float[] point, float[] min, float[] max);
	}
}
