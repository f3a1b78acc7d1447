/*
 * Turns the viewport's grid into line snapping primitives at the grid weight, and draws feedback
 * for the grid lines that were snapped to. GetSnappingPrimitives builds one Feedback per call,
 * creates one primitive per grid line, then has the Feedback attach an OnSnapped handler to each
 * primitive. When a primitive reports a snap, its line is added to the Feedback's list.
 * GetFeedbackDrawingLayer later draws every line in that list.
 */
using System.Collections.Generic;
using Alpha;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;
using Pen = Priteza.WP.Drawing.Pen;

namespace Priteza.WP.Views.TwoD.Snapping
{
    public class GridSnappingInformation : ISnappingInformation
    {
        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new Feedback();
            // Grid lines are computed from the screen bounds in native units and the view's grid
            // step, so they depend on the viewport passed in.
            var lines = GridHelper.MakeGridLines(viewPort.ScreenSize.ToNative(), viewPort.GridStep);
            var primitives = lines.SelectList(t => new LineSnappingPrimitive(feedback, SnappingWeights.Grid, t.Line));

            // This must run after the primitives exist, because it overwrites their OnSnapped
            // handlers; without it a snap would record no feedback line.
            feedback.RegisterPrimitives(primitives);

            return primitives;
        }

        private class Feedback : ISnappingFeedback
        {
            private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

            public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
            {
                var layer = new SimpleDrawingLayer2D("Grid snapping feedback.");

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

                    // Each handler adds its own primitive's line. A line that is snapped to
                    // repeatedly is added once per snap, and nothing here clears the list.
                    line.OnSnapped = (at) => _lines.Add(@line.Line);
                }
            }

            private UiAdapterShape<LineShape> CreateLineShape(LineN<Float2> line)
            {
                var shape = new LineShape
                {
                    Line = line, Pen = new Pen(Settings.GridSnappingStrokeColor),
                };
                return new UiAdapterShape<LineShape>(shape, ZIndexHint.SnappingLine, new SnappingFeedbackTag());
            }
        }
    }
}
