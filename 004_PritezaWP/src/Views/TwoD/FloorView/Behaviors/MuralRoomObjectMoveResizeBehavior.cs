/*
 * Lets the user move, resize and rotate one selected box-positioned object of type T in the floor
 * view, by mouse or by touch drag. On activation it listens for selection changes and builds a
 * rotate/resize helper for the selected object. The helper's gizmo layer, a dimensions layer and
 * an optional subclass tool layer are combined into one overlay. A press asks the helper to start
 * a transform. Each move passes unsnapped and snapped positions to the helper, redraws an outline
 * preview and issues the subclass's move/resize command. Release issues an optional bind command,
 * commits and ends editing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
    /// <summary>
    /// Subclasses supply the move/resize command, the optional bind command, the dimension
    /// parameters and the event subscriptions. They may also change the helper, the gizmo set and
    /// the tool layer.
    /// </summary>
    public abstract class MuralRoomObjectMoveResizeBehavior<T> : ToolBehaviorBase2D<FloorView>
        where T : class, IBoxPositionedItem
    {
        /// <summary>
        /// Composite overlay with fixed slots: gizmo layer at 0, dimensions at 1, tool layer at 2.
        /// </summary>
        private readonly ToolDrawingLayer _drawingLayer;
        /// <summary>
        /// Last free-movement flag matched on the event bus, kept here so that a helper created on
        /// a later selection change starts in the same mode.
        /// </summary>
        private bool _freeMovementState;

        /// <summary>
        /// Outline of the object's footprint during a transform; it is hidden by giving it an empty
        /// pen rather than by removing the shape.
        /// </summary>
        private IUiAdapterShape<AreaShape> _editPreviewObjectShape;

        public MuralRoomObjectMoveResizeBehavior()
        {
            // Snapping stays off until a transform starts, so ordinary pointer movement is not
            // snapped.
            Snap = false;

            _drawingLayer = new ToolDrawingLayer();

            RegisterSnapping(new WallSnappingFactory(() => Context.Framework.Room.Walls));
            RegisterSnapping(new WallKnotSnappingFactory(() => Context.Framework.Room.EnumerateKnots()));
            RegisterSnapping(new GridSnappingFactory());
            // The first lambda limits rotation snapping to a rotating helper; the other two
            // dereference ActiveHelper and CurrentManipulatedObject and supply the unrotated
            // polygon and the pivot in native units.
            RegisterSnapping(new RotationSnappingFactory(
                                 () => CurrentManipulatedObject != null && ActiveHelper.Rotating,
                                 () =>
                                 {
                                     var blockObject = ActiveHelper.Tag;
                                     return blockObject.Position.GetUnrotatedPolygon();
                                 },
                                 () => CurrentManipulatedObject.Position.Location.XY().ToNativeUnits()));
        }

        /// <summary>
        /// Helper for the selected object, or null when no T is selected; it is replaced on each
        /// selection change and disposed on deselection.
        /// </summary>
        protected MuralRoomObjectRectangleRotateResizeHelper<T> ActiveHelper { get; set; }

        protected T CurrentManipulatedObject
        {
            get { return ActiveHelper == null ? null : ActiveHelper.Tag; }
        }

        protected abstract void SubscribeToEvents(ToolContext<FloorView> Context);

        /// <summary>
        /// Delegates to the helper with the unsnapped pointer position; with no helper nothing is
        /// constrained.
        /// </summary>
        public override IConstraint GetConstraint(PointEventPosition mousePosition)
        {
            return new LambdaConstraint(delta => IsConstrained(mousePosition, delta), null);
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            this.SubscribeTo(Context.SelectionManager.SelectionChanged, OnSelectionChanged);

            SubscribeToEvents(Context);

            // Must exist before OnSelectionChanged below, which adds the selected object to it.
            ObjectDimensionsLayerHelper =
                new DimensionsLayerHelper<T>(Context.View, obj => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(obj)));

            _drawingLayer.SetDimensionsLayer(ObjectDimensionsLayerHelper.GetDrawingLayer());
            _drawingLayer.SetToolLayer(GetToolLayer());

            // Picks up a selection made before activation, so its gizmo appears at once.
            OnSelectionChanged();

            // The preview starts with an empty area; only the helper existing at this moment gets
            // it added to its layer, and only if that layer is a SimpleDrawingLayer2D.
            CreateAreaShape(new Area());
        }

        /// <summary>
        /// Treats the edit info as a flat box with zero height and zero Z, takes its top-view
        /// polygon and turns it into an Area in native units.
        /// </summary>
        protected virtual Area GetMuralRoomObjectShape(RectangularObjectEditInfo info)
        {
            var polygonPoints = new BoxObjectPositionInfo
                               {
                                   Location = new Distance3(info.Location, Distance.Zero),
                                   Scale = new Distance3(info.Size, Distance.Zero),
                                   Rotation = info.Rotation
                               }.GetTopViewPolygon();

            return AreaTools.FromPolygonPoints(polygonPoints.ToNativeArray());
        }

        public override void OnEvent(IEvent busEvent)
        {
            base.OnEvent(busEvent);

            bool freeMovementState;
            // Matched events carry a bool that is stored and passed on to the current helper at
            // once.
            if (_freeMovementModeEventCarrierMatcher.TryMatch(busEvent, out freeMovementState))
            {
                _freeMovementState = freeMovementState;
                if (ActiveHelper != null)
                {
                    ActiveHelper.SetFreeMovementState(_freeMovementState);
                }
            }
        }

        /// <summary>
        /// Default leaves slot 2 empty; override to show extra tool shapes.
        /// </summary>
        protected virtual IDrawingLayer<IUiAdapterShape> GetToolLayer()
        {
            return EmptyDrawingLayer<IUiAdapterShape>.Instance;
        }

        /// <summary>
        /// Maps each object to processed dimension parameters; created on every activation and
        /// disposed on deactivation.
        /// </summary>
        protected DimensionsLayerHelper<T> ObjectDimensionsLayerHelper;

        public override void OnDeactivate()
        {
            base.OnDeactivate();

            // Deselecting first disposes the helper and clears the dimensions before the
            // dimensions helper itself is disposed.
            OnDeselected();
            ObjectDimensionsLayerHelper.Dispose();
        }

        protected abstract IEnumerable<DimensionParameters> GetDimensionParameters(T blockObject);

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);

            if (ActiveHelper != null)
            {
                // If the press misses the helper, the method returns with Snap off and nothing
                // locked, and IsTransforming stays false, so the Move and End phases below do
                // nothing.
                if (e.Phase == TouchPhase2.Start)
                {
                    if (!TryStartTransform(e.UnsnappedPosition.World2DPosition))
                    {
                        return;
                    }

                    Snap = true;
                    // Locks stop the drag from being treated as a one-finger pan or a new
                    // selection while transforming.
                    Context.IsOneFingerOffsetLocked = true;
                    Context.IsSelectionLocked = true;
                }

                if (e.Phase == TouchPhase2.Move && ActiveHelper.IsTransforming)
                {
                    var command = MoveResizeObject(e.UnsnappedPosition.World2DPosition, e.World2DPosition);
                    if (command != null)
                    {
                        Context.CommandsAcceptor.Do(command);
                    }
                }

                if (e.Phase == TouchPhase2.End && ActiveHelper.IsTransforming)
                {
                    // Hides the outline; the shape stays in its layer for the next transform.
                    _editPreviewObjectShape.Shape.Pen = new Pen(Colors.Empty);

                    var command = BindObject(e.World2DPosition);
                    if (command != null)
                    {
                        Context.CommandsAcceptor.Do(command);
                    }

                    // Commits after the bind command, so the bind is committed along with the
                    // move/resize commands done during the drag.
                    Context.CommandsAcceptor.Commit();
                    ActiveHelper.EndEditing();
                    // Redraws the object in its final state.
                    Context.UpdatesManager.InvalidateObject(ActiveHelper.Tag);

                    Snap = false;
                    Context.IsOneFingerOffsetLocked = false;
                    Context.IsSelectionLocked = false;
                }
            }
        }

        protected abstract CompositeCommand MakeObjectMoveResizeCommand(
            RectangularObjectEditInfo editInfo, T blockObject);

        private void CreateAreaShape(Area shape)
        {
            // Transparent fill with a construction-coloured outline, drawn at gizmo z-order.
            var polylineShape = new AreaShape();
            polylineShape.Area = shape;
            polylineShape.Brush = new Brush(Colors.Empty);
            polylineShape.Pen = new Pen(Settings.ConstructionStrokeColor);
            _editPreviewObjectShape = new UiAdapterShape<AreaShape>(polylineShape, ZIndexHint.Gizmo,
                                                         new BlockRoomObjectResizePreviewTag());

            if (ActiveHelper != null)
            {
                var drawingLayer = ActiveHelper.GetDrawingLayer() as SimpleDrawingLayer2D;
                if (drawingLayer != null)
                {
                    drawingLayer.AddItem(_editPreviewObjectShape);
                }
            }
        }

        private bool TryStartTransform(Distance2 world2DPosition)
        {
            // The outline is shown before the hit test, so a miss leaves it visible until the next
            // release clears the pen.
            _editPreviewObjectShape.Shape.Pen = new Pen(Settings.ConstructionStrokeColor);
            if (!ActiveHelper.TryStartDragTransforming(Context.View.HitTestResults2D, world2DPosition))
            {
                return false;
            }

            // The preview starts from the object's current position, projected into the view's
            // coordinate space, with its 2D scale and rotation.
            var CoordinateSpace = Context.View.GetCoordinateSpace();
            var editInfo = new RectangularObjectEditInfo(
                CoordinateSpace.Project(ActiveHelper.Tag.Position.Location),
                ActiveHelper.Tag.Position.Scale.XY(),
                ActiveHelper.Tag.Position.Rotation);
            _editPreviewObjectShape.Shape.Area = GetMuralRoomObjectShape(editInfo);

            // An object already at a constrained position switches free movement on through a
            // pushed event.
            if (RectangleConstraint.IsConstrainedRectangularObjectPosition(Context.Room, editInfo))
            {
                PushEvent(new FreeMovementModeChangeEvent(true));
            }
            
            return true;
        }

        public override void OnKeyUp(KeyboardEvent e)
        {
            base.OnKeyUp(e);
            // Either Shift key locks the aspect ratio while held; releasing it unlocks.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                if (ActiveHelper != null)
                {
                    ActiveHelper.AspectLocked = false;
                }
            }
        }

        public override void OnKeyDown(KeyboardEvent e)
        {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift)
            {
                if (ActiveHelper != null)
                {
                    ActiveHelper.AspectLocked = true;
                }
            }
        }

        public override void OnMouseDown(ToolMouseEvent e)
        {
            base.OnMouseDown(e);

            // Left button only; unlike the touch path, the one-finger offset is not locked here.
            if (e.ChangedButton.Has(MouseButton.Left))
            {
                if (ActiveHelper != null)
                {
                    if (!TryStartTransform(e.World2DPosition))
                    {
                        return;
                    }

                    Snap = true;
                    Context.IsSelectionLocked = true;
                }
            }
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);

            // Only while transforming; a move that changes nothing yields no command.
            if (ActiveHelper != null && ActiveHelper.IsTransforming)
            {
                var state = MoveResizeObject(e.UnsnappedPosition.World2DPosition, e.World2DPosition);

                if (state != null)
                {
                    Context.CommandsAcceptor.Do(state);
                }
            }
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            // The outline is hidden on the release of any button; the rest runs only for the left
            // button, tested with == here rather than Has.
            _editPreviewObjectShape.Shape.Pen = new Pen(Colors.Empty);

            if (e.ChangedButton == MouseButton.Left)
            {
                var helper = ActiveHelper;
                if (helper != null)
                {
                   // The bind command runs only for an active transform, but the invalidate,
                   // commit and end-editing below also run after a click that started none.
                   if (ActiveHelper.IsTransforming)
                   {
                     var command = BindObject(e.World2DPosition);

                     if (command != null)
                     {
                       Context.CommandsAcceptor.Do(command);
                     }
                   }
                   Context.UpdatesManager.InvalidateObject(helper.Tag);
                   Context.CommandsAcceptor.Commit();
                   helper.EndEditing();
                   helper.OnMouseUp();
                   Snap = false;
                   Context.IsSelectionLocked = false;
                }
            }
        }

        /// <summary>
        /// An edge drag snaps along that edge's line, from its start in its direction; a rotation
        /// snaps around the object's location from the current pointer; anything else moves freely.
        /// </summary>
        protected override ISnapMovementProvider GetSnapMovementProvider(PointEventPosition mousePosition)
        {
            if (ActiveHelper != null)
            {
                if (ActiveHelper.MovingEdge)
                {
                    var line = ActiveHelper.GetMovingLine();

                    if (line != null)
                    {
                        return new AlongLineMovementProvider(line.Start, line.Direction);
                    }
                }

                if (ActiveHelper.Rotating)
                {
                    var blockObject = ActiveHelper.Tag;
                    return new RotatingMovementProvider(
                        blockObject.Position.Location.XY().ToNativeUnits(),
                        mousePosition.World2DPosition.ToNativeUnits());
                }
            }

            return new FreeMovementProvider();
        }

        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            // Snapping points come from the helper only during a transform; otherwise there are
            // none.
            return ActiveHelper != null && ActiveHelper.IsTransforming
                       ? ActiveHelper.GetSnappingPoints(mousePosition.World2DPosition)
                       : Enumerable.Empty<Distance2>();
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _drawingLayer;
        }

        private bool IsConstrained(PointEventPosition unsnappedPosition, Float2 delta)
        {
            return ActiveHelper != null
                       ? ActiveHelper.IsConstrained(unsnappedPosition.World2DPosition, delta)
                       : false;
        }

        /// <summary>
        /// Default binds nothing; BindObject then yields null and no bind command is done.
        /// </summary>
        protected virtual CompositeCommand MakeObjectBindCommand(T blockObject, Distance2 mousePosition)
        {
            return null;
        }

        private CommandBase MoveResizeObject(Distance2 unsnappedPosition, Distance2 mousePosition)
        {
            // False from the helper means no preview update and no command.
            if (!ActiveHelper.OnMouseMove(unsnappedPosition, mousePosition))
            {
                return null;
            }

            // The same edit info drives both the preview and the subclass command, so the outline
            // matches what the command applies.
            var RectangularObjectEditInfo = ActiveHelper.GetInfo();
            _editPreviewObjectShape.Shape.Area = GetMuralRoomObjectShape(RectangularObjectEditInfo);
            return MakeObjectMoveResizeCommand(RectangularObjectEditInfo, ActiveHelper.Tag);
        }

        private CommandBase BindObject(Distance2 mousePosition)
        {
            // One last helper update, using the snapped release position as both positions; the
            // preview is not redrawn here.
            if (!ActiveHelper.OnMouseMove(mousePosition, mousePosition))
            {
                return null;
            }

            return MakeObjectBindCommand(ActiveHelper.Tag, mousePosition);
        }

        private void OnDeselected()
        {
            // Does nothing without a helper; otherwise disposes it, clears all dimensions and
            // empties gizmo slot 0.
            if (ActiveHelper != null)
            {
                ActiveHelper.Dispose();
                ActiveHelper = null;

                ObjectDimensionsLayerHelper.Clear();

                _drawingLayer.SetGizmoLayer(null);
            }
        }

        private void OnSelectionChanged()
        {
            // Selecting anything that is not a T counts as a deselection.
            var selectedObject = Context.SelectionManager.GetSelection<T>();
            if (selectedObject != null)
            {
                if (ActiveHelper != null)
                {
                    // The old object's dimensions are removed before its helper goes; reselecting
                    // the same object removes and then re-adds it.
                    ObjectDimensionsLayerHelper.Remove(ActiveHelper.Tag);
                    ActiveHelper.Dispose();
                }

                ActiveHelper = GetHelper(selectedObject);
                // Applies the stored mode, since the new helper would otherwise not know it.
                ActiveHelper.SetFreeMovementState(_freeMovementState);

                var drawingLayer = ActiveHelper.GetDrawingLayer();
                _drawingLayer.SetGizmoLayer(drawingLayer);

                ObjectDimensionsLayerHelper.Add(selectedObject);
            }
            else
            {
                OnDeselected();
            }
        }

        /// <summary>
        /// Overridable factory; the helper gets the room and the updates manager for its own
        /// checks.
        /// </summary>
        protected virtual MuralRoomObjectRectangleRotateResizeHelper<T> GetHelper(T tag)
        {
            return new MuralRoomObjectRectangleRotateResizeHelper<T>(tag, Context.View, GetGizmoSet(), Context.Framework.Room, Context.Framework.UpdatesManager);
        }

        /// <summary>
        /// Default allows every gizmo; override to restrict the handles offered.
        /// </summary>
        protected virtual GizmoSet GetGizmoSet()
        {
            return GizmoSet.Full;
        }

        /// <summary>
        /// Pulls the bool carried by a FreeMovementModeChangeEvent out of a bus event.
        /// </summary>
        private readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> _freeMovementModeEventCarrierMatcher =
        new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool>(null);

        /// <summary>
        /// Gives the composite's slots fixed meanings; passing null empties a slot.
        /// </summary>
        public class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            public ToolDrawingLayer()
            {
            }

            public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[1] = layer;
            }

            public void SetGizmoLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[0] = layer;
            }

            public void SetToolLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[2] = layer;
            }
        }
    }
}
