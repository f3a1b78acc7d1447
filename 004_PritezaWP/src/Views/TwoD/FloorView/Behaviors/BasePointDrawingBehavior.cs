/*
 * Draws X and Y axis arrows with letter labels at the world origin of the floor view's tool
 * overlay, and redraws them for the view's zoom. The private layer creates six shapes once and
 * adds them in its constructor. UpdateArrowShapes only rewrites the points, pens, brushes and text
 * of those same shapes, so nothing is added or removed on zoom changes.
 */
using Alpha;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
	/// <summary>
	/// Behavior for drawing the coordinate space axis arrows at the base point.
	/// </summary>
	public class BasePointDrawingBehavior: ToolBehaviorBase2D<FloorView>
	{
		#region private fields

		/// <summary>
		/// A single layer instance whose shapes are reused on every zoom update.
		/// </summary>
		private readonly ToolDrawingLayer _drawingLayer;		

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="BasePointDrawingBehavior"/> class.
		/// </summary>
		public BasePointDrawingBehavior()
		{
			_drawingLayer = new ToolDrawingLayer();
		}

		#endregion

		#region public methods

		/// <summary>
		/// Behavior activation
		/// </summary>
		protected override void OnActivate()
		{
			// The arrows are drawn at the origin on activation and redrawn there after every
			// zoom change, so the base point stays the same.
			Context.View.ZoomChanged.SubscribeTo(this,
				zoom => _drawingLayer.UpdateArrowShapes(Float2.Zero, Angle.Zero, zoom));
			// Draws at the current zoom right away; the subscription above only handles later
			// changes.
			_drawingLayer.UpdateArrowShapes(Float2.Zero, Angle.Zero, Context.View.Zoom);
		}

		/// <summary>
		/// Gets the drawing layer for the tool overlay rendering.
		/// </summary>
		/// <returns>The drawing layer for the tool overlay rendering.</returns>
		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _drawingLayer;
		}
		#endregion

		#region private class ToolDrawingLayer

		private class ToolDrawingLayer : SimpleDrawingLayer2D
		{
			/// <summary>
			/// Each axis has a handle line, a filled triangular head and a text label, all marked
			/// as background objects.
			/// </summary>
			private readonly Path _xArrowHandle = new Path {BackgroundObject = true};
			private readonly PolygonShape _xArrow = new PolygonShape {BackgroundObject = true};
			private readonly Text _xText = new Text { BackgroundObject = true };
			private readonly Path _yArrowHandle = new Path { BackgroundObject = true };
			private readonly PolygonShape _yArrow = new PolygonShape { BackgroundObject = true };
			private readonly Text _yText = new Text { BackgroundObject = true };

			public ToolDrawingLayer()
			{
				// Computed at zoom 1 so the shapes already have geometry when they are added;
				// OnActivate redraws them at the view's zoom.
				UpdateArrowShapes(Float2.Zero, Angle.Zero, 1);
				AddItem(new UiAdapterShape<Path>(_xArrowHandle, ZIndexHint.Dimension, new CoordinateSpaceHelperTag()));
				AddItem(new UiAdapterShape<Path>(_yArrowHandle, ZIndexHint.Dimension, new CoordinateSpaceHelperTag()));
				AddItem(new UiAdapterShape<PolygonShape>(_xArrow, ZIndexHint.Dimension, new CoordinateSpaceHelperTag()));
				AddItem(new UiAdapterShape<PolygonShape>(_yArrow, ZIndexHint.Dimension, new CoordinateSpaceHelperTag()));
				AddItem(new UiAdapterShape<Text>(_xText, ZIndexHint.Dimension, new CoordinateSpaceHelperTag()));
				AddItem(new UiAdapterShape<Text>(_yText, ZIndexHint.Dimension, new CoordinateSpaceHelperTag()));
			}

			public void UpdateArrowShapes(Float2 axisBasePoint, Angle axisRotation, float zoom)
			{
				// Converts the screen-space lengths from Settings into world native units for the
				// given zoom.
				var basePointMarkerHandle = CoordinateSpaceConverter.ScreenToWorld(Settings.CoordinateSpaceArrowHandleLenght, zoom).ToNativeUnits();
				var basePointMarkerLength = CoordinateSpaceConverter.ScreenToWorld(Settings.CoordinateSpaceArrowLength, zoom).ToNativeUnits();
				_xArrowHandle.Points = new[] { axisBasePoint, axisBasePoint + new Float2(basePointMarkerHandle, 0).Rotate(axisRotation) };
				_xArrowHandle.Pen = new Pen(Settings.CoordinateSpaceXCoordinateSpaceAxisColor, 2);

				// The head's tip lies handle plus length along the axis. Its two base corners are
				// the handle length measured from the base point, rotated by minus and plus
				// CoordinateSpaceArrowAngle. With zero rotation, the X tip is at (handle + length,
				// 0).
				var end = axisBasePoint + new Float2(basePointMarkerLength + basePointMarkerHandle, 0).Rotate(axisRotation);
				var handle1 = axisBasePoint + new Float2(basePointMarkerHandle, 0).Rotate(-Settings.CoordinateSpaceArrowAngle).Rotate(axisRotation);
				var handle2 = axisBasePoint + new Float2(basePointMarkerHandle, 0).Rotate(Settings.CoordinateSpaceArrowAngle).Rotate(axisRotation);

				_xArrow.Path = new[] { end, handle1, handle2 };
				_xArrow.Pen = new Pen(Settings.CoordinateSpaceXCoordinateSpaceAxisColor, 0);
				_xArrow.Brush = new Brush(Settings.CoordinateSpaceXCoordinateSpaceAxisColor);

				_xText.Brush = new Brush(Settings.CoordinateSpaceXCoordinateSpaceAxisColor); 
				// The X label is anchored by its top-left corner at the head corner rotated by the
				// positive arrow angle.
				_xText.BasePoint = handle2;
				_xText.BasePointPosition = BasePointPosition.TopLeft;
				_xText.Size = Settings.CoordinateSpaceAxisTextSize; 
				_xText.TheText = "X";

				// The Y axis repeats the X construction with vectors along +Y before rotation.
				_yArrowHandle.Points = new[] { axisBasePoint, axisBasePoint + new Float2(0, basePointMarkerHandle).Rotate(axisRotation) };
				_yArrowHandle.Pen = new Pen(Settings.CoordinateSpaceYCoordinateSpaceAxisColor, 2); 

				end = axisBasePoint + new Float2(0, basePointMarkerLength + basePointMarkerHandle).Rotate(axisRotation);
				handle1 = axisBasePoint + new Float2(0, basePointMarkerHandle).Rotate(-Settings.CoordinateSpaceArrowAngle).Rotate(axisRotation);
				handle2 = axisBasePoint + new Float2(0, basePointMarkerHandle).Rotate(Settings.CoordinateSpaceArrowAngle).Rotate(axisRotation);

				_yArrow.Path = new[] { end, handle1, handle2 };
				_yArrow.Pen = new Pen(Settings.CoordinateSpaceYCoordinateSpaceAxisColor, 1);
				_yArrow.Brush = new Brush(Settings.CoordinateSpaceYCoordinateSpaceAxisColor);

				_yText.Brush = new Brush(Settings.CoordinateSpaceYCoordinateSpaceAxisColor); 
				// The Y label is anchored on its left side at the corner rotated by the negative
				// arrow angle.
				_yText.BasePoint = handle1;
				_yText.BasePointPosition = BasePointPosition.Left;
				_yText.Size = Settings.CoordinateSpaceAxisTextSize;
				_yText.TheText = "Y";
			}
		}
		#endregion
	}
}
