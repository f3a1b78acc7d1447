/*
 * Highlights the area shape of a mural item and restores it. Each entry point finds the item's
 * area shape and stores its brush, pen and z-order hint on first touch. It then sets a
 * construction or selection color and lifts the shape to the mural highlight layer.
 * RemoveHighlights brings back every stored appearance, including the original hint, and forgets
 * them.
 */
using System.Collections.Generic;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using GalmeRel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public class MuralHighlightHelper<TView> : ISelectableHighlightHelper, IHoverableHighlightHelper
        where TView : View2DBase<TView>
    {
        /// <summary>
        /// One entry per touched area shape, holding its look before the first highlight.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters> _currentTouchedShapes = new Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters>();

        public MuralHighlightHelper()
        {
        }

        /// <summary>
        /// Assumes the item's area shape is among shapes, because the lookup result is used without
        /// a null check. The hover is always reported as handled.
        /// </summary>
        public bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShape<UiAdapterShape<AreaShape>>(selectedObject);
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
            polygon.ZIndexHint = ZIndexHint.MuralHighlight;
            return true;
        }

        public void RemoveHighlights()
        {
            RemoveBlockHighlight();
        }

        /// <summary>
        /// Unlike the hover and plain highlight paths, a missing shape is skipped here.
        /// </summary>
        public void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShape<UiAdapterShape<AreaShape>>(selectedObject);
            if (polygon != null)
            {

                MemorizeTouchedShape(polygon);
                polygon.Shape.Brush = new Brush(Settings.RectangularObjectSelectionColor);
                polygon.ZIndexHint = ZIndexHint.MuralHighlight;

            }


        }

        /// <summary>
        /// Same precondition as the hover path: the area shape is used without a null check.
        /// </summary>
        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var polygon = shapes.FindShape<UiAdapterShape<AreaShape>>(datamodelItem);
            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
            polygon.ZIndexHint = ZIndexHint.MuralHighlight;
        }

        private void RemoveBlockHighlight()
        {
            foreach (var item in _currentTouchedShapes)
            {
                item.Key.Shape.Brush = new Brush(item.Value.Brush.Color);
                // The pen is rebuilt from its stored color alone.
                item.Key.Shape.Pen = new Pen(item.Value.Pen.Color);
                // Puts back the hint captured on first touch, undoing the MuralHighlight layer.
                item.Key.ZIndexHint = item.Value.Hint;
            }
            _currentTouchedShapes.Clear();
        }


        /// <summary>
        /// Stores only on the first touch, so the hint kept is the pre-highlight one that
        /// RemoveBlockHighlight restores.
        /// </summary>
        private void MemorizeTouchedShape(IUiAdapterShape<AreaShape> polygon)
        {
            if (!_currentTouchedShapes.ContainsKey(polygon))
            {
                _currentTouchedShapes.Add(polygon, (new StoredObjectParameters(new Brush(polygon.Shape.Brush.Color), new Pen(polygon.Shape.Pen.Color), polygon.ZIndexHint)));
            }
        }
    }
}
