/*
 * Drives interactive move and resize of a selected box-positioned object in a wall view. On
 * activation it points wall snapping at the current room and wall, builds a dimensions layer and a
 * three-slot overlay, and follows selection changes. For a selected object that is near or bound
 * to the viewed wall, it creates a resize helper, disposing the previous one. Mouse and touch
 * input go through start, edit and end. Start asks the helper to begin a drag. Each move turns the
 * helper's position info into a subclass command and applies it. End commits and invalidates the
 * object. Shift locks the aspect ratio, and a bus event toggles free movement, which bypasses
 * constraint checks.
 */
#region Usings

using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using Priteza.Geom2D.Shapes;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.WP.Commands;
using Priteza.WP.DataModel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Utils.Logging;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.ThreeD;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers;
using GalmeRel.Measurements;

#endregion

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public abstract class RectangularObjectMoveResizeBehavior<T> : ToolBehaviorBase2D<WallView> where T : class, IBoxPositionedItem
    {
	    /// <summary>
	    /// Extracts the bool payload of FreeMovementModeChangeEvent bus events for OnEvent.
	    /// </summary>
	    private readonly ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> _freeMovementModeEventCarrierMatcher = new ItemCarrierMatcher<IEvent, FreeMovementModeChangeEvent, bool> ();

        private readonly ToolDrawingLayer _drawingLayer;
	    private readonly WallViewWallSnappingFactory _wallSnappingFactory;

        /// <summary>
        /// Outline preview of the proposed footprint. It is hidden after release by a fully
        /// transparent pen.
        /// </summary>
        private IUiAdapterShape<AreaShape> _editPreviewObjectShape;
        private DimensionsLayerHelper<T> _rectangularDimensionsLayerHelper;
        /// <summary>
        /// When true, GetConstraint never blocks a delta, and subclasses may skip their own checks.
        /// </summary>
        protected bool FreeMovementEnabled;

        /// <summary>
        /// Snapping starts off and is switched on only while a drag is in progress. The wall
        /// factory gets its room and wall in OnActivate.
        /// </summary>
        public RectangularObjectMoveResizeBehavior() {
            _wallSnappingFactory = new WallViewWallSnappingFactory();
            Snap = false;
            _drawingLayer = new ToolDrawingLayer();
            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(_wallSnappingFactory);
        }

        /// <summary>
        /// Non-null only while a qualifying object is selected. It is replaced on each selection
        /// change and disposed on removal or deactivation.
        /// </summary>
        protected RectangularObjectResizeHelper<T> ActiveHelper { get; private set; }
        protected virtual RectangularObjectResizeHelper<T> CreateHelper(T tag) {
            return new RectangularObjectResizeHelper<T>(tag, BlockSideResolver.ResolveCurrentFace(Context.View.Wall, tag.Position), Context.View.Wall, Context.Room, IsConstrained, Context.View, GetGizmoSet(), Context.View.GetCoordinateSpace());
        }

        /// <summary>
        /// Called on every edit step with updatesBindings set to false.
        /// </summary>
        protected abstract CommandBase CreateMoveResizeCommand(ToolContext<WallView> Context, T item, BoxObjectPositionInfo info, bool updatesBindings);

        public override IConstraint GetConstraint(PointEventPosition mousePosition) {
            // The lambda captures this query's mouse position and tests each candidate delta
            // against it.
            return new LambdaConstraint(delta => IsConstrained(mousePosition.World2DPosition, delta));
        }

        private bool IsConstrained(Distance2 position, Float2 delta) {
            if (FreeMovementEnabled) {
                return false;
            }
            return ActiveHelper.IsConstrained(position, delta);
        }

        /// <summary>
        /// Passed to each helper as its constraint callback. TryStartEditing also uses it to decide
        /// whether to switch on free movement.
        /// </summary>
        protected abstract bool IsConstrained(BoxObjectPositionInfo info, Distance2 mousePosition);

        protected override void OnActivate() {
            base.OnActivate();
            _wallSnappingFactory.Room = Context.Room;
            _wallSnappingFactory.Wall = Context.View.Wall;
            // Dimension parameters come from the room, the viewed wall and the object's position,
            // then pass through LengthParameterModifier.
            _rectangularDimensionsLayerHelper = new DimensionsLayerHelper<T>(Context.View, obj => LengthParameterModifier.ProcessDimensionParameters(GetDimensionsParameters(obj)));
            // Overlay slots: 0 is the gizmo, 1 the dimensions and 2 the tool layer.
            _drawingLayer.SetDimensionsLayer(_rectangularDimensionsLayerHelper.GetDrawingLayer());
            _drawingLayer.SetToolLayer(GetToolLayer());

            Context.Framework.SelectionManager.SelectionChanged.SubscribeTo(this, SelectionChanged);
            // Runs once directly so that an object already selected at activation gets its helper
            // immediately.
            SelectionChanged();
            // On first activation the preview shape does not yet exist when SelectionChanged runs,
            // so CreateAreaShape adds it to the helper's layer itself.
            CreateAreaShape(new Area());
        }

        private void CreateAreaShape(Area shape) {
            var areaShape = new AreaShape {
                Area = shape,
                Brush = new Brush(Colors.Empty),
                Pen = new Pen(Settings.ConstructionStrokeColor)
            };
            _editPreviewObjectShape = new UiAdapterShape<AreaShape>(areaShape, ZIndexHint.Gizmo, new BlockRoomObjectResizePreviewTag());
            if (ActiveHelper == null) {
                return;
            }
            // Only a SimpleDrawingLayer2D receives the preview; with any other layer type the
            // preview is not drawn.
            var simpleDrawingLayer2D = ActiveHelper.GetDrawingLayer() as SimpleDrawingLayer2D;
            simpleDrawingLayer2D?.AddItem(_editPreviewObjectShape);
        }

        /// <summary>
        /// Subclasses may fill overlay slot 2; the default is an empty layer.
        /// </summary>
        protected virtual IDrawingLayer<IUiAdapterShape> GetToolLayer() {
            return EmptyDrawingLayer<IUiAdapterShape>.Instance;
        }

        public override void OnEvent(IEvent busEvent) {
            base.OnEvent(busEvent);
            bool enabled;
            // Only a matching event changes the flag; other events get the base handling alone.
            if (_freeMovementModeEventCarrierMatcher.TryMatch(busEvent, out enabled)) {
                FreeMovementEnabled = enabled;
            }
        }

        public override void OnDeactivate() {
            // Disposes the helper and drops the subscriptions registered through Handle.
            ActiveHelper?.Dispose();
            Handle.UnsubscribeAll();
            Handle.Dispose();
        }

        public override void OnDrag(TouchEvent e) {
            base.OnDrag(e);
            // The offset and selection locks are taken only if an edit actually started.
            if (e.Phase == TouchPhase2.Start && TryStartEditing(e.UnsnappedPosition.World2DPosition)) {
                Context.IsOneFingerOffsetLocked = true;
                Context.IsSelectionLocked = true;
            }
            if (e.Phase == TouchPhase2.Move) {
                TryEditBlock(e.World2DPosition, e.UnsnappedPosition.World2DPosition);
            }
            // Touch end hides the preview (transparent pen, empty area), clears hover and releases
            // both locks, even when no edit was running.
            if (e.Phase == TouchPhase2.End) {
                TryEndEditing(e.World2DPosition);
                _editPreviewObjectShape.Shape.Pen = new Pen(Colors.BlackAlpha(0));
                _editPreviewObjectShape.Shape.Area = Area.Empty;
                PushEvent(new HoveredEvent<T>(null));
                Context.IsOneFingerOffsetLocked = false;
                Context.IsSelectionLocked = false;
            }
        }

        public override void OnKeyUp(KeyboardEvent e) {
            base.OnKeyUp(e);
            // Either Shift key drives the aspect lock: key down locks it and key up unlocks it.
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift) {
                if (ActiveHelper != null) {
                    ActiveHelper.AspectLocked = false;
                }
            }
        }

        public override void OnKeyDown(KeyboardEvent e) {
            if (e.Key == Key.LeftShift || e.Key == Key.RightShift) {
                if (ActiveHelper != null) {
                    ActiveHelper.AspectLocked = true;
                }
            }
        }

        public override void OnMouseDown(ToolMouseEvent e) {
            base.OnMouseDown(e);
            // Only the left button starts an edit. Moves are always forwarded, but TryEditBlock
            // ignores them unless the helper is transforming.
            if (e.Pressed.Has(MouseButton.Left)) {
                TryStartEditing(e.World2DPosition);
            }
        }

        public override void OnMouseMove(ToolMouseEvent e) {
            base.OnMouseMove(e);
            TryEditBlock(e.World2DPosition, e.UnsnappedPosition.World2DPosition);
        }

        public override void OnMouseUp(ToolMouseEvent e) {
            base.OnMouseUp(e);
            if (e.ChangedButton != MouseButton.Left) {
                return;
            }
            TryEndEditing(e.World2DPosition);
            // Unlike touch end, the mouse path keeps the preview area and only makes the pen
            // transparent.
            _editPreviewObjectShape.Shape.Pen = new Pen(Colors.BlackAlpha(0));
        }

        protected override ISnapMovementProvider GetSnapMovementProvider(PointEventPosition mousePosition) {
            // The snap provider never restricts movement; restriction comes from GetConstraint
            // instead.
            return new FreeMovementProvider();
        }

        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition) {
            // With no helper there are no snapping points.
            return ActiveHelper?.GetSnappingPoints(mousePosition.World2DPosition) ?? Enumerable.Empty<Distance2>();
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay() {
            return _drawingLayer;
        }

        private T GetSelection() {
            var selection = Context.Framework.SelectionManager.GetSelection<T>();
            if (selection != null) {
                // A selection counts only if it is in proximity with, or bound to, the viewed
                // wall; otherwise it is treated like no selection.
                if (Context.Framework.Room.Indicators.IsObjectInProximityWith(selection, Context.View.Wall) || selection.IsBoundTo(Context.View.Wall, Context.Room)) {
                    return selection;
                }
            }
            return null;
        }

        private IEnumerable<DimensionParameters> GetDimensionsParameters(T arg) {
            return BlockDimensionsHelper.GetWallViewDimensionParameters(Context.Room, Context.View.Wall, arg.Position);
        }

        protected virtual void ObjectAdded(T rectObject) {
            // Reacts only when the added object is the current selection, then rebuilds the
            // helper.
            if (!ReferenceEquals(Context.SelectionManager.GetSelection<T>(), rectObject))
                return;

            ActiveHelper?.Dispose();
            SelectionChanged();
        }

        protected virtual GizmoSet GetGizmoSet() {
            return GizmoSet.SizeOnly;
        }

        protected virtual void ObjectInvalidated(T rectObject) {
            // Gizmo and dimensions refresh only for the object being edited.
            if (ActiveHelper != null && ReferenceEquals(ActiveHelper.Tag, rectObject)) {
                ActiveHelper.RefreshGizmo();
                _rectangularDimensionsLayerHelper.Update();
            }
        }

        protected virtual void ObjectRemoved(T rectObject) {
            // Removing the edited object clears the gizmo slot, disposes the helper and queues a
            // deselection.
            if (ActiveHelper != null && ActiveHelper.Tag == rectObject) {
                _drawingLayer.SetGizmoLayer(null);
                ActiveHelper.Dispose();
                ActiveHelper = null;
                Context.SelectionManager.QueueForDeselect();
            }
        }

        private void SelectionChanged() {
            // Clearing first leaves only the newly selected object's dimensions.
            _rectangularDimensionsLayerHelper.Clear();
            var rectObject = GetSelection();
            if (rectObject != null) {
                if (ActiveHelper != null) {
                    ActiveHelper.Dispose();
                    ActiveHelper = null;
                }
                ActiveHelper = CreateHelper(rectObject);
                // Moves the existing preview shape onto the new helper's layer so it is drawn
                // during the next edit.
                if (_editPreviewObjectShape != null) {
                    (ActiveHelper.GetDrawingLayer() as SimpleDrawingLayer2D)?.AddItem(_editPreviewObjectShape);
                }
                _drawingLayer.SetGizmoLayer(ActiveHelper.GetDrawingLayer());
                _rectangularDimensionsLayerHelper.Add(rectObject);
            } else if (ActiveHelper != null) {
                ActiveHelper.Dispose();
                ActiveHelper = null;
                _drawingLayer.SetGizmoLayer(null);
            }
        }

        private bool TryEditBlock(Distance2 world2DPosition, Distance2 unsnappedWorld2DPosition) {
            var selectedRect = GetSelection();
            // Edits apply only after TryStartDragTransforming has put the helper into its
            // transforming state.
            if (selectedRect != null && ActiveHelper != null && ActiveHelper.IsTransforming) {
                var info = ActiveHelper.OnMouseMove(world2DPosition, unsnappedWorld2DPosition);
                // Each move builds and applies a new command via Do; Commit is called once, in
                // TryEndEditing.
                var command = CreateMoveResizeCommand(Context, selectedRect, info, false);
                _editPreviewObjectShape.Shape.Area = GetMuralRoomObjectShape(info);
                Context.CommandsAcceptor.Do(command);
                ActiveHelper.RefreshGizmo();
                return true;
            }
            return false;
        }

        private Area GetMuralRoomObjectShape(BoxObjectPositionInfo info) {
            // The preview is the proposed box's wall-view polygon in the view's coordinate space.
            Distance2[] boxObjectPositionInfoPoints = BoxObjectPositionedItemDrawer.GetWallViewPolygon(info, Context.View.GetCoordinateSpace());
            return AreaTools.FromPolygonPoints(boxObjectPositionInfoPoints.ToNativeArray());
        }

        private bool TryEndEditing(Distance2 mousePosition) {
            var selectedRect = GetSelection();
            if (selectedRect != null && ActiveHelper != null && ActiveHelper.IsTransforming) {
                // Order matters: the helper finishes its drag, the commands are committed, and
                // then the object is invalidated so update subscribers refresh.
                ActiveHelper.OnMouseUp();
                Context.CommandsAcceptor.Commit();
                Context.UpdatesManager.InvalidateObject(ActiveHelper.Tag);
                ActiveHelper.RefreshGizmo();
                Context.IsSelectionLocked = false;
                // Snapping stays off until the next drag starts.
                Snap = false;
                return true;
            }
            return false;
        }

        private bool TryStartEditing(Distance2 mousePosition) {
            var selectedRect = GetSelection();
            if (selectedRect != null) {
                _editPreviewObjectShape.Shape.Pen = new Pen(Settings.ConstructionStrokeColor);
                // A valid selection normally has a helper from SelectionChanged, but it may be
                // missing, so ActiveHelper is checked first.
                if (ActiveHelper != null && ActiveHelper.TryStartDragTransforming(Context.View.HitTestResults2D, mousePosition)) {
                    // The location is projected onto the wall's front face. If the start position
                    // is already constrained, free movement is switched on, which disables further
                    // constraint checks.
                    if (IsConstrained(selectedRect.Position, Context.View.Wall.FrontFace.CoordinateSpace.Project(selectedRect.Position.Location))) {
                        PushEvent(new FreeMovementModeChangeEvent(true));
                    }
                    PushEvent(new HoveredEvent<T>(selectedRect));
                    ViLogger.Trace("Rectangular object edit started");
                    Snap = true;
                    Context.IsSelectionLocked = true;
                    return true;
                }
            }
            return false;
        }

        #region Nested type: ToolDrawingLayer

        /// <summary>
        /// Fixed three-slot composite. Each setter writes one index, so a slot can be replaced or
        /// set to null independently.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer) {
                this[1] = layer;
            }

            public void SetGizmoLayer(IDrawingLayer<IUiAdapterShape> layer) {
                this[0] = layer;
            }

            public void SetToolLayer(IDrawingLayer<IUiAdapterShape> drawingLayer) {
                this[2] = drawingLayer;
            }
        }

        #endregion
    }
}
