/*
 * Six floats laid out as two rows of three, A11 through A23.
 */
namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers
{
	public struct GizmoMultiplierMatrix
	{
		public float A11;
		public float A12;
		public float A13;
		public float A21;
		public float A22;
		public float A23;
	}
}
