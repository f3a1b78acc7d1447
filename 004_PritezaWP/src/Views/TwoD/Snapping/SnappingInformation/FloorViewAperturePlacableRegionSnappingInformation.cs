/*
 * Lets a wall's aperture placement range be snapped to at its two ends. The segment is computed
 * from the wall on each enumeration, and both points share one FeedbackBase at the socket weight.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
    public class FloorViewAperturePlacableRegionSnappingInformation : ISnappingInformation
    {
        private readonly Wall _wall;

        public FloorViewAperturePlacableRegionSnappingInformation(Wall wall)
        {
            _wall = wall;
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new FeedbackBase();
            var segment = AperturePlacementHelper.GetPlacableSegment(_wall);

            // Socket weight is 50, the largest value in SnappingWeights.
            yield return new PointSnappingPrimitive(segment.Start, feedback.OnSnapped, feedback, SnappingWeights.Socket);
            yield return new PointSnappingPrimitive(segment.End, feedback.OnSnapped, feedback, SnappingWeights.Socket);
        }
    }
}
