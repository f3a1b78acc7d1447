using Priteza.WP.Drawing.Shapes;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
	/// <summary>
	/// Interface of a snapping which provides snapping of a point.
	/// </summary>
	public interface ISnapMovementProvider {

		/// <summary>
		/// On success, delta is the offset that moves the point onto the primitive within the given
		/// distance.
		/// </summary>
		bool TrySnapPoint(Float2 point,
			ISnappingPrimitive snappingPrimitive, float distance, out Float2 delta);

		/// <summary>
		/// Combines two snaps into one offset that meets both, with epsilon as the tolerance.
		/// </summary>
		Float2[] TryCombineSnappings(SnappedPoint first, SnappedPoint other, float distance, float epsilon);

		/// <summary>
		/// Maps a raw movement delta at the point into the movement this provider allows.
		/// </summary>
		Float2 TransformDelta(Float2 point, Float2 delta);
	}
}
