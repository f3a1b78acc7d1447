/*
 * Creates a rectangular region from one drag. A press records the start corner. Each move while
 * the drag is active recomputes the rectangle, the transform handed to the base class and a
 * preview polygon. Release finishes the rectangle and creates the region only if its shorter side
 * exceeds the minimum region size. The preview lives in a private layer placed in slot 1 of the
 * base class's overlay, next to the crosshair in slot 0.
 */
using System;
using System.Linq;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using GalmeRel.Measurements;
using Distance = GalmeRel.Measurements.Distance;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class RectangularRegionCreateBehavior : RegionCreateBehavior
	{
		/// <summary>
		/// Corner where the press happened; all rectangle geometry in later moves is measured from
		/// it.
		/// </summary>
		private Distance2 _startPosition;
		/// <summary>
		/// Set by InputStarted and cleared by InputEnded, so plain mouse hovering between drags
		/// leaves the rectangle and preview untouched.
		/// </summary>
		private bool _drawStarted;
		private Distance2Rectangle _rectangle;
		private RectangleRegionDrawingLayer _drawingLayer;

		public RectangularRegionCreateBehavior(RegionFactory factory) : base(factory)
		{
			_drawingLayer = new RectangleRegionDrawingLayer();
			// Index 1 keeps the preview beside the crosshair layer that the base constructor put
			// at index 0 instead of replacing it.
			BehaviorDrawingLayer[1] = _drawingLayer;
		}

		protected override Area GetRegionArea()
		{
			// Uses the rectangle stored by the last accepted UpdateRegionParameters call, with
			// each corner converted to native units.
			var floatRegionPoints = _rectangle.GetPolygon().Select(t => t.ToNativeUnits());
			var points = new Point2DCollection();
			points.AddRange(floatRegionPoints.Select(t => new Point2D(t.X, t.Y)));
			return new Area(new GeneralPath(points));
		}

		protected override void InputUpdate(Distance2 world2DPosition)
		{
			if (!_drawStarted)
			{
				return;
			}
			UpdateRegionParameters(world2DPosition);
		}

		protected override void InputStarted(Distance2 world2DPosition)
		{
			_startPosition = world2DPosition;
			_drawStarted = true;
		}

		protected override void InputEnded(Distance2 worl2DPosition)
		{
			_drawStarted = false;
			// The release point is applied before the size check so the created region ends
			// exactly where the input ended.
			UpdateRegionParameters(worl2DPosition);

			// The size test is built from the start and release points directly, because
			// _rectangle may still hold an earlier frame when the last update was skipped.
			if (Distance2Rectangle.FromPoints(_startPosition, worl2DPosition).GetMinExtent() > Settings.MinimumRegionSize)
			{
				CreateRegion();
			}
		}

		private void UpdateRegionParameters(Distance2 newMousePosition)
		{
			// calculate differential vector from starting point
			var differential = newMousePosition - _startPosition;
			// The half vector puts the transform origin at the rectangle centre: start (0,0) and
			// mouse (200,-100) give width 200, height 100 and centre (100,-50).
			var halfDifferential = differential / 2.0f;

			// width and height this way can't be negative
			float width = System.MathF.Abs(differential.X.ToNativeUnits());
			float height = System.MathF.Abs(differential.Y.ToNativeUnits());

			// we can't have a zero width or height, skip this frame
			if (Math.Abs(width) < 0.0001f || Math.Abs(height) < 0.0001f)
			{
				return;
			}

			_rectangle = Distance2Rectangle.FromPoints(_startPosition, newMousePosition);

			var halfGizmoPosition = _startPosition + halfDifferential;
			// Scales by the drag size with no rotation and translates to the rectangle centre.
			CurrentAffineTransform = AffineTransform.CreateTransform(
				width,
				height,
				0,
				new Priteza.Geom2D.Vector2D(halfGizmoPosition.X.ToNativeUnits(), halfGizmoPosition.Y.ToNativeUnits()));

			var points = _rectangle.GetPolygon().Select(t => new GalmeRel.Float2(t.X.ToNativeUnits(), t.Y.ToNativeUnits())).ToArray();

			_drawingLayer.UpdateRegionPreview(points);
		}

		private class RectangleRegionDrawingLayer : SimpleDrawingLayer2D
		{
			private IUiAdapterShape<PolygonShape> _previewRegion;

			public void UpdateRegionPreview(GalmeRel.Float2[] points)
			{
				// Drags below the minimum size show no preview and remove any shown one, matching
				// the size rule InputEnded applies before creating the region.
				if (GalmeRel.BoundingBoxN.FromPoints(points).GetMinExtent() > Settings.MinimumRegionSize.ToNativeUnits())
				{
					// A new shape is made only when none exists or the else branch removed it;
					// otherwise the existing shape just gets the new corners.
					if (!(_previewRegion != null && Items.Contains(_previewRegion)))
					{
						_previewRegion = CreatePreview(points);
						AddItem(_previewRegion);
					}

					_previewRegion.Shape.Path = points;
				}
				else
				{
					if (Items.Contains(_previewRegion))
					{
						RemoveItem(_previewRegion);
					}
				}
			}

			private IUiAdapterShape<PolygonShape> CreatePreview(GalmeRel.Float2[] polygon)
			{
				return new UiAdapterShape<PolygonShape>(
					new PolygonShape
					{
						Brush = new Brush(Settings.RegionDrawingPreviewFillColor),
						Pen = new Pen(Settings.RegionDrawingStrokeColor),
						Path = polygon,
					},
					ZIndexHint.Gizmo,
					new RegionCreationPreviewTag()
				);
			}
		}

	}
}
