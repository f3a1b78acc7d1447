/*
 * Lets the user drag a box-positioned wall-view item to move it, or to resize it by one of eight
 * handles at its corners and edge midpoints. TryStartDragTransforming picks the mode from a hit
 * test and records ClickOffset and StoredPosition. Each OnMouseMove then builds a candidate
 * BoxObjectPositionInfo from the mouse delta since StoredPosition, checks it with the supplied
 * constraint callback and ConstraintHelper, moves StoredPosition on, and returns the candidate.
 * OnMouseUp ends the drag. Handle placement is recomputed from the tag's projected bounding box
 * each time RefreshGizmo runs, including on every zoom change, and the handles live on a private
 * layer exposed by GetDrawingLayer.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Alpha;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers.Gizmos;
using Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers;

namespace Priteza.WP.Views.TwoD.WallView.Behaviors.Helpers {
    public class RectangularObjectResizeHelper<T> : IWeakEventHandleOwner, IDisposable where T : IBoxPositionedItem {
        /// <summary>
        /// Gets a candidate position and a zero offset. A true result sends a move through
        /// ConstraintHelper and makes a resize step be rejected, keeping the current position.
        /// </summary>
        private readonly Func<BoxObjectPositionInfo, Distance2, bool> _constraint;
        /// <summary>
        /// Empty when the face or gizmo set provides no sizing handles; then only moving can start.
        /// </summary>
        private readonly WallViewSizeGizmo[] _gizmos;
        private readonly SimpleDrawingLayer2D _drawingLayer = new SimpleDrawingLayer2D("WallRectangleResizeHelper");
        private readonly Wall _wall;
        protected readonly RectangularObjectConstraintHelper ConstraintHelper;
        protected readonly CoordinateSpace2d CoordinateSpace;
        /// <summary>
        /// Planar copy of the tag's location, scale and rotation taken at construction. This class
        /// does not read it again, while the room-object subclass sets its Rotation.
        /// </summary>
        protected readonly RectangularObjectEditInfo CurrentInfo;
        protected readonly Room CurrentRoom;
        public readonly T Tag;
        private bool _aspectLocked;
        /// <summary>
        /// Projected wall-view outline in native units, refreshed by UpdateDimensions.
        /// </summary>
        private Float2[] _bodyPolygon;
        private WallViewSizeGizmo _currentGizmo;
        /// <summary>
        /// Height and width are the extents of the axis-aligned box around the projected outline,
        /// not the item's own sides when the outline is rotated.
        /// </summary>
        private float _height;
        /// <summary>
        /// Line through the object centre and the active handle; it is only built when aspect
        /// locking is on and a handle is active.
        /// </summary>
        private LineN<Float2> _lockedAspectSizingLine;
        private float _width;
        private float _zoom;
        /// <summary>
        /// Mouse position minus the grabbed reference point (a handle or the centre). It is
        /// subtracted from every later mouse position, so the reference point follows the drag
        /// rather than the cursor.
        /// </summary>
        protected Distance2 ClickOffset;
        /// <summary>
        /// Reference point after the last accepted step; every move and resize delta is measured
        /// from here.
        /// </summary>
        protected Distance2 StoredPosition;

        public RectangularObjectResizeHelper(T tag, CurrentFace face, Wall wall, Room currentRoom, Func<BoxObjectPositionInfo, Distance2, bool> constraint, IZoomChangeNotifier context, GizmoSet gizmoSet, CoordinateSpace2d coordinateSpace2D) {
            Handle = new WeakEventHandle();
            Tag = tag;
            CurrentInfo = new RectangularObjectEditInfo(Tag.Position.Location.XY(), Tag.Position.Scale.XY(),
                Tag.Position.Rotation);
            CurrentRoom = currentRoom;
            _wall = wall;
            _constraint = constraint;
            this.SubscribeTo(context.ZoomChanged, ZoomChanged);
            _zoom = context.Zoom;
            // Must be assigned before UpdateDimensions, which projects the tag's outline through
            // this space; _zoom is likewise set before RefreshGizmo runs below.
            CoordinateSpace = coordinateSpace2D;
            UpdateDimensions();
            // Handle positions as multiples of half the width and height from the centre: four
            // corners and four edge midpoints.
            var negative11 = new Float2(-1f, -1f);
            var positive11 = new Float2(1f, 1f);
            var positive1Negative1 = new Float2(1f, -1f);
            var negative1Positive1 = new Float2(-1f, 1f);
            var negative10 = new Float2(-1f, 0f);
            var positive10 = new Float2(1f, 0f);
            var positive01 = new Float2(0f, 1f);
            var negative01 = new Float2(0f, -1f);
            if (gizmoSet == GizmoSet.SizeOnly || gizmoSet == GizmoSet.Full) {
                // Each sizing matrix maps a 2D mouse point onto the 3D scale. On top and bottom
                // faces, 2D X feeds scale X through A11 and 2D Y feeds scale Z through A23. The
                // sign matches the handle's side, so dragging outward grows the box, e.g. the (-1,
                // 0) handle dragged by -10 in X gives (-1)(-10) = +10.
                if (face == CurrentFace.Bottom || face == CurrentFace.Top) {
                    var negative11SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = -1,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = -1
                    };
                    var positive11SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 1,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 1
                    };
                    var positive1Negative1SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 1,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = -1
                    };
                    var negative1Positive1SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = -1,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 1
                    };
                    var negative10SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = -1,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 0
                    };
                    var positive10SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 1,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 0
                    };
                    var positive01SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 1
                    };
                    var negative01SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = -1
                    };
                    // Constraint multipliers are -1 on each axis the handle works along and 0
                    // otherwise, whatever its side. CalculateResizeInfo uses them to shift the
                    // location by half the drag.
                    var negative11ConstraintMultiplier = new Float2(-1f, -1f);
                    var positive11ConstraintMultiplier = new Float2(-1f, -1f);
                    var positive1Negative1ConstraintMultiplier = new Float2(-1f, -1f);
                    var negative1Positive1ConstraintMultiplier = new Float2(-1f, -1f);
                    var negative10ConstraintMultiplier = new Float2(-1f, 0f);
                    var positive10ConstraintMultiplier = new Float2(-1f, 0f);
                    var positive01ConstraintMultiplier = new Float2(0f, -1f);
                    var negative01ConstraintMultiplier = new Float2(0f, -1f);
                    _gizmos = new[] {
                        MakeGizmo(negative11SizingMultiplierMatrix, negative11ConstraintMultiplier, negative11),
                        MakeGizmo(positive11SizingMultiplierMatrix, positive11ConstraintMultiplier, positive11),
                        MakeGizmo(positive1Negative1SizingMultiplierMatrix, positive1Negative1ConstraintMultiplier,
                            positive1Negative1),
                        MakeGizmo(negative1Positive1SizingMultiplierMatrix, negative1Positive1ConstraintMultiplier,
                            negative1Positive1),
                        MakeGizmo(negative10SizingMultiplierMatrix, negative10ConstraintMultiplier, negative10),
                        MakeGizmo(positive10SizingMultiplierMatrix, positive10ConstraintMultiplier, positive10),
                        MakeGizmo(positive01SizingMultiplierMatrix, positive01ConstraintMultiplier, positive01),
                        MakeGizmo(negative01SizingMultiplierMatrix, negative01ConstraintMultiplier, negative01)
                    };
                } else if (face == CurrentFace.Left || face == CurrentFace.Right) {
                    // On left and right faces, 2D X feeds scale Y through A12 instead of scale X.
                    // Vertical sizing through A23 matches the top and bottom case.
                    var negative11SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = -1,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = -1
                    };
                    var positive11SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 1,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 1
                    };
                    var positive1Negative1SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 1,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = -1
                    };
                    var negative1Positive1SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = -1,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 1
                    };
                    var negative10SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = -1,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 0
                    };
                    var positive10SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 1,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 0
                    };
                    var positive01SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = 1
                    };
                    var negative01SizingMultiplierMatrix = new GizmoMultiplierMatrix {
                        A11 = 0,
                        A12 = 0,
                        A13 = 0,
                        A21 = 0,
                        A22 = 0,
                        A23 = -1
                    };
                    var negative11ConstraintMultiplier = new Float2(-1f, -1f);
                    var positive11ConstraintMultiplier = new Float2(-1f, -1f);
                    var positive1Negative1ConstraintMultiplier = new Float2(-1f, -1f);
                    var negative1Positive1ConstraintMultiplier = new Float2(-1f, -1f);
                    var negative10ConstraintMultiplier = new Float2(-1f, 0f);
                    var positive10ConstraintMultiplier = new Float2(-1f, 0f);
                    var positive01ConstraintMultiplier = new Float2(0f, -1f);
                    var negative01ConstraintMultiplier = new Float2(0f, -1f);
                    _gizmos = new[] {
                        MakeGizmo(negative11SizingMultiplierMatrix, negative11ConstraintMultiplier, negative11),
                        MakeGizmo(positive11SizingMultiplierMatrix, positive11ConstraintMultiplier, positive11),
                        MakeGizmo(positive1Negative1SizingMultiplierMatrix, positive1Negative1ConstraintMultiplier,
                            positive1Negative1),
                        MakeGizmo(negative1Positive1SizingMultiplierMatrix, negative1Positive1ConstraintMultiplier,
                            negative1Positive1),
                        MakeGizmo(negative10SizingMultiplierMatrix, negative10ConstraintMultiplier, negative10),
                        MakeGizmo(positive10SizingMultiplierMatrix, positive10ConstraintMultiplier, positive10),
                        MakeGizmo(positive01SizingMultiplierMatrix, positive01ConstraintMultiplier, positive01),
                        MakeGizmo(negative01SizingMultiplierMatrix, negative01ConstraintMultiplier, negative01)
                    };
                } else {
                    // Front, back or any other face gets no handles.
                    _gizmos = new WallViewSizeGizmo[0];
                }
            } else {
                // Gizmo sets other than SizeOnly and Full create no handles.
                _gizmos = new WallViewSizeGizmo[0];
            }

            // Shapes go onto the layer once; RefreshGizmo later only relocates them.
            foreach (var gizmo in _gizmos)
                _drawingLayer.AddItem(gizmo.Shape);
            RefreshGizmo();
            // Constraints are tested against the wall's own wall-view outline in the same 2D
            // space.
            ConstraintHelper = new RectangularObjectConstraintHelper(
                WallDrawer.GetWallViewWallPolygon(_wall), coordinateSpace2D);
        }

        public bool IsTransforming => CurrentState == TransformState.Moving || CurrentState == TransformState.Sizing;

        /// <summary>
        /// Write-only. Locking while a handle is active builds a line from the projected centre
        /// through that handle's current location. Mouse points are then snapped to their nearest
        /// point on it. For a corner handle that line is the diagonal, so the width-to-height ratio
        /// is kept. Locking before a handle is grabbed only sets the flag, because
        /// TryStartDragTransforming rebuilds the line on each grab.
        /// </summary>
        public bool AspectLocked {
            set {
                _aspectLocked = value;
                if (_currentGizmo != null && value)
                    _lockedAspectSizingLine =
                        LineN.FromPoints(CoordinateSpace.Project(Tag.Position.Location).ToNativeUnits(),
                            GetGizmoLocation(Tag.Position, _currentGizmo, CoordinateSpace).ToNativeUnits()); //WARNING: Units
            }
        }

        public TransformState CurrentState { get; private set; }

        /// <summary>
        /// Drops the weak zoom subscription, so ZoomChanged no longer fires for this helper.
        /// </summary>
        public void Dispose() {
            Handle.UnsubscribeAll();
            Handle.Dispose();
        }

        public WeakEventHandle Handle { get; private set; }

        public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
            => _drawingLayer;

        /// <summary>
        /// Returns a candidate position without writing it to Tag, and when idle returns
        /// Tag.Position itself rather than a copy. Each step adds the delta since StoredPosition to
        /// the tag's current location or scale. The result therefore follows the cursor only if the
        /// caller applies it to Tag before the next call.
        /// </summary>
        public virtual BoxObjectPositionInfo OnMouseMove(Distance2 world2DPosition, Distance2 unsnappedWorld2DPosition) {
            if (IsTransforming) {
                var newObjectInfo = Tag.Position;
                if (CurrentState == TransformState.Moving) {
                    // Moving starts from the unsnapped point, so the constraint callback sees the
                    // raw drag.
                    newObjectInfo = CalculateMoveInfo(unsnappedWorld2DPosition - ClickOffset);

                    // On a true result ConstraintHelper gets both the snapped and the unsnapped
                    // target. Otherwise the snap is added back afterwards as the
                    // snapped-minus-unsnapped offset, turned into a global vector.
                    if (_constraint(newObjectInfo, Distance2.Zero))
                        newObjectInfo = ConstraintHelper.CalculateFinalPosition(Tag.Position,
                            world2DPosition - ClickOffset, unsnappedWorld2DPosition - ClickOffset, false);
                    else
                        newObjectInfo.Location +=
                            Distance3.FromNativeUnits(
                                CoordinateSpace.ToGlobalSpaceVector((world2DPosition - unsnappedWorld2DPosition)
                                    .ToNativeUnits()));
                    // The projected centre actually reached, after snapping or constraining,
                    // becomes the base for the next delta.
                    StoredPosition = CoordinateSpace.Project(newObjectInfo.Location);
                }
                else {
                    if (CurrentState == TransformState.Sizing) {
                        // Sizing uses the snapped point directly.
                        var sizeInfo = CalculateResizeInfo(world2DPosition - ClickOffset);
                        // A rejected step returns a copy of the current position and leaves
                        // StoredPosition untouched, so the next move still measures from the last
                        // accepted point.
                        if (_constraint(sizeInfo, Distance2.Zero)) {
                            newObjectInfo = new BoxObjectPositionInfo();
                            newObjectInfo.Assign(Tag.Position);
                            return newObjectInfo;
                        }
                        newObjectInfo = new BoxObjectPositionInfo();
                        newObjectInfo.Assign(sizeInfo);
                    }

                    // With aspect locked, the stored point is the line projection, the same point
                    // CalculateResizeInfo sized against.
                    if (_aspectLocked)
                        StoredPosition = Distance2.FromNativeUnits(_lockedAspectSizingLine.GetNearestPoint((world2DPosition - ClickOffset).ToNativeUnits())); //WARNING: Units
                    else
                        StoredPosition = world2DPosition - ClickOffset;
                }

                return newObjectInfo;
            }

            return Tag.Position;
        }

        /// <summary>
        /// ClickOffset, StoredPosition and the active handle keep their values until the next drag
        /// starts.
        /// </summary>
        public void OnMouseUp() {
            CurrentState = TransformState.None;
        }

        /// <summary>
        /// Removes the click offset, so ConstraintHelper tests the reference point rather than the
        /// cursor.
        /// </summary>
        public bool IsConstrained(Distance2 unsnappedPosition, Float2 delta) =>
            ConstraintHelper.IsConstrained(Tag.Position, unsnappedPosition - ClickOffset, delta);

        /// <summary>
        /// While moving, returns every outline point of the box as it would sit at this mouse
        /// position. While sizing, returns only the active handle's location, using the current
        /// position instead when the constraint callback returns true. Returns nothing when idle.
        /// </summary>
        public IEnumerable<Distance2> GetSnappingPoints(Distance2 mousePosition) {
            if (CurrentState == TransformState.Moving) {
                var objectInfo = CalculateMoveInfo(mousePosition - ClickOffset);
                if (_constraint(objectInfo, Distance2.Zero))
                    objectInfo = ConstraintHelper.CalculatePosition(Tag.Position, mousePosition - ClickOffset, false);
                return BoxObjectPositionedItemDrawer.GetWallViewPolygon(objectInfo, CoordinateSpace);
            }

            if (CurrentState == TransformState.Sizing) {
                var objectInfo = CalculateResizeInfo(mousePosition - ClickOffset);
                if (_constraint(objectInfo, Distance2.Zero))
                    objectInfo.Assign(Tag.Position);

                var gizmoPosition = GetGizmoLocation(objectInfo, _currentGizmo, CoordinateSpace);

                return new[] {
                    gizmoPosition
                };
            }

            return Enumerable.Empty<Distance2>();
        }

        /// <summary>
        /// While moving, returns the constrained 3D centre for this mouse position. In any other
        /// state it returns default(Distance3), which can't be told apart from a real zero
        /// location.
        /// </summary>
        public Distance3 GetCenterSnappingPoint(Distance2 mousePosition) {
            if (CurrentState == TransformState.Moving) {
                var objectInfo = ConstraintHelper.CalculatePosition(Tag.Position, mousePosition - ClickOffset, false);
                return objectInfo.Location;
            }

            return default(Distance3);
        }


        /// <summary>
        /// Places each handle at the projected centre plus half the bounding-box size times its
        /// position multiplier. For example, an 800 by 2000 box puts the (1, -1) handle at centre +
        /// (400, -1000). The edit info is built with a zero angle, so RotateAround leaves the point
        /// unturned and handles sit on the axis-aligned box. The current zoom goes to each handle
        /// along with its location.
        /// </summary>
        public void RefreshGizmo() {
            UpdateDimensions();
            var objectInfoIn2DCoordinates =
                new RectangularObjectEditInfo(
                    CoordinateSpace.Project(Tag.Position.Location), new Distance2(
                        Distance.FromNativeUnits(_width), Distance.FromNativeUnits(_height))
                    , Angle.FromDegrees(0));
            foreach (var gizmo in _gizmos) {
                var rotatedGizmoPositionOffset =
                    objectInfoIn2DCoordinates.Size.Scale(0.5f)
                        .ToMM()
                        .Multiply(gizmo.PositionMultiplier);
                var rotatedGizmoPosition =
                    Float2Extensions.RotateAround(
                        objectInfoIn2DCoordinates
                            .Location.ToMM().Add(rotatedGizmoPositionOffset),
                        objectInfoIn2DCoordinates.Location.ToMM(),
                        objectInfoIn2DCoordinates.Rotation);
                gizmo.SetLocation(rotatedGizmoPosition, _zoom);
            }
        }

        /// <summary>
        /// Handles are tested before the body, so a handle lying over the body starts a resize, not
        /// a move. Returns false and changes no state when neither is hit.
        /// </summary>
        public bool TryStartDragTransforming(HitTestResult2D[] hitTestResults, Distance2 mousePosition) {
            var objects =
                HitTestResultExtensions.GetObjects<AttachableGizmo<WallViewSizeGizmo>>(hitTestResults);
            foreach (var result in objects)
                foreach (var gizmo in _gizmos)
                    if (ReferenceEquals(result.DatamodelItem.Gizmo, gizmo)) {
                        // Offset from the handle's exact location, so StoredPosition starts on the
                        // handle itself.
                        ClickOffset = mousePosition -
                                      GetGizmoLocation(Tag.Position, gizmo, CoordinateSpace);
                        //Assume that they clicked the Dimension point with the mouse
                        StoredPosition = mousePosition - ClickOffset;
                        CurrentState = TransformState.Sizing;
                        _currentGizmo = gizmo;
                        // Reassigning rebuilds the aspect line for the newly grabbed handle when
                        // locking is on.
                        AspectLocked = _aspectLocked;
                        return true;
                    }

            if (HitTestResultExtensions.ContainsObject(hitTestResults, Tag)) {
                // For a move the reference point is the projected centre, so StoredPosition starts
                // there.
                var transformPosition = CoordinateSpace.Project(Tag.Position.Location);
                //Assume that they clicked the Center of the object with the mouse
                ClickOffset = mousePosition - transformPosition;

                StoredPosition = mousePosition - ClickOffset;
                CurrentState = TransformState.Moving;
                return true;
            }

            return false;
        }

        /// <summary>
        /// The pickable tag wraps the handle in an AttachableGizmo, which is the object type
        /// TryStartDragTransforming extracts from hit results. The pick tolerance comes from
        /// Settings.
        /// </summary>
        private WallViewSizeGizmo MakeGizmo(GizmoMultiplierMatrix matrix, Float2 constraintMultiplier,
            Float2 positionMultiplier) {
            var polyShape = new PolygonShape {
                Brush = new Brush(Settings.GizmoColor),
                Pen = new Pen(Settings.GizmoStrokeColor)
            };

            var gizmo = new WallViewSizeGizmo(matrix, constraintMultiplier, positionMultiplier,
                new UiAdapterShape<PolygonShape>(
                    polyShape,
                    ZIndexHint.Gizmo));

            gizmo.Shape.Tags.Add(new WallViewSizeGizmoTag<T>(Tag));
            gizmo.Shape.Tags.Add(new PickableShapeTag(new AttachableGizmo<WallViewSizeGizmo>(gizmo, Tag),
                Settings.SizeGizmoPickTolerance));
            gizmo.Shape.Tags.Add(new ColorTag(Settings.ConstructionHighlightColor));
            return gizmo;
        }

        /// <summary>
        /// Maps the 2D delta since StoredPosition to a global vector and adds it to the current
        /// location, copying scale and rotation. For example, StoredPosition (100, 50) and mouse
        /// (130, 50) shift the location by the global image of (30, 0).
        /// </summary>
        private BoxObjectPositionInfo CalculateMoveInfo(Distance2 mousePosition) {
            var delta = (mousePosition - StoredPosition);
            var postMove = Tag.Position.Location +
                           Distance3.FromNativeUnits(CoordinateSpace.ToGlobalSpaceVector(delta.ToNativeUnits()));
            return new BoxObjectPositionInfo {
                Location = postMove,
                Scale = Tag.Position.Scale,
                Rotation = Tag.Position.Rotation
            };
        }

        /// <summary>
        /// Needs an active handle, which only TryStartDragTransforming sets. With aspect locked,
        /// the mouse is first snapped onto the locked line.
        /// </summary>
        private BoxObjectPositionInfo CalculateResizeInfo(Distance2 mousePosition) {
            var finalMousePosition =
                _aspectLocked
                    ? Distance2.FromNativeUnits(
                        _lockedAspectSizingLine.GetNearestPoint(
                            mousePosition
                                .ToNativeUnits())) //WARNING: units
                    : mousePosition;
            // The mouse point and StoredPosition both go through the handle's matrix, and their
            // difference is added to the scale. With the top-face (1, 0) handle, a drag from x=100
            // to x=110 gives (110 - 100, 0, 0) = (10, 0, 0).
            var sizeStart = new Float3(
                finalMousePosition.X.ToNativeUnits() * _currentGizmo.MatrixMultiplier.A11 +
                finalMousePosition.Y.ToNativeUnits() * _currentGizmo.MatrixMultiplier.A21,
                finalMousePosition.X.ToNativeUnits() * _currentGizmo.MatrixMultiplier.A12 +
                finalMousePosition.Y.ToNativeUnits() * _currentGizmo.MatrixMultiplier.A22,
                finalMousePosition.X.ToNativeUnits() * _currentGizmo.MatrixMultiplier.A13 +
                finalMousePosition.Y.ToNativeUnits() * _currentGizmo.MatrixMultiplier.A23);
            var sizeEnd = new Float3(
                StoredPosition.X.ToNativeUnits() *
                _currentGizmo.MatrixMultiplier.A11 +
                StoredPosition.Y.ToNativeUnits() *
                _currentGizmo.MatrixMultiplier.A21,
                StoredPosition.X.ToNativeUnits() *
                _currentGizmo.MatrixMultiplier.A12 +
                StoredPosition.Y.ToNativeUnits() *
                _currentGizmo.MatrixMultiplier.A22,
                StoredPosition.X.ToNativeUnits() *
                _currentGizmo.MatrixMultiplier.A13 +
                StoredPosition.Y.ToNativeUnits() *
                _currentGizmo.MatrixMultiplier.A23);
            var sizeDelta = sizeStart - sizeEnd;
            // The location shift comes from the same two points times the constraint multiplier,
            // mapped to global space. In that example the multiplied x values are -110 and -100, a
            // 2D step of -10.
            var growthAmount = CoordinateSpace
                .ToGlobalSpace(
                    Distance2.FromNativeUnits(finalMousePosition.ToNativeUnits().Multiply(_currentGizmo
                        .ConstraintMultiplier))) - CoordinateSpace
                .ToGlobalSpace(
                    Distance2.FromNativeUnits(StoredPosition.ToNativeUnits().Multiply(_currentGizmo
                        .ConstraintMultiplier)));

            // Rounded to whole native units before halving, so the final shift can be a half unit.
            // Subtracting the halved -10 moves the centre 5 toward the dragged side, so with the
            // scale grown by 10 the opposite edge stays where it was.
            growthAmount = growthAmount.Round(Distance.FromNativeUnits(1f));
            growthAmount = Distance3.FromNativeUnits(growthAmount.ToNativeUnits() / 2);

            var newScale = Tag.Position.Scale + Distance3.FromNativeUnits(sizeDelta);
            var newObjectInfo = new BoxObjectPositionInfo {
                Location = Tag.Position.Location - growthAmount,
                Scale = newScale,
                Rotation = Tag.Position.Rotation
            };
            return newObjectInfo;
        }

        /// <summary>
        /// Called by RefreshGizmo as well as the constructor, so handle placement always uses the
        /// tag's present position.
        /// </summary>
        private void UpdateDimensions() {
            _bodyPolygon =
                Distance2.ToNativeArray(BoxObjectPositionedItemDrawer.GetWallViewPolygon(Tag.Position,
                    CoordinateSpace));
            var worldSpaceRect = BoundingBoxN.FromPoints(_bodyPolygon);
            _width = worldSpaceRect.Width();
            _height = worldSpaceRect.Height();
        }

        /// <summary>
        /// Same placement rule as RefreshGizmo, but for any candidate position, returned in native
        /// units instead of set on a shape. It feeds click offsets, the aspect line and resize
        /// snapping.
        /// </summary>
        private static Distance2 GetGizmoLocation(BoxObjectPositionInfo objectInfo, WallViewSizeGizmo gizmo,
            CoordinateSpace2d coordinateSpace2D) {
            var polygon = BoxObjectPositionedItemDrawer.GetWallViewPolygon(objectInfo, coordinateSpace2D);
            var nativePolygon = Distance2.ToNativeArray(polygon);
            var worldSpaceRect = BoundingBoxN.FromPoints(nativePolygon);
            var width = worldSpaceRect.Width();
            var height = worldSpaceRect.Height();
            var floorPlanPosition = coordinateSpace2D.Project(objectInfo.Location);

            var objectInfoIn2DCoordinates =
                new RectangularObjectEditInfo(floorPlanPosition,
                    new Distance2(Distance.FromNativeUnits(width), Distance.FromNativeUnits(height)),
                    Angle.FromDegrees(0));
            var rotatedGizmoPositionOffset = objectInfoIn2DCoordinates.Size
                .Scale(0.5f)
                .ToNativeUnits()
                .Multiply(gizmo.PositionMultiplier);
            var rotatedGizmoPosition =
                Distance2.FromNativeUnits(
                    Float2Extensions.RotateAround(objectInfoIn2DCoordinates
                            .Location
                            .ToNativeUnits()
                            .Add(rotatedGizmoPositionOffset),
                        objectInfoIn2DCoordinates.Location.ToNativeUnits(), objectInfoIn2DCoordinates.Rotation));
            return rotatedGizmoPosition;
        }

        /// <summary>
        /// Zoom changes re-place the handles, since the current zoom goes into each handle's
        /// location.
        /// </summary>
        private void ZoomChanged(float f) {
            _zoom = f;
            RefreshGizmo();
        }
    }
}
