/*
 * Highlights room objects, found through a SecondaryItemTag<RoomObject> tag, using colors supplied
 * at construction, and restores them. Highlight and hover use the highlight color, and selection
 * uses the selected color. Each path records the polygon's brush, pen and z-order hint if not yet
 * recorded, recolors it, and lifts it to the room object highlight layer. RemoveHighlights puts
 * back every recorded appearance and empties the record, so highlights from many calls are undone
 * together.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    class RoomObjectHighlightHelper<TView> : ISelectableHighlightHelper, IHoverableHighlightHelper
        where TView : View2DBase<TView>
    {
        /// <summary>
        /// Pre-highlight appearance for each polygon touched since the last RemoveHighlights.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedShapes = new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();

        /// <summary>
        /// Fill color applied by Highlight and HighlightSelectedHover.
        /// </summary>
        private readonly Float4 _objectColorHighlight;
        /// <summary>
        /// Fill color applied by HighlightSelected.
        /// </summary>
        private readonly Float4 _objectColorSelected;

        public RoomObjectHighlightHelper(Float4 objectColorHighlight, Float4 objectColorSelected)
        {
            _objectColorHighlight = objectColorHighlight;
            _objectColorSelected = objectColorSelected;
        }

        /// <summary>
        /// Like the other two entry points, a missing shape is skipped without any
        /// brush assignment.
        /// </summary>
        public void Highlight(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShapeWithTag<UiAdapterShape<PolygonShape>,SecondaryItemTag<RoomObject>>(selectedObject);
            if (polygon == null) return;
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(_objectColorHighlight);
            polygon.ZIndexHint = ZIndexHint.RoomObjectHighlight;
        }

        public void RemoveHighlights()
        {
            foreach (var item in _currentTouchedShapes)
            {
                // Restores fill and pen color and the original z-order hint. The pen is rebuilt
                // from its color only.
                item.Key.Shape.Brush = new Brush(item.Value.Brush.Color);
                item.Key.Shape.Pen = new Pen(item.Value.Pen.Color);
                item.Key.ZIndexHint = item.Value.Hint;
            }
            // Emptying the record means a later highlight stores the then-current look as the new
            // original.
            _currentTouchedShapes.Clear();
        }

        /// <summary>
        /// Always returns false, even when a shape was found and highlighted.
        /// </summary>
        public bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShapeWithTag<UiAdapterShape<PolygonShape>, SecondaryItemTag<RoomObject>>(selectedObject);
            if (polygon != null)
            {
                MemorizeTouchedShape(polygon);
                polygon.Shape.Brush = new Brush(_objectColorHighlight);
                polygon.ZIndexHint = ZIndexHint.RoomObjectHighlight;
            }
            return false;
        }

        public void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShapeWithTag<UiAdapterShape<PolygonShape>, SecondaryItemTag<RoomObject>>(selectedObject);
            if (polygon == null) return;
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(_objectColorSelected);
            polygon.ZIndexHint = ZIndexHint.RoomObjectHighlight;
        }
        /// <summary>
        /// Only the first touch is stored. A hover then a select on the same object keeps the
        /// original colors, not the hover color, for restoring.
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
