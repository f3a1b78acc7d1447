/*
 * Runs the floor-view tool that places an aperture on a wall: a preview aperture follows the
 * pointer onto the nearest wall, and a tap, a left mouse release or a drag end commits it through
 * a create command. Pointer positions go through UpdateToPosition, which picks the nearest wall,
 * fits the width to that wall's placeable length and moves the preview onto it, after which
 * UpdatePreviewShapes redraws the preview and rebuilds its dimensions. The wall last matched is
 * kept in a field and used both for the wall-gap dimensions and for the command. Once placed, the
 * preview is cleared and a deactivate event carries the new aperture.
 */
using Alpha;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel.Apertures;
using GalmeRel.Measurements;
using Priteza.WP.Views.Input;
using System.Collections.Generic;
using System.Linq;
using GalmeRel;
using Priteza.WP.DataModel.Helpers;
using Priteza.WP.Commands;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.TwoD.Dimensions;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Views.TwoD.Dimensions.Modifiers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Views.TwoD.Snapping.Factories;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;

namespace Priteza.WP.Views.TwoD.FloorView.Behaviors
{
    /// <summary>
    /// Behavior for creating apertures in floor view.
    /// </summary>
    public class ApertureCreateBehavior : ToolBehaviorBase2D<Priteza.WP.Views.TwoD.FloorView.FloorView>
    {
        #region Fields

        /// <summary>
        /// Aperture definition the preview is built from; it also supplies the base height and
        /// opening type.
        /// </summary>
        private readonly ConstructiveAperture _data;
        /// <summary>
        /// Requested size; the width may be narrowed per wall, while depth and height are reset
        /// from the wall in UpdateApertureToNearestPoint.
        /// </summary>
        private readonly Distance3 _baseScale;
        private readonly ToolDrawingLayer _drawingLayer;

        /// <summary>
        /// Set to null after placement, which makes later placement attempts and mouse moves return
        /// early.
        /// </summary>
        private Aperture _previewAperture;
        private ApertureDrawer.ApertureUIAdapterShapeContainer _previewShapes;

        /// <summary>
        /// False until the first pointer move or drag start puts the preview and dimension layers
        /// into the overlay.
        /// </summary>
        private bool _aperturePreviewVisible;
        private DimensionsLayerHelper<Aperture> _dimensionsLayerHelper;

        /// <summary>
        /// Wall of the most recent successful nearest-point match; any such call sets it, including
        /// the one on a copy in GetSnappingPoints.
        /// </summary>
        private Wall _wall;

        #endregion Fields

        #region Constructors

        public ApertureCreateBehavior(ConstructiveAperture data, Distance3 scale) {
            _data = data;
            _baseScale = scale;

            _drawingLayer = new ToolDrawingLayer();

            // Aperture preview
            _previewAperture = new Aperture(data);
            _previewAperture.Position = new BoxObjectPositionInfo() {
                Location = Distance3.Zero,
                Rotation = Angle.Zero,
                Scale = _baseScale
            };

            // Each factory's lambda reads Context.Room when it is called, not when the behavior is
            // constructed.
            RegisterSnapping(new GridSnappingFactory());
            RegisterSnapping(new MuralSnappingFactory(() => Context.Room.Murals));
            RegisterSnapping(new FloorViewApertureSnappingFactory(() => Context.Room.Apertures));
            RegisterSnapping(new FloorViewAperturePlacableRegionSnappingFactory(() => Context.Room.Walls));

            // Snapping starts on except on hand-held devices, where the drag start switches it on.
            if (!Settings.IsHandHeldDevice) {
                Snap = true;
            }
        }

        #endregion Constructors

        #region Methods

        /// <summary>
        /// True when at least one wall is as long as the requested width; a room with no walls
        /// gives false.
        /// </summary>
        public static bool HasApplicableLocationForAperture(Room room, Distance length) {
            if (room.Walls.Count == 0)
                return false;

            var hasApplicableLocation = false;
            foreach (var wall in room.Walls) {
                if (wall.Length() >= length)
                    hasApplicableLocation = true;
            }

            return hasApplicableLocation;
        }

        /// <summary>
        /// Gets the snapping points.
        /// </summary>
        /// <param name="mousePosition">The mouse position.</param>
        protected override IEnumerable<Distance2> GetSnappingPoints(PointEventPosition mousePosition) {
            if (_previewAperture == null) {
                return Enumerable.Empty<Distance2>();
            }

            // Works on a copy so that computing snap candidates does not move the preview itself.
            var    roomPreviewPosition = new BoxObjectPositionInfo();
            roomPreviewPosition.Assign(_previewAperture.Position);
            UpdateToPosition(roomPreviewPosition, mousePosition.World2DPosition);
            return BoxObjectPositionedItemDrawer.GetTopViewPolygon(roomPreviewPosition);
        }

        /// <summary>
        /// Processes the OnTapped gesture occurrences.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        public override void OnTap(TouchEvent e) {
            base.OnTap(e);
            // Moves the preview to the tapped point before placing it, so it is placed where the
            // tap lands.
            UpdateToPosition(_previewAperture.Position, e.World2DPosition);
            TryPlaceAperture();
        }

        /// <summary>
        /// Processes the OnDrag gesture occurrences.
        /// </summary>
        /// <param name="e">Event arguments.</param>
        public override void OnDrag(TouchEvent e) {
            // Drag start locks one-finger panning and selection, shows the preview if hidden and
            // moves it to the finger; End turns snapping off, releases the locks and places.
            if (e.Phase == TouchPhase2.Start) {
                Snap = true;
                Context.IsOneFingerOffsetLocked = true;
                Context.IsSelectionLocked = true;
                if (!_aperturePreviewVisible) {
                    AddPreview();
                }
                UpdateToPosition(_previewAperture.Position, e.World2DPosition);
                UpdatePreviewShapes(_previewAperture);
            }
            
            if (e.Phase == TouchPhase2.Move) {
                if (_previewAperture == null)
                    return;
                UpdateToPosition(_previewAperture.Position, e.World2DPosition);
                UpdatePreviewShapes(_previewAperture);
            }

            if (e.Phase == TouchPhase2.End) {
                Snap = false;
                Context.IsOneFingerOffsetLocked = false;
                Context.IsSelectionLocked = false;
                TryPlaceAperture();
            }
        }

        protected override void OnActivate() {
            base.OnActivate();
            // Losing the last wall ends the tool, as no wall is left to hold an aperture.
            this.SubscribeTo(Context.UpdatesManager.Wall.Removed, OnWallRemoved);
            Context.SelectionManager.QueueForDeselect();

            // Preview shapes are built and tagged before the dimension helper exists and before
            // the starting location is chosen, because UpdatePreviewShapes needs both
            // _previewShapes and _dimensionsLayerHelper.
            _previewShapes =
                TwoD.Helpers.ApertureDrawer.GetApertureShapeContainer(_previewAperture, Context.View).ToUIShapeContainer();
            _previewShapes.AddPrimaryShapeTags(new PickableShapeTag(_previewAperture, Settings.AperturePickTolerance));
            _previewShapes.AddSecondaryShapeTags(new ApertureCreationPreviewTag());

            // The view supplies the zoom; dimensions shorter than the minimum, such as a
            // zero-length gap when the aperture sits at a wall end, are filtered out before
            // drawing.
            _dimensionsLayerHelper = new DimensionsLayerHelper<Aperture>(Context.View, (aperture => LengthParameterModifier.ProcessDimensionParameters(GetDimensionParameters(aperture))));

            _dimensionsLayerHelper.Add(_previewAperture);

            Context.IsSelectionLocked = true;
            UpdateApertureStartingLocation();
        }

        private void OnWallRemoved(Wall wall) {
            if (!Context.Room.Walls.Any()) {
                // Passes null as the aperture, since nothing was placed.
                PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(null));
            }
        }

        public override void OnMouseMove(ToolMouseEvent e) {
            base.OnMouseMove(e);
            // Adds the overlay layers once; repositioning is skipped after placement because the
            // preview is then null.
            if (!_aperturePreviewVisible) {
                AddPreview();
            }
            if (_previewAperture == null)
                return;
            UpdateToPosition(_previewAperture.Position, e.World2DPosition);
            UpdatePreviewShapes(_previewAperture);
        }

        private void UpdateApertureStartingLocation() {
            // Try & find a point in the center of the room.
            Distance3 roomCenter = Context.Room.GetTopViewRoomCenter();
            var walls = Context.Room.Walls;
            foreach (var wall in walls) {
                // Walls shorter than the preview width are skipped; the first wall with a valid
                // point nearest the room centre wins, and if none has one the preview stays at the
                // origin.
                if (wall.Length() < _previewAperture.Position.Scale.X)
                    continue;
                BoxObjectPositionInfo initialLocation;
                if (UpdateApertureToNearestPoint(_previewAperture.Position, wall, roomCenter.XY(), out initialLocation)) {
                    _previewAperture.Position.Assign(initialLocation);
                    UpdatePreviewShapes(_previewAperture);
                    return;
                }
            }
        }

        private void AddPreview() {
            // Slot 0 of the tool layer takes the preview shapes and slot 1 the dimensions.
            _drawingLayer.SetPreviewLayer(_previewShapes.GetDrawingLayer());
            _drawingLayer.SetDimensionsLayer(_dimensionsLayerHelper.GetDrawingLayer());
            _aperturePreviewVisible = true;
        }

        private bool  UpdateApertureToNearestPoint(BoxObjectPositionInfo info, Wall wall, Distance2 mousePosition, out BoxObjectPositionInfo newInfo)
        {
            newInfo = new BoxObjectPositionInfo();
            Distance2 result;
            // Half the aperture width is passed so the helper can constrain the point along the
            // wall; a false result leaves newInfo at its default and the wall unchanged.
            if (AperturePlacementHelper.TryGetNearestConstrainedWallPoint(wall, mousePosition, info.Scale.X/2,out result))
            {
                _wall = wall;
                Distance apertureMaximumMountingHeight = AperturePlacementHelper.GetMaximumAperturePlacementHeightForWall(Context.Framework.Room, _wall);
                Distance apertureBaseHeight = _data.BaseHeight;
                // Base height is clamped so that base plus the top offset stays within the wall's
                // maximum: base 2.1, offset 0.1 and maximum 2.0 give base 1.9.
                if (_data.BaseHeight + Settings.DefaultApertureMountingHeightTopOffset > apertureMaximumMountingHeight)
                {
                    apertureBaseHeight = apertureMaximumMountingHeight - Settings.DefaultApertureMountingHeightTopOffset;
                }
                Distance apertureMountingHeight = AperturePlacementHelper.GetApertureMountingHeightPoint(_data.OpeningType,
                    apertureBaseHeight, apertureMaximumMountingHeight);
                newInfo.Location = new Distance3(result,
                    apertureMountingHeight);
                
                newInfo.Rotation = wall.Angle();
                // Width is kept, depth becomes the wall thickness and the clamped base height
                // becomes the Z scale.
                newInfo.Scale = new Distance3(_previewAperture.Position.Scale.X, wall.Thickness, apertureBaseHeight);
                return true;
            }
            return false;
        }

        private void UpdatePreviewShapes(Aperture aperture) {
            // Also rebuilds all dimensions, since their lengths and the wall-end gaps depend on
            // the new position.
            _previewShapes.UpdateShapes(TwoD.Helpers.ApertureDrawer.GetApertureShapeContainer(aperture, Context.View));
            _dimensionsLayerHelper.Update();
        }

        private void UpdateToPosition(BoxObjectPositionInfo info, Distance2 mousePosition)
        {
            Wall nearestWall;
            if (Context.Framework.Room.TryGetNearestWall(mousePosition, out nearestWall)) {
                var range = AperturePlacementHelper.GetPlaceableSegmentLength(nearestWall);
                // The width shrinks to the wall's placeable length when that does not exceed the
                // base width, e.g. base 1.2 on a 0.9 segment gives 0.9; this scale is set even if
                // no wall point is found afterwards.
                if (range <= _baseScale.X) {
                    info.Scale = new Distance3(range, _baseScale.Y, _baseScale.Z);
                }
                else {
                    info.Scale = _baseScale;
                }
                BoxObjectPositionInfo updatedInfo;
                // Only a successful match replaces location, rotation and scale; with no nearest
                // wall, info is left untouched.
                if (UpdateApertureToNearestPoint(info, nearestWall, mousePosition, out updatedInfo)) {
                    info.Assign(updatedInfo);
                }
            }
        }

        public override void OnDeactivate() {
            base.OnDeactivate();
            // Undoes the selection lock taken in OnActivate and during drags.
            Context.IsSelectionLocked = false;
        }

        public override void OnMouseUp(ToolMouseEvent e) {
            base.OnMouseUp(e);
            // Only the left button places; other buttons get just the base handling.
            if (e.ChangedButton != MouseButton.Left) {
                return;
            }

            TryPlaceAperture();
        }

        private void TryPlaceAperture() {
            // A release after the preview was placed finds no preview and does nothing.
            if (_previewAperture == null)
                return;
            // The command gets the preview's location, scale and rotation plus the last matched
            // wall, which stays null if no match ever succeeded.
            var command = new CreateApertureCommand(Context.Framework.Room, _previewAperture.Position.Location,
                _previewAperture.Position.Scale, _data, _previewAperture.Position.Rotation,
                _wall);
            Context.CommandsAcceptor.DoAndCommit(command);
            var newAperture = command.NewAperture;
            // Cleared before selection is queued and the event raised, so a further mouse release
            // finds no preview.
            _previewAperture = null;
            Context.SelectionManager.QueueForSelection(newAperture);
            PushEvent(new CrossBehaviorInteractionEvents.AperturePlacedBehaviorDeactivateEvent(newAperture));
        }

        #endregion Methods

        public override IDrawingLayer<IUiAdapterShape> GetToolOverlay()
        {
            return _drawingLayer;
        }

        private IEnumerable<DimensionParameters> GetDimensionParameters(Aperture aperture)
        {
            // The width dimension spans the BottomRight and TopRight key points, labelled with
            // Scale.X and offset by Scale.Y, which is the wall thickness after a match.
            var point1 = aperture.Position.Get2DKeyPointLocation(KeyPoint.BottomRight);
            var point2 = aperture.Position.Get2DKeyPointLocation(KeyPoint.TopRight);
            var parameters = new List<DimensionParameters>(){new DimensionParameters(DimensionType.Default, DistanceFormatter.GetCurrentUnitsDimensionString(aperture.Position.Scale.X, false), point1, point2, aperture.Position.Scale.Y, Settings.DimensionsColor, Settings.DimensionsColor)};
            // With a wall, two more dimensions give the gaps from the wall's start knot to point1
            // and from point2 to the wall's end knot.
            if (_wall != null) {
                parameters.Add(new DimensionParameters(DimensionType.Default, DistanceFormatter.GetCurrentUnitsDimensionString(_wall.StartKnot.Location.DistanceTo(point1), false), _wall.StartKnot.Location, point1, aperture.Position.Scale.Y, Settings.DimensionsColor, Settings.DimensionsColor));
                parameters.Add(new DimensionParameters(DimensionType.Default, DistanceFormatter.GetCurrentUnitsDimensionString(point2.DistanceTo(_wall.EndKnot.Location), false), point2, _wall.EndKnot.Location, aperture.Position.Scale.Y, Settings.DimensionsColor, Settings.DimensionsColor));
            }
            return parameters;
        }

       /// <summary>
       /// Overlay with fixed slots for preview and dimensions, so AddPreview can set either one
       /// without affecting the other.
       /// </summary>
       private class ToolDrawingLayer : CompositeDrawingLayer2D {
            public void SetPreviewLayer(IDrawingLayer<IUiAdapterShape> layer) {
                base[0] = layer;
            }

            public void SetDimensionsLayer(IDrawingLayer<IUiAdapterShape> layer)
            {
                base[1] = layer;
            }
        }
    }
}
