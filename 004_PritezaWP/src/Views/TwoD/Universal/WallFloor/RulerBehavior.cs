/*
 * Interactive ruler tool for the 2D view: a press-and-drag or two taps pick two world points, and
 * the distance between them is shown as an inline dimension with a round marker at each end.
 * RulerBehavior keeps both points in one PointMeasurablePrimitive. Mouse and touch events all pass
 * through Start, Move and End, which move the markers on the nested ToolDrawingLayer and refresh
 * the dimension through DimensionsLayerHelper. On hand-held devices each end also gets a square
 * grip drawn a fixed screen distance above it, joined to it by a line, and dragging a grip moves
 * that end. Marker sizes are kept in world units and recomputed on every zoom change, so they keep
 * a constant size on screen.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Primitives;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Views.TwoD.Universal.WallFloor
{
	public class RulerBehavior<TView> : ToolBehaviorBase2D<TView> where TView : View2DBase<TView>
	{
		/// <summary>
		/// Composite overlay with two slots. Slot 0 holds the markers, grips and connection lines,
		/// and slot 1 holds the dimension layer passed to SetDimensionsLayer. Each shape is added
		/// to slot 0 the first time it is positioned and is taken out again by ClearMarkers.
		/// </summary>
		class ToolDrawingLayer : CompositeDrawingLayer2D
		{
			readonly UiAdapterShape<Pie> _endMarker;
			readonly SimpleDrawingLayer2D _previewLayer;
			readonly UiAdapterShape<PolygonShape> _previewMarker;
			readonly UiAdapterShape<Pie> _startMarker;

			UiAdapterShape<Path> _connectionPath1;
			UiAdapterShape<Path> _connectionPath2;
			UiAdapterShape<PolygonShape> _endRulerManipulatorShape;
			Distance2 _endShapeLocation;
			Distance2 _previewShapeLocation;
			/// <summary>
			/// Offset from a marker to the far end of its connection line, in native units along
			/// +Y. It is set only in UpdateShapes, so it stays zero until that runs.
			/// </summary>
			Float2 _previewConnectionPathVector;
			/// <summary>
			/// These start at the screen-space settings values; UpdateShapes replaces them with
			/// world-space sizes for the current zoom.
			/// </summary>
			Distance _previewShapeSize = Settings.RulerMarkerSideLength;
			Distance _previewConnectionPathLength = Settings.RulerConnectionPathLength;
			Distance _rulerMarkerRadius = Settings.RulerMarkerRadius;
			UiAdapterShape<PolygonShape> _startRulerManipulatorShape;
			Distance2 _startShapeLocation;

			public ToolDrawingLayer()
			{
				_previewLayer = new SimpleDrawingLayer2D();

				Pen pen = new Pen(Settings.RulerMarkerPenColor, 1f);
				Brush brush = new Brush(Settings.RulerMarkerBrushColor);

				// The unit rectangle is only a placeholder; UpdateShapePath replaces the path
				// before the marker is shown.
				var polygonShape = new PolygonShape {Pen = pen, Brush = brush, Path = PolygonBuilder.MakeRectangle(new Float2(0f, 0f), 1f, 1f)};
				// A full circle from zero to 2π. The 30 radius is overwritten with
				// _rulerMarkerRadius whenever the pie is positioned.
				var pieShape1 = new Pie {Pen = pen, Brush = brush, RadiusY = 30f, RadiusX = 30f, EndDegree = Angle.PI * 2f, StartDegree = Angle.Zero};
				var pieShape2 = new Pie {Pen = pen, Brush = brush, RadiusY = 30f, RadiusX = 30f, EndDegree = Angle.PI * 2f, StartDegree = Angle.Zero};

				_previewMarker = new UiAdapterShape<PolygonShape>(polygonShape, ZIndexHint.HighlightedGizmo, new RulerMarkerTag());
				_startMarker = new UiAdapterShape<Pie>(pieShape1, ZIndexHint.HighlightedGizmo, new RulerMarkerTag());
				_endMarker = new UiAdapterShape<Pie>(pieShape2, ZIndexHint.HighlightedGizmo, new RulerMarkerTag());

				// Only slot 0 is filled here; slot 1 stays empty until SetDimensionsLayer is
				// called.
				this[0] = _previewLayer;
			}

			/// <summary>
			/// Stores the grips that the behavior created, so its hit tests can compare the same
			/// instances by reference. Also builds the two connection lines. This must run before
			/// either Update*RulerManipulatorShape call, and every caller of those checks
			/// Settings.IsHandHeldDevice.
			/// </summary>
			public void AddHandledDeviceManipulatorShapes(UiAdapterShape<PolygonShape> startRuleShape, UiAdapterShape<PolygonShape> endRulerShape)
			{
				_startRulerManipulatorShape = startRuleShape;
				_endRulerManipulatorShape = endRulerShape;

				// Placeholder points; UpdateTail replaces them with real end points.
				var path1 = new Path {Points = new[] {Float2.Zero, new Float2(1f)}};
				var path2 = new Path {Points = new[] {Float2.Zero, new Float2(1f)}};

				_connectionPath1 = new UiAdapterShape<Path>(path1, ZIndexHint.HighlightedGizmo, new RulerMarkerTag())
						{Shape = {Pen = new Pen(Settings.RulerMarkerPenColor)}};
				_connectionPath2 = new UiAdapterShape<Path>(path2, ZIndexHint.HighlightedGizmo, new RulerMarkerTag())
						{Shape = {Pen = new Pen(Settings.RulerMarkerPenColor)}};
			}

			/// <summary>
			/// Each item is removed only if present, so calling this twice does no harm. The grips
			/// and lines are null-checked because they exist only after
			/// AddHandledDeviceManipulatorShapes.
			/// </summary>
			public void ClearMarkers()
			{
				if (_previewLayer.Items.Contains(_startMarker))
				{
					_previewLayer.RemoveItem(_startMarker);
				}

				if (_previewLayer.Items.Contains(_endMarker))
				{
					_previewLayer.RemoveItem(_endMarker);
				}

				if (_previewLayer.Items.Contains(_previewMarker))
				{
					_previewLayer.RemoveItem(_previewMarker);
				}

				if (_startRulerManipulatorShape != null && _previewLayer.Items.Contains(_startRulerManipulatorShape))
				{
					_previewLayer.RemoveItem(_startRulerManipulatorShape);
				}

				if (_endRulerManipulatorShape != null && _previewLayer.Items.Contains(_endRulerManipulatorShape))
				{
					_previewLayer.RemoveItem(_endRulerManipulatorShape);
				}

				if (_connectionPath1 != null && _previewLayer.Items.Contains(_connectionPath1))
				{
					_previewLayer.RemoveItem(_connectionPath1);
				}

				if (_connectionPath2 != null && _previewLayer.Items.Contains(_connectionPath2))
				{
					_previewLayer.RemoveItem(_connectionPath2);
				}
			}

			public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				this[1] = layer;
			}

			/// <summary>
			/// The stored location lets UpdateShapes rebuild the marker at the same spot after a
			/// zoom change.
			/// </summary>
			public void SetEndMarkerLocation(Distance2 location)
			{
				if (!_previewLayer.Items.Contains(_endMarker))
				{
					_previewLayer.AddItem(_endMarker);
				}

				_endShapeLocation = location;
				UpdateShapePath(_endMarker, _endShapeLocation);
				_endMarker.Touch();
			}

			public void SetPreviewMarkerLocation(Distance2 location)
			{
				if (!_previewLayer.Items.Contains(_previewMarker))
				{
					_previewLayer.AddItem(_previewMarker);
				}

				_previewShapeLocation = location;
				UpdateShapePath(_previewMarker, _previewShapeLocation);
				_previewMarker.Touch();
			}

			public void SetStartMarkerLocation(Distance2 location)
			{
				if (!_previewLayer.Items.Contains(_startMarker))
				{
					_previewLayer.AddItem(_startMarker);
				}

				_startShapeLocation = location;
				UpdateShapePath(_startMarker, _startShapeLocation);
				_startMarker.Touch();
			}

			/// <summary>
			/// Places the grip _previewConnectionPathLength above the start marker (positive Y). It
			/// then draws the line from the marker's centre along _previewConnectionPathVector
			/// toward the grip.
			/// </summary>
			public void UpdateStartRulerManipulatorShape()
			{
				if (!_previewLayer.Items.Contains(_startRulerManipulatorShape))
				{
					_previewLayer.AddItem(_startRulerManipulatorShape);
				}

				UpdateShapePath(_startRulerManipulatorShape, _startShapeLocation + new Distance2(Distance.Zero, _previewConnectionPathLength));
				_startRulerManipulatorShape.Touch();
				if (!_previewLayer.Items.Contains(_connectionPath1))
				{
					_previewLayer.AddItem(_connectionPath1);
				}

				UpdateTail(_connectionPath1, _startShapeLocation.ToNativeUnits(), _startShapeLocation.ToNativeUnits() + _previewConnectionPathVector);
				_connectionPath1.Touch();
			}

			public void UpdateEndRulerManipulatorShape()
			{
				if (!_previewLayer.Items.Contains(_endRulerManipulatorShape))
				{
					_previewLayer.AddItem(_endRulerManipulatorShape);
				}

				UpdateShapePath(_endRulerManipulatorShape, _endShapeLocation + new Distance2(Distance.Zero, _previewConnectionPathLength));
				_endRulerManipulatorShape.Touch();
				if (!_previewLayer.Items.Contains(_connectionPath2))
				{
					_previewLayer.AddItem(_connectionPath2);
				}

				UpdateTail(_connectionPath2, _endShapeLocation.ToNativeUnits(), _endShapeLocation.ToNativeUnits() + _previewConnectionPathVector);
				_connectionPath2.Touch();
			}

			/// <summary>
			/// Converts the screen-size settings to world units for the given zoom, then rebuilds
			/// every shape at its stored location. The grips and lines are rebuilt only when they
			/// exist.
			/// </summary>
			public void UpdateShapes(float zoom)
			{
				_previewShapeSize = CoordinateSpaceConverter.ScreenToWorld(Settings.RulerMarkerSideLength, zoom);
				_rulerMarkerRadius = CoordinateSpaceConverter.ScreenToWorld(Settings.RulerMarkerRadius, zoom);
				_previewConnectionPathLength = CoordinateSpaceConverter.ScreenToWorld(Settings.RulerConnectionPathLength, zoom);
				// The line is shorter than the grip offset by half the grip's side. For example,
				// an offset of 40 and a side of 10 screen units give a line of 35 screen units,
				// converted to world units.
				_previewConnectionPathVector =
						Float2.UnitY * CoordinateSpaceConverter.ScreenToWorld(Settings.RulerConnectionPathLength - Settings.RulerMarkerSideLength / 2f, zoom).ToNativeUnits();

				UpdateShapePath(_previewMarker, _previewShapeLocation);
				UpdateShapePath(_startMarker, _startShapeLocation);
				UpdateShapePath(_endMarker, _endShapeLocation);
				if (_startRulerManipulatorShape != null)
				{
					UpdateShapePath(_startRulerManipulatorShape, _startShapeLocation + new Distance2(Distance.Zero, _previewConnectionPathLength));
					UpdateTail(_connectionPath1, _startShapeLocation.ToNativeUnits(), _startShapeLocation.ToNativeUnits() + _previewConnectionPathVector);
				}

				if (_endRulerManipulatorShape != null)
				{
					UpdateShapePath(_endRulerManipulatorShape, _endShapeLocation + new Distance2(Distance.Zero, _previewConnectionPathLength));
					UpdateTail(_connectionPath2, _endShapeLocation.ToNativeUnits(), _endShapeLocation.ToNativeUnits() + _previewConnectionPathVector);
				}
			}

			/// <summary>
			/// Builds a fresh square with sides of _previewShapeSize at the location and stores it
			/// as a native-unit array.
			/// </summary>
			void UpdateShapePath(UiAdapterShape<PolygonShape> shape, Distance2 location)
			{
				shape.Shape.Path = Distance2.ToNativeArray(PolygonBuilder.MakeRectangle(location, _previewShapeSize, _previewShapeSize));
			}

			void UpdateTail(UiAdapterShape<Path> shape, Float2 start, Float2 end)
			{
				shape.Shape.Points = new[] {start, end};
			}

			/// <summary>
			/// Moves the pie to the location and sets both radii from the current zoom-scaled
			/// _rulerMarkerRadius.
			/// </summary>
			void UpdateShapePath(UiAdapterShape<Pie> shape, Distance2 location)
			{
				shape.Shape.Location = location.ToNativeUnits();
				shape.Shape.RadiusX = _rulerMarkerRadius.ToNativeUnits();
				shape.Shape.RadiusY = _rulerMarkerRadius.ToNativeUnits();
			}
		}

		/// <summary>
		/// The one primitive reused for every measurement. GetMeasurable reads its Point1 and
		/// Point2 to build the dimension.
		/// </summary>
		readonly PointMeasurablePrimitive _measurable;
		DimensionsLayerHelper<PointMeasurablePrimitive> _dimensionsLayerHelper;
		/// <summary>
		/// Non-null while a measurement is in progress. The first tap sets it so that the next tap
		/// completes the measurement. End resets it to null.
		/// </summary>
		Distance2? _endPoint;
		UiAdapterShape<PolygonShape> _endRulerManipulatorShape;
		Distance _previewConnectionPathLength;
		/// <summary>
		/// Set only when a hand-held drag starts on the start grip. Move checks only whether it is
		/// set, not its value.
		/// </summary>
		Distance2? _startPoint;
		UiAdapterShape<PolygonShape> _startRulerManipulatorShape;
		ToolDrawingLayer _toolDrawingLayer;

		protected RulerBehavior()
		{
			_measurable = new PointMeasurablePrimitive {Type = DimensionType.Inline};
			_endPoint = null;
			_startPoint = null;
		}

		/// <summary>
		/// Builds a fresh overlay and dimension helper on each activation. The grips and their
		/// hit-test tags are created only on hand-held devices.
		/// </summary>
		protected override void OnActivate()
		{
			base.OnActivate();

			var pen = new Pen(Settings.RulerMarkerPenColor, 1f);
			var brush = new Brush(Settings.RulerMarkerBrushColor);
			var rectangle = PolygonBuilder.MakeRectangle(new Float2(0f, 0f), 1f, 1f);

			var polygonShape = new PolygonShape {Pen = pen, Brush = brush, Path = rectangle};
			var polygonShape1 = new PolygonShape {Pen = pen, Brush = brush, Path = rectangle};

			_toolDrawingLayer = new ToolDrawingLayer();
			_dimensionsLayerHelper = new DimensionsLayerHelper<PointMeasurablePrimitive>(Context.View, GetMeasurable);

			_toolDrawingLayer.SetDimensionsLayer(_dimensionsLayerHelper.GetDrawingLayer());

			if (Settings.IsHandHeldDevice)
			{
				_startRulerManipulatorShape = new UiAdapterShape<PolygonShape>(polygonShape, ZIndexHint.HighlightedGizmo,
						new HitTestableShapeTag(Settings.OffsetGizmoPickTolerance, 0f));
				_endRulerManipulatorShape = new UiAdapterShape<PolygonShape>(polygonShape1, ZIndexHint.HighlightedGizmo,
						new HitTestableShapeTag(Settings.OffsetGizmoPickTolerance, 0f));

				_toolDrawingLayer.AddHandledDeviceManipulatorShapes(_startRulerManipulatorShape, _endRulerManipulatorShape);
			}

			// From here on, zoom changes rescale the overlay shapes and the grip offset.
			Context.View.ZoomChanged.SubscribeTo(this, OnZoomChanged);

			_toolDrawingLayer.UpdateShapes(Context.View.Zoom);

			// This copy of the grip offset is taken at activation. OnZoomChanged refreshes it,
			// like the layer's own value.
			_previewConnectionPathLength = CoordinateSpaceConverter.ScreenToWorld(Settings.RulerConnectionPathLength, Context.View.Zoom);

			// Selection stays locked while the tool is active; OnDeactivate releases it.
			Context.IsSelectionLocked = true;
			Snap = true;
		}

		public override void OnDeactivate()
		{
			base.OnDeactivate();

			Context.IsSelectionLocked = false;
		}

		public override void OnDrag(TouchEvent e)
		{
			base.OnDrag(e);

			// Within one drag, one-finger offset is locked from the Start phase until the End
			// phase.
			if (e.Phase == TouchPhase2.Start)
			{
				Context.IsOneFingerOffsetLocked = true;
				Start(e.World2DPosition);
			}
			else if (e.Phase == TouchPhase2.Move)
			{
				Move(e.World2DPosition);
			}
			else if (e.Phase == TouchPhase2.End)
			{
				End(e.World2DPosition);
				Context.IsOneFingerOffsetLocked = false;
			}
		}

		/// <summary>
		/// Starts a measurement, or on hand-held devices starts dragging a grip.
		/// </summary>
		void Start(Distance2 mousePosition)
		{
			_dimensionsLayerHelper.Clear();
			_dimensionsLayerHelper.Add(_measurable);

			if (Settings.IsHandHeldDevice)
			{
				// When the touch lands on a grip, Start only records which end is held and
				// returns. The existing markers and points are kept for Move to adjust.
				foreach (HitTestResult2D result in Context.View.HitTestResults2D)
				{
					if (ReferenceEquals(result.Shape, _startRulerManipulatorShape))
					{
						_startPoint = mousePosition;

						return;
					}

					if (ReferenceEquals(result.Shape, _endRulerManipulatorShape))
					{
						_endPoint = mousePosition;

						return;
					}
				}
			}

			// Otherwise a new measurement begins and the old markers are removed.
			_toolDrawingLayer.ClearMarkers();

			// Point1 is reset only when no measurement is pending. After a first tap has set
			// _endPoint, the press keeps Point1 from that tap.
			if (_endPoint == null)
			{
				_measurable.Point1 = mousePosition;
			}

			_endPoint = mousePosition;

			_measurable.Point2 = mousePosition;

			_toolDrawingLayer.SetStartMarkerLocation(_measurable.Point1);
			_toolDrawingLayer.SetEndMarkerLocation(_measurable.Point2);

			if (Settings.IsHandHeldDevice)
			{
				_toolDrawingLayer.UpdateStartRulerManipulatorShape();
				_toolDrawingLayer.UpdateEndRulerManipulatorShape();
			}

			_dimensionsLayerHelper.Update();
		}

		/// <summary>
		/// Measurements shorter than 2 mm are discarded. For example, points 1.5 mm apart clear
		/// both the dimension and the markers. Both flags are reset, so the next press starts a new
		/// measurement.
		/// </summary>
		void End(Distance2 mousePosition)
		{
			if (_measurable.Point1.DistanceTo(_measurable.Point2) < Distance.FromMM(2f))
			{
				_dimensionsLayerHelper.Clear();
				_toolDrawingLayer.ClearMarkers();
			}
			else
			{
				_dimensionsLayerHelper.Update();
			}

			// On desktop, the preview square reappears at the cursor and follows it while the tool
			// is idle.
			if (!Settings.IsHandHeldDevice)
			{
				_toolDrawingLayer.SetPreviewMarkerLocation(mousePosition);
			}

			_endPoint = null;
			_startPoint = null;
		}

		void Move(Distance2 mousePosition)
		{
			// The grip offset is subtracted so the point lands under the marker, not the finger.
			// With a 20 mm world offset, a finger at y = 200 mm puts the point at y = 180 mm. The
			// start grip is checked first.
			if (Settings.IsHandHeldDevice)
			{
				if (_startPoint.HasValue)
				{
					_measurable.Point1 = mousePosition - new Distance2(Distance.Zero, _previewConnectionPathLength);
					_toolDrawingLayer.SetStartMarkerLocation(mousePosition - new Distance2(Distance.Zero, _previewConnectionPathLength));
					_toolDrawingLayer.UpdateStartRulerManipulatorShape();
				}
				else if (_endPoint.HasValue)
				{
					_measurable.Point2 = mousePosition - new Distance2(Distance.Zero, _previewConnectionPathLength);
					_toolDrawingLayer.SetEndMarkerLocation(mousePosition - new Distance2(Distance.Zero, _previewConnectionPathLength));
					_toolDrawingLayer.UpdateEndRulerManipulatorShape();
				}
			}
			else if (_endPoint.HasValue)
			{
				_measurable.Point2 = mousePosition;
				_toolDrawingLayer.SetEndMarkerLocation(mousePosition);
			}
			else
			{
				_toolDrawingLayer.SetPreviewMarkerLocation(mousePosition);
			}

			_dimensionsLayerHelper.Update();
		}

		public override void OnMouseDown(ToolMouseEvent e)
		{
			// Only the left button starts a measurement.
			if (!e.ChangedButton.Has(MouseButton.Left))
			{
				return;
			}

			Start(e.World2DPosition);
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);

			Move(e.World2DPosition);
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);

			if (!e.ChangedButton.Has(MouseButton.Left))
			{
				return;
			}

			End(e.World2DPosition);
			_dimensionsLayerHelper.Update();
		}

		public override void OnTap(TouchEvent e)
		{
			base.OnTap(e);

			// First tap: both points and the start marker go to the tap position. The helper is
			// cleared and no dimension is added yet. Setting _endPoint routes the next tap to the
			// second branch.
			if ((_startPoint == null) && (_endPoint == null))
			{
				_toolDrawingLayer.ClearMarkers();
				_dimensionsLayerHelper.Clear();

				_toolDrawingLayer.SetStartMarkerLocation(e.World2DPosition);

				_measurable.Point1 = e.World2DPosition;
				_measurable.Point2 = e.World2DPosition;

				_endPoint = e.World2DPosition;
			}
			else if (_endPoint != null)
			{
				_dimensionsLayerHelper.Add(_measurable);
				_measurable.Point2 = e.World2DPosition;

				_toolDrawingLayer.SetEndMarkerLocation(_measurable.Point2);
				if (Settings.IsHandHeldDevice)
				{
					_toolDrawingLayer.UpdateStartRulerManipulatorShape();
					_toolDrawingLayer.UpdateEndRulerManipulatorShape();
				}

				End(e.World2DPosition);
			}
		}

		/// <summary>
		/// While a hand-held measurement or grip drag is active, snapping uses the offset point
		/// where Move places the marker, not the finger position.
		/// </summary>
		protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			if (Settings.IsHandHeldDevice)
			{
				if (_startPoint != null || _endPoint != null)
				{
					return new[] {mousePosition.World2DPosition - new Distance2(Distance.Zero, _previewConnectionPathLength)};
				}
			}

			return new[] {mousePosition.World2DPosition};
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _toolDrawingLayer;
		}

		/// <summary>
		/// Ignores its argument and reads _measurable. It returns a single inline dimension from
		/// Point1 to Point2, labelled with their distance in the current units and drawn with zero
		/// offset.
		/// </summary>
		IEnumerable<DimensionParameters> GetMeasurable(PointMeasurablePrimitive pointMeasurablePrimitive)
		{
			return new[]
			{
					new DimensionParameters(DimensionType.Inline, DistanceFormatter.GetCurrentUnitsDimensionString(_measurable.Point1.DistanceTo(_measurable.Point2), false),
							_measurable.Point1, _measurable.Point2, Distance.Zero, Settings.DimensionsColor, Settings.DimensionsColor)
			};
		}

		/// <summary>
		/// Keeps the overlay's sizes and this class's copy of the grip offset matched to the new
		/// zoom.
		/// </summary>
		void OnZoomChanged(float f)
		{
			_toolDrawingLayer.UpdateShapes(f);
			_previewConnectionPathLength = CoordinateSpaceConverter.ScreenToWorld(Settings.RulerConnectionPathLength, f);
		}
	}
}
