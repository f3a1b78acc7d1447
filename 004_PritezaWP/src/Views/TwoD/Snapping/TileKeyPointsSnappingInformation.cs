using System.Collections.Generic;
using GalmeRel;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Snapping
{
    /// <summary>
    /// Offers each key point of a tiled region's tiling schema as a point snapping primitive at the
    /// tile key point weight, sharing one FeedbackBase.
    /// </summary>
    class TileKeyPointsSnappingInformation : ISnappingInformation
    {
        private readonly TiledSurfaceRegion _region;

        public TileKeyPointsSnappingInformation(TiledSurfaceRegion region)
        {
            _region = region;
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new FeedbackBase();

            foreach (var point in _region.TilingSchema.GetTilingKeyPointParameters())
            {
                var actualPoint = point.WorldSpaceStartingPoint;

                // The world-space starting point is converted to native units before it becomes
                // the snap location.
                yield return new Primitives.PointSnappingPrimitive(actualPoint.ToNativeUnits(),
                                                                   feedback.OnSnapped, feedback, SnappingWeights.TileKeyPoint);
            }
        }
    }
}
