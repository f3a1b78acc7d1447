/*
 * Makes a surface region snappable along the edges of the rectangle derived from its transform,
 * and draws the edges that were snapped to. GetSnappingPrimitives builds one Feedback, one line
 * primitive per rectangle segment at the region weight, and then hands the array to the Feedback.
 * The Feedback sets OnSnapped on each primitive, so each snap appends that edge to its list.
 * GetFeedbackDrawingLayer draws one construction-styled line shape per recorded entry.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Shared.DataModel;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Snapping.SnappingInformation
{
    public class RegionSnappingInformation : ISnappingInformation
    {
        private readonly SurfaceRegion _region;

        public RegionSnappingInformation(SurfaceRegion region)
        {
            _region = region;
        }

        public IEnumerable<ISnappingPrimitive> GetSnappingPrimitives(ViewInformation viewPort)
        {
            var feedback = new Feedback();
            // The rectangle polygon is computed fresh from the region's current transform on each
            // call, so changes to the region show up in later calls.
            IEnumerable<LineSegment> rectangleSegments = RegionDrawer.GetRectangleRegionPolygon(_region.Transform)
                .GetSegments();

            var primitives = rectangleSegments
                .Select(seg => new LineSnappingPrimitive(feedback, 
                                                         SnappingWeights.Region, 
                                                         LineN.FromPoints(seg.Start, seg.End)))
                .ToArray();
            
            // Registration must follow creation, because it replaces each primitive's OnSnapped
            // handler.
            feedback.RegisterLines(primitives);

            return primitives;
        }

        private class Feedback : ISnappingFeedback
        {
            private readonly List<LineN<Float2>> _lines = new List<LineN<Float2>>();

            public IDrawingLayer<IUiAdapterShape> GetFeedbackDrawingLayer(float zoom)
            {
                var layer = new SimpleDrawingLayer2D("Region snapping feedback.");

                foreach (var line in _lines)
                {
                    layer.AddItem(CreateRegionLineShape(line));
                }

                return layer;
            }

            public void RegisterLines(LineSnappingPrimitive[] lines)
            {
                foreach (var line in lines)
                {

                    // The handler records the line of the primitive that fired. Repeated snaps add
                    // repeated entries, and nothing here clears the list.
                    line.OnSnapped = (at) => _lines.Add(@line.Line);
                }
            }

            private UiAdapterShape<LineShape> CreateRegionLineShape(LineN<Float2> lineN)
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
