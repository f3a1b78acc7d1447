/*
 * Places a new window or door on the wall shown in a WallView, using a preview aperture that
 * follows the pointer. Activation clamps the preview size to the wall and moves it onto the wall
 * plane inside the wall polygon. It then builds the preview shapes and the dimension annotations.
 * Mouse moves and touch drags reposition the preview through the constraint helper and refresh
 * both layers. A left mouse up, a drag end, a tap on the preview or a handheld deactivation all
 * call CreateAperture. That call commits a CreateApertureCommand, sets the preview to null so
 * later calls do nothing, and pushes an event to deactivate the behavior. Snapping uses grid, wall
 * and mounting-height factories.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Commands;
using Priteza.WP.Commands.Helpers;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Serialization;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Apertures;
using Priteza.WP.Views.Input;
using Priteza.WP.Views.TwoD.Constraints;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.FloorView.Behaviors.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Snapping;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors
{
    public class ApertureCreateBehavior : ToolBehaviorBase2D<WallView>
    {
        /// <summary>
        /// The aperture definition handed to CreateApertureCommand, which is also the source of the
        /// preview's opening type and base scale.
        /// </summary>
        readonly ConstructiveAperture _data;
        readonly ToolDrawingLayer _drawingLayer;
        readonly WallViewWallSnappingFactory _wallViewWallSnapping;
        bool _aperturePreviewVisible;
        RectangularObjectConstraintHelper _constraintHelper;
        DimensionsLayerHelper<Aperture> _dimensionsLayerHelper;
        /// <summary>
        /// Set to null once an aperture is committed, and every handler tests it to stop working
        /// after placement.
        /// </summary>
        Aperture _previewAperture;
        ApertureDrawer.ApertureUIAdapterShapeContainer _previewShapes;

        public ApertureCreateBehavior(ConstructiveAperture data, Distance3 scale)
        {
            _wallViewWallSnapping = new WallViewWallSnappingFactory();
            _drawingLayer = new ToolDrawingLayer();
            _data = data;
            _previewAperture = new Aperture(data)
            {
                Position = new BoxObjectPositionInfo
                {
                    Location = Distance3.Zero,
                    Rotation = Angle.Zero,
                    Scale = scale
                }
            };

            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(_wallViewWallSnapping);
            RegisterSnapping(new MountingHeightSnappingFactory(GetMountingHeight));
        }

        protected override void OnActivate()
        {
            base.OnActivate();

            Context.SelectionManager.QueueForDeselect();

            // When a wall is removed and the view no longer has a wall, the behavior asks to be
            // deactivated and passes no placed aperture.
            this.SubscribeTo<Action<Wall>>(Context.UpdatesManager.Wall.Removed, wall =>
                                                                  {
                                                                      if (Context.View.Wall == null)
                                                                      {
                                                                          PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(null));
                                                                      }
                                                                  });

            // The wall snapping factory needs the room and the wall before any snapping query
            // runs.
            _wallViewWallSnapping.Room = Context.Room;
            _wallViewWallSnapping.Wall = Context.View.Wall;

            // The width may not exceed the wall length. For example, a preview 1200 wide on a wall
            // 900 long is narrowed to 900.
            if (_previewAperture.Position.Scale.X > Context.View.Wall.Length())
            {
                _previewAperture.Position.Scale = new Distance3(Context.View.Wall.Length(),
                                                                _previewAperture.Position.Scale.Y,
                                                                _previewAperture.Position.Scale.Z);
            }

            Distance maximumAperturePlacementHeight =
                AperturePlacementHelper.GetMaximumAperturePlacementHeightForWall(Context.Room, Context.View.Wall);
            
            // The height plus the default top offset must fit under the wall's maximum placement
            // height. For example, with a height of 2300, an offset of 200 and a maximum of 2400,
            // the total 2500 is too tall, so the height becomes 2400 − 200 = 2200.
            if (_previewAperture.Position.Scale.Z + Settings.DefaultApertureMountingHeightTopOffset
                > maximumAperturePlacementHeight)
            {
                _previewAperture.Position.Scale = new Distance3(
                    _previewAperture.Position.Scale.X,
                    _previewAperture.Position.Scale.Y,
                    maximumAperturePlacementHeight - Settings.DefaultApertureMountingHeightTopOffset);
            }

            // The dimension helper recomputes its annotations from the aperture's current position
            // each time Update is called.
            _dimensionsLayerHelper = new DimensionsLayerHelper<Aperture>
                (Context.View, aperture => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(aperture)));

            Distance3 initialPosition;
            // Windows start at the view center. Doors start at the center's X and Y with Z at half
            // the base height. Any other opening type throws.
            if (_previewAperture.Data.OpeningType == OpeningType.Window)
            {
                initialPosition = Context.View.GetCenter();
            } 
            else if (_previewAperture.Data.OpeningType == OpeningType.Door)
            {
                var center = Context.View.GetCenter();
                var x = center.X;
                var y = center.Y;

                initialPosition = new Distance3(x, y, _previewAperture.Data.BaseScale.Z/2f);
            }
            else
            {
                throw new NotImplementedException("Opening type not supported");
            }

            // The preview sits on the wall plane: the view center moved back by half the wall
            // thickness along the coordinate space normal.
            _previewAperture.Position.Location =
                Distance3.FromNativeUnits(
                    -Context.View.Wall.Thickness.ToNativeUnits()*0.5f*Context.View.GetCoordinateSpace().Normal +
                    Context.View.GetCenter().ToNativeUnits());
            // The preview's depth (Y) is set to the wall thickness, and its width and height are
            // kept.
            _previewAperture.Position.Scale =
                new Distance3(_previewAperture.Position.Scale.X, Context.View.Wall.Thickness,
                              _previewAperture.Position.Scale.Z);
            _previewAperture.Position.Rotation = Context.View.Wall.Angle();
            _constraintHelper =
                new RectangularObjectConstraintHelper(WallDrawer.GetWallViewWallPolygon(Context.View.Wall),
                                                      Context.View.GetCoordinateSpace());
            // The start point is projected into the 2D view space and passed through the
            // constraint helper, so the first placement respects the wall outline.
            var currenPosition = Context.View.GetCoordinateSpace().Project(initialPosition);
            _previewAperture.Position.Assign(_constraintHelper.CalculatePosition(_previewAperture.Position,
                                                                                 currenPosition,
                                                                                 false));
            // The shapes are built here but are only shown once AddPreview puts them into the tool
            // overlay.
            _previewShapes =
                ApertureDrawer.GetApertureShapeContainer(_previewAperture, Context.View).ToUIShapeContainer();
            _previewShapes.AddPrimaryShapeTags(new ApertureCreationPreviewTag());

            _dimensionsLayerHelper.Add(_previewAperture);            

            // On desktop, snapping is on from the start. On handheld devices it is switched on
            // when a drag begins.
            if (!Settings.IsHandHeldDevice)
            {
                Snap = true;
            }



            // Selection stays locked while the behavior is active and is released in OnDeactivate.
            Context.IsSelectionLocked = true;
        }

        public override void OnDeactivate()
        {
            // On handheld devices, leaving the tool commits a pending preview. After a successful
            // placement the preview is null, so nothing is created twice.
            if (_previewAperture != null && Settings.IsHandHeldDevice)
            {
                CreateAperture();
                Context.SelectionManager.QueueForDeselect();
            }

            base.OnDeactivate();
            Context.IsSelectionLocked = false;
        }

        public override void OnDrag(TouchEvent e)
        {
            base.OnDrag(e);
            // At the start of a drag, snapping is turned on and one-finger offset and selection
            // are locked until the drag ends. The preview is shown if it was not already visible.
            if (e.Phase == TouchPhase2.Start)
            {
                Snap = true;
                Context.IsOneFingerOffsetLocked = true;
                Context.IsSelectionLocked = true;
                if (!_aperturePreviewVisible)
                {
                    AddPreview();
                }
            }

            if (e.Phase == TouchPhase2.Move)
            {
                // Moves that arrive after the aperture has been placed are ignored.
                if (_previewAperture == null)
                {
                    return;
                }

                _previewAperture.Position.Assign(_constraintHelper.CalculatePosition(_previewAperture.Position,
                                                                                     e.SnappedPosition.World2DPosition,
                                                                                     false));
                _dimensionsLayerHelper.Update();
                _previewShapes.UpdateShapes(ApertureDrawer.GetApertureShapeContainer(_previewAperture, Context.View));
            }

            // When the drag ends, the locks are released and the aperture is committed. The commit
            // is skipped if the preview lies outside the wall.
            if (e.Phase == TouchPhase2.End)
            {
                Snap = false;
                Context.IsOneFingerOffsetLocked = false;
                Context.IsSelectionLocked = false;
                CreateAperture();
            }
        }

        public override void OnMouseMove(ToolMouseEvent e)
        {
            base.OnMouseMove(e);
            if (_previewAperture == null)
            {
                return;
            }

            if (!_aperturePreviewVisible)
            {
                AddPreview();
            }

            // Unlike a drag, the final position is computed from both the snapped and the
            // unsnapped pointer positions.
            _previewAperture.Position.Assign(_constraintHelper.CalculateFinalPosition(_previewAperture.Position,
                                                                                      e.World2DPosition,
                                                                                      e.UnsnappedPosition.World2DPosition,
                                                                                      false));
            _previewShapes.UpdateShapes(ApertureDrawer.GetApertureShapeContainer(_previewAperture, Context.View));
            _dimensionsLayerHelper.Update();
        }

        public override void OnMouseUp(ToolMouseEvent e)
        {
            base.OnMouseUp(e);

            // Only a left-button release commits the aperture.
            if (e.ChangedButton != MouseButton.Left)
            {
                return;
            }

            CreateAperture();
        }

        public override void OnTap(TouchEvent e)
        {
            // A tap commits only when its unsnapped position falls inside the preview's outline.
            if (IsOverPreviewAperture(e.UnsnappedPosition.World2DPosition))
            {
                CreateAperture();
            }
        }

        /// <summary>
        /// Snap targets are the outline corners the preview would have at the pointer. Once the
        /// aperture is placed there are none.
        /// </summary>
        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition)
        {
            if (_previewAperture == null)
            {
                return Enumerable.Empty<Distance2>();
            }

            return
                _constraintHelper.CalculatePosition(_previewAperture.Position, mousePosition.World2DPosition, false)
                                 .GetWallViewPolygon(Context.View.GetCoordinateSpace());
        }

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _drawingLayer;
        }

        /// <summary>
        /// Slot 0 of the overlay holds the preview and slot 1 holds the dimensions.
        /// </summary>
        void AddPreview()
        {
            _drawingLayer.SetPreviewLayer(_previewShapes.GetDrawingLayer());
            _drawingLayer.SetDimensionsLayer(_dimensionsLayerHelper.GetDrawingLayer());
            _aperturePreviewVisible = true;
        }

        public override IConstraint GetConstraint(PointEventPosition mousePosition)
        {
            // Each snapping delta is tested against the constraint helper for the preview at the
            // pointer position.
            return new LambdaConstraint(delta => _constraintHelper.IsConstrained(_previewAperture.Position, mousePosition.World2DPosition, delta), null);
        }

        void CreateAperture()
        {
            // The commit is refused when the preview is gone or any of its corners leaves the
            // wall, and the preview is left in place in that case.
            if (_previewAperture == null || IsConstrained(_previewAperture.Position))
            {
                return;
            }

            var command = new CreateApertureCommand(Context.Framework.Room, _previewAperture.Position.Location, _previewAperture.Position.Scale, _data, _previewAperture.Position.Rotation, Context.View.Wall);
            Context.CommandsAcceptor.DoAndCommit(command);
            var newAperture = command.NewAperture;

            // Clearing the preview turns every later handler and CreateAperture call into a no-op.
            _previewAperture = null;

            Context.SelectionManager.QueueForSelection(newAperture);

            PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(newAperture));
        }

        IEnumerable<DimensionParameters> GetDimensionParameters(Aperture aperture)
        {
            return BlockDimensionsHelper.GetWallViewDimensionParameters(Context.Room, Context.View.Wall, aperture.Position);
        }

        /// <summary>
        /// Gives the snapping factory a height measured down from the room's wall height, or zero
        /// once the aperture has been placed.
        /// </summary>
        Distance GetMountingHeight()
        {
            if (_previewAperture == null)
            {
                return Distance.Zero;
            }

            Distance maximumAperturePlacementHeight = AperturePlacementHelper.GetMaximumAperturePlacementHeightForWall(Context.Room, Context.View.Wall);

            return Context.View.Room.WallHeight -
                             AperturePlacementHelper.GetApertureMountingHeight(
                                 _previewAperture.Data.OpeningType,
                                 _previewAperture.Position.Scale.Z,
                                 maximumAperturePlacementHeight);
        }

        /// <summary>
        /// Works in millimetre arrays. The position counts as constrained when any corner of the
        /// aperture outline is not inside the wall polygon, with a tolerance of 1.
        /// </summary>
        bool IsConstrained(BoxObjectPositionInfo info)
        {
            Wall wall = Context.View.Wall;

            var wallPolygon = Distance2.ToMmArray(WallDrawer.GetWallViewWallPolygon(wall));
            var polygon = Distance2.ToMmArray(ApertureDrawer.GetWallViewShape(info, Context.View.GetCoordinateSpace()));

            return polygon.Any(float2 => !PolygonTools.ContainsPoint(wallPolygon, float2, 1f));
        }

        bool IsOverPreviewAperture(Distance2 mousePosition)
        {
            Distance2[] shapePolygon = ApertureDrawer.GetWallViewShape(_previewAperture.Position, Context.View.GetCoordinateSpace());
            return PolygonTools.ContainsPoint(shapePolygon, mousePosition);
        }

        /// <summary>
        /// An overlay with two fixed slots, 0 for the preview and 1 for the dimensions, that are
        /// filled by AddPreview.
        /// </summary>
        class ToolDrawingLayer : CompositeDrawingLayer2D
        {

            public ToolDrawingLayer()
            {
            }

            public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[0] = layer;
            }

            public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                this[1] = layer;
            }
        }
    }
}
