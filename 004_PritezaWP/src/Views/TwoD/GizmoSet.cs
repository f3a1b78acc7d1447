/*
 * Selects the full gizmo set or one limited to length, size or rotation.
 */
namespace Priteza.WP.Views.TwoD
{
	public enum GizmoSet
	{
		Full,
		LengthOnly,
		SizeOnly,
		RotationOnly
	}
}
