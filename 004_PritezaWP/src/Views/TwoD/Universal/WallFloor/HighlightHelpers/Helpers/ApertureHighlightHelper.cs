/*
 * Highlights the polygon shape of an aperture item in a 2D view and later restores it. Each of the
 * three highlight entry points looks up the item's polygon among the given shapes and records its
 * brush, pen and z-order hint the first time it is touched. It then recolors the polygon and
 * raises it to the aperture highlight layer. RemoveHighlights walks every recorded polygon, puts
 * back its colors and empties the record, so the view only returns to its normal look once
 * RemoveHighlights is called.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public class ApertureHighlightHelper<TView> : ISelectableHighlightHelper, IHoverableHighlightHelper
        where TView : View2DBase<TView>
    {
        /// <summary>
        /// One entry per polygon changed since the last RemoveHighlights, holding its appearance
        /// before the first change.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedShapes = new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();

        public ApertureHighlightHelper()
        {
        }

        /// <summary>
        /// Like HighlightSelected, a missing polygon is skipped, and the hover is then reported as
        /// not handled; otherwise it is always reported as handled.
        /// </summary>
        public bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShape<UiAdapterShape<PolygonShape>>(selectedObject);
            if (polygon == null)
            {
                return false;
            }
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
            polygon.ZIndexHint = ZIndexHint.ApertureHighlight;
            return true;
        }

        public void RemoveHighlights()
        {
            RemoveBlockHighlight();
        }

        /// <summary>
        /// A missing polygon is skipped, and no hover result is reported because this entry point
        /// returns nothing.
        /// </summary>
        public void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShape<UiAdapterShape<PolygonShape>>(selectedObject);
            if (polygon != null)
            {

                MemorizeTouchedShape(polygon);
                polygon.Shape.Brush = new Brush(Settings.RectangularObjectSelectionColor);
                polygon.ZIndexHint = ZIndexHint.ApertureHighlight;

            }


        }

        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShape<UiAdapterShape<PolygonShape>>(datamodelItem);
            if (polygon == null)
            {
                return;
            }
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
            polygon.ZIndexHint = ZIndexHint.ApertureHighlight;
        }

        private void RemoveBlockHighlight()
        {
            foreach (var item in _currentTouchedShapes)
            {
                // Brush and pen are rebuilt from the stored colors, so the pen gets its color back
                // but not any other pen setting.
                item.Key.Shape.Brush = new Brush(item.Value.Brush.Color);
                item.Key.Shape.Pen = new Pen(item.Value.Pen.Color);
                // The hint is set to Aperture here, not to the hint stored in the entry.
                item.Key.ZIndexHint = ZIndexHint.Aperture;
            }
            // Clearing lets the next highlight record fresh originals instead of reusing stale
            // ones.
            _currentTouchedShapes.Clear();
        }


        /// <summary>
        /// Only the first touch is stored. After a hover followed by a selection on the same
        /// polygon, the record still holds the pre-highlight colors, not the hover color.
        /// </summary>
        private void MemorizeTouchedShape(IUiAdapterShape<PolygonShape> polygon)
        {
            if (!_currentTouchedShapes.ContainsKey(polygon))
            {
                _currentTouchedShapes.Add(polygon, (new StoredObjectParameters(new Brush(polygon.Shape.Brush.Color), new Pen(polygon.Shape.Pen.Color), polygon.ZIndexHint)));
            }
        }
    }
}
