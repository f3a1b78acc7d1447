/*
 * Highlights a rotation gizmo while it is hovered and restores it afterwards. Highlight accepts
 * only AttachableGizmo<RotationGizmo> items. It recolors the area shape of the gizmo's
 * DatamodelItem with the color from a ColorTag on the gizmo's shape, and recolors the gizmo's own
 * pie shape with the rotator highlight color. Both shapes are then lifted to the highlighted gizmo
 * layer. Area shapes and pies are kept in separate records because their shape types differ, and
 * RemoveHighlights restores both.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public class RotationGizmoHighlightHelper<TView> : IHoverableHighlightHelper where TView : View2DBase<TView>
    {
        /// <summary>
        /// Original appearance of each area shape touched since the last RemoveHighlights.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters> _currentTouchedPolygons = new Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters>();
        /// <summary>
        /// Original appearance of each pie shape touched since the last RemoveHighlights.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<Pie>, StoredObjectParameters> _currentTouchedPies = new Dictionary<IUiAdapterShape<Pie>, StoredObjectParameters>();

        public RotationGizmoHighlightHelper()
        {
        }

        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var gizmo = datamodelItem as AttachableGizmo<RotationGizmo>;
            if (gizmo != null)
            {
                // Copies only when the sequence is not already an array, so the two lookups below
                // share one enumeration.
                var shapesArray = shapes as IUiAdapterShape[] ?? shapes.ToArray();
                {
                    var polygon = shapesArray.FindShape<UiAdapterShape<AreaShape>>(gizmo.DatamodelItem);
                    // A missing area shape is skipped, and the pie is still handled.
                    if (polygon != null)
                    {
                        MemorizeTouchedPolygon(polygon);
                        // The area is recorded before this check. If the tag is missing and the
                        // exception is thrown, RemoveHighlights still restores that area.
                        var colorTag = gizmo.Gizmo.Shape.Tags.FindTagOfType<ColorTag>();
                        if (colorTag == null)
                        {
                            throw new InvalidOperationException("Gizmos should specify color of the construction highlight using a tag");
                        }

                        polygon.Shape.Brush = new Brush(colorTag.Color);

                        polygon.ZIndexHint = ZIndexHint.HighlightedGizmo;
                    }
                }
                {
                    // The pie is looked up by the gizmo itself, not by its DatamodelItem, and the
                    // result is used without a null check.
                    var pie = shapesArray.FindShape<UiAdapterShape<Pie>>(gizmo);
                    MemorizeTouchedPie(pie);
                    pie.Shape.Brush = new Brush(Settings.HighlightRotatorGizmoColor);

                    pie.ZIndexHint = ZIndexHint.HighlightedGizmo;
                }
            }
            else
            {
                // Any other item type ends here, and so does null, since the cast then yields
                // null.
                throw new NotImplementedException("Gizmo type is not implemented");
            }
        }

        /// <summary>
        /// Restores brush and z-order hint, the only two properties Highlight changes. Area shapes
        /// are restored before pies.
        /// </summary>
        public void RemoveHighlights()
        {
            foreach (var item in _currentTouchedPolygons)
            {
                item.Key.Shape.Brush = new Brush(item.Value.Brush.Color);
                item.Key.ZIndexHint = item.Value.Hint;
            }
            _currentTouchedPolygons.Clear();

            foreach (var item in _currentTouchedPies)
            {
                item.Key.Shape.Brush = new Brush(item.Value.Brush.Color);
                item.Key.ZIndexHint = item.Value.Hint;
            }
            _currentTouchedPies.Clear();
        }

        /// <summary>
        /// Stores only on the first touch, and captures the pen together with its width.
        /// </summary>
        private void MemorizeTouchedPolygon(IUiAdapterShape<AreaShape> polygon)
        {
            if (!_currentTouchedPolygons.ContainsKey(polygon))
            {
                Brush brush = new Brush(polygon.Shape.Brush.Color);
                Pen pen = new Pen(polygon.Shape.Pen.Color, polygon.Shape.Pen.Width);
                _currentTouchedPolygons.Add(polygon, (new StoredObjectParameters(brush, pen, polygon.ZIndexHint)));
            }
        }


        /// <summary>
        /// Works like MemorizeTouchedPolygon, keeping the pie's first-seen brush, pen and hint in
        /// its own record.
        /// </summary>
        private void MemorizeTouchedPie(IUiAdapterShape<Pie> pie)
        {
            if (!_currentTouchedPies.ContainsKey(pie))
            {
                Brush brush = new Brush(pie.Shape.Brush.Color);
                Pen pen = new Pen(pie.Shape.Pen.Color, pie.Shape.Pen.Width);
                _currentTouchedPies.Add(pie, (new StoredObjectParameters(brush, pen, pie.ZIndexHint)));
            }
        }
    }
}
