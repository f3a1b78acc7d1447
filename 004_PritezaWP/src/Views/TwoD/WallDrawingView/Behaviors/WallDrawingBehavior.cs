/*
 * Runs the interactive tool that draws a room's walls one after another in the 2D view, driven by
 * mouse, touch, keyboard and bus events. A starting point is chosen first: anywhere in an empty
 * room, otherwise on an existing free knot. Moving then creates one wall through an uncommitted
 * command and keeps moving its free knot. Releasing commits the wall and chains the next one from
 * its end, or joins it to a knot it lands on, and typed or edited lengths resize the current wall
 * along its direction before accepting it. Closing the room locks the tool, and on leaving, a room
 * whose winding is not clockwise is rebuilt with its walls in reverse knot order.
 */
#region using

using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.Dimensions.Primitives;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Utils;

#endregion

namespace Priteza.WP.Views.TwoD.WallDrawingView.Behaviors
{
	internal class WallDrawingBehavior : ToolBehaviorBase2D<WallDrawingView>
	{
		/// <summary>
		/// State machine of the tool: RestartTool picks Start, Continue or Locked from the room,
		/// TryStartWallDrawing moves Start or Continue to Drawing, and Drawing stays while walls
		/// chain until a join or a closed room calls RestartTool again.
		/// </summary>
		enum ToolState
		{
			/// <summary>
			/// No walls exist, so any pressed or tapped point becomes the starting point.
			/// </summary>
			Start,
			/// <summary>
			/// Walls exist but the room is open; drawing may only start over an existing WallKnot1,
			/// whose locations are shown as markers.
			/// </summary>
			Continue,
			/// <summary>
			/// A starting point is set; moves create or resize the manipulated wall, and keyboard
			/// length input is read.
			/// </summary>
			Drawing,
			/// <summary>
			/// The room is closed: starting, drawing and length input do nothing, and snapping is
			/// switched off.
			/// </summary>
			Locked
		}

         /// <summary>
         /// Overlay with two slots: slot 0 holds the preview knot and the start markers, and slot 1
         /// receives the dimensions layer once OnActivate has built it.
         /// </summary>
         class ToolDrawingLayer : CompositeDrawingLayer2D
		{
			readonly UiAdapterShape<PolygonShape> _previewKnotShape;
			readonly SimpleDrawingLayer2D _toolDrawingLayer2D;
			/// <summary>
			/// Kept in native units so ZoomChanged can rebuild the preview knot's path at a new
			/// size without being given the location again.
			/// </summary>
			Float2 _previewKnotLocation;
			/// <summary>
			/// Maps each start marker to its native-unit centre, used both for the zoom rebuild and
			/// for removal.
			/// </summary>
			readonly Dictionary<UiAdapterShape<PolygonShape>, Float2> _possibleStartLocationShapes = new Dictionary<UiAdapterShape<PolygonShape>, Float2>();

			public ToolDrawingLayer()
			{
				_toolDrawingLayer2D = new SimpleDrawingLayer2D("WallDrawing behavior drawing layer");
				base[0] = _toolDrawingLayer2D;

				var shape = new PolygonShape();
				// Built at the origin with the size for zoom 1.0; UpdatePreviewKnotShape later
				// moves and resizes it.
				shape.Path = WallDrawer.CreateWallKnotShapePath(Float2.Zero, WallDrawer.GetWallKnotSideSize(1.0f).ToNativeUnits());
				shape.Pen = new Pen(Settings.WallKnotGizmoStrokeColor, Settings.WallKnotGizmoStrokeThickness);
				shape.Brush = new Brush(Settings.WallKnotGizmoFillColor);
				_previewKnotShape = new UiAdapterShape<PolygonShape>(shape, ZIndexHint.Gizmo, new WallCreationKnotTag());

				_toolDrawingLayer2D.AddItem(_previewKnotShape);
			}

			public void UpdatePossibleStartLocationShapes(IEnumerable<Distance2> locations) {
				// Old markers are removed first, so repeated calls replace the markers rather than
				// adding to them.
				RemovePossibleStartLocationShapes();

				foreach (var location in locations)	{
					var shape = new PolygonShape();
				    var pos = location.ToNativeUnits();

                    // Sized for zoom 1.0; UpdatePreviewKnotShapes calls ZoomChanged right after to
                    // fit the current zoom.
                    shape.Path = WallDrawer.CreateWallKnotShapePath(pos, WallDrawer.GetWallKnotSideSize(1.0f).ToNativeUnits());
					shape.Pen = new Pen(Settings.PossibleWallStartingPointGizmoStrokeColor, Settings.PossibleWallStartingPointGizmoStrokeThickness); 
					shape.Brush = new Brush(Settings.PossibleWallStartingPointGizmoFillColor);
					var uiShape = new UiAdapterShape<PolygonShape>(shape, ZIndexHint.Gizmo, new WallCreationKnotTag());


                    _toolDrawingLayer2D.AddItem(uiShape);
					_possibleStartLocationShapes.Add(uiShape, pos);
				}
			}

			public void RemovePossibleStartLocationShapes()	{
				foreach (var shape in _possibleStartLocationShapes) {
					_toolDrawingLayer2D.RemoveItem(shape.Key);
				}
				// Cleared only after the loop, since a Dictionary must not change while it is
				// being enumerated.
				_possibleStartLocationShapes.Clear();
			}

			/// <summary>
			/// The preview shape is added only in the constructor, so once RestartTool locks the
			/// tool the preview knot stays hidden for the life of this layer.
			/// </summary>
			public void RemovePreviewKnotShape()
			{
                _toolDrawingLayer2D.RemoveItem(_previewKnotShape);
            }

			public void UpdatePreviewKnotShape(Distance2 location, float zoom)
			{
				_previewKnotLocation = location.ToNativeUnits();
				_previewKnotShape.Shape.Path = WallDrawer.CreateWallKnotShapePath(_previewKnotLocation, WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits());
			}

			/// <summary>
			/// Subscribed to the view's ZoomChanged; rebuilds every knot path around its stored
			/// centre so the on-screen size follows the zoom.
			/// </summary>
			public void ZoomChanged(float zoom) {
				_previewKnotShape.Shape.Path = WallDrawer.CreateWallKnotShapePath(_previewKnotLocation, WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits());
				foreach (var shape in _possibleStartLocationShapes) {
					shape.Key.Shape.Path = WallDrawer.CreateWallKnotShapePath(shape.Value, WallDrawer.GetWallKnotSideSize(zoom).ToNativeUnits());
				}
			}

		    public void SetDimensionDrawingLater(IDrawingLayer<IUiAdapterShape> drawingLayer)
		    {
		        base[1] = drawingLayer;
		    }
        }

        /// <summary>
        /// Set by Shift and by OrthogonalModeChangeEvent; when true, GetConstrainedMousePosition
        /// pins drawn points to the horizontal or vertical line through the starting point.
        /// </summary>
        public bool OrthogonalMode;
		readonly ItemCarrierMatcher<IEvent, OrthogonalModeChangeEvent, bool> _orthogonalModeEventCarrierMatcher = new ItemCarrierMatcher<IEvent, OrthogonalModeChangeEvent, bool>();
		readonly ItemCarrierMatcher<IEvent, WallLengthInputChangeEvent, Distance> _wallLengthInputEventCarrierMatcher = new ItemCarrierMatcher<IEvent, WallLengthInputChangeEvent, Distance>();
		readonly ToolDrawingLayer _drawingLayer;
		PointMeasurablePrimitive _dimensionPrimitive;
		DimensionsLayerHelper<PointMeasurablePrimitive> _dimensionsLayerHelper;
		/// <summary>
		/// True when the new wall's free knot is its StartKnot, so the starting point is its end;
		/// UpdateWallPosition and UpdateDimensions swap their points accordingly.
		/// </summary>
		bool _inverseConnection;
		/// <summary>
		/// Characters typed while drawing, parsed into a length on every key press.
		/// </summary>
		string _lengthInput;
		/// <summary>
		/// The free knot of the wall being drawn, moved with the pointer; null while no uncommitted
		/// wall exists.
		/// </summary>
		WallKnot1 _manipulatedKnot;
		Wall _manipulatedWall;
		/// <summary>
		/// The previous fields keep the last accepted wall and its starting point, so a handheld
		/// dimension edit can resize it after AcceptWallPosition has cleared the current ones.
		/// </summary>
		WallKnot1 _previousManipulatedKnot;
		Wall _previousManipulatedWall;
		Distance2 _previousStartingPoint;
		PointMeasurablePrimitive _previousWallDimensionPrimitive;
		/// <summary>
		/// Fixed end of the wall being drawn; after each accepted wall it moves to that wall's end.
		/// </summary>
		Distance2 _startingPoint;
		ToolState _toolState;

		public WallDrawingBehavior()
		{
			_drawingLayer = new ToolDrawingLayer();

			RegisterSnapping(new GridSnappingFactory());
			// While drawing from a point on an existing knot, that knot and the dragged knot are
			// left out, so the free end cannot snap onto itself or back onto its start.
			RegisterSnapping(new WallKnotSnappingFactory(() => {
				if (_toolState == ToolState.Drawing) {
					var knot = Context.Framework.Room.GetWallKnotAtLocation(_startingPoint, Settings.WallKnotAttachEpsilon);

					if (knot != null) {
						return Context.Framework.Room.EnumerateKnots().Except(knot).Except(_manipulatedKnot);
					}
				}
	            return Context.Framework.Room.EnumerateKnots();
			}));
            // The current and the last accepted walls are left out of wall snapping.
            RegisterSnapping(new WallSnappingFactory(() => Context.Framework.Room.Walls.Except(new[] { _manipulatedWall, _previousManipulatedWall })));
		    RegisterSnapping(new WallEndPerpendicularSnappingFactory(() => Context.Framework.Room.EnumerateKnots().Where(k=> k is WallKnot1 && !ReferenceEquals(k, _manipulatedKnot)).Cast<WallKnot1>()));
		}

		protected override void OnActivate()
		{
			base.OnActivate();
			// Selection and the one-finger offset stay locked until OnDeactivate releases them.
			Context.IsSelectionLocked = true;
            Context.IsOneFingerOffsetLocked = true;

            // RestartTool does not touch the dimension helper, so it can run before that helper is
            // built.
            RestartTool();

		    _dimensionPrimitive = new PointMeasurablePrimitive { Type = DimensionType.BareBottom };
            _previousWallDimensionPrimitive = new PointMeasurablePrimitive { Type = DimensionType.BareBottom};

		    // Each dimension's parameters pass through GetDimensionsParameters, which makes the
		    // live wall dimension editable on handheld devices.
		    _dimensionsLayerHelper = new DimensionsLayerHelper<PointMeasurablePrimitive>(Context.View, param => LengthParameterModifier.ProcessDimensionParameters(GetDimensionsParameters(param)));
		    Context.View.ZoomChanged.SubscribeTo(this, _drawingLayer.ZoomChanged);

            _drawingLayer.SetDimensionDrawingLater(_dimensionsLayerHelper.GetDrawingLayer());
        }

		protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			// While drawing, the orthogonal-constrained point is offered to the snapping factories
			// in place of the raw pointer position.
			if (_toolState == ToolState.Drawing)
			{
				return new[] {GetConstrainedMousePosition(mousePosition.World2DPosition)};
			}
			return new[] {mousePosition.World2DPosition};
		}

		public override IConstraint GetConstraint(PointEventPosition mousePosition)
		{
			// The constraint is judged from the captured pointer position, constrained as in
			// drawing, minus the manipulated knot's location.
			return new LambdaConstraint(delta1 =>
			{
				if (_toolState == ToolState.Drawing && _manipulatedKnot != null)
				{
					var position = GetConstrainedMousePosition(mousePosition.World2DPosition);
					return WallConstraint.IsConstrainedKnot(Context.Room, _manipulatedKnot, position - _manipulatedKnot.Location, false);
				}
				return false;
			});
		}

		public override void OnMouseDown(ToolMouseEvent e)
		{
			if (e.ChangedButton != MouseButton.Left) return;
			TryStartWallDrawing(e.World2DPosition);
		}

        /// <summary>
        /// Returns true only when a start is taken. In Continue the pointer must be over a
        /// WallKnot1 at the current zoom, and the start takes that knot's exact location; Drawing
        /// and Locked return false.
        /// </summary>
        private bool TryStartWallDrawing(Distance2 mousePosition) {
			if (_toolState == ToolState.Continue) {
				var knots = Context.Room
						   .EnumerateKnots()
						   .OfType<WallKnot1>();

				foreach (var knot in knots) {
					if (WallDrawer.IsOverWallKnot(knot, mousePosition, Context.View.Zoom)) {
						_startingPoint = knot.Location;
						_toolState = ToolState.Drawing;
						_drawingLayer.RemovePossibleStartLocationShapes();
						return true;
					}
				}
			}

			// In Start any point is accepted as it is.
			if (_toolState == ToolState.Start) {
				_startingPoint = mousePosition;
				_toolState = ToolState.Drawing;
				_drawingLayer.RemovePossibleStartLocationShapes();
				return true;
			}

			return false;
        }

		public override void OnEvent(IEvent busEvent)
		{
			bool a;
			if (_orthogonalModeEventCarrierMatcher.TryMatch(busEvent, out a))
			{
				OrthogonalMode = a;
			}
			Distance length;
			// A length typed in the wall page takes the same path as one typed on the keys.
			if (_wallLengthInputEventCarrierMatcher.TryMatch(busEvent, out length) && length > Settings.MinimumWallLength)
			{
				SubmitKeyboardSize(length);
			}
		}

		public override void OnKeyDown(KeyboardEvent e)
		{
		    // OnKeyUp flips the mode back, so holding Shift gives the opposite mode only while the
		    // key is down.
		    if (e.Key == Key.LeftShift || e.Key == Key.RightShift) {
		        OrthogonalMode = !OrthogonalMode;
				PushEvent(new OrthogonalModeChangeEvent(OrthogonalMode));
			}

			var state = _toolState;
			// Length keys are read only while a wall is being drawn.
			if (state == ToolState.Drawing)
			{
				if ( e.Key == Key.Back && !String.IsNullOrEmpty( _lengthInput ) ) {
					_lengthInput = new string( _lengthInput.Take( _lengthInput.Length - 1 ).ToArray() );
				}
				if (e.Key == Key.OemComma || e.Key == Key.OemPeriod || e.Key == Key.Decimal) {
					_lengthInput += '.';
				}
				if (e.Key == Key.Space) {
					_lengthInput += ' ';
				}

				if (e.Key == Key.Divide || e.Key == Key.Oem2) {
					_lengthInput += '/';
				}

				char c;
				if ( e.TryGetNumber( out c ) ) {
					_lengthInput += c;
				}

				Distance length;
				// When the buffer does not parse, the method returns here: Enter then neither
				// submits nor clears the buffer, and no length event is pushed.
				if (!DistanceParser.TryParse(_lengthInput, out length, CultureInfo.InvariantCulture)) return;

				// Enter submits only lengths above MinimumWallLength, but clears the buffer either
				// way.
				if (e.Key == Key.Enter)
				{
					if (length > Settings.MinimumWallLength)
					{
						SubmitKeyboardSize(length);
					}

					_lengthInput = String.Empty;
				}

                // Reports the typed length to listeners, or zero once the buffer is empty, as it
                // is right after Enter.
                if (!String.IsNullOrEmpty(_lengthInput))
					PushEvent(new WallLengthChangeKeyboardInputEvent(length));
				else
					PushEvent(new WallLengthChangeKeyboardInputEvent(Distance.Zero));
			}			
		}

		/// <summary>
		/// Sets the current wall to the given length along its present direction, then accepts it
		/// as a pointer release would.
		/// </summary>
		void SubmitKeyboardSize(Distance length)
		{
			//when the drawing is in the singular point, Code doesn't do anything
			if (_toolState == ToolState.Drawing && _manipulatedKnot != null)
			{
				var oldStartPoint = _startingPoint;

				// CalculatePoint takes the typed length on the line from the starting point
				// through the manipulated knot, so the wall keeps its direction.
				var delta = LineN.FromPoints(_startingPoint.ToNativeUnits(), _manipulatedKnot.Location.ToNativeUnits()).CalculatePoint(
					length.ToNativeUnits());
				
				var newManipulatedKnotLocation = Distance2.FromNativeUnits(delta);
				UpdateWallPosition(newManipulatedKnotLocation);
				// Re-read because UpdateWallPosition leaves the knot where it was when the
				// constraint refuses the move.
				newManipulatedKnotLocation = _manipulatedKnot.Location;

				AcceptWallPosition(newManipulatedKnotLocation);

				// After the accept, the live dimension is dropped and only the finished wall, from
				// its old start to its end, is shown.
				_dimensionsLayerHelper.Clear();

				_previousWallDimensionPrimitive.Point1 = oldStartPoint;
				_previousWallDimensionPrimitive.Point2 = newManipulatedKnotLocation;

				_dimensionsLayerHelper.Add(_previousWallDimensionPrimitive);
			}
		}

		public override void OnKeyUp(KeyboardEvent e)
		{
			if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
			{
				OrthogonalMode = !OrthogonalMode;
				PushEvent(new OrthogonalModeChangeEvent(OrthogonalMode));
			}

			// Escape discards the uncommitted wall if there is one, rewinds the room if needed and
			// asks for the tool to be deactivated.
			if (e.Key == Key.Escape)
			{
				if (_manipulatedWall != null) {
					Context.CommandsAcceptor.Discard();
				}

				_manipulatedWall = null;
				_manipulatedKnot = null;
                InvertRoom();
                PushEvent(new WallDrawingBehaviorDeactivateEvent());
            }
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			if (e.ChangedButton != MouseButton.Left) return;
			if (_toolState == ToolState.Drawing && _manipulatedKnot != null)
			{
				// A final move to the release point comes before the accept, so the wall ends
				// where the button went up.
				DrawWalls(e.World2DPosition);
				AcceptWallPosition(_manipulatedKnot.Location);
			}
		}

		/// <summary>
		/// Accepts only a wall longer than MinimumWallLength; shorter ones stay manipulated and
		/// uncommitted. Landing over another free knot joins the wall to it and restarts the tool;
		/// otherwise the wall is committed and the next one starts at its end.
		/// </summary>
		void AcceptWallPosition(Distance2 position)
		{
			var constrainedPosition = GetConstrainedMousePosition(position);

			if (_startingPoint.DistanceTo(position) > Settings.MinimumWallLength && _manipulatedKnot != null && _manipulatedWall != null)
			{
				// Every WallKnot1 but the dragged one, each tested against the constrained
				// position at the current zoom.
				var notConnectedKnots = Context.Room.EnumerateKnots().OfType<WallKnot1>().Except(_manipulatedKnot);

				foreach (var knot in notConnectedKnots)
				{
					if (WallDrawer.IsOverWallKnot(knot, constrainedPosition, Context.View.Zoom))
					{
						var joinCommand = new JoinKnotsCommand(_manipulatedKnot, knot, knot.Location);
						Context.CommandsAcceptor.DoAndCommit(joinCommand);
						RestartTool();

						return;
					}
				}

				// Saves the accepted wall for dimension edits, then clears the current one so the
				// next DrawWalls creates a new wall from this end.
				_previousStartingPoint = _startingPoint;
				_previousManipulatedKnot = _manipulatedKnot;
				_previousManipulatedWall = _manipulatedWall;
                _startingPoint = constrainedPosition;
				_manipulatedWall = null;
				_manipulatedKnot = null;
				Context.View.ManipulatedWall = null;

				// Commits the commands done on this wall with Do since the last commit.
				Context.CommandsAcceptor.Commit();

                PushEvent(new WallLengthChangeKeyboardInputEvent(Distance.Zero));
                return;
			}
		}

		public override void OnTap(TouchEvent e)
		{
			base.OnTap(e);

			//tapping above starting point finished wall drawing
			if (_startingPoint.EpsilonEquals(e.World2DPosition, Settings.WallKnotAttachEpsilon) && _toolState == ToolState.Drawing) {
				// Ending here rewinds the room if needed before the deactivate event is pushed.
				InvertRoom();
				PushEvent(new WallDrawingBehaviorDeactivateEvent());
				return;
			}
						
			// Before drawing, a tap places the preview knot and tries to start at that point.
			if (_toolState == ToolState.Start || _toolState == ToolState.Continue) {
				_drawingLayer.UpdatePreviewKnotShape(e.World2DPosition, Context.View.Zoom);
				TryStartWallDrawing(e.World2DPosition);
			}
			else {
				// A tap while drawing moves the wall to the tap point and accepts it in one step;
				// if that closed the room without a join, RestartTool is called here and locks the
				// tool.
				DrawWalls(e.World2DPosition);
				if (_manipulatedKnot != null) {
					AcceptWallPosition(_manipulatedKnot.Location);

					if (_toolState != ToolState.Locked && Context.Room.IsClosed())
					{
						RestartTool();
					}
				}
			}
		}

        public override void OnDrag(TouchEvent e)
		{
			switch (e.Phase)
			{
				case TouchPhase2.Start:
					// The preview knot is moved only when the drag actually started a wall.
					if (TryStartWallDrawing(e.World2DPosition)) {
						_drawingLayer.UpdatePreviewKnotShape(e.World2DPosition, Context.View.Zoom);
					}
					break;
				case TouchPhase2.Move:
					DrawWalls(e.World2DPosition);
					break;
				case TouchPhase2.End:
					if (_manipulatedKnot != null)
					{
						AcceptWallPosition(_manipulatedKnot.Location);
					}
					break;
			}
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			DrawWalls(e.World2DPosition);
		}

		/// <summary>
		/// Shared move handler for mouse, tap and drag. Before a start it moves the preview knot;
		/// while drawing it either creates the wall on the first move that is far enough from the
		/// start or moves the wall's free knot.
		/// </summary>
		void DrawWalls(Distance2 mousePosition)
		{
			if (_toolState == ToolState.Start || _toolState == ToolState.Continue) {
				_drawingLayer.UpdatePreviewKnotShape(mousePosition, Context.View.Zoom);
			}

			if (_toolState == ToolState.Drawing) {
				var newPosition = GetConstrainedMousePosition(mousePosition);

				if (_manipulatedWall == null) {
					//connect a wall to an existing one
					var knot = Context.Room.GetWallKnotAtLocation(_startingPoint, Settings.WallKnotAttachEpsilon);
					if (knot != null) {
						var wall = knot.GetWalls().First();
						// When starting on an existing knot, nothing is created on this move if
						// the constraint forbids a wall from there to the new point, judged
						// against the knot's first wall.
						if (WallConstraint.IsConstrainedWallCreation(Context.Framework.Room,
							_startingPoint,
							newPosition,
							wall,
							wall.GetAnotherKnot(knot),
							ReferenceEquals(wall.StartKnot, knot))) {
							return;
						}
					}

					// No wall is created until the pointer is at least MinimumWallLength from the
					// start.
					if (_startingPoint.DistanceTo(newPosition) < Settings.MinimumWallLength) return;

					var command = new CreateAttachedWallCommand(Context.Room, _startingPoint, newPosition, Settings.DefaultWallThickness);
					// Done but not committed; AcceptWallPosition commits it, and Escape or
					// deactivation discards it.
					Context.CommandsAcceptor.Do(command);

					_manipulatedWall = command.NewWall;
					var endKnot = _manipulatedWall.EndKnot as WallKnot1;
					var startKnot = _manipulatedWall.StartKnot as WallKnot1;
					// The dragged end is whichever knot of the new wall is a WallKnot1: the
					// EndKnot normally, otherwise the StartKnot with an inverse connection; if
					// neither is, the tool restarts.
					if (endKnot != null)
					{
						_inverseConnection = false;
						_manipulatedKnot = endKnot;
					}
					else if (startKnot != null)
					{
						_inverseConnection = true;
						_manipulatedKnot = startKnot;
					}
					else
					{
						RestartTool();
					}
					Context.View.ManipulatedWall = _manipulatedWall;

					_dimensionsLayerHelper.Clear();
					// Both the live dimension and the previous wall's dimension are shown while
					// drawing.
					_dimensionsLayerHelper.Add(_dimensionPrimitive);
					_dimensionsLayerHelper.Add(_previousWallDimensionPrimitive);

					_drawingLayer.UpdatePreviewKnotShape(newPosition, Context.View.Zoom);
				}
				else {
					UpdateWallPosition(newPosition);
				}

				UpdateDimensions();
			}
		}

		void UpdateWallPosition(Distance2 mousePosition) {
			// The move is refused when the constraint rejects the knot's delta, leaving the wall
			// and the preview as they were.
			if (WallConstraint.IsConstrainedKnot(Context.Framework.Room, _manipulatedKnot, mousePosition - _manipulatedKnot.Location,
				false)) {
				return;
			}

			CommandBase command;
			// The dragged point goes to the free knot's end of the wall: the end when not inverse,
			// the start when inverse.
			if (!_inverseConnection) {
				command = new WallMoveCommand(_manipulatedWall, Context.Room.Floor, Context.Room.Ceiling, _startingPoint,
									mousePosition);
			}
			else {
				command = new WallMoveCommand(_manipulatedWall, Context.Room.Floor, Context.Room.Ceiling, mousePosition,
					_startingPoint);
			}

			Context.CommandsAcceptor.Do(command);
			_drawingLayer.UpdatePreviewKnotShape(_manipulatedKnot.Location, Context.View.Zoom);

			// Reports the current distance from the starting point to the dragged knot.
			PushEvent(new WallLengthChangeKeyboardInputEvent(_startingPoint.DistanceTo(_manipulatedKnot.Location)));
		}

		void UpdatePreviewKnotShapes()
		{
			// Markers are shown only in Continue, one at every WallKnot1, then resized for the
			// current zoom.
			if (_toolState == ToolState.Continue)
			{
				var knots = Context.Room
				                   .EnumerateKnots()
				                   .OfType<WallKnot1>()
				                   .Select(knot => knot.Location);
				_drawingLayer.UpdatePossibleStartLocationShapes(knots);
				_drawingLayer.ZoomChanged(Context.View.Zoom);
			}
		}

		void UpdateDimensions()
		{
			if (_manipulatedKnot == null)
				return;

			// The points follow the wall's own start-to-end order, so in an inverse connection the
			// dragged knot comes first.
			if (_inverseConnection)
			{
				_dimensionPrimitive.Point1 = _manipulatedKnot.Location;
				_dimensionPrimitive.Point2 = _startingPoint;
			}
			else
			{
				_dimensionPrimitive.Point1 = _startingPoint;
				_dimensionPrimitive.Point2 = _manipulatedKnot.Location;
			}
			_dimensionPrimitive.Offset = Distance.Zero;

			var anotherKnot = _manipulatedWall.GetAnotherKnot(_manipulatedKnot);

			// When the fixed end is a WallKnot2, the other wall at that knot gets the
			// previous-wall dimension.
			if (anotherKnot is WallKnot2)
			{
				var wall = anotherKnot.GetWalls().Except(_manipulatedWall).FirstOrDefault();
				if (wall != null)
				{
					_previousWallDimensionPrimitive.Point1 = wall.StartKnot.Location;
					_previousWallDimensionPrimitive.Point2 = wall.EndKnot.Location;
				}
			}
            

			_dimensionsLayerHelper.Update();
		}

		IEnumerable<DimensionParameters> GetDimensionsParameters(PointMeasurablePrimitive primitive)
		{
			// On handheld devices only the live wall dimension gets an edit handler; every other
			// dimension keeps the default parameters.
			if (ReferenceEquals(primitive, _dimensionPrimitive) && Settings.IsHandHeldDevice)
			{
				var parameters = PointMeasurablePrimitive.GetDimensionParameters(primitive);

				foreach (var parameter in parameters)
				{
					// The handler restores the last accepted wall, its knot and its starting
					// point, then resizes that wall through SubmitKeyboardSize, which accepts it
					// again; lengths not above MinimumWallLength are ignored.
					parameter.OnEdited = (distance, oldDistance) =>
					{
						if (distance > Settings.MinimumWallLength)
						{
							_manipulatedKnot = _previousManipulatedKnot;
							_manipulatedWall = _previousManipulatedWall;
							_startingPoint = _previousStartingPoint;
							SubmitKeyboardSize(distance);
						}
					};
				}

				return parameters;
			}

			return PointMeasurablePrimitive.GetDimensionParameters(primitive);
		}

		/// <summary>
		/// Clears the current wall and picks the next state from the room: Locked if the room is
		/// closed, otherwise Start when there are no walls or Continue when there are some.
		/// </summary>
		void RestartTool()
		{
		    Context.View.ManipulatedWall = null;
			_manipulatedWall = null;
			_manipulatedKnot = null;
			_inverseConnection = false;

			if (Context.Room.IsClosed())
			{
				_toolState = ToolState.Locked;
				_drawingLayer.RemovePreviewKnotShape();
				InvertRoom();
                PushEvent(new RoomClosedEvent());
            }
			else
			{
				_toolState = ToolState.Continue;
				if (Context.Room.Walls.Count == 0)
				{
					_toolState = ToolState.Start;
				}
				UpdatePreviewKnotShapes();
				// Parks the preview knot at the origin with the zoom-1.0 size until the next move.
				_drawingLayer.UpdatePreviewKnotShape(new Distance2(), 1.0f);
			}
			// Snapping stays on in every state but Locked.
			Snap = _toolState != ToolState.Locked;
		}

		/// <summary>
		/// Rebuilds a room whose winding is not clockwise from the same knot locations in reverse
		/// order; a clockwise room is only committed.
		/// </summary>
		void InvertRoom()
		{
			var isRoomClockwise = Context.Room.IsClockwiseWindingOrder();
			if (!isRoomClockwise)
			{
				var isClosed = Context.Framework.Room.IsClosed();
				var deleteWallsCommand = new CompositeCommand();

				var deleteCreateKnotsCommand = new CompositeCommand();
				

				//can't use reversed enumerator
				var knots = Context.Room.EnumerateKnots().Reverse().ToArray();

				foreach (var wall in Context.Room.Walls)
				{
					var deleteWall = new DeleteWallCommand(Context.Room, wall);
					deleteWallsCommand.Add(deleteWall);
				}
				Context.CommandsAcceptor.DoAndCommit(deleteWallsCommand);

				// Each reversed knot is joined to the next, and the last-to-first wall is added
				// only if the room was closed. For knots A, B, C, D of a closed room, the reversed
				// array D, C, B, A gives walls D-C, C-B, B-A and A-D; an open room gets only the
				// first three.
				for (int i = 0; i < knots.Length; i++)
				{
					if ((i + 1) == knots.Length)
					{
						if (isClosed)
						{
							var createWall = new CreateAttachedWallCommand(Context.Room, knots[i].Location, knots[0].Location,
								Settings.DefaultWallThickness);
							deleteCreateKnotsCommand.Add(createWall);
						}
					}
					else
					{
						var createWall = new CreateAttachedWallCommand(Context.Room, knots[i].Location, knots[i+1].Location,
							Settings.DefaultWallThickness);
						deleteCreateKnotsCommand.Add(createWall);
					}
				}
				Context.CommandsAcceptor.DoAndCommit(deleteCreateKnotsCommand);
			}
            Context.CommandsAcceptor.Commit();
        }

		/// <summary>
		/// Projects the pointer onto the vertical or the horizontal line through the starting
		/// point, whichever is nearer. With start (2, 5) and pointer (3, 9), the vertical line is 1
		/// away and the horizontal one 4, so the result is (2, 9).
		/// </summary>
		Distance2 GetOrthogonalPosition(Distance2 mousePosition)
		{
			var mousePos = mousePosition.ToNativeUnits();
			var startingPos = _startingPoint.ToNativeUnits();

			var verticalLine = LineN.FromPoints(new Float2(startingPos.X, 0.0f), new Float2(startingPos.X, 1.0f));
			var horizontalLine = LineN.FromPoints(new Float2(0.0f, startingPos.Y), new Float2(1.0f, startingPos.Y));

			// On a tie the vertical line is used.
			var referenceLine = verticalLine.DistanceTo(mousePos) > horizontalLine.DistanceTo(mousePos)
									  ? horizontalLine
									  : verticalLine;

		    return Distance2.FromNativeUnits(referenceLine.GetNearestPoint(mousePos));
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _drawingLayer;
		}

	    Distance2 GetConstrainedMousePosition(Distance2 mousePosition)
	    {
	        return OrthogonalMode ? GetOrthogonalPosition(mousePosition) : mousePosition;
	    }

		public override void OnDeactivate()
		{
			// Unlocks selection and the offset, disposes the dimension helper and throws away an
			// uncommitted wall.
			base.OnDeactivate();
			Context.IsSelectionLocked = false;
            Context.IsOneFingerOffsetLocked = false;
			_dimensionsLayerHelper.Dispose();
			if (_manipulatedWall != null) {
				Context.CommandsAcceptor.Discard();
			}
        }

		public void OnPreDeactivate()
		{
			// An uncommitted wall is discarded before the room is rewound.
			if (_manipulatedWall != null) {
				Context.CommandsAcceptor.Discard();
			}

			InvertRoom();
		}
	}
}
