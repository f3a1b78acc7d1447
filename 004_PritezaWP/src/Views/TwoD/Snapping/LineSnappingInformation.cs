/*
 * Exposes one fixed segment between two points as a single line snapping primitive, with an
 * adjustable weight and a feedback object that draws nothing.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping
{
    public class LineSnappingInformation : ISnappingInformation
    {
        private readonly Float2 _point1;
        private readonly Float2 _point2;

        public LineSnappingInformation(Float2 point1, Float2 point2)
        {
            _point1 = point1;
            _point2 = point2;
            // The default weight is 1 until a caller changes SnapWeight.
            SnapWeight = 1;
        }
        public string Name { get; set; }
        
        public float SnapWeight { get; set; }
        
        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new Feedback();
            // Because of yield return, the primitive and its Feedback are created only when the
            // result is enumerated. The Feedback's empty OnSnapped is passed as the snap handler.
            yield return new LineSnappingPrimitive(feedback, feedback.OnSnapped, SnapWeight, LineN.FromPoints(_point1, _point2));
        }

        private class Feedback : ISnappingFeedback
        {
            public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
            {
                // No items are added, so snapping to this line shows no feedback.
                return new SimpleDrawingLayer2D();
            }

            public void OnSnapped(Float2 at)
            {
            }
        }
    }
}
