/*
 * Makes a box-positioned object snappable along the edges of its top-view outline, and draws
 * feedback that highlights the whole block plus each snapped edge. The block is cloned when the
 * object is built. GetSnappingPrimitives then creates one Feedback and builds the edge primitives
 * through the overridable GetLineSnappingPrimitives. After that it has the Feedback attach
 * OnSnapped handlers, so every snapped edge is recorded for GetFeedbackDrawingLayer.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;
using GalmeRel.Measurements;
using Pen = Priteza.WP.Drawing.Pen;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
    public class BoxObjectPositionInfoSnappingInformation : ISnappingInformation
    {
        private readonly BoxObjectPositionInfo _block;

        public BoxObjectPositionInfoSnappingInformation(BoxObjectPositionInfo block)
        {
            // Every later call builds its primitives and feedback from this clone, not from the
            // caller's instance.
            _block = block.Clone();
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback   = new Feedback(_block);
            var primitives = GetLineSnappingPrimitives(feedback, _block);

            // This must follow primitive creation, because RegisterLines sets each primitive's
            // OnSnapped. Without it, snapped edges would not show up in the feedback layer.
            feedback.RegisterLines(primitives);

            return primitives;
        }

        /// <summary>
        /// Derived classes override this to choose which edges become snap lines. The result must
        /// be an array because RegisterLines takes one.
        /// </summary>
        protected virtual LineSnappingPrimitive[] GetLineSnappingPrimitives(ISnappingFeedback feedback, BoxObjectPositionInfo info)
        {
            // The polygon is split into segments, and each segment becomes a line primitive at the
            // block weight with a fixed name. A four-corner outline gives four primitives,
            // provided GetSegments closes the polygon.
            return BoxObjectPositionedItemDrawer
                .GetTopViewPolygon(info)
                .ToNativeArray()
                .GetSegments()
                .Select(t => new LineSnappingPrimitive(feedback, 
                                                       SnappingWeights.Block, 
                                                       LineN.FromPoints(t.Start, t.End))
                             { Name = "Block snapping"})
                .ToArray();
        }

        private class Feedback : ISnappingFeedback
        {
            private readonly BoxObjectPositionInfo _block;
            private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

            public Feedback(BoxObjectPositionInfo block)
            {
                _block = block;
            }

            /// <summary>
            /// The block highlight is added first, then one line shape per recorded snap, so the
            /// same edge appears once for each time it was snapped.
            /// </summary>
            public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
            {
                var layer = new SimpleDrawingLayer2D("Block snapping feedback.");

                var blockShape = CreateBlockHighlightShape(_block);

                layer.AddItem(blockShape);

                foreach (var line in _lines)
                {
                    layer.AddItem(CreateBlockLineShape(line));
                }

                return layer;
            }

            public void RegisterLines(LineSnappingPrimitive[] lines)
            {
                foreach (var line in lines)
                {

                    // Each handler captures its own loop variable, so a snap records the edge of
                    // the primitive that fired.
                    line.OnSnapped = (at) => _lines.Add(@line.Line);
                }
            }

            private UiAdapterShape<PolygonShape> CreateBlockHighlightShape(BoxObjectPositionInfo block)
            {
                var shape = new PolygonShape
                {
                    Path = BoxObjectPositionedItemDrawer.GetTopViewPolygon(block).ToNativeArray(),
                    Brush = new Drawing.Brush(Settings.ConstructionSnappingColor),
                    Pen = new Drawing.Pen(Settings.ConstructionStrokeColor),
                };

                // The shape carries both a highlight tag for this block and a snapping feedback
                // tag, and it uses the snapping-body z hint instead of the line hint.
                return new UiAdapterShape<PolygonShape>(shape, ZIndexHint.SnappingBody,
                    new HighlightTag<BoxObjectPositionInfo>(block),
                    new SnappingFeedbackTag());
            }

            /// <summary>
            /// Snapped edges use the construction snapping stroke color and width, the same pen the
            /// region feedback uses.
            /// </summary>
            private UiAdapterShape<LineShape> CreateBlockLineShape(LineN<Float2> lineN)
            {
                var line = new LineShape
                {
                    Line = lineN,
                    Pen = new Drawing.Pen(Settings.ConstructionSnappingStrokeColor, Settings.ConstructionSnappingStrokeWidth),
                };

                return new UiAdapterShape<LineShape>(line, ZIndexHint.SnappingLine, new SnappingFeedbackTag());
            }
        }
    }
}
