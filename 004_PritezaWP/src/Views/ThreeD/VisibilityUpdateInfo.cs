/*
 * Immutable pairing of a geometry id with whether it should be visible.
 */
namespace Priteza.WP.Views.ThreeD
{
	public class VisibilityUpdateInfo
	{
		public readonly bool Visible;
		public readonly long GeometryId;

		public VisibilityUpdateInfo(long id, bool visible)
		{
			GeometryId = id;
			Visible = visible;
		}
	}
}
