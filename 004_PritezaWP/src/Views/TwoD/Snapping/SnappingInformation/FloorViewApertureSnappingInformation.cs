/*
 * Restricts aperture snapping to the aperture's two side edges instead of its whole top-view
 * outline, reusing the box snapping flow, its clone and its feedback.
 */
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
    public class FloorViewApertureSnappingInformation : BoxObjectPositionInfoSnappingInformation
    {
        public FloorViewApertureSnappingInformation(Aperture aperture)
            : base(aperture.Position)
        {
        }

        /// <summary>
        /// Only two primitives come back. The start runs from the TopLeft to the BottomLeft key
        /// point and the end from TopRight to BottomRight, both converted to native units. Both use
        /// the aperture weight of 1.5, lower than the 3.2 block weight the base class would use.
        /// </summary>
        protected override LineSnappingPrimitive[] GetLineSnappingPrimitives(ISnappingFeedback feedback, BoxObjectPositionInfo info)
        {
            var startSegment = new LineSnappingPrimitive(feedback,
                                                         SnappingWeights.Aperture,
                                                         LineN.FromPoints(info.Get2DKeyPointLocation(KeyPoint.TopLeft).ToNativeUnits(), 
                                                                          info.Get2DKeyPointLocation(KeyPoint.BottomLeft).ToNativeUnits()));

            var endSegment = new LineSnappingPrimitive(feedback,
                                                       SnappingWeights.Aperture,
                                                       LineN.FromPoints(info.Get2DKeyPointLocation(KeyPoint.TopRight).ToNativeUnits(),
                                                                        info.Get2DKeyPointLocation(KeyPoint.BottomRight).ToNativeUnits()));

            return new [] { startSegment, endSegment };
        }
    }
}
