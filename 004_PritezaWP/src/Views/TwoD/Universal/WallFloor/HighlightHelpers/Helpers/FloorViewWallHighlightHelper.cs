/*
 * Highlights wall polygons in the floor view by recoloring their fill, and restores them
 * afterwards. Every entry point finds the wall's polygon among the given shapes, stores its
 * original brush and pen on first touch, then sets a construction or selection color. The z-order
 * hint is stored but never changed here. RemoveWallHighlight, reached through RemoveHighlights,
 * reassigns the stored brush and pen and empties the record.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.FloorView;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public class FloorViewWallHighlightHelper : WallHighlightHelperBase<FloorView.FloorView>
    {
        /// <summary>
        /// Original brush and pen for each touched polygon, kept until the next RemoveHighlights.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedShapes = new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();

        private void RemoveWallHighlight()
        {
            foreach (var item in _currentTouchedShapes)
            {
                // The stored copies are assigned directly, so the pen gets back the width captured
                // in MemorizeTouchedShape.
                item.Key.Shape.Brush = item.Value.Brush;
                item.Key.Shape.Pen = item.Value.Pen;
            }
            _currentTouchedShapes.Clear();
        }

        public override bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            // Copies only when the sequence is not already an array, so FindShape and
            // LastOrDefault both read the same items without enumerating twice.
            var shapesArray=shapes as IUiAdapterShape[] ?? shapes.ToArray();
            var polygon = shapesArray.FindShape<UiAdapterShape<PolygonShape>>(selectedObject);
            var lastPolygon=shapesArray.LastOrDefault();
            // Only a wall whose polygon is the last shape in the list gets the construction color
            // and reports the hover as handled. For shapes [A, B, C], an item found as C gives the
            // construction color and true, while one found as A gives the selection color and
            // false. With an empty list both values are null, so this branch is taken but nothing
            // is drawn and false is returned.
            if (ReferenceEquals(polygon, lastPolygon))
            {
                if (polygon != null)
                {
                    MemorizeTouchedShape(polygon);
                    polygon.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
                   return true;
                }
            }
            else
            {
                if (polygon != null)
                {
                    MemorizeTouchedShape(polygon);
                    polygon.Shape.Brush = new Brush(Settings.RectangularObjectSelectionColor);
                }
                return false;
            }

            return false;
        }

        public override void RemoveHighlights()
        {
            RemoveWallHighlight();
        }

        /// <summary>
        /// A wall not found among the shapes is ignored and nothing is highlighted.
        /// </summary>
        public override void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var shapesArray = shapes.ToArray();
            var polygon = shapesArray.FindShape<UiAdapterShape<PolygonShape>>(selectedObject);
            if (polygon == null)
                return;
            
                MemorizeTouchedShape(polygon);
                polygon.Shape.Brush = new Brush(Settings.RectangularObjectSelectionColor);
           
        }
  

        public override void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            // The whole sequence is copied before the lookup, whatever its type.
            var shapesArray = shapes.ToArray();
            var polygon = shapesArray.FindShape<UiAdapterShape<PolygonShape>>(datamodelItem);
            if (polygon == null)
                return;

            MemorizeTouchedShape(polygon);
            polygon.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
        }

        /// <summary>
        /// On the first touch only, stores copies of the brush color and of the pen color and
        /// width, so later recolors never overwrite the original.
        /// </summary>
        private void MemorizeTouchedShape(IUiAdapterShape<PolygonShape> polygon)
        {
            if (!_currentTouchedShapes.ContainsKey(polygon))
            {
                Brush brush = new Brush(polygon.Shape.Brush.Color);
                Pen pen = new Pen(polygon.Shape.Pen.Color, polygon.Shape.Pen.Width);
                _currentTouchedShapes.Add(polygon,(new StoredObjectParameters(brush, pen,polygon.ZIndexHint)));
            }
        }
    }
}
