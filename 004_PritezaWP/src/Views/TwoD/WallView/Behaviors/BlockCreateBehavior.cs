/*
 * A wall-view tool for placing a rectangular block. OnActivate seeds a preview box at the view
 * centre and pushes it off the wall plane along the normal. It then runs that box through a
 * RectangularObjectConstraintHelper built from the wall polygon. Mouse moves and touch drags send
 * each pointer position through the same helper into UpdateBlockPosition, which updates the shared
 * position, the dimension overlay and the preview path together. A left mouse release, a tap on
 * the preview, the end of a drag, or deactivation on a handheld device calls CreateBlock.
 * CreateBlock commits the block, nulls the position, hands control to MuralMoveResizeBehavior and
 * announces the new block. OnActivate must run before any input handler, because it creates the
 * preview, the dimension helper and the constraint helper that those handlers use.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class BlockCreateBehavior : ToolBehaviorBase2D<global::Priteza.WP.Views.TwoD.WallView.WallView>
    {
        /// <summary>
        /// Composite overlay returned by GetToolOverlay: slot 0 holds the preview layer from the
        /// constructor, and slot 1 receives the dimension layer when AddPreview runs.
        /// </summary>
        private readonly ToolDrawingLayer _behaviorDrawingLayer;
        private readonly SimpleDrawingLayer2D _previewDrawingLayer;
        /// <summary>
        /// Room and Wall are set on each activation, so wall snapping targets whichever wall the
        /// view shows at that time.
        /// </summary>
        private readonly WallViewWallSnappingFactory _wallSnappingFactory;

        private DimensionsLayerHelper<BoxObjectPositionInfo> _blockDimensionsLayerHelper;
        private RectangularObjectConstraintHelper _constraintHelper;
        /// <summary>
        /// One mutable position object shared by the preview, the dimension helper (registered with
        /// it in OnActivate) and the constraint calls. CreateBlock sets it to null, which makes the
        /// move, drag-move and snapping-point handlers return early.
        /// </summary>
        private BoxObjectPositionInfo _currentBlockPosition;
        /// <summary>
        /// Updated from free-movement mode events in OnEvent.
        /// </summary>
        private bool _freeMovementEnabled;
        private IUiAdapterShape<PolygonShape> _previewBlock;
        /// <summary>
        /// Keeps AddPreview from adding the preview shape twice when both a mouse move and a drag
        /// start occur.
        /// </summary>
        private bool _previewBlockVisible;

        public BlockCreateBehavior(MuralFactory factory)
        {
            _wallSnappingFactory = new WallViewWallSnappingFactory();

            _factory = factory;
            // Template mural whose Position.Scale supplies the block's initial size and the depth
            // used to offset it from the wall.
            _mural = factory.CreateMural(false);
            _previewDrawingLayer = new SimpleDrawingLayer2D("Block creation preview");

            _behaviorDrawingLayer = new ToolDrawingLayer();
            _behaviorDrawingLayer.SetPreviewLayer(_previewDrawingLayer);

            _currentBlockPosition = new BoxObjectPositionInfo();

            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(_wallSnappingFactory);

            // On desktop snapping is on from the start; on a handheld device it only turns on when
            // a drag starts.
            if (!Settings.IsHandHeldDevice)
            {
                Snap = true;
            }
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            // Clears any current selection so the block being placed is the only thing edited
            // while the tool is active.
            Context.SelectionManager.QueueForDeselect();

            // If the shown wall is removed and the view is left with no wall, the tool announces
            // deactivation with no created block.
            this.SubscribeTo<Action<Wall>>(Context.UpdatesManager.Wall.Removed, wall =>
                                                                {
                                                                    if (Context.View.Wall == null)
                                                                    {
                                                                        PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(null));
                                                                    }
                                                                });

            _wallSnappingFactory.Room = Context.Room;
            _wallSnappingFactory.Wall = Context.View.Wall;

            // Offset of half the block's Y scale along the view normal; for example, a Scale.Y of
            // 200 gives 100 times the normal, so the block's centre sits half its depth in front
            // of the wall plane.
            Float3 blockPositionVector = _mural.Position.Scale.Y.ToNativeUnits()*Context.View.GetCoordinateSpace().Normal*0.5f;
            _currentBlockPosition.Location = Context.View.GetCenter() + Distance3.FromNativeUnits(blockPositionVector);
            _currentBlockPosition.Rotation = Context.View.Wall.Angle();
            _currentBlockPosition.Scale = _mural.Position.Scale;

            // The preview shape is built now but enters the layer only in AddPreview; clearing
            // drops shapes left from an earlier activation.
            _previewBlock = CreatePreview();
            _previewDrawingLayer.Clear();

            // Dimension lines for the block are computed against the room and wall, then passed
            // through LengthParameterModifier before drawing.
            _blockDimensionsLayerHelper = new DimensionsLayerHelper<BoxObjectPositionInfo>(Context.View,
                                                                                           block => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(block)));
            _blockDimensionsLayerHelper.Add(_currentBlockPosition);

            Context.IsSelectionLocked = true;

            _constraintHelper = new RectangularObjectConstraintHelper(WallDrawer.GetWallViewWallPolygon(Context.View.Wall), Context.View.GetCoordinateSpace());
            // The starting position is the centre projected into view space and run through
            // CalculatePosition, so the first preview already obeys the same constraint as later
            // moves.
            UpdateBlockPosition(_constraintHelper.CalculatePosition(_currentBlockPosition, Context.View.GetCoordinateSpace().Project(_currentBlockPosition.Location), false));
        }

        public override void OnDrag(global::Priteza.WP.Views.Input.TouchEvent e)
        {
            // A drag start turns on snapping and locks the one-finger offset and the selection for
            // the length of the gesture.
            if (e.Phase == TouchPhase2.Start)
            {
                Snap = true;
                Context.IsOneFingerOffsetLocked = true;
                Context.IsSelectionLocked = true;

                if (!_previewBlockVisible)
                {
                    AddPreview();
                }
            }
            if (e.Phase == TouchPhase2.Move)
            {
                if (_currentBlockPosition == null)
                {
                    return;
                }

                // Both the snapped and the unsnapped world positions are passed in, so the helper
                // can use either one.
                UpdateBlockPosition(_constraintHelper.CalculateFinalPosition(_currentBlockPosition, e.World2DPosition, e.UnsnappedPosition.World2DPosition, false));
            }
            // Releasing a drag restores the locks and always commits the block where the finger
            // lifted.
            if (e.Phase == TouchPhase2.End)
            {
                Snap = false;
                Context.IsOneFingerOffsetLocked = false;
                Context.IsSelectionLocked = false;

                CreateBlock();
            }
        }

        public override void OnEvent(IEvent busEvent)
        {
            base.OnEvent(busEvent);

            bool value;
            // The matcher pulls the boolean carried by a FreeMovementModeChangeEvent, and returns
            // false for any other event.
            if (_freeMovementModeEventCarrierMatcher.TryMatch(busEvent, out value))
            {
                _freeMovementEnabled = value;
            }
        }

        public override void OnDeactivate()
        {
            // On a handheld device, leaving the tool while a block is still uncommitted places it
            // instead of discarding it.
            if (_currentBlockPosition != null && Settings.IsHandHeldDevice)
            {
                CreateBlock();
                Context.SelectionManager.QueueForDeselect();
            }

            Context.IsSelectionLocked = false;
            base.OnDeactivate();
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);

            if (_currentBlockPosition == null)
            {
                return;
            }

            if (!_previewBlockVisible)
            {
                AddPreview();
            }

            UpdateBlockPosition(_constraintHelper.CalculateFinalPosition(_currentBlockPosition, e.World2DPosition, e.UnsnappedPosition.World2DPosition, false));
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);
            // Only a left-button release commits; other buttons change nothing.
            if (!e.ChangedButton.Has(MouseButton.Left))
            {
                return;
            }

            CreateBlock();
        }

        public override void OnTap(global::Priteza.WP.Views.Input.TouchEvent e)
        {
            base.OnTap(e);
            // The hit test uses the unsnapped position, so the tap must land on the drawn preview
            // itself.
            if (IsOverPreviewBlock(e.UnsnappedPosition.World2DPosition))
            {
                CreateBlock();
            }
        }

        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            if (_currentBlockPosition == null)
            {
                return Enumerable.Empty<Distance2>();
            }

            // Snapping works on the corners the block would have at the pointer position, so block
            // edges snap rather than the pointer.
            BoxObjectPositionInfo position = _constraintHelper.CalculatePosition(_currentBlockPosition, mousePosition.World2DPosition, false);
            return GetPreviewPolygon(position);
        }

        public override IConstraint GetConstraint(PointEventPosition mousePosition)
        {
            // Each proposed drag delta is checked against the current block and pointer position
            // by the constraint helper.
            return new LambdaConstraint(delta => _constraintHelper.IsConstrained(_currentBlockPosition, mousePosition.World2DPosition, delta), null);
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _behaviorDrawingLayer;
        }

        private void AddPreview()
        {
            _previewDrawingLayer.AddItem(_previewBlock);
            // Dimensions appear in slot 1 at the same moment the preview becomes visible.
            _behaviorDrawingLayer.SetDimensionsLayer(_blockDimensionsLayerHelper.GetDrawingLayer());

            _previewBlockVisible = true;
        }

        private void CreateBlock()
        {
            // NewBlock is read only after DoAndCommit has executed the command.
            var createCommand = new CreateBlockCommand(Context.Framework.Room, _currentBlockPosition, _factory);
            Context.CommandsAcceptor.DoAndCommit(createCommand);

            Mural createdBlock = createCommand.NewBlock;
            // Nulling the position before replacing behaviours stops this tool's handlers from
            // acting on the committed block.
            _currentBlockPosition = null;
            Context.View.ReplaceBehaviors(new MuralMoveResizeBehavior());
            Context.SelectionManager.QueueForSelection(createdBlock);

            PushEvent(new CrossBehaviorInteractionEvents.MuralPlaceBehaviorDeactivateEvent(createdBlock));
        }

        private UiAdapterShape<PolygonShape> CreatePreview()
        {
            Distance2[] previewPolygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(_currentBlockPosition, Context.View.GetCoordinateSpace());
            var polygonShape = new PolygonShape { Brush = new Brush(Settings.ConstructionFillColor), Pen = new Pen(Settings.ConstructionStrokeColor), Path = Distance2.ToNativeArray(previewPolygon) };
            // Drawn with the construction colours at gizmo z-order and tagged as the
            // block-creation preview.
            return new UiAdapterShape<PolygonShape>(polygonShape, ZIndexHint.Gizmo, new BlockCreationPreviewTag());
        }

        private IEnumerable<DimensionParameters> GetDimensionParameters(BoxObjectPositionInfo position)
        {
            return BlockDimensionsHelper.GetWallViewDimensionParameters(Context.Room, Context.View.Wall, position);
        }

        private Distance2[] GetPreviewPolygon(BoxObjectPositionInfo position)
        {
            return BoxObjectPositionedItemDrawer.GetWallViewPolygon(position, Context.View.GetCoordinateSpace());
        }

        private bool IsOverPreviewBlock(Distance2 mousePosition)
        {
            Distance2[] polygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(_currentBlockPosition, Context.View.GetCoordinateSpace());
            return PolygonTools.ContainsPoint(polygon, mousePosition);
        }

        private void UpdateBlockPosition(BoxObjectPositionInfo position)
        {
            // The position is assigned first, because the dimension update and the preview path
            // both read _currentBlockPosition.
            _currentBlockPosition.Assign(position);

            _blockDimensionsLayerHelper.Update();

            _previewBlock.Shape.Path = Distance2.ToNativeArray(GetPreviewPolygon(_currentBlockPosition));
        }

        /// <summary>
        /// Fixed two-slot overlay: slot 0 for the preview, slot 1 for dimensions.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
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

        #region Fields

        private readonly Mural _mural;
        private readonly MuralFactory _factory;
        private readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> _freeMovementModeEventCarrierMatcher = new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>();

        #endregion
    }
}
