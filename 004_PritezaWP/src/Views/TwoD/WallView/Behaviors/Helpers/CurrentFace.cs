/*
 * Names the current face: top, bottom, left, right, or Other.
 */
namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers
{
	public enum CurrentFace
	{
		Top,
		Bottom,
		Left,
		Right,
		Other,
	}
}
