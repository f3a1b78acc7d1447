/*
 * Highlights a hovered size gizmo together with the area shape of the item it is attached to, and
 * later restores their earlier look. Highlight accepts either of two AttachableGizmo variants, and
 * both go through the same generic routine. Before a shape is recolored, its brush, pen and
 * z-index hint are stored in one of two dictionaries keyed by the shape. RemoveHighlights writes
 * the stored brush color and hint back and empties both dictionaries. A shape touched again before
 * that call keeps its first stored values, so the state from before the first highlight is the one
 * that is restored.
 */
using System.Collections.Generic;
using System.Linq;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.Gizmos;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor.HighlightHelpers.Helpers
{
	public class SizeGizmoHighlightHelper<TView> : IHoverableHighlightHelper
		where TView : View2DBase<TView>
	{
		#region Private fields

		/// <summary>
		/// Original looks of touched body (area) shapes, kept until RemoveHighlights; one entry per
		/// shape however often it is highlighted.
		/// </summary>
		private readonly Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters> _currentTouchedAreaShapes = new Dictionary<IUiAdapterShape<AreaShape>, StoredObjectParameters>();
		/// <summary>
		/// Original looks of touched gizmo (polygon) shapes, with the same lifetime as the area
		/// dictionary.
		/// </summary>
		private readonly Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters> _currentTouchedPolygonShapes = new Dictionary<IUiAdapterShape<PolygonShape>, StoredObjectParameters>();

		#endregion

		#region Constructors

		public SizeGizmoHighlightHelper()
		{
		}

		#endregion

		#region IHoverableHighlightHelper implementation

		public void Highlight(Shared.DataModel.IPickableItem datamodelItem, IEnumerable<IUiAdapterShape> shapes)
		{
			// Both casts are tried so that the helper can serve the wall/floor size gizmo and the
			// wall view size gizmo alike.
			var wallFloorGizmo = datamodelItem as AttachableGizmo<SizeGizmo>;
			var gizmo = datamodelItem as AttachableGizmo<WallViewSizeGizmo>;

			if (wallFloorGizmo != null)
			{
				HighlightBodyAndGizmo(wallFloorGizmo, shapes);
			}
			else if (gizmo != null)
			{
				HighlightBodyAndGizmo(gizmo, shapes);
			}
			else
			{
				// Any other item, including null, ends here, because both casts then yield null.
				throw new System.NotImplementedException("Gizmo type is not implemented");
			}
		}

		public void RemoveHighlights()
		{
			foreach (var polygon in _currentTouchedPolygonShapes)
			{
				// Only the brush color and the z-index hint are put back; the stored pen is not
				// written back here.
				polygon.Key.Shape.Brush = new Brush(polygon.Value.Brush.Color);
				polygon.Key.ZIndexHint = polygon.Value.Hint;
			}

			_currentTouchedPolygonShapes.Clear();

			foreach (var area in _currentTouchedAreaShapes)
			{
				area.Key.Shape.Brush = new Brush(area.Value.Brush.Color);
				area.Key.ZIndexHint = area.Value.Hint;
			}

			_currentTouchedAreaShapes.Clear();
		}

		#endregion

		#region Private methods

		private void HighlightBodyAndGizmo<T>(AttachableGizmo<T> gizmo, IEnumerable<IUiAdapterShape> shapes) where T:class, Shared.DataModel.IPickableItem
		{
			// The shapes are searched twice, for the gizmo and for its body, so a lazy sequence is
			// materialized once; an array is reused as is.
			var shapesArray = shapes as IUiAdapterShape[] ?? shapes.ToArray();
			var gizmoShape = shapesArray.FindShape<UiAdapterShape<PolygonShape>>(gizmo);
			// The shape must be memorized before its brush and hint change below, otherwise the
			// highlight colors would be stored as the values to restore.
			MemorizeTouchedObject(gizmoShape);

			// The gizmo's ColorTag supplies the fill color for the highlighted body, so a gizmo
			// without one is rejected.
			var tag = gizmoShape.Tags.FindTagOfType<ColorTag>();

			if (tag == null)
			{
				throw new System.InvalidOperationException("Gizmos should specify color of the construction highlight using a tag");
			}

			gizmoShape.Shape.Brush = new Brush(Settings.HighlightGizmoColor);
			gizmoShape.ZIndexHint = ZIndexHint.HighlightedGizmo;

			// The body is the area shape tagged with the item the gizmo is attached to; if no such
			// shape exists, only the gizmo is highlighted.
			var wallShape = shapesArray.FindShape<UiAdapterShape<AreaShape>>(gizmo.DatamodelItem);
			if (wallShape != null)
			{
				MemorizeTouchedObject(wallShape);

				wallShape.Shape.Brush = new Brush(tag.Color);
				wallShape.ZIndexHint = ZIndexHint.HighlightedGizmo;
			}
		}

		/// <summary>
		/// Stores fresh Brush and Pen objects built from the current color and width, and only if
		/// the shape is not yet recorded, so the first state wins.
		/// </summary>
		private void MemorizeTouchedObject(IUiAdapterShape<PolygonShape> polygon)
		{
			if (!_currentTouchedPolygonShapes.ContainsKey(polygon))
			{
				var brush = new Brush(polygon.Shape.Brush.Color);
				var pen = new Pen(polygon.Shape.Pen.Color, polygon.Shape.Pen.Width);

				_currentTouchedPolygonShapes.Add(polygon, new StoredObjectParameters(brush, pen, polygon.ZIndexHint));
			}
		}

		/// <summary>
		/// Same as the polygon overload, but for area shapes and their separate dictionary.
		/// </summary>
		private void MemorizeTouchedObject(IUiAdapterShape<AreaShape> polygon)
		{
			if (!_currentTouchedAreaShapes.ContainsKey(polygon))
			{
				var brush = new Brush(polygon.Shape.Brush.Color);
				var pen = new Pen(polygon.Shape.Pen.Color, polygon.Shape.Pen.Width);

				_currentTouchedAreaShapes.Add(polygon, new StoredObjectParameters(brush, pen, polygon.ZIndexHint));
			}
		}
		#endregion
	}

	// Struct that is used as a Dictionary value for memorizing gizmo highlighting history
	internal struct StoredObjectParameters
	{
		/// <summary>
		/// Brush, pen and z-index hint of a shape as they were before it was first highlighted.
		/// </summary>
		public readonly Brush Brush;
		public readonly Pen Pen;
		public readonly ZIndexHint Hint;

		public StoredObjectParameters(Brush brush, Pen pen, ZIndexHint hint)
		{
			Pen = pen;
			Hint = hint;
			Brush = brush;
		}
	}
}
