/*
 * Places a roof bevel on a wall in the floor view. While the pointer or finger moves, it picks the
 * nearest wall with no bevel bound to it and previews a template bevel's front face on the floor.
 * A left-button release or drag end over such a wall creates the bevel, binds it to that wall,
 * invalidates its neighbours, commits and queues it for selection. It then pushes a deactivate
 * event carrying the new bevel. A release with no eligible wall, or removal of the last wall,
 * pushes the event with null. Selection is locked for the whole activation.
 */
using System.Linq;
using Alpha;
using Priteza.Geom2D.Shapes.Tools;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Bindings;
using Priteza.WP.Shared.DataModel.Helpers;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
    public class RoofBevelCreateBehavior : ToolBehaviorBase2D<FloorView>
    {
        private readonly ToolDrawingLayer _behaviorDrawingLayer;
        private readonly SimpleDrawingLayer2D _previewDrawingLayer;

        /// <summary>
        /// Template used only for the preview; its height and angle are refreshed from settings on
        /// each activation.
        /// </summary>
        private readonly RoofBevel _roofBevel;
        private RoofBevel _newRoofBevel;
        private IUiAdapterShape<AreaShape> _previewRoofBevel;
        /// <summary>
        /// Whether the preview shape is currently in the layer, so it is added and removed exactly
        /// once per appearance.
        /// </summary>
        private bool _visible;
        /// <summary>
        /// Eligible wall from the last move, or null; it decides between creating and cancelling on
        /// release.
        /// </summary>
        private Wall _wall;

        public RoofBevelCreateBehavior()
        {
            _previewDrawingLayer = new SimpleDrawingLayer2D("Roof creation preview");
            _behaviorDrawingLayer = new ToolDrawingLayer();
            _behaviorDrawingLayer.SetPreviewLayer(_previewDrawingLayer);
            _roofBevel = new RoofBevel();
        }

        protected override void OnActivate()
        {
            base.OnActivate();
            this.SubscribeTo(Context.UpdatesManager.Wall.Removed, OnWallRemoved);

            Context.SelectionManager.QueueForDeselect();

            // Mounting height scales with wall height; for example a 2.5 m wall and a multiplier
            // of 0.8 would give 2 m.
            _roofBevel.DistanceFromWallTop = Context.Room.WallHeight * Settings.RoofBevelDefaultMountingHeightMultiplier;
            _roofBevel.Angle = Settings.RoofBevelDefaultAngle;
            Context.IsSelectionLocked = true;
            // Clearing the layer and resetting the flag together keeps them in step after an
            // earlier activation.
            _previewDrawingLayer.Clear();
            _visible = false;
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);

            if (e.Phase == TouchPhase2.Start)
            {
                Context.IsOneFingerOffsetLocked = true;
            }
            else if (e.Phase == TouchPhase2.Move)
            {
                MovePreviewToNearestWall(e.UnsnappedPosition.World2DPosition);
            }
            else if (e.Phase == TouchPhase2.End)
            {
                Context.IsOneFingerOffsetLocked = false;
                // Same create-or-cancel choice as the mouse path.
                if (_wall != null)
                {
                    CreateRoofBevel();
                }
                else
                {
                    PushEvent(new CrossBehaviorInteractionEvents.RoofBevelPlaceBehaviorDeactivateEvent(null));
                }
            }
        }

        public override void OnDeactivate()
        {
            Context.IsSelectionLocked = false;
            base.OnDeactivate();
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _behaviorDrawingLayer;
        }

        private void OnWallRemoved(Wall wall)
        {
            // Ends the tool only once no wall is left to place on.
            if (!Context.Room.Walls.Any())
            {
                PushEvent(new CrossBehaviorInteractionEvents.RoofBevelPlaceBehaviorDeactivateEvent(null));
            }
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);
            MovePreviewToNearestWall(e.UnsnappedPosition.World2DPosition);
        }

        private void MovePreviewToNearestWall(Distance2 mousePosition)
        {
            // TryGetNearestWall assigns _wall even when that wall already has a bevel; the else
            // branch then resets it to null, so such walls count as no wall.
            if (Context.Room.TryGetNearestWall(mousePosition, out _wall) 
            && !_wall.GetBoundChildren<RoofBevel>(Context.Room).Any())
            {
                if (!_visible)
                {
                    _previewRoofBevel = CreatePreviewShape();
                    _previewDrawingLayer.AddItem(_previewRoofBevel);
                    _visible = true;
                }

                var coordinateSpace = _roofBevel.GetRoofBevelFrontFaceCoordinateSpace(Context.Room, _wall);
                // The front area is built in the bevel's front-face coordinate space and
                // reprojected into the floor's, so it can be drawn in the top view.
                _previewRoofBevel.Shape.Area = RoofBevelHelper.GetRoofFrontArea(_roofBevel, _wall, Context.Room)
                    .ReprojectAreaOnTarget(coordinateSpace, Context.Room.Floor.Face.CoordinateSpace);
            }
            else
            {
                _wall = null;
                if (_visible)
                {
                    _previewDrawingLayer.RemoveItem(_previewRoofBevel);
                    _visible = false;
                }
            }
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);
            // Releases of other buttons neither create nor cancel.
            if (!e.ChangedButton.Has(MouseButton.Left))
            {
                return;
            }

            if (_wall != null)
            {
                CreateRoofBevel();
            }
            else
            {
                PushEvent(new CrossBehaviorInteractionEvents.RoofBevelPlaceBehaviorDeactivateEvent(null));
            }
        }

        private void CreateRoofBevel()
        {
            // The new bevel takes its height and angle from settings, not from the template.
            var createRoofBevelCommand = new CreateRoofBevelCommand(Context.Framework.Room,
                    Context.Framework.Room.WallHeight * Settings.RoofBevelDefaultMountingHeightMultiplier,
                    Settings.RoofBevelDefaultAngle);
            Context.CommandsAcceptor.Do(createRoofBevelCommand);

            var createdRoofBevel = createRoofBevelCommand.NewRoofBevel;

            var bindCommand = BindingHelper.MakeObjectBindingCommand(Context.Framework.Room, _wall, createdRoofBevel,
                (RoofBevel o) => new RoofBevelBindingChild(o));

            Context.CommandsAcceptor.Do(bindCommand);

            // Runs after the bind, and DoAndCommit commits it together with the create and bind
            // commands.
            Context.CommandsAcceptor.DoAndCommit(new InvalidateRoofBevelNeighborsCommand(createdRoofBevel, Context.Framework.Room));

            _newRoofBevel = createRoofBevelCommand.NewRoofBevel;
            // Selection is only queued here; the deactivate event then carries the bevel.
            Context.SelectionManager.QueueForSelection(_newRoofBevel);

            PushEvent(new CrossBehaviorInteractionEvents.RoofBevelPlaceBehaviorDeactivateEvent(_newRoofBevel));
        }

        private UiAdapterShape<AreaShape> CreatePreviewShape()
        {
            // Filled and outlined in construction colours, drawn at highlighted-gizmo z-order.
            return new UiAdapterShape<AreaShape>(
                new AreaShape
                {
                    Brush = new Brush(Settings.ConstructionFillColor),
                    Pen = new Pen(Settings.ConstructionStrokeColor)
                }, 
                ZIndexHint.HighlightedGizmo,
                new RoofBevelCreationPreviewTag());
        }

        /// <summary>
        /// A single slot, 0, holds the preview layer.
        /// </summary>
        private class ToolDrawingLayer : CompositeDrawingLayer2D
        {
            public ToolDrawingLayer()
            {
            }

            public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[0] = layer;
            }
        }
    }
}
