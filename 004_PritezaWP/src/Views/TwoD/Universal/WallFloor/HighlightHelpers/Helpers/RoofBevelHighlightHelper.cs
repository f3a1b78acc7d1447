/*
 * Highlights roof bevel areas, located through an InteractiveItemTag<RoofBevel> tag, and restores
 * them. Hover and plain highlight use the bevel highlight color, and selection uses the bevel
 * selected color. All three paths first store the area's brush, pen and hint on first touch, then
 * lift the area to the bevel highlight layer. RemoveHighlights restores each stored area and
 * clears the record.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Drawing;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public class RoofBevelHighlightHelper<TView> : ISelectableHighlightHelper, IHoverableHighlightHelper where TView : View2DBase<TView>
    {
       
       
        private readonly Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters> _currentTouchedShapes = new Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters>();

        public RoofBevelHighlightHelper()
        {
        }

        public void Highlight(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            // The lookup result is used without a null check, so the tagged area must exist among
            // shapes.
            var polygon = shapes.FindShapeWithTag<UiAdapterShape<AreaShape>,InteractiveItemTag<RoofBevel>>(selectedObject);
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.RoofBevelHighlightColor);
            polygon.ZIndexHint = ZIndexHint.RoofBevelHightlight;
        }

        public void RemoveHighlights()
        {
            foreach (var item in _currentTouchedShapes)
            {
                // Brush and pen are rebuilt from the stored colors, and the pen gets only its
                // color back.
                item.Key.Shape.Brush = new Brush(item.Value.Brush.Color);
                item.Key.Shape.Pen = new Pen(item.Value.Pen.Color);
                item.Key.ZIndexHint = item.Value.Hint;
            }
            _currentTouchedShapes.Clear();
        }

        /// <summary>
        /// Returns false whether or not an area was found and recolored.
        /// </summary>
        public bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShapeWithTag<UiAdapterShape<AreaShape>, InteractiveItemTag<RoofBevel>>(selectedObject);
            if (polygon != null)
            {
                MemorizeTouchedShape(polygon);
                polygon.Shape.Brush = new Brush(Settings.RoofBevelHighlightColor);
                polygon.ZIndexHint = ZIndexHint.RoofBevelHightlight;
            }
            return false;
        }

        public void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShapeWithTag<UiAdapterShape<AreaShape>, InteractiveItemTag<RoofBevel>>(selectedObject);
            // A missing area leaves everything unchanged.
            if (polygon == null) return;
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.RoofBevelSelectedColor);
            polygon.ZIndexHint = ZIndexHint.RoofBevelHightlight;
        }


        /// <summary>
        /// Only the first touch is recorded, so switching between hover and selection colors keeps
        /// the true original for RemoveHighlights.
        /// </summary>
        private void MemorizeTouchedShape(IUiAdapterShape<AreaShape> area)
        {
            if (!_currentTouchedShapes.ContainsKey(area))
            {
                _currentTouchedShapes.Add(area, (new StoredObjectParameters(new Brush(area.Shape.Brush.Color), new Pen(area.Shape.Pen.Color), area.ZIndexHint)));
            }
        }
    }
}
