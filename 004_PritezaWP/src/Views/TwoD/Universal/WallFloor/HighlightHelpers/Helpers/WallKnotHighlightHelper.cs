/*
 * Highlights a hovered wall knot and, on devices that are not handheld, the walls that meet at it,
 * then restores them on request. The knot's shape gets a new stroke color and each wall shape
 * found gets the construction highlight fill. Before any change, a shape's brush, pen and z-index
 * hint are stored in one of two dictionaries, so the first stored state wins if a shape is touched
 * repeatedly. RemoveHighlights puts the stored brush and pen back and clears both dictionaries.
 * The z-index hint is stored but not restored.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
    public class WallKnotHighlightHelper<TView> : IHoverableHighlightHelper
        where TView : View2DBase<TView>
    {
        #region Private fields

        /// <summary>
        /// Original looks of touched knot shapes, kept until RemoveHighlights.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedPies = new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();
        /// <summary>
        /// Original looks of touched wall body shapes, kept until RemoveHighlights.
        /// </summary>
        private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedPolygons = new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();
        
        #endregion

        #region Constructors

        public WallKnotHighlightHelper()
        {}

        #endregion

        /// <summary>
        /// Removes all construction and area highlights added by this helper since the last call to RemoveHighlights method
        /// </summary>
        public void RemoveHighlights()
        {
            foreach (var polygon in _currentTouchedPolygons)
            {
                // Assigns the copies made when the shape was memorized, so the shape gets back
                // both the fill and the outline it had before.
                polygon.Key.Shape.Brush = polygon.Value.Brush;
                polygon.Key.Shape.Pen = polygon.Value.Pen;
            }

            _currentTouchedPolygons.Clear();

            foreach (var pie in _currentTouchedPies)
            {
                pie.Key.Shape.Brush = pie.Value.Brush;
                pie.Key.Shape.Pen = pie.Value.Pen;
            }

            _currentTouchedPies.Clear();
        }

        public void Highlight(IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
        {
            // The shapes are searched once for the knot and once per wall, so they are
            // materialized up front.
            var shapesArray = shapes.ToArray();
            var knot = datamodelItem as WallKnot;

            var pieShape = shapesArray.FindShape<UiAdapterShape<PolygonShape>>(datamodelItem);
            // The knot shape is recorded before its pen changes, so the original stroke can be
            // restored.
            MemorizeTouchedPie(pieShape);
            
            // Only the stroke color changes; the existing pen width is kept.
            pieShape.Shape.Pen = new Pen(Settings.WallKnotGizmoHighlightStrokeColor, pieShape.Shape.Pen.Width);

            // On handheld devices, only the knot itself is highlighted, and the walls are left
            // untouched.
            if(Settings.IsHandHeldDevice)
				return;

            var walls = WallTools.GetWalls(knot);
            var wallsArray = walls as Wall[] ?? walls.ToArray();

            // Get drawings for each item
            var drawingBodies = wallsArray.Select(w => shapesArray.FindShape<UiAdapterShape<PolygonShape>>(w));

            foreach (var drawingBody in drawingBodies)
            {
                if (drawingBody == null)
                {
                    continue;
                }

                // Recording before the brush change keeps the original fill as the value to
                // restore.
                MemorizeTouchedPolygon(drawingBody);
                drawingBody.Shape.Brush = new Brush(Settings.ConstructionHighlightColor);
            }
        }


        /// <summary>
        /// Copies the current brush color and pen color and width into new objects; a shape already
        /// recorded keeps its first entry.
        /// </summary>
        private void MemorizeTouchedPolygon(IUiAdapterShape<PolygonShape> polygon)
        {
            if (!_currentTouchedPolygons.ContainsKey(polygon))
            {
                var brush = new Brush(polygon.Shape.Brush.Color);
                var pen = new Pen(polygon.Shape.Pen.Color, polygon.Shape.Pen.Width);

                _currentTouchedPolygons.Add(polygon, new StoredObjectParameters(brush, pen, polygon.ZIndexHint));
            }
        }

        /// <summary>
        /// Same as MemorizeTouchedPolygon, but kept in the separate dictionary for knot shapes.
        /// </summary>
        private void MemorizeTouchedPie(IUiAdapterShape<PolygonShape> pie)
        {
            if (!_currentTouchedPies.ContainsKey(pie))
            {
                var brush = new Brush(pie.Shape.Brush.Color);
                var pen = new Pen(pie.Shape.Pen.Color, pie.Shape.Pen.Width);

                _currentTouchedPies.Add(pie, new StoredObjectParameters(brush, pen, pie.ZIndexHint));
            }
        }
    }
}
