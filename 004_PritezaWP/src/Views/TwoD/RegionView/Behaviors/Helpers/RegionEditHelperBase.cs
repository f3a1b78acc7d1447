/*
 * Lets the user move, resize and rotate a surface region, and shift its tiling start point, by
 * dragging gizmos drawn on a private drawing layer. The constructor builds the gizmo set that was
 * asked for, and RefreshGizmo places every gizmo from a working copy of the region's transform at
 * the current zoom. A drag is TryStartDragTransforming, which picks the state from hit-test
 * results, then any number of OnMouseMove calls, then TryEndDragTransforming. Each move turns the
 * mouse delta into an incremental AffineTransform, folds it into the working copy and updates a
 * preview outline. When the drag ends, GetResultTransformDelta gives the final delta and
 * TileOffset gives the start-point shift.
 */
using System.Collections.Generic;
using System.Linq;
using Alpha;
using Priteza.WP.Commands;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using Priteza.WP.Shared.DataModel.Tiles;
// ReSharper disable PossibleInvalidOperationException
using Priteza.WP.Views.Helpers;
using Priteza.WP.Views.TwoD.Helpers;
using Priteza.WP.Views.TwoD.Universal.WallFloor;
using Priteza.WP.Views.TwoD.Universal.WallFloor.Helpers.Gizmos;
using Priteza.Geom2D;
using Priteza.Geom2D.Shapes;
using GalmeRel;
using GalmeRel.Measurements;
using GalmeRel._2d.Priteza.Geom2D;

namespace Priteza.WP.Views.TwoD.RegionView.Behaviors.Helpers
{
    /// <summary>
    /// Holds one region's editing state; subclasses supply the delete command and, if they want pin
    /// gizmos, the tiling key points.
    /// </summary>
    public abstract class RegionEditHelperBase : IWeakEventHandleOwner, System.IDisposable
    {
        /// <summary>
        /// Owns every gizmo shape and the preview outline; callers get it through GetDrawingLayer
        /// and must not expect other items in it.
        /// </summary>
        private readonly SimpleDrawingLayer2D _drawingLayer = new SimpleDrawingLayer2D("RectangleRotateResizeHelper");
        private readonly UiAdapterShape<Path> _connectionPath;
        private readonly RotationGizmo _rotationGizmo;
        private readonly SizeGizmo[] _sizeGizmos;
        private readonly List<PinGizmo> _pinGizmos = new List<PinGizmo>();
        private readonly List<UiAdapterShape<Text>> _pinText = new List<UiAdapterShape<Text>>();
        protected readonly ConstructionFace Face;
        protected readonly OffsetGizmo OffsetGizmo;

        /// <summary>
        /// Working copy of the region transform. It is reset from Tag.Transform on refresh, and
        /// during a drag it collects each incremental delta so the gizmos and preview follow the
        /// mouse.
        /// </summary>
        private AffineTransform _manipulatedAreaTransform;
        private IUiAdapterShape<AreaShape> _previewArea;
        private SizeGizmo _sizingGizmo;
        /// <summary>
        /// Mouse position and transform captured when a move, size or rotate drag starts, so
        /// TryEndDragTransforming can replay the whole drag as one delta.
        /// </summary>
        private Distance2 _startingMousePosition;
        private AffineTransform _startingTransform;
        /// <summary>
        /// Last delta computed by OnMouseMove; after TryEndDragTransforming it covers the whole
        /// drag measured from the starting transform.
        /// </summary>
        private AffineTransform _transformDelta;
        private float _zoom;

        /// <summary>
        /// Mouse position the next delta is measured from; OnMouseMove moves it forward after every
        /// step.
        /// </summary>
        protected Distance2 StoredMousePosition;

        protected enum RegionGizmoSet
        {
            None,
            Full,
            SizeOnly,
            OffsetOnly
        }

        protected RegionEditHelperBase(ConstructionFace face, SurfaceRegion tag, IZoomChangeNotifier context, RegionGizmoSet gizmoSet)
        {
            Face = face;
            Handle = new WeakEventHandle();
            // The subscription goes through the weak handle, so Dispose cuts it; each zoom change
            // moves the gizmos again because their screen-sized offsets depend on zoom.
            this.SubscribeTo(context.ZoomChanged, z =>
            {
                _zoom = z;
                RefreshGizmo();
            });
            _zoom = context.Zoom;
            Tag = tag;
            _manipulatedAreaTransform = Tag.Transform.Clone();
            _transformDelta = new AffineTransform();

            // Starts empty rather than null so RefreshGizmo and hit testing can loop over it
            // whatever the gizmo set is.
            _sizeGizmos = new SizeGizmo[0];
            if (gizmoSet != RegionGizmoSet.None)
            {
                if (gizmoSet == RegionGizmoSet.Full || gizmoSet == RegionGizmoSet.SizeOnly)
                {
                    // Eight handles with multipliers of -1, 0 or 1 per axis: four corners plus
                    // four edge midpoints, where a 0 marks an axis the handle does not resize.
                    _sizeGizmos = new[]
                    {
                        MakeGizmo(tag, -1, -1),
                        MakeGizmo(tag, 0, -1),
                        MakeGizmo(tag, 1, -1),
                        MakeGizmo(tag, 1, 0),
                        MakeGizmo(tag, 1, 1),
                        MakeGizmo(tag, 0, 1),
                        MakeGizmo(tag, -1, 1),
                        MakeGizmo(tag, -1, 0)
                    };
                    // The rotation gizmo is made for both Full and SizeOnly; the offset gizmo only
                    // for Full and OffsetOnly.
                    _rotationGizmo = MakeRotationGizmo(tag);

                    if (gizmoSet != RegionGizmoSet.SizeOnly)
                        OffsetGizmo = MakeOffsetGizmo(Tag);
                }
                if (gizmoSet == RegionGizmoSet.OffsetOnly)
                {
                    _sizeGizmos = Enumerable.Empty<SizeGizmo>().ToArray();
                    _rotationGizmo = null;
                    OffsetGizmo = MakeOffsetGizmo(Tag);
                }
                // The connection line only exists with a rotation gizmo, and RefreshGizmo only
                // touches it in that case.
                if (_rotationGizmo != null)
                {
                    _connectionPath = new UiAdapterShape<Path>(new Path(), ZIndexHint.Gizmo, new SecondaryItemTag<SurfaceRegion>(Tag));
                    _connectionPath.Shape.Pen = new Pen(Colors.Black);
                    _drawingLayer.AddItem(_connectionPath);
                }

                foreach (var g in _sizeGizmos)
                    _drawingLayer.AddItem(g.Shape);

                if (_rotationGizmo != null)
                    _drawingLayer.AddItem(_rotationGizmo.Shape);
                if (OffsetGizmo != null)
                    _drawingLayer.AddItem(OffsetGizmo.Shape);
            }
            // Runs even with no gizmos, so pin gizmos from subclasses still appear.
            RefreshGizmo();
        }

        public SurfaceRegion Tag { get; private set; }
        public Distance2 TileOffset { get; private set; }

        /// <summary>
        /// True during any drag; RefreshGizmo uses it to hide pins while the region shape changes.
        /// </summary>
        public bool IsTransforming => CurrentState == TransformState.Moving ||
                                      CurrentState == TransformState.Sizing ||
                                      CurrentState == TransformState.Rotating ||
                                      CurrentState == TransformState.Offseting;

        protected TransformState CurrentState { get; set; }

        /// <summary>
        /// Tells whether the last picked size handle is an edge midpoint, meaning one multiplier is
        /// zero, so only one dimension changes.
        /// </summary>
        public bool MovingEdge
        {
            get
            {
                if (_sizingGizmo == null)
                    return false;
                return MathHelper.EpsilonEquals(_sizingGizmo.MultiplierX, 0, 0.000001f) ||
                       MathHelper.EpsilonEquals(_sizingGizmo.MultiplierY, 0, 0.000001f);
            }
        }

        public bool Offsetting => CurrentState == TransformState.Offseting;

        public bool Rotating => CurrentState == TransformState.Rotating;

        /// <summary>
        /// Drops the zoom subscription made in the constructor; the drawing layer is left to the
        /// caller.
        /// </summary>
        public void Dispose()
        {
            Handle.UnsubscribeAll();
            Handle.Dispose();
        }

        public WeakEventHandle Handle { get; private set; }

        public abstract CommandBase GetRegionDeleteCommand();

        /// <summary>
        /// Only meaningful after a drag: a move, size or rotate end leaves the whole delta against
        /// the transform captured at drag start.
        /// </summary>
        public AffineTransform GetResultTransformDelta()
        {
            return _transformDelta;
        }

        public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
        {
            return _drawingLayer;
        }

        /// <summary>
        /// Resyncs the working transform with the region, for use after the region itself has
        /// changed, and places the gizmos at the given zoom.
        /// </summary>
        public void RefreshActiveRegion(float zoom)
        {
            _manipulatedAreaTransform = Tag.Transform.Clone();
            _zoom = zoom;
            RefreshGizmo();
        }

        /// <summary>
        /// Puts every gizmo where the working transform says. Handle offsets are computed in the
        /// region's local frame, rotated by its angle and added to its center (OffsetX/OffsetY).
        /// </summary>
        private void RefreshGizmo()
        {
            var angle = Angle.FromRadians((float) _manipulatedAreaTransform.Angle);
            var offset = Distance2.FromNativeUnits((float) _manipulatedAreaTransform.OffsetX,
                (float) _manipulatedAreaTransform.OffsetY);
            var size = Distance2.FromNativeUnits((float) _manipulatedAreaTransform.Width, (float) _manipulatedAreaTransform.Height);

            foreach (var g in _sizeGizmos)
            {
                // Despite its name this holds the full size; halving happens next. For a 2000 by
                // 1000 region, handle (1, -1) sits at local (1000, -500) before rotation.
                var halfSize = new Distance2(size.X, size.Y);
                var fromMillimeters = halfSize.Scale(0.5f).ToMM().Multiply(new Float2(g.MultiplierX, g.MultiplierY));
                var location = fromMillimeters.Rotate(angle) + offset.ToNativeUnits();
                g.SetLocation(location, _zoom);
            }
            // Pin gizmos and their labels are rebuilt on every refresh, because the key points can
            // change with the offset.
            foreach (var g in _pinGizmos)
            {
                _drawingLayer.RemoveItem(g.Shape);
            }
            _pinGizmos.Clear();
            foreach (var g in _pinText)
            {
                _drawingLayer.RemoveItem(g);
            }
            _pinText.Clear();
            // Pins show only when idle or while offsetting, so they do not trail a region that is
            // being moved, sized or rotated.
            if (!IsTransforming || Offsetting)
            {
                foreach (var ipp in GetTilingRegionKeyPointsParameters())
                {
                    var pinGizmo = MakePinGizmo(ipp);
                    pinGizmo.SetLocation(ipp.WorldSpaceStartingPoint.ToNativeUnits(), _zoom);
                    _pinGizmos.Add(pinGizmo);
                    _drawingLayer.AddItem(pinGizmo.Shape);
                    var t = MakeText(ipp.Rate, Settings.TilingRegionOffsetKeyPointPriorityTextSize, ipp.WorldSpaceStartingPoint.ToNativeUnits());
                    _pinText.Add(t);
                    _drawingLayer.AddItem(t);
                }    
            }

            // The rotation handle sits outside the top edge along the rotated local (0, -1): half
            // the height plus a fixed screen gap turned into world units at the current zoom, so
            // the gap looks the same at any zoom.
            if (_rotationGizmo != null)
            {
                var halfSize = new Distance2(size.X, size.Y);
                var rotationGizmo = _rotationGizmo;
                {
                    var vector = new Float2(0, -1).Rotate(angle);
                    var multiplier = halfSize.Y.ToMM() / 2 + CoordinateSpaceConverter.ScreenToWorld(Settings.RotationGizmoOffset, _zoom).ToMM();
                    var location = vector * multiplier + offset.ToNativeUnits();
                    rotationGizmo.SetLocation(location, _zoom);
                    var middle = location;
                    // Top-edge midpoint, turned about the center; the connection line runs from it
                    // to the rotation handle.
                    var top = new Float2(offset.X.ToMM(), (offset.Y - size.Y / 2).ToMM())
                        .RotateAround(offset.ToMM(), angle);
                    _connectionPath.Shape.Points = new[] {top, middle};
                }
            }
            if (OffsetGizmo != null)
            {
                var offsetGizmo = OffsetGizmo;
                // The offset gizmo marks the tiling start point, which is stored in the region's
                // local frame and so is rotated and moved by the center.
                var fromMillimeters = Tag.StartingPointOffset.ToNativeUnits().Rotate(angle) + offset.ToNativeUnits();
                offsetGizmo.SetLocation(fromMillimeters, _zoom);
            }
        }

        /// <summary>
        /// Returns the world points a snapping engine should test for a drag step to the given
        /// mouse position. It uses the same math as OnMouseMove but changes no state.
        /// </summary>
        public Distance2[] GetSnappingPoints(Distance2 mousePosition)
        {
            if (CurrentState == TransformState.Offseting)
            {
                // Offsetting: the start point plus this step's local delta, placed against the
                // region center and then turned by the region angle.
                var resultingDelta = CalculateOffsetingInfo(mousePosition - StoredMousePosition);
                var result1 = (Tag.StartingPointOffset + resultingDelta +
                               Distance2.FromNativeUnits(Tag.Transform.Offset.ToWebPlannerVector()))
                    .RotateAround(Distance2.FromNativeUnits(Tag.Transform.Offset.ToWebPlannerVector()),
                        Angle.FromRadians((float) Tag.Transform.Angle));
                return new[] {result1}; 
            }

            // For the other states it builds the transform this step would produce from a clone of
            // the working copy.
            var t = CalculateResizeInfo(mousePosition - StoredMousePosition, out var finalDelta);
            var transform = _manipulatedAreaTransform.Clone();
            transform = AffineTransform.MultiplyTransform(transform, t.Width,
                t.Height, t.Angle, t.Offset);
            if (CurrentState == TransformState.Moving || CurrentState == TransformState.Rotating)
            {
                // Moving and rotating change the whole outline, so all polygon corners are
                // candidates.
                var points = RegionDrawer.GetRectangleRegionPolygon(transform);
                return points.SelectArray(Distance2.FromNativeUnits);
            }
            // An edge handle moves a whole side, so both ends of that side are returned; for a top
            // handle (0, -1) these are local (-1, -1) and (1, -1).
            if (MovingEdge)
            {
                if (MathHelper.EpsilonEquals(_sizingGizmo.MultiplierX, 0, 0.00001f))
                {
                    var result1 = GetPoint(transform, -1, _sizingGizmo.MultiplierY);
                    var result2 = GetPoint(transform, 1, _sizingGizmo.MultiplierY);
                    return new[] {result1, result2};
                }
                else
                {
                    var result1 = GetPoint(transform, _sizingGizmo.MultiplierX, -1);
                    var result2 = GetPoint(transform, _sizingGizmo.MultiplierX, 1);
                    return new[] {result1, result2};
                }
            }
            else
            {
                // A corner handle returns just the dragged corner.
                var result = GetPoint(transform, _sizingGizmo.MultiplierX, _sizingGizmo.MultiplierY);
                return new[] {result};
            }
        }

        /// <summary>
        /// Reports the key-point parameters of the first hit shape that carries a pin tag; with no
        /// pins shown it always returns false.
        /// </summary>
        public bool IsOverPinGizmo(HitTestResult2D[] hitTestResults, out TilingRegionKeyPointParameters parameters)
        {
            if (_pinGizmos.Count > 0)
            {
                var keyPointTag = hitTestResults
                    .Select(t => t.Shape.Tags.FirstOrDefault(tag => tag is TileKeyPointGizmoTag))
                    .FirstOrDefault(t => t != null) as TileKeyPointGizmoTag;
                if (keyPointTag != null)
                {
                    parameters = keyPointTag.Item;
                    return true;
                }
            }
            parameters = null;
            return false;
        }

        /// <summary>
        /// Builds one size handle. Its multipliers go into a tag so other code can tell which
        /// handle was hit, and its pick z-index is one above the region so it wins over the region
        /// body.
        /// </summary>
        private SizeGizmo MakeGizmo(SurfaceRegion tag, float x, float y)
        {
            var shape = new PolygonShape();
            shape.Brush = new Brush(Settings.GizmoColor);
            shape.Pen = new Pen(Settings.GizmoStrokeColor);
            var result = new SizeGizmo(x, y,
                new UiAdapterShape<PolygonShape>(shape, ZIndexHint.Gizmo));
            result.Shape.Tags.Add(new FloorViewSizeGizmoTag<SurfaceRegion>(Tag, new Float2(result.MultiplierX, result.MultiplierY)));
            result.Shape.Tags.Add(new PickableShapeTag(
                new AttachableGizmo<SizeGizmo>(
                    result, tag),
                Settings.SizeGizmoPickTolerance, Face.GetRegionZIndex(Tag) + 1));
            result.Shape.Tags.Add(GetSpecificGizmoTags());
            return result;
        }

        /// <summary>
        /// Builds the pie-shaped rotation handle, pickable one level above the region.
        /// </summary>
        private RotationGizmo MakeRotationGizmo(SurfaceRegion
            tag)
        {
            var brush = new Brush(Settings.RotatorGizmoColor);
            var shape = new UiAdapterShape<Pie>(new Pie
            {
                Brush = brush,
                Pen = new Pen(Colors.Black)
            }, ZIndexHint.Gizmo);
            var result = new RotationGizmo(shape);
            shape.Tags.Add(new RotateGizmoTag<SurfaceRegion>(Tag));
            shape.Tags.Add(
                new PickableShapeTag(new AttachableGizmo<RotationGizmo>(
                        result, tag),
                    Settings.RotateGizmoPickTolerance,
                    Face.GetRegionZIndex(Tag) + 1));
            shape.Tags.Add(GetSpecificGizmoTags());
            return result;
        }

        /// <summary>
        /// The offset gizmo is an unfilled ring picked two levels above the region, so it wins
        /// where it overlaps the size or rotation handles.
        /// </summary>
        private OffsetGizmo MakeOffsetGizmo(SurfaceRegion tag)
        {
            var brush = new Brush(Colors.Empty);
            var shape = new UiAdapterShape<Pie>(new Pie
            {
                Brush = brush,
                Pen = new Pen(Settings.RegionOffsetGizmoColor, Settings.RegionOffsetPenWidth)
            }, ZIndexHint.HighlightedGizmo);
            var result = new OffsetGizmo(shape);
            shape.Tags.Add(new RotateGizmoTag<SurfaceRegion>(Tag));
            shape.Tags.Add(
                new PickableShapeTag(new AttachableGizmo<OffsetGizmo>(
                        result, tag),
                    Settings.OffsetGizmoPickTolerance, Face.GetRegionZIndex(Tag) + 2));
            shape.Tags.Add(GetSpecificGizmoTags());
            return result;
        }

        /// <summary>
        /// Builds a pin for one key point; the tag holds the parameters that IsOverPinGizmo hands
        /// back.
        /// </summary>
        private PinGizmo MakePinGizmo(TilingRegionKeyPointParameters parameters)
        {
            var brush = new Brush(Settings.RegionPinOffsetGizmoColor);
            var shape = new UiAdapterShape<Pie>(new Pie
            {
                Brush = brush,
                Pen = new Pen(Settings.RegionPinOffsetGizmoColor, 0)
            }, ZIndexHint.Gizmo);
            var result = new PinGizmo(shape);
            shape.Tags.Add(new TileKeyPointGizmoTag(parameters));
            shape.Tags.Add(
                new PickableShapeTag(new AttachableGizmo<PinGizmo>(
                        result, Tag),
                    Settings.RegionOffsetGizmoRadius, Face.GetRegionZIndex(Tag) + 1));
            return result;
        }

        
        /// <summary>
        /// Builds the number label beside a pin. It is shifted by the key-point radius turned into
        /// world units at the current zoom, so it clears the pin at any zoom.
        /// </summary>
        private UiAdapterShape<Text> MakeText(int n, int size, Float2 position)
        {
            var brush = new Brush(Colors.Black);
            var shape = new Text
            {
                TheText = n.ToString(),
                BasePoint = position + new Float2(CoordinateSpaceConverter.ScreenToWorld(Settings.RegionOffsetKeyPointRadius, _zoom).ToNativeUnits()),      
                Brush = brush,
                BasePointPosition = BasePointPosition.TopLeft,
                Size = size
            };
            var result = new UiAdapterShape<Text>(shape, ZIndexHint.Gizmo)
            {
                Tags =
                {
                    new TileKeyPointTextTag()
                }
            };
            return result;
        }

        private IEnumerable<IShapeTag> GetSpecificGizmoTags()
        {
            yield return new ColorTag(Settings.ConstructionHighlightColor);
        }

        /// <summary>
        /// During sizing, a line from the region center along the dragged handle's rotated
        /// multiplier direction, as the path the handle is held to; null in every other state.
        /// </summary>
        public LineN<Float2> GetMovingLine()
        {
            if (CurrentState == TransformState.Sizing)
            {
                var p0 = Tag.Transform.Offset.ToWebPlannerVector();
                var v = new Float2(_sizingGizmo.MultiplierX, _sizingGizmo.MultiplierY).Rotate(
                    Angle.FromRadians((float) Tag.Transform.Angle));
                return new LineN<Float2>(p0, v);
            }
            return null;
        }

        /// <summary>
        /// For move, size and rotate it rewinds to the drag-start mouse position and transform, so
        /// the final OnMouseMove computes one delta for the whole drag. Offsetting captured no
        /// start data and is not rewound. Returns the state the drag had and clears the preview.
        /// </summary>
        public TransformState TryEndDragTransforming(Distance2 position)
        {
            if (CurrentState != TransformState.Offseting)
            {
                StoredMousePosition = _startingMousePosition;
                _manipulatedAreaTransform = _startingTransform;
            }
            OnMouseMove(position);
            var result = CurrentState;
            CurrentState = TransformState.None;
            RemovePreviewArea();
            return result;
        }

        /// <summary>
        /// Picks the drag kind in priority order: size handle, rotation handle, offset gizmo, then
        /// the region body for a move. A hit on a pin starts no drag, and neither does a miss on
        /// the region.
        /// </summary>
        public virtual bool TryStartDragTransforming(HitTestResult2D[] hitTestResults,
            Distance2 mousePosition)
        {
            var hitResults1 = hitTestResults.GetObjects<AttachableGizmo<SizeGizmo>>();
            foreach (var result in hitResults1)
                foreach (var sizeGizmo in _sizeGizmos)
                {
                    if (ReferenceEquals(result.DatamodelItem.Gizmo, sizeGizmo))
                    {
                        CurrentState = TransformState.Sizing;
                        StoredMousePosition = mousePosition;
                        // Size, rotate and move drags save start data and show the preview; an
                        // offset drag records only the mouse position.
                        CreateTemporaryEditData(mousePosition);
                        // Set after CreateTemporaryEditData. Nothing before the first mouse move
                        // reads it.
                        _sizingGizmo = sizeGizmo;
                        return true;
                    }
                }
            if (_rotationGizmo != null)
            {
                var hitResults2 = hitTestResults.GetObjects<AttachableGizmo<RotationGizmo>>();
                foreach (var result in hitResults2)
                {
                    if (ReferenceEquals(result.DatamodelItem.Gizmo, _rotationGizmo))
                    {
                        CurrentState = TransformState.Rotating;
                        CreateTemporaryEditData(mousePosition);
                        return true;
                    }
                }
            }
            if (OffsetGizmo != null)
            {
                var hitResults2 = hitTestResults.GetObjects<AttachableGizmo<OffsetGizmo>>();
                foreach (var result in hitResults2)
                {
                    if (ReferenceEquals(result.DatamodelItem.Gizmo, OffsetGizmo))
                    {
                        CurrentState = TransformState.Offseting;
                        StoredMousePosition = mousePosition;
                        return true;
                    }
                }
            }
            if (_pinGizmos != null && IsOverPinGizmo(hitTestResults, out var parameters))
            {
                return false;
            }
            if (!hitTestResults.ContainsObject(Tag))
                return false;

            CurrentState = TransformState.Moving;
            CreateTemporaryEditData(mousePosition);
            return true;
        }

        /// <summary>
        /// Does nothing while idle. Offsetting only updates TileOffset; other states fold the delta
        /// into the working transform and preview. The stored mouse position then moves on, so each
        /// call handles only the movement since the previous one.
        /// </summary>
        public TransformState OnMouseMove(Distance2 position)
        {
            if (CurrentState == TransformState.None)
                return CurrentState;
            if (CurrentState == TransformState.Offseting)
            {
                TileOffset = CalculateOffsetingInfo(position - StoredMousePosition);
            }
            else
            {
                var resultingDelta =
                    CalculateResizeInfo(position - StoredMousePosition, out var finalDelta);
                // Sizing can clamp or drop part of the delta, so the stored position moves only by
                // what was applied and the handle stays under the mouse's effective position.
                position = StoredMousePosition + finalDelta;
                _transformDelta = resultingDelta;
                UpdatePreviewArea();
            }
            RefreshGizmo();
            StoredMousePosition = position;
            return CurrentState;
        }


        private void CreateTemporaryEditData(Distance2 mousePosition)
        {
            _startingTransform = Tag.Transform.Clone();
            AddPreviewArea();
            _startingMousePosition = mousePosition;
            StoredMousePosition = mousePosition;
        }

        /// <summary>
        /// Default of no key points, so no pin gizmos appear unless a subclass supplies some.
        /// </summary>
        protected virtual TilingRegionKeyPointParameters[] GetTilingRegionKeyPointsParameters()
        {
            return new TilingRegionKeyPointParameters[0];
        }

        /// <summary>
        /// Sends the delta to the math for the current state; calling it while idle or offsetting
        /// throws.
        /// </summary>
        private AffineTransform CalculateResizeInfo(Distance2 delta, out Distance2 constrainedDelta)
        {
            if (CurrentState == TransformState.Moving)
            {
                constrainedDelta = delta;
                return CalculateMovingInfo(delta);
            }
            if (CurrentState == TransformState.Sizing)
            {
                return CalculateSizingInfo(delta, out constrainedDelta);
            }
            if (CurrentState == TransformState.Rotating)
            {
                constrainedDelta = delta;
                return CalculateRotationInfo(delta);
            }
            throw new System.InvalidOperationException();
        }

        /// <summary>
        /// Turns a world delta into the region's local frame by rotating it by minus the region
        /// angle.
        /// </summary>
        private Distance2 CalculateOffsetingInfo(Distance2 delta)
        {
            var resultingDelta = delta.RotateAround(Distance2.Zero,
                -Angle.FromRadians((float) Tag.Transform.Angle));
            return resultingDelta;
        }

        private AffineTransform CalculateMovingInfo(Distance2 delta)
        {
            return AffineTransform.GetTranslateInstance(new Vector2D(delta.X.ToNativeUnits(), delta.Y.ToNativeUnits()));
        }

        /// <summary>
        /// Resizes about the opposite side. For a 1000-wide region dragged 100 to the right with
        /// handle (1, 0), dw is 100, the width becomes 1100, the X scale is 1.1 and the center
        /// moves 50 so the left edge stays put.
        /// </summary>
        private AffineTransform CalculateSizingInfo(Distance2 delta, out Distance2 finalDelta)
        {
            var angle = Angle.FromRadians((float) _manipulatedAreaTransform.Angle);
            var offset = Distance2.FromNativeUnits((float) _manipulatedAreaTransform.OffsetX,
                (float) _manipulatedAreaTransform.OffsetY);
            var size = Distance2.FromNativeUnits((float) _manipulatedAreaTransform.Width, (float) _manipulatedAreaTransform.Height);

            // Both points are turned back into the region's local frame about its center, so dw
            // and dh are moves along the region's own axes.
            var movedPoint = (StoredMousePosition + delta).RotateAround(offset, -angle);
            var basePoint = StoredMousePosition.RotateAround(offset, -angle);

            // The absolute multiplier zeroes the axis an edge handle does not control; the signed
            // multiplier below makes dragging a left or top handle outward grow the size.
            var dw = (movedPoint.X - basePoint.X) * System.Math.Abs(_sizingGizmo.MultiplierX);
            var dh = (movedPoint.Y - basePoint.Y) * System.Math.Abs(_sizingGizmo.MultiplierY);

            var newSizeX = size.X + dw * _sizingGizmo.MultiplierX;
            var newSizeY = size.Y + dh * _sizingGizmo.MultiplierY;

            // A move that would shrink a side below the minimum drops that axis for this step
            // instead of clamping it.
            if (newSizeX < Settings.MinimumRegionSize)
                dw = Distance.Zero;
            if (newSizeY < Settings.MinimumRegionSize)
                dh = Distance.Zero;

            var displayDelta = new Distance2(dw, dh);

            var result = size + displayDelta * new Float2(_sizingGizmo.MultiplierX, _sizingGizmo.MultiplierY);

            // Half the applied growth, turned back into world space, is the center shift; the
            // whole growth becomes the constrained mouse delta.
            var rotated = displayDelta.RotateAround(Distance2.Zero, angle);
            var shift = new Vector2D(rotated.X.ToNativeUnits() / 2f, rotated.Y.ToNativeUnits() / 2f);
            finalDelta = rotated;

            var scaling = result / size;
            return AffineTransform.CreateTransform(scaling.X, scaling.Y, 0, shift);
        }

        /// <summary>
        /// Maps a local handle position given as multipliers of half the size to world coordinates
        /// by adding the center and turning about it.
        /// </summary>
        private static Distance2 GetPoint(AffineTransform transform, float mx, float my)
        {
            var size = Distance2.FromNativeUnits((float)transform.Width, (float)transform.Height);
            var offset = Distance2.FromNativeUnits((float)transform.OffsetX, (float)transform.OffsetY);
            var angle = Angle.FromRadians((float)transform.Angle);
            return new Distance2(size.X / 2 * mx + offset.X, size.Y / 2 * my + offset.Y).RotateAround(offset, angle);
        }

        /// <summary>
        /// Uses the absolute mouse angle about the region center after a quarter turn (CwOrt), then
        /// subtracts the working transform's angle so the result is a step from the current
        /// rotation.
        /// </summary>
        private AffineTransform CalculateRotationInfo(Distance2 delta)
        {
            var center = Distance2.FromNativeUnits((float) Tag.Transform.OffsetX,
                (float) Tag.Transform.OffsetY);
            var angle = (StoredMousePosition - center + delta).ToNativeUnits().CwOrt().GetPolarAngle();
            return AffineTransform.GetRotateInstance(angle.ToRadians() - _manipulatedAreaTransform.Angle);
        }

        /// <summary>
        /// The preview starts from the region's original area with hover and selection styling; it
        /// exists only during move, size and rotate drags.
        /// </summary>
        private void AddPreviewArea()
        {
            var shape = new AreaShape();
            shape.Area = Tag.OriginalArea;
            shape.Pen = new Pen(Settings.RegionHoveredStrokeColor, 1);
            shape.Brush = new Brush(Settings.RegionSelectedFillColor);
            _previewArea = new UiAdapterShape<AreaShape>(shape,
                ZIndexHint.Gizmo, new RegionCreationPreviewTag());
            _drawingLayer.AddItem(_previewArea);
        }

        /// <summary>
        /// Takes the preview back through the inverse of the current working transform, folds in
        /// the latest delta, then applies the new transform, so deltas add up without drift in the
        /// preview.
        /// </summary>
        private void UpdatePreviewArea()
        {
            var p1 = _previewArea.Shape.Area.InverseTransform(_manipulatedAreaTransform);
            _manipulatedAreaTransform = AffineTransform.MultiplyTransform(_manipulatedAreaTransform, _transformDelta.Width, _transformDelta.Height, _transformDelta.Angle, _transformDelta.Offset);
            _previewArea.Shape.Area = p1.Transform(_manipulatedAreaTransform);
        }

        /// <summary>
        /// Safe to call with no preview, for example at the end of an offset drag.
        /// </summary>
        private void RemovePreviewArea()
        {
            if (_previewArea != null)
            {
                _drawingLayer.RemoveItem(_previewArea);
                _previewArea = null;
            }
        }
    }
}
