/*
 * Lets the user drag out an elliptical region. Input start records the anchor point, and each move
 * updates a bounding rectangle, an affine transform and a pie-shaped preview. On release a region
 * is created if the smaller side of the dragged rectangle exceeds the minimum region size.
 * GetRegionArea builds the ellipse from the last rectangle stored by UpdateRegionParameters.
 */
using System;
using System.Linq;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Measurements;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors
{
	public class EllipseRegionCreateBehavior : RegionCreateBehavior
	{
		private readonly EllipseRegionDrawingLayer _drawingLayer;
		private bool _drawStarted;
		private Distance2Rectangle _rectangle;
		private Distance2 _startPosition;

		public EllipseRegionCreateBehavior(RegionFactory factory)
			: base(factory)
		{
			_drawingLayer = new EllipseRegionDrawingLayer();
			// The ellipse preview occupies slot 1 of the behavior's drawing layers.
			BehaviorDrawingLayer[1] = _drawingLayer;
		}

		protected override Area GetRegionArea()
		{
			Ellipse2D shape = new Ellipse2D(_rectangle.Minimum.X.ToNativeUnits(),
									 _rectangle.Minimum.Y.ToNativeUnits(),
									 _rectangle.Maximum.X.ToNativeUnits() - _rectangle.Minimum.X.ToNativeUnits(),
									 _rectangle.Maximum.Y.ToNativeUnits() - _rectangle.Minimum.Y.ToNativeUnits());

			return new Area(shape);
		}

		protected override void InputUpdate(Distance2 world2DPosition)
		{
			// Moves that arrive before InputStarted are ignored.
			if (_drawStarted == false)
				return;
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

			// The release position is applied once more so that the final rectangle matches the
			// end point.
			UpdateRegionParameters(worl2DPosition);

			// The size check uses the start and release points directly; for example, a 300 by 50
			// drag is tested with 50.
			if (Distance2Rectangle.FromPoints(_startPosition, worl2DPosition).GetMinExtent() > Settings.MinimumRegionSize)
				CreateRegion();
		}

		private void UpdateRegionParameters(Distance2 newMousePosition)
		{
			var dx = newMousePosition - _startPosition;
			// Half of the drag vector added to the start point gives the ellipse centre.
			var halfDimensions = dx / 2f;

			float newWidth = MathF.Abs(dx.X.ToNativeUnits());
			float newHeight = MathF.Abs(dx.Y.ToNativeUnits());

			// A drag that is nearly flat in either direction leaves the previous rectangle,
			// transform and preview untouched.
			if (Math.Abs(newWidth) < 0.0001f || Math.Abs(newHeight) < 0.0001f)
				return;

			_rectangle = Distance2Rectangle.FromPoints(_startPosition, newMousePosition);

			var newPosWorld2d = _startPosition + halfDimensions;
			// The transform scales by the full width and height, uses no rotation and is centred
			// on the drag midpoint.
			CurrentAffineTransform = AffineTransform.CreateTransform(newWidth, newHeight, 0, new Vector2D(newPosWorld2d.X.ToNativeUnits(), newPosWorld2d.Y.ToNativeUnits()));
			// The preview receives the centre and the radii, which are half the width and height.
			_drawingLayer.UpdateRegionPreview(new Float2(newPosWorld2d.X.ToNativeUnits(), newPosWorld2d.Y.ToNativeUnits()), new Float2(newWidth / 2f, newHeight / 2f));
		}
		private class EllipseRegionDrawingLayer : SimpleDrawingLayer2D
		{
			private IUiAdapterShape<Pie> _previewPieRegion;

			public EllipseRegionDrawingLayer()
			{
			}

			public void UpdateRegionPreview(Float2 position, Float2 size)
			{
				float minDimension = MathF.Min(size.X, size.Y);
				// Because the values are radii, they are compared with half the minimum size; a
				// minimum of 100 needs both radii above 50.
				if (minDimension > Settings.MinimumRegionSize.ToNativeUnits() / 2f)
				{
					// A fresh pie is created when none exists yet or when the previous one has
					// been removed from the layer.
					if (_previewPieRegion == null || Items.Contains(_previewPieRegion) == false)
					{
						_previewPieRegion = new UiAdapterShape<Pie>(new Pie()
						{
							Brush = new Brush(Settings.RegionDrawingPreviewFillColor),
							Pen = new Pen(Settings.RegionDrawingStrokeColor)
						}, Drawing.Shapes.ZIndexHint.Gizmo, new RegionCreationPreviewTag());
						AddItem(_previewPieRegion);
					}

					_previewPieRegion.Shape.Location = position;
					_previewPieRegion.Shape.EndDegree = Angle.FromDegrees(360);
					_previewPieRegion.Shape.RadiusX = size.X;
					_previewPieRegion.Shape.RadiusY = size.Y;
					_previewPieRegion.Shape.StartDegree = Angle.Zero;
				}
				else
				{
					// Below the threshold the preview is taken off the layer, and a new pie is
					// built once the drag grows large enough again.
					if (Items.Contains(_previewPieRegion))
					{
						RemoveItem(_previewPieRegion);
					}
				}
			}
		}
	}
}
