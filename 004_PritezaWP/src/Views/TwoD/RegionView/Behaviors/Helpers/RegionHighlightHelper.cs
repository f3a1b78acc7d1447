/*
 * Recolours 2D shapes to show hover and selection of regions, and of the pin, rotation and size
 * gizmos attached to them, then puts the shapes back. Each helper keeps a dictionary that maps
 * each shape it has touched to a copy of that shape's brush, pen and z-index hint. The copy is
 * taken the first time the shape is modified. A highlight call finds the shapes for the picked
 * item, records them and then overwrites their look. RemoveHighlights writes the recorded values
 * back and empties the dictionary, so shapes return to the state they had before the first
 * highlight since the last removal.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
    /// <summary>
    /// Serves both selection and hover for region areas and shares one record of touched areas
    /// across all three highlight styles. The shapes are found through their RegionShapeTag
    /// matching the picked item.
    /// </summary>
    public class RegionHighlightHelper<TView> : Universal.WallFloor.HighlightHelpers.ISelectableHighlightHelper, Universal.WallFloor.HighlightHelpers.IHoverableHighlightHelper where TView : View2DBase<TView>
    {       
        /// <summary>
        /// Holds the original brush, pen and z-index hint of every area changed since the last
        /// RemoveHighlights; an entry is only added, never replaced, until the dictionary is
        /// cleared.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters> _currentTouchedAreas =
            new Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters>();

        #region ISelectableHighlightHelper Members

        /// <summary>
        /// Paints the selected region's areas in the selected-hover fill and raises them to the
        /// region-highlight z-index; the pen is left unchanged.
        /// </summary>
        public bool HighlightSelectedHover(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            // Materialises the sequence once, so that a lazy enumerable is not enumerated again
            // and an existing array is reused without copying.
            var collectedShapes = shapes as IUiAdapterShape[] ?? shapes.ToArray();

            IEnumerable<UiAdapterShape<AreaShape>> touchedAreas =
                collectedShapes.FindShapesWithTag<UiAdapterShape<AreaShape>, RegionShapeTag>(selectedObject);

            foreach (UiAdapterShape<AreaShape> shape in touchedAreas)
            {
                MemorizeTouchedArea(shape);
                shape.Shape.Brush = new Brush(Settings.RegionSelectedHoverFillColor);
                shape.ZIndexHint = ZIndexHint.RegionHighlight;
            }

            // Returns true whether or not any area matched the selected object.
            return true;
        }

        #endregion

        #region IHoverableHighlightHelper Members

        /// <summary>
        /// Restores fill colour, pen colour and width, and z-index hint from the stored copies for
        /// every area touched by any of the three highlight methods.
        /// </summary>
        public void RemoveHighlights()
        {
            foreach (KeyValuePair<IUiAdapterShape<AreaShape>, StoredObjectParameters> ta in _currentTouchedAreas)
            {
                ta.Key.Shape.Brush = new Brush(ta.Value.Brush.Color);
                ta.Key.Shape.Pen = new Pen(ta.Value.Pen.Color, ta.Value.Pen.Width);
                ta.Key.ZIndexHint = ta.Value.Hint;
            }

            // Clearing lets the next highlight record fresh originals; without it, later restores
            // would reuse values captured before the shapes last changed.
            _currentTouchedAreas.Clear();
        }

        /// <summary>
        /// Same lookup as the hover variant, but with the selected fill colour and no return value.
        /// </summary>
        public void HighlightSelected(IPickableItem selectedObject, IEnumerable<IUiAdapterShape> shapes)
        {
            var collectedShapes = shapes as IUiAdapterShape[] ?? shapes.ToArray();

            IEnumerable<UiAdapterShape<AreaShape>> touchedAreas =
                collectedShapes.FindShapesWithTag<UiAdapterShape<AreaShape>, RegionShapeTag>(selectedObject);

            foreach (UiAdapterShape<AreaShape> shape in touchedAreas)
            {
                MemorizeTouchedArea(shape);
                shape.Shape.Brush = new Brush(Settings.RegionSelectedFillColor);
                shape.ZIndexHint = ZIndexHint.RegionHighlight;
            }
        }

        /// <summary>
        /// Hover highlight for regions, and the only one of the three that also replaces the pen,
        /// with the hovered stroke colour.
        /// </summary>
        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var arrShapes = shapes as IUiAdapterShape[] ?? shapes.ToArray();

            IEnumerable<UiAdapterShape<AreaShape>> touchedAreas =
                arrShapes.FindShapesWithTag<UiAdapterShape<AreaShape>, RegionShapeTag>(datamodelItem);

            foreach (UiAdapterShape<AreaShape> shape in touchedAreas)
            {
                MemorizeTouchedArea(shape);
                shape.Shape.Brush = new Brush(Settings.RegionHoveredFillColor);
                shape.Shape.Pen = new Pen(Settings.RegionHoveredStrokeColor);
                shape.ZIndexHint = ZIndexHint.RegionHighlight;
            }
        }

        /// <summary>
        /// Stores copies of the brush and pen rather than the objects themselves, so later
        /// assignments to the shape do not alter the saved values.
        /// </summary>
        private void MemorizeTouchedArea(IUiAdapterShape<AreaShape> area)
        {
            // The first capture wins. For example, if Highlight and then HighlightSelected touch
            // the same area, the stored brush is still the colour from before Highlight, not the
            // hover colour, so RemoveHighlights goes back to that original.
            if (!_currentTouchedAreas.ContainsKey(area))
                _currentTouchedAreas.Add(area, new StoredObjectParameters(new Brush(area.Shape.Brush.Color),
                                                                          new Pen(area.Shape.Pen.Color,
                                                                                  area.Shape.Pen.Width),
                                                                          area.ZIndexHint));
        }

        #endregion
    }

    /// <summary>
    /// Highlights the pie shape of a pin gizmo by setting both its pen and its brush; the z-index
    /// hint is recorded but never changed here.
    /// </summary>
    public class RegionKeyPointGizmoHighlightHelper : Universal.WallFloor.HighlightHelpers.IHoverableHighlightHelper
    {
        private readonly Dictionary<IUiAdapterShape<Pie>, StoredObjectParameters> _currentTouchedPies =
            new Dictionary<IUiAdapterShape<Pie>, StoredObjectParameters>();

        #region IHoverableHighlightHelper Members

        /// <summary>
        /// Accepts only pin gizmos; any other picked item makes the call throw
        /// NotImplementedException before any shape is touched.
        /// </summary>
        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var gizmo = datamodelItem as Universal.WallFloor.AttachableGizmo<PinGizmo>;

            if (gizmo != null)
            {
                var collectedShapes = shapes as IUiAdapterShape[] ?? shapes.ToArray();

                // Exactly one pie is looked up, the one associated with this gizmo.
                UiAdapterShape<Pie> pie = collectedShapes.FindShape<UiAdapterShape<Pie>>(gizmo);

                MemorizeTouchedPie(pie);

                // The pen gets width 2 in the highlight colour, so the outline also stands out.
                pie.Shape.Pen = new Pen(Settings.RegionPinOffsetGizmoHighlightColor, 2);
                pie.Shape.Brush = new Brush(Settings.RegionPinOffsetGizmoHighlightColor);
            } else
                throw new NotImplementedException("Gizmo type is not implemented");
        }

        /// <summary>
        /// Restores pen and brush only, matching what Highlight changes.
        /// </summary>
        public void RemoveHighlights()
        {
            foreach (KeyValuePair<IUiAdapterShape<Pie>, StoredObjectParameters> op in _currentTouchedPies)
            {
                op.Key.Shape.Pen = new Pen(op.Value.Pen.Color, op.Value.Pen.Width);
                op.Key.Shape.Brush = new Brush(op.Value.Brush.Color);
            }
            _currentTouchedPies.Clear();
        }

        private void MemorizeTouchedPie(IUiAdapterShape<Pie> pie)
        {
            if (!_currentTouchedPies.ContainsKey(pie))
            {
                var brush = new Brush(pie.Shape.Brush.Color);
                var pen = new Pen(pie.Shape.Pen.Color, pie.Shape.Pen.Width);
                _currentTouchedPies.Add(pie, new StoredObjectParameters(brush, pen, pie.ZIndexHint));
            }
        }

        #endregion
    }
    
    /// <summary>
    /// Highlights a rotation gizmo's pie by changing its fill and lifting it to the
    /// highlighted-gizmo z-index; the pen is recorded but left untouched.
    /// </summary>
    public class RegionRotationGizmoHighlightHelper : Universal.WallFloor.HighlightHelpers.IHoverableHighlightHelper
    {
        private readonly Dictionary<IUiAdapterShape<Pie>, StoredObjectParameters> _currentTouchedPies =
            new Dictionary<IUiAdapterShape<Pie>, StoredObjectParameters>();

        #region IHoverableHighlightHelper Members

        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var gizmo = datamodelItem as Universal.WallFloor.AttachableGizmo<RotationGizmo>;

            if (gizmo != null)
            {
                var collectedShapes = shapes as IUiAdapterShape[] ?? shapes.ToArray();

                UiAdapterShape<Pie> pie = collectedShapes.FindShape<UiAdapterShape<Pie>>(gizmo);

                MemorizeTouchedPie(pie);

                pie.Shape.Brush = new Brush(Settings.HighlightRotatorGizmoColor);
                // Raising the hint keeps the highlighted rotator drawn above neighbouring shapes;
                // the original hint is what RemoveHighlights restores.
                pie.ZIndexHint = ZIndexHint.HighlightedGizmo;
            } else
                throw new NotImplementedException("Gizmo type is not implemented");
        }

        /// <summary>
        /// Restores brush and z-index hint, the two values Highlight modifies.
        /// </summary>
        public void RemoveHighlights()
        {
            foreach (KeyValuePair<IUiAdapterShape<Pie>, StoredObjectParameters> op in _currentTouchedPies)
            {
                op.Key.Shape.Brush = new Brush(op.Value.Brush.Color);
                op.Key.ZIndexHint = op.Value.Hint;
            }
            _currentTouchedPies.Clear();
        }

        private void MemorizeTouchedPie(IUiAdapterShape<Pie> pie)
        {
            if (!_currentTouchedPies.ContainsKey(pie))
            {
                var brush = new Brush(pie.Shape.Brush.Color);
                var pen = new Pen(pie.Shape.Pen.Color, pie.Shape.Pen.Width);
                _currentTouchedPies.Add(pie, new StoredObjectParameters(brush, pen, pie.ZIndexHint));
            }
        }
        #endregion
    }

    /// <summary>
    /// Highlights the polygon that draws a size gizmo by changing its fill and z-index hint.
    /// </summary>
    public class RegionSizeGizmoHighlightHelper : Universal.WallFloor.HighlightHelpers.IHoverableHighlightHelper
    {
        private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedShapes =
            new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();

        #region IHoverableHighlightHelper Members

        /// <summary>
        /// Only size gizmos are handled; other items throw NotImplementedException.
        /// </summary>
        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            var gizmo = datamodelItem as Universal.WallFloor.AttachableGizmo<SizeGizmo>;

            if (gizmo != null)
            {
                HighlightBodyAndGizmo(gizmo, shapes);
            } else
                throw new NotImplementedException("Gizmo type is not implemented");
        }

        public void RemoveHighlights()
        {
            foreach (KeyValuePair<IUiAdapterShape<PolygonShape>, StoredObjectParameters> op in _currentTouchedShapes)
            {
                op.Key.Shape.Brush = new Brush(op.Value.Brush.Color);
                op.Key.ZIndexHint = op.Value.Hint;
            }
            _currentTouchedShapes.Clear();
        }

        #endregion

        /// <summary>
        /// Generic over the gizmo payload type, but only called with SizeGizmo here. The polygon is
        /// recorded before any validation.
        /// </summary>
        private void HighlightBodyAndGizmo<T>(Universal.WallFloor.AttachableGizmo<T> gizmo, IEnumerable<IUiAdapterShape> shapes) where T : class, IPickableItem
        {
            var collectedShapes = shapes as IUiAdapterShape[] ?? shapes.ToArray();

            UiAdapterShape<PolygonShape> polygon = collectedShapes.FindShape<UiAdapterShape<PolygonShape>>(gizmo);
            MemorizeTouchedObject(polygon);

            // A polygon without a ColorTag causes InvalidOperationException. Because it was
            // already recorded, RemoveHighlights still resets it even though no colour was
            // applied.
            IShapeTag colorTag = polygon.Tags.FindTagOfType<ColorTag>();
            if (colorTag==null)
                throw new InvalidOperationException("Gizmos should specify color of the construction highlight using a tag");

            polygon.Shape.Brush = new Brush(Settings.HighlightGizmoColor);
            polygon.ZIndexHint = ZIndexHint.HighlightedGizmo;
        }

        /// <summary>
        /// Same first-capture rule as the other helpers: later calls for an already stored polygon
        /// keep the earliest values.
        /// </summary>
        private void MemorizeTouchedObject(IUiAdapterShape<PolygonShape> polygon)
        {
            if (!_currentTouchedShapes.ContainsKey(polygon))
            {
                var brush = new Brush(polygon.Shape.Brush.Color);
                var pen = new Pen(polygon.Shape.Pen.Color, polygon.Shape.Pen.Width);
                _currentTouchedShapes.Add(polygon, new StoredObjectParameters(brush, pen, polygon.ZIndexHint));
            }
        }
    }
}
