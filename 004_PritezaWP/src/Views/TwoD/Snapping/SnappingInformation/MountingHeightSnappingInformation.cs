/*
 * Provides a horizontal snap line at a fixed mounting height across the visible screen width, and
 * draws that line as feedback each time it is snapped. GetSnappingPrimitives builds a Feedback and
 * a one-element primitive array, then has the Feedback set the primitive's OnSnapped handler so
 * snaps are recorded. GetFeedbackDrawingLayer draws the recorded lines.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;
using Pen = Priteza.WP.Drawing.Pen;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
    public class MountingHeightSnappingInformation : ISnappingInformation
    {
        private readonly float _mountingHeight;

        public MountingHeightSnappingInformation(float mountingHeight)
        {
            _mountingHeight = mountingHeight;
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new Feedback();
            // Y is the stored height, and X spans the native screen bounds. With screen X from 0
            // to 800 and a height of 1200, the line runs from (0, 1200) to (800, 1200). The line
            // is rebuilt for each viewport.
            var line = LineN.FromPoints(new Float2(viewPort.ScreenSize.ToNative().Minimum.X, _mountingHeight), new Float2(viewPort.ScreenSize.ToNative().Maximum.X, _mountingHeight));
            var primitives = new []{new LineSnappingPrimitive(feedback, SnappingWeights.MountingHeight, line),};

            // It must run after the array is built, because it assigns each primitive's OnSnapped.
            feedback.RegisterPrimitives(primitives);

            return primitives;
        }

        private class Feedback : ISnappingFeedback
        {
            private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

            public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
            {
                var layer = new SimpleDrawingLayer2D("Mounting height snapping feedback.");

                foreach (var line in _lines)
                {
                    layer.AddItem(CreateLineShape(line));
                }

                return layer;
            }

            public void RegisterPrimitives(LineSnappingPrimitive[] lines)
            {
                foreach (var line in lines)
                {

                    // Every snap appends the line again, so a repeated snap adds duplicate entries
                    // to the feedback.
                    line.OnSnapped = (at) => _lines.Add(@line.Line);
                }
            }

            /// <summary>
            /// The line is drawn with the mounting height stroke color and the snapping line z
            /// hint.
            /// </summary>
            private UiAdapterShape<LineShape> CreateLineShape(LineN<Float2> line)
            {
                var shape = new LineShape
                {
                    Line = line,
                    Pen = new Pen(Settings.MountingHeightSnappingStrokeColor)
                };

                return new UiAdapterShape<LineShape>(shape, ZIndexHint.SnappingLine, new SnappingFeedbackTag());
            }
        }
    }
}
