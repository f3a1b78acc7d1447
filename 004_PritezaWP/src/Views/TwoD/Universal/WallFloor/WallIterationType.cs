/*
 * A two-valued choice, left or right, for wall iteration.
 */
namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
	public enum WallIterationType
	{
		Left,
		Right,
	}
}
