using GalmeRel;

namespace Priteza.WP.DataModel.Helpers
{
	public static class BoxObjectPositionInfoExtensions2
    {
		public static BoundingBoxN<Float3> GetBoundingBox(this Priteza.WP.Shared.DataModel.BoxObjectPositionInfo info)
		{
			// Uses two opposite corners after rotation, so with any rotation except a multiple of
			// 90° the box may not cover the whole rotated block.
			var corners = BlockExtensions.GetCorners(info);
			return BoundingBoxN.FromPoints<Float3>(corners.LeftBottomBack, corners.RightTopFront);
        }
    }
}
