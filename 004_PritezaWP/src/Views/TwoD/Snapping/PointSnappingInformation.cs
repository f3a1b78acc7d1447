/*
 * Offers one fixed point as a point snapping primitive and draws a small outlined circle at that
 * point when it is used as feedback. Each call creates a new Feedback that holds a copy of the
 * point; drawing goes through the FeedbackBase override.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;
using GalmeRel.Measurements;
using Pen = Priteza.WP.Drawing.Pen;

namespace Priteza.WP.Views.TwoD.Snapping
{
    public class PointSnappingInformation : ISnappingInformation
    {
        public readonly Float2 Point;

        public PointSnappingInformation(Float2 point)
        {
            Point = point;
            // Default weight 5, unless a caller sets SnapWeight.
            SnapWeight = 5;
        }
        
        public float SnapWeight { get; set; }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new Feedback(Point);
            // Deferred by yield return, so a new Feedback is created on each enumeration.
            yield return new PointSnappingPrimitive(Point, feedback.OnSnapped, feedback, SnapWeight);
        }

        private class Feedback : FeedbackBase
        {
            private readonly Float2 Point;

            public Feedback(Float2 point)
            {
                Point = point;
            }

            /// <summary>
            /// Both radii start from a 1.5 mm screen distance, converted with ScreenToWorld at the
            /// zoom passed in, so the circle's size depends on the current zoom.
            /// </summary>
            protected override void FillDrawingLayer(SimpleDrawingLayer2D layer, float zoom)
            {
                var shape = new UiAdapterShape<Pie>(new Pie
                {
                    Location = Point,
                    RadiusX = CoordinateSpaceConverter.ScreenToWorld(Distance.FromMM(1.5f), zoom).ToMM(),
                    RadiusY = CoordinateSpaceConverter.ScreenToWorld(Distance.FromMM(1.5f), zoom).ToMM(),
                    Pen = new Pen(Settings.PointSnappingOutlineColor),
                    Brush = new Drawing.Brush(Colors.Empty)
                }, ZIndexHint.SnappingLine, new SnappingFeedbackTag());

                layer.AddItem(shape);
            }
        }
    }
}
