using GalmeRel;

namespace Priteza.WP.DataModel.Helpers
{
	public static class BoxObjectPositionInfoExtensions2
    {
		public static BoundingBoxN<Float3> GetBoundingBox(this Priteza.WP.Shared.DataModel.BoxObjectPositionInfo info)
		{
			// All eight corners after rotation, so the box covers the block at any rotation.
			var corners = BlockExtensions.GetCorners(info);
			return BoundingBoxN.FromPoints<Float3>(corners.LeftBottomBack, corners.LeftBottomFront, corners.RightBottomBack,
				corners.RightBottomFront, corners.LeftTopBack, corners.LeftTopFront, corners.RightTopBack, corners.RightTopFront);
        }
    }
}
