/*
 * Lets the user move, resize and rotate the selected aperture in the 2D floor view with gizmos,
 * and edit its width and its offsets along its wall through dimension labels. Each selection
 * change either builds a new ApertureRectangleRotateResizeHelper for the selected aperture or
 * disposes the current one; the helper's Tag is the aperture being edited. Its gizmo layer and the
 * dimension labels are combined into one overlay. Touch drags and left-button mouse presses start
 * a transform through the helper's hit test. Each pointer update becomes an
 * ApertureMoveResizeCommand, applied with Do while moving and with DoAndCommit on release. While a
 * transform runs, selection is locked and snapping is on.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using GalmeRel;
using GalmeRel.Measurements;

/// <summary>
/// 2D View aperture demensions editor implementation.
/// </summary>
namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
	/// <summary>
	/// Behavior for moving and resizing apertures with gizmos.
	/// </summary>
	public class ApertureMoveResizeBehavior : ToolBehaviorBase2D<FloorView>
	{
		#region private fields

		/// <summary>
		/// Composite overlay returned by GetToolOverlay: slot 0 holds the gizmo layer and slot 1
		/// the dimension labels.
		/// </summary>
		private readonly ToolDrawingLayer _drawingLayer;
		/// <summary>
		/// Assigned in OnActivate, so it is null before the first activation; it holds the
		/// dimension labels of the selected aperture.
		/// </summary>
		private DimensionsLayerHelper<Aperture> _apertureDimensionsLayerHelper;

		/// <summary>
		/// Non-null only while an aperture is selected, so each handler checks it before use; its
		/// Tag is the aperture being edited.
		/// </summary>
		private ApertureRectangleRotateResizeHelper _rectangleRotateResizeHelper;

		#endregion

		#region constructors

		/// <summary>
		/// Initializes a new instance of the <see cref="ApertureMoveResizeBehavior"/> class.
		/// </summary>
		public ApertureMoveResizeBehavior()
		{
			_drawingLayer = new ToolDrawingLayer();
			// The factories take lambdas rather than collections, so the room's current murals,
			// apertures and walls are read when snapping runs, not at construction.
			RegisterSnapping(new GridSnappingFactory());			
			RegisterSnapping(new MuralSnappingFactory(() => Context.Room.Murals));
			// Leaves out the aperture being edited so it cannot snap to itself.
			RegisterSnapping(new FloorViewApertureSnappingFactory(() => Context.Room.Apertures.Except(_rectangleRotateResizeHelper.Tag)));
			RegisterSnapping(new FloorViewAperturePlacableRegionSnappingFactory(() => Context.Room.Walls));
		}

		#endregion

		#region public methods

		/// <summary>
		/// Behavior activation
		/// </summary>
		protected override void OnActivate()
		{
			base.OnActivate();

			Context.UpdatesManager.Aperture.Invalidated.SubscribeTo(this, block =>
				{
					// The gizmo is refreshed only when the invalidated aperture is the one being
					// edited, but the dimension labels are updated on any aperture invalidation.
					if (_rectangleRotateResizeHelper != null && ReferenceEquals(block, _rectangleRotateResizeHelper.Tag))
					{
						_rectangleRotateResizeHelper.RefreshGizmo();
					}
					_apertureDimensionsLayerHelper.Update();
				});

			Context.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);

			// Labels for each added aperture come from GetDimensionParameters, passed through
			// LengthParameterModifier.ProcessDimensionParameters.
			_apertureDimensionsLayerHelper = new DimensionsLayerHelper<Aperture>(Context.View, aperture => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(aperture)));
			// Must run before SelectionChanged below, which adds the selected aperture to this
			// helper.
			_drawingLayer.SetDimensionsLayer(_apertureDimensionsLayerHelper.GetDrawingLayer());		

			// Builds the gizmo for an aperture that was already selected when the behavior
			// activated.
			SelectionChanged();
		}

		/// <summary>
		/// Behavior deactivation action.
		/// </summary>
		public override void OnDeactivate()
		{
			base.OnDeactivate();
			if (_rectangleRotateResizeHelper == null) return;
			_rectangleRotateResizeHelper.Dispose();
			_apertureDimensionsLayerHelper.Dispose();
		}

		/// <summary>
		/// Gets the snapping points from the gizmo layer using selected aperture.
		/// </summary>
		/// <param name="mousePosition">The position of the mouse.</param>
		/// <returns>List of snapping points from the gizmo layer using selected aperture.</returns>
		protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			return _rectangleRotateResizeHelper != null ? _rectangleRotateResizeHelper.GetSnappingPoints(mousePosition.World2DPosition) : Enumerable.Empty<Distance2>();
		}

		/// <summary>
		/// Gets the snap movement provider using gizmo moving line and mouse position.
		/// </summary>
		/// <param name="mousePosition">The current position of the mouse.</param>
		/// <returns>Snap movement provider using gizmo moving line and mouse position.</returns>
		protected override ISnapMovementProvider GetSnapMovementProvider(PointEventPosition mousePosition)
		{
			// Picks how snapping moves the point: along the moving edge's line, around the
			// aperture's XY location while rotating, or freely otherwise. The moving-edge check
			// comes first, so it wins if both flags are set.
			var helper = _rectangleRotateResizeHelper;
			if (helper != null)
			{
				if (helper.MovingEdge)
				{
					var movingLine = helper.GetMovingLine();
					if (movingLine != null)
						return new AlongLineMovementProvider(movingLine.Start, movingLine.Direction);
				}
				if (helper.Rotating)
				{
					return new RotatingMovementProvider(helper.Tag.Position.Location.XY().ToNativeUnits(), mousePosition.World2DPosition.ToNativeUnits());
				}
			}

			return new FreeMovementProvider();
		}

		/// <summary>
		/// Behavior mouse drag action.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public override void OnDrag(TouchEvent e)
		{
			base.OnDrag(e);

			var helper = _rectangleRotateResizeHelper;
			if (helper == null)
				return;

			if (e.Phase == TouchPhase2.Start)
			{
				// A drag that does not start on a gizmo is ignored, and its Move and End phases
				// are also skipped because they test helper.IsTransforming.
				if (!helper.TryStartDragTransforming(Context.View.HitTestResults2D, e.World2DPosition))
					return;

				PushEvent(new HoveredEvent<Aperture>(helper.Tag));
				// These locks and Snap stay set for the whole drag and are cleared in the End
				// phase.
				Context.IsOneFingerOffsetLocked = true;
				Context.IsSelectionLocked = true;
				Snap = true;
			}

			if (e.Phase == TouchPhase2.Move && helper.IsTransforming)
			{
				var retVal = MoveResizeAperture(e.UnsnappedPosition.World2DPosition, e.World2DPosition);
				if (retVal != null)
				{
					// Do without commit gives intermediate updates while dragging; the End phase
					// applies the final one with DoAndCommit.
					Context.CommandsAcceptor.Do(retVal);
				}
			}

			if (e.Phase == TouchPhase2.End && helper.IsTransforming)
			{
				var retVal = MoveResizeAperture(e.UnsnappedPosition.World2DPosition, e.World2DPosition);
				if (retVal != null)
				{
					Context.CommandsAcceptor.DoAndCommit(retVal);
				}
				PushEvent(new HoveredEvent<Aperture>(null));
				helper.EndEditing();
				Context.IsOneFingerOffsetLocked = false;
				Context.IsSelectionLocked = false;
				Snap = false;
			}
		}

		/// <summary>
		/// Behavior mouse down action.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public override void OnMouseDown(ToolMouseEvent e)
		{
			base.OnMouseDown(e);

			// The mouse path starts a transform like the touch Start phase, but it does not push a
			// hover event or lock the one-finger offset.
			if (e.Pressed.Has(MouseButton.Left) && _rectangleRotateResizeHelper != null &&
				_rectangleRotateResizeHelper.TryStartDragTransforming(Context.View.HitTestResults2D, e.World2DPosition))
			{
				Context.IsSelectionLocked = true;
				Snap = true;
			}
		}

		/// <summary>
		/// Behavior mouse move action.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);
			if (_rectangleRotateResizeHelper != null)
			{
				// Runs on every move while an aperture is selected; MoveResizeAperture returns
				// null unless a transform is active, so plain hovering issues no commands.
				var retVal = MoveResizeAperture(e.UnsnappedPosition.World2DPosition, e.World2DPosition);
				if (retVal != null)
				{
					Context.CommandsAcceptor.Do(retVal);
				}
			}
		}

		/// <summary>
		/// Returns null when no transform is active or when the helper's OnMouseMove returns false.
		/// Otherwise it builds a command from the helper's GetInfo, and the caller decides whether
		/// to commit it.
		/// </summary>
		private CommandBase MoveResizeAperture(Distance2 unsnappedPosition, Distance2 mousePosition)
		{
			var aperture = _rectangleRotateResizeHelper.Tag;

			if (_rectangleRotateResizeHelper.IsTransforming)
			{
				if (!_rectangleRotateResizeHelper.OnMouseMove(unsnappedPosition, mousePosition))
				{
					return null;
				}
				var editInfo = _rectangleRotateResizeHelper.GetInfo();
				return MakeApertureMoveResizeCommand(Context.Room, editInfo, aperture);
			}

			return null;
		}

		/// <summary>
		/// Behavior mouse up action.
		/// </summary>
		/// <param name="e">Mouse event arguments.</param>
		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);
			if (e.ChangedButton == MouseButton.Left)
			{
				var helper = _rectangleRotateResizeHelper;
				if (helper != null)
				{					
					var retVal = MoveResizeAperture(e.UnsnappedPosition.World2DPosition, e.World2DPosition);
					if (retVal != null)
					{
						Context.CommandsAcceptor.DoAndCommit(retVal);
					}

					// Only a left-button release ends editing, and EndEditing is called even when
					// no transform was started.
					helper.EndEditing();

					Context.IsSelectionLocked = false;
					Snap = false;
				}
			}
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

		#region private static methods	

		private static ApertureMoveResizeCommand MakeApertureMoveResizeCommand(Room room, RectangularObjectEditInfo editInfo, Aperture aperture)
		{
			// When the edited rectangle matches the current position within 0.0001 native units,
			// the command keeps the aperture's current position. A command is still returned, so
			// callers still apply and commit it.
			if (editInfo.EpsilonEquals(aperture.Position, Distance.FromNativeUnits(0.0001f)))
			{
				return new ApertureMoveResizeCommand(room, aperture, aperture.Position);
			}

			// XY location, XY size and rotation come from the edit info, while Z location and Z
			// scale are kept from the aperture.
			var newPosition = new BoxObjectPositionInfo
				{
					Location = new Distance3(editInfo.Location, aperture.Position.Location.Z),
					Scale = new Distance3(editInfo.Size, aperture.Position.Scale.Z),
					Rotation = editInfo.Rotation
				};
			return new ApertureMoveResizeCommand(room, aperture, newPosition);
		}

		#endregion

		#region private methods	

		private IEnumerable<DimensionParameters> GetDimensionParameters(Aperture aperture)
		{
			// The width label spans the middle-right to the middle-left key point, and editing it
			// changes only Scale.X. If the aperture has a wall as binding parent, two more labels
			// are added: wall start knot to p1, and p2 to wall end knot.
			var p1 = aperture.Position.Get2DKeyPointLocation(KeyPoint.MiddleRight);
			var p2 = aperture.Position.Get2DKeyPointLocation(KeyPoint.MiddleLeft);

			var dimParameters = new DimensionParameters(DimensionType.Default,
				DistanceFormatter.GetCurrentUnitsDimensionString(aperture.Position.Scale.X), p1, p2, aperture.Position.Scale.Y,
				Settings.DimensionsColor, Settings.DimensionsColor);

			dimParameters.OnEdited = (distance, oldDistance) =>
				{
					var apertureMoveResizeCommand = new ApertureMoveResizeCommand(Context.Room, aperture,
						new BoxObjectPositionInfo
						{
							Location = aperture.Position.Location,
							Scale = new Distance3(distance, aperture.Position.Scale.Y, aperture.Position.Scale.Z),
							Rotation = aperture.Position.Rotation
						});
					Context.CommandsAcceptor.DoAndCommit(apertureMoveResizeCommand);					
				};

			var retList = new List<DimensionParameters> {dimParameters};

			Binding binding;

			if (aperture.TryGetParentBinding(Context.Room, out binding))
			{
				var wall = binding.Parent.DataModelParent as Wall;
				if (wall != null)
				{

					var dimParameters2 = new DimensionParameters(DimensionType.Default,
						DistanceFormatter.GetCurrentUnitsDimensionString(wall.StartKnot.Location.DistanceTo(p1)),
						wall.StartKnot.Location, p1, aperture.Position.Scale.Y, Settings.DimensionsColor, Settings.DimensionsColor);
					dimParameters2.OnEdited = (distance, oldDistance) =>
						{
							// The typed distance from the wall start is capped so the aperture
							// stays within the wall. For example, with a wall of 400 and a width
							// of 90, an entry of 350 becomes 310.
							var maxPossibleDistance = wall.Length() - aperture.Position.Scale.X;
							if (distance > maxPossibleDistance)
								distance = maxPossibleDistance;
							var apertureSetPositionOnWallCommand = new SetApertureDistanceToStartCommand(binding, distance);
							Context.CommandsAcceptor.DoAndCommit(apertureSetPositionOnWallCommand);
						};
					retList.Add(dimParameters2);

					var dimParameters3 = new DimensionParameters(DimensionType.Default,
					DistanceFormatter.GetCurrentUnitsDimensionString(p2.DistanceTo(wall.EndKnot.Location)),
					p2, wall.EndKnot.Location, aperture.Position.Scale.Y, Settings.DimensionsColor, Settings.DimensionsColor);
					dimParameters3.OnEdited = (distance, oldDistance) =>
						{
							// The label shows the gap from the aperture to the wall end, so the
							// entry is converted to a distance from the start. For example, with a
							// wall of 400 and a width of 90, an entry of 100 gives 210, and an
							// entry of 350 gives -40, which is raised to 0.
							var newDistance = wall.Length() - aperture.Position.Scale.X - distance;
							if (newDistance < Distance.FromNativeUnits(0))
							{
								newDistance = Distance.FromNativeUnits(0);
							}
							var apertureSetPositionOnWallCommand = new SetApertureDistanceToStartCommand(binding, newDistance);
							Context.CommandsAcceptor.DoAndCommit(apertureSetPositionOnWallCommand);
						};
					retList.Add(dimParameters3);
				}
			}

			return retList;
		}

		private void OnDeselect()
		{
			// Clears labels, detaches the gizmo layer and disposes the helper; it does nothing
			// when no aperture is selected.
			if (_rectangleRotateResizeHelper != null)
			{
				_apertureDimensionsLayerHelper.Clear();
				_drawingLayer.SetGizmoLayer(null);
				_rectangleRotateResizeHelper.Dispose();
				_rectangleRotateResizeHelper = null;
			}
		}

		private void SelectionChanged()
		{
			// Only an Aperture selection keeps editing active; any other selection result
			// deselects.
			var aperture = Context.SelectionManager.GetSelection<Aperture>();

			if (aperture != null)
			{
				// When the selection switches to another aperture, the old aperture's labels are
				// removed and the old helper is disposed before the new helper is built.
				if (_rectangleRotateResizeHelper != null)
				{
					_apertureDimensionsLayerHelper.Remove(_rectangleRotateResizeHelper.Tag);
					_rectangleRotateResizeHelper.Dispose();
				}

				_rectangleRotateResizeHelper = new ApertureRectangleRotateResizeHelper(aperture, Context.View, GizmoSet.LengthOnly, Context.Framework.Room, Context.Framework.UpdatesManager);
				_drawingLayer.SetGizmoLayer(_rectangleRotateResizeHelper.GetDrawingLayer());

				_apertureDimensionsLayerHelper.Add(aperture);

				// Marks the newly selected aperture as hovered.
				PushEvent(new HoveredEvent<Aperture>(aperture));
			}
			else
			{
				OnDeselect();
			}
		}
		#endregion

		#region private class ToolDrawingLayer

		/// <summary>
		/// Two fixed slots: index 0 for gizmos and index 1 for dimension labels; setting a slot
		/// replaces its previous layer.
		/// </summary>
		private class ToolDrawingLayer : CompositeDrawingLayer2D
		{
			public ToolDrawingLayer()
			{
			}

			public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				base[1] = layer;
			}

			public void SetGizmoLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				base[0] = layer;
			}
		}
		#endregion
	}
}
