/*
 * Lets the user place one mural in the floor view. The constructor builds a template mural from
 * the factory and keeps its default scale. Activation moves it to the room's top-view centroid,
 * prepares its preview polygon and dimension lines, and builds a constraint helper from the room's
 * ordered wall knots. Mouse moves and touch drags reposition the template through MoveBlock, which
 * either follows the pointer freely or defers to the constraint helper, and then refresh the
 * preview and dimensions. A left mouse-up, a drag end or a tap on the preview commits a
 * CreateBlockCommand, queues the new mural for selection and pushes a deactivate event; _block is
 * then null, so later pointer handlers return early.
 */
using System;
using System.Collections.Generic;
using System.Linq;

using Alpha;

using GalmeRel;
using GalmeRel.Measurements;

using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.WP.DataModel.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
	//Used to create a block from a template.
	public class BlockCreateBehavior : ToolBehaviorBase2D<FloorView>
	{
		private readonly ToolDrawingLayer _behaviorDrawingLayer;
		/// <summary>
		/// Scale of the factory's template mural; every computed position reuses it, and half its Z
		/// is used as the centre height.
		/// </summary>
		private readonly Distance3 _defaultBlockSize;
		private readonly SimpleDrawingLayer2D _previewDrawingLayer;
		private Mural _block;
		private readonly MuralFactory _factory;
		private DimensionsLayerHelper<BoxObjectPositionInfo> _blockDimensionsLayerHelper;
		private bool _blockDragStarted;
		/// <summary>
		/// Set once the preview shape and dimensions layer have been added, so AddPreview does not
		/// add them a second time.
		/// </summary>
		private bool _blockPreviewVisible;
		private RectangularObjectConstraintHelper _constraintHelper;
		/// <summary>
		/// OnEvent uses this to pull the bool out of a FreeMovementModeChangeEvent.
		/// </summary>
		private readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> _freeMovementModeEventCarrierMatcher = new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>(null);
		private bool _freeMovementEnabled;
		private IUiAdapterShape<PolygonShape> _previewBlock;

		public BlockCreateBehavior(MuralFactory factory)
		{
			_factory = factory;
			_block = factory.CreateMural(false);
			_defaultBlockSize = _block.Position.Scale;
			// Replaces the template's position with one that carries only the default scale; the
			// location is filled in at activation.
			_block.Position = new BoxObjectPositionInfo
			{
				Scale = _defaultBlockSize
			};

			_previewDrawingLayer = new SimpleDrawingLayer2D("Block creation preview");

			_behaviorDrawingLayer = new ToolDrawingLayer();
			// The preview goes into slot 0 of the composite overlay; the dimensions layer fills
			// slot 1 only when the preview is first shown.
			_behaviorDrawingLayer.SetPreviewLayer(_previewDrawingLayer);

			// Cad Ability Snapping Add wallpoint auto-/magnet-snapping and grid auto-snap.
			RegisterSnapping(new WallSnappingFactory(() => Context.Framework.Room.Walls));
			RegisterSnapping(new GridSnappingFactory());
			RegisterSnapping(new MuralSnappingFactory(() => Context.Framework.Room.Murals));
			RegisterSnapping(new WallKnotSnappingFactory(() => Context.Framework.Room.EnumerateKnots()));

			// Use Snapping by default on devices that are not hand-held.
			if (!Settings.IsHandHeldDevice)
				Snap = true;
		}

		protected override void OnActivate()
		{
			base.OnActivate();

			this.SubscribeTo<Action<Wall>>(Context.UpdatesManager.Wall.Removed, OnWallRemoved);

			Context.SelectionManager.QueueForDeselect();

			//Move mural to centroid
			Distance3 roomCenter = DataModel.Helpers.RoomExtensions.GetTopViewRoomCentroid(Context.Room);
			// The centre height is half the default height, so a block of height 2 gets Z = 1.
			_block.Position.Location = new Distance3(roomCenter.X, roomCenter.Y, _defaultBlockSize.Z / 2f);

			_previewBlock = CreatePreviewShape();

			_previewBlock.Shape.Path = Distance2.ToMmArray(GetPreviewPolygon(_block.Position));
			// The layer is emptied here, and the preview shape is only added on the first mouse
			// move or drag start.
			_previewDrawingLayer.Clear();

			// For each position the helper asks GetDimensionParameters for top-view dimensions and
			// passes them through LengthParameterModifier.
			_blockDimensionsLayerHelper = new DimensionsLayerHelper<BoxObjectPositionInfo>(Context.View,block => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(block)));
			_blockDimensionsLayerHelper.Add(_block.Position);
			Context.IsSelectionLocked = true;

			// Cad Ability Constraint Wall extended mural constraint segment definition, used to setup RectangularObjectConstraintHelper.
			List<WallKnot> keys;

			// If the knots cannot be ordered into a polygon, there is no constraint helper and
			// movement is free. A later free-movement event can clear the flag, but the null
			// checks on _constraintHelper still fall back to free movement.
			if (Context.Room.TryEnumerateKnotsInOrder(out keys)==false) {
				_freeMovementEnabled = true;
				_constraintHelper = null;
			} else {
				Distance2[] polygon = keys.Select(t => t.Location).ToArray();
				_constraintHelper = new RectangularObjectConstraintHelper(polygon, Context.View.GetCoordinateSpace());
			}
		}

		/// <summary>
		/// Deactivates the tool only once the last wall is gone; the event carries no mural.
		/// </summary>
		private void OnWallRemoved(Wall wall)
		{
			if (Context.Room.Walls.Any() == false)
				PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(null));
		}

		public override void OnDeactivate()
		{
			Context.IsSelectionLocked = false;
			base.OnDeactivate();
		}

		public override void OnEvent(IEvent busEvent)
		{
			base.OnEvent(busEvent);

			bool enabled;
			// Other bus events leave the free-movement flag unchanged.
			if (_freeMovementModeEventCarrierMatcher.TryMatch(busEvent, out enabled))
			{
				_freeMovementEnabled = enabled;
			}
		}

		public override void OnDrag(TouchEvent e)
		{
			// A drag start turns snapping on, locks the one-finger offset and shows the preview if
			// it is not shown yet.
			if (e.Phase == TouchPhase2.Start)
			{
				Snap = true;
				Context.IsOneFingerOffsetLocked = true;
				_blockDragStarted = true;

				if (_blockPreviewVisible == false)
					AddPreview();
			}
			else if (e.Phase == TouchPhase2.Move && _blockDragStarted)
			{
				// Once CreateBlock has run, _block is null and further moves are ignored.
				if (_block == null)
					return;

				// Cad Ability Move Mural Moves the block to another position if dragged.
				_block.Position.Assign(MoveBlock(e.World2DPosition, e.UnsnappedPosition.World2DPosition));
				_blockDimensionsLayerHelper.Update();
				_previewBlock.Shape.Path = Distance2.ToMmArray(GetPreviewPolygon(_block.Position));
			}
			else if (e.Phase == TouchPhase2.End)
			{
				// Ending a drag always commits the block at its last position, wherever the finger
				// is lifted.
				Snap = false;
				Context.IsOneFingerOffsetLocked = false;
				_blockDragStarted = false;

				CreateBlock();
			}
		}

		public override void OnMouseMove(ToolMouseEvent e)
		{
			base.OnMouseMove(e);

			if (_block == null)
				return;

			if (_blockPreviewVisible == false)
				AddPreview();

			// Cad Ability Move Mural Moves the block to another position.
			_block.Position.Assign(MoveBlock(e.World2DPosition, e.UnsnappedPosition.World2DPosition));
			_blockDimensionsLayerHelper.Update();
			_previewBlock.Shape.Path = Distance2.ToMmArray(GetPreviewPolygon(_block.Position));
		}

		// Cad Ability Move Mural Moves the mural with additional constraint abilities.
		private BoxObjectPositionInfo MoveBlock(Distance2 world2DPosition, Distance2 unsnappedPosition)
		{
			// Works on a clone, so the live position only changes when the caller assigns the
			// result.
			BoxObjectPositionInfo position = _block.Position.Clone();
			Wall nearestWall;

			// The rotation follows the wall nearest to the unsnapped pointer.
			if (Context.Room.TryGetNearestWall(unsnappedPosition, out nearestWall))
				position.Rotation = nearestWall.Angle();

			if (_freeMovementEnabled || _constraintHelper == null)
			{
				// Free movement builds a fresh position, which takes its rotation from the wall
				// nearest to the snapped point.
				position = CalculateNewPosition(world2DPosition);
			}
			else
			{
				position = _constraintHelper.CalculateFinalPosition(position, world2DPosition, unsnappedPosition, true);
			}

			return position;
		}

		public override void OnMouseUp(ToolMouseEvent e)
		{
			base.OnMouseUp(e);

			// Only a left-button release commits; other buttons are ignored.
			if (e.ChangedButton.Has(MouseButton.Left) == false)
				return;

			CreateBlock();
		}

		public override void OnTap(TouchEvent e)
		{
			base.OnTap(e);

			// The preview shape is tagged with _block, so the tap commits only when the hit test
			// found the preview.
			if (IsOverPreviewBlock()) {
				CreateBlock();
			}
		}

		public override IConstraint GetConstraint(PointEventPosition mousePosition)
		{
			if (_block == null)
				return new EmptyConstraint();

			// Cad Ability Constraint Move Mural Move delta constraint handling.
			BoxObjectPositionInfo newPosition = _block.Position.Clone();
			Wall nearestWall;
			if (Context.Room.TryGetNearestWall(mousePosition.World2DPosition, out nearestWall))
				newPosition.Rotation = nearestWall.Angle();
			// With free movement, or when the room has no ordered knots, there is no helper to
			// check the delta against.
			if (_freeMovementEnabled || _constraintHelper == null)
				return new EmptyConstraint();
			// The lambda captures the rotated clone and the pointer position, and the helper
			// checks each proposed delta against them.
			return new LambdaConstraint(delta => _constraintHelper.IsConstrained(newPosition, mousePosition.World2DPosition, delta), null);
		}

		/// <summary>
		/// Returns the outline of where the block would land, so snapping can work with its
		/// corners.
		/// </summary>
		protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
		{
			if (_block == null)
				return Enumerable.Empty<Distance2>();

			// Cad Ability Constraint Move Mural Move constraint handling.
			BoxObjectPositionInfo position = _block.Position.Clone();
			Wall nearestWall;
			if (Context.Room.TryGetNearestWall(mousePosition.World2DPosition, out nearestWall))
				position.Rotation = nearestWall.Angle();
			if (!_freeMovementEnabled && _constraintHelper != null)
			{
				// Uses CalculatePosition here, while MoveBlock uses CalculateFinalPosition with
				// both the snapped and unsnapped points.
				position = _constraintHelper.CalculatePosition(position, mousePosition.World2DPosition, true);
			}
			else
				position = CalculateNewPosition(mousePosition.World2DPosition);

			return GetPreviewPolygon(position);
		}

		private static Distance2[] GetPreviewPolygon(BoxObjectPositionInfo position)
		{
			return BoxObjectPositionedItemDrawer.GetTopViewPolygon(position);
		}

		/// <summary>
		/// Example: a pointer at (3, 4) nearest a wall at 90° gives location (3, 4, Z/2), rotation
		/// 90° and the default scale; with no wall nearby the current rotation is kept.
		/// </summary>
		private BoxObjectPositionInfo CalculateNewPosition(Distance2 world2DPosition)
		{
			if (_block == null)
				return null;

			Wall nearestWall;
			// Cad Ability Constraint Move Mural Initial rotation for nearest wall's rotation and position.
			Angle angle = _block.Position.Rotation;
			if (Context.Room.TryGetNearestWall(world2DPosition, out nearestWall))
				angle = nearestWall.Angle();
			Distance3 location = new Distance3(world2DPosition.X, world2DPosition.Y, _defaultBlockSize.Z / 2f);
			return new BoxObjectPositionInfo
			{
				Location = location,
				Rotation = angle,
				Scale = _defaultBlockSize
			};
		}

		public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
		{
			return _behaviorDrawingLayer;
		}

		/// <summary>
		/// Slot 1 of the overlay gets the dimensions layer at the same moment the preview appears.
		/// </summary>
		private void AddPreview()
		{
			_previewDrawingLayer.AddItem(_previewBlock);
			_behaviorDrawingLayer.SetDimensionsLayer(_blockDimensionsLayerHelper.GetDrawingLayer());
			_blockPreviewVisible = true;
		}

		private void CreateBlock()
		{
			if (_block == null)
				return;

			// The command gets a clone of the position, so it does not share the template's
			// object.
			var command = new CreateBlockCommand(Context.Framework.Room, _block.Position.Clone(), _factory);
			Context.CommandsAcceptor.DoAndCommit(command);
			Mural mural = command.NewBlock;
			Context.SelectionManager.QueueForSelection(mural);

			PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(mural));
			// Clearing _block makes every later pointer handler, constraint query and snapping
			// query return early.
			_block = null;
		}

		/// <summary>
		/// PickableShapeTag links the shape to _block, which is what lets IsOverPreviewBlock find
		/// it in hit-test results.
		/// </summary>
		private UiAdapterShape<PolygonShape> CreatePreviewShape()
		{
			return new UiAdapterShape<PolygonShape>(
				new PolygonShape
				{
					Brush = new Brush(Settings.ConstructionFillColor),
					Pen = new Pen(Settings.ConstructionStrokeColor)
				},
				ZIndexHint.HighlightedGizmo,
				new PickableShapeTag(_block, Settings.BlockPickTolerance, 0f));
		}

		private IEnumerable<DimensionParameters> GetDimensionParameters(BoxObjectPositionInfo position)
		{
			return BlockDimensionsHelper.GetTopViewDimensionParameters(Context.Room, position, null);
		}

		private bool IsOverPreviewBlock()
		{
			return Context.View.HitTestResults2D.ContainsObject(_block);
		}

		/// <summary>
		/// Slot 0 holds the preview layer and slot 1 the dimensions layer.
		/// </summary>
		private class ToolDrawingLayer
			: CompositeDrawingLayer2D
		{
			public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				this[1] = layer;
			}

			public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
			{
				this[0] = layer;
			}
		}
	}
}
