/*
 * Draws one linear dimension between two points as shapes in its own layer: two extension handles,
 * a sizing line parallel to the segment, an arrowhead at each end of that line and a rotated label
 * at the midpoint. The dimension type fixes screen-space sizes, and IndependentLength turns them
 * into world lengths at the current zoom so the marks keep their screen size. The constructor
 * picks the preset, decides whether the text is flipped, builds the shapes and adds them to the
 * layer. UpdateZoom recomputes every shape's geometry in place.
 */
using System;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;

namespace Priteza.WP.Views.TwoD.Dimensions.Helpers
{
    public class Dimension2D
    {
        private readonly IDimensionEditEventSubscriber _clickEventSubscriber;

        private readonly SimpleDrawingLayer2D _layer = new SimpleDrawingLayer2D("dimension layer");

        private readonly Action<Distance> _onTextChanged;

        private BasePointPosition _textBasePointPosition;
        private BasePointPosition _reverseTextBasePointPosition;
        private Float4 _dimensionsColor;
        private Float4 _dimensionsTextColor;

        private Angle _arrowAngle;
        private Distance _arrowSize;
        private Distance _baseOffset;
        /// <summary>
        /// A world-space gap from the measured points, added unscaled to the zoom-scaled
        /// _baseOffset in GetBaseOffset.
        /// </summary>
        private Distance _baseOffsetWorld;
        private Action<Distance> _editCallback;
        private Distance _handleLength;
        private UiAdapterShape<PolygonShape> _leftArrow;
        private UiAdapterShape<Path> _leftHandle;
        private Distance _lineOffset;
        private Distance2 _point1;
        private Distance2 _point2;
        /// <summary>
        /// True when the segment runs right to left. The label then takes its rotation from the
        /// opposite direction and uses the reverse offset and base point.
        /// </summary>
        private bool _reverse;
        private UiAdapterShape<PolygonShape> _rightArrow;
        private UiAdapterShape<Path> _rightHandle;
        private UiAdapterShape<Path> _sizingLine;
        private string _text;
        private Distance _textOffset;
        private Distance _reverseTextOffset;
        private UiAdapterShape<Text> _textShape;
        private float _zoom;

        public Dimension2D(
            DimensionType type,
            string text,
            Distance2 point1,
            Distance2 point2,
            Distance baseOffsetWorld,
            Float4 dimensionColor,
            Float4 dimensionsTextColor,
            float zoom,
            Action<Distance> onTextChanged = null,
            IDimensionEditEventSubscriber clickEventSubscriber = null)
        {
            _text = text;
            _point1 = point1;
            _point2 = point2;
            // Must run before the reverse test below, because that test copies _reverseTextOffset,
            // which this call sets.
            SetDimensionType(type);
            _zoom = zoom;

            _onTextChanged = onTextChanged;
            _clickEventSubscriber = clickEventSubscriber;

            _baseOffsetWorld = baseOffsetWorld;

            _dimensionsColor = dimensionColor;
            _dimensionsTextColor = dimensionsTextColor;

            // Rounding to two decimals keeps a nearly vertical segment from counting as reversed:
            // an X of -0.001 becomes 0 and fails the test. A segment from (10,0) to (0,0) has an X
            // of -1 and is reversed.
            var unreversedDirection = point1.ToNativeUnits().DirectionTo(point2.ToNativeUnits()).Round(2);
            if (unreversedDirection.X < 0)
            {
                _reverse = true;
                _textOffset = _reverseTextOffset;
            }
            CreateUnidirectionalDimensionsShapes();
        }

        public IDrawingLayer<IUiAdapterShape> GetDrawingLayer()
        {
            return _layer;
        }

        public void UpdateZoom(float zoom)
        {
            _zoom = zoom;
            UpdateShapes();
        }

        private Float2[] CalculateHandlePoints(Float2 lineNormal, Distance2 point)
        {
            float l1 = GetBaseOffset();
            // Example with the Default preset, zero world offset and a zoom where screen and world
            // lengths match: the handle runs from 1 mm to 10 mm off the point along the normal.
            float l2 = GetBaseOffset() + IndependentLength(_handleLength).ToMM();
            Float2 P = point.ToMM();
            var sp = P + lineNormal * l1;
            var ep = P + lineNormal * l2;
            return new[] { sp, ep };
        }

        private Float2[] CalculateSizingLinePoints(Float2 p1, Float2 p2, Float2 lineNormal)
        {
            // With the same preset the sizing line sits 1 + 6 = 7 mm off the segment, so each
            // handle reaches 3 mm beyond it.
            float l = GetBaseOffset() + IndependentLength(_lineOffset).ToMM();
            Float2 p3 = p1 + lineNormal * l;
            Float2 p4 = p2 + lineNormal * l;
            return new[] { p3, p4 };
        }

        private PolygonShape CreateArrowPolygon()
        {
            return new PolygonShape
            {
                Pen = new Pen(_dimensionsColor, 0),
                Brush = new Brush(_dimensionsColor)
            };
        }

        private void CreateUnidirectionalDimensionsShapes()
        {
            _leftHandle = new UiAdapterShape<Path>(new Path { Pen = new Pen(_dimensionsColor) },
                ZIndexHint.Dimension, new LeftDimensionHandleTag());

            _rightHandle = new UiAdapterShape<Path>(new Path { Pen = new Pen(_dimensionsColor) },
                ZIndexHint.Dimension, new RightDimensionHandleTag());

            _sizingLine = new UiAdapterShape<Path>(new Path { Pen = new Pen(_dimensionsColor, 1f) },
                ZIndexHint.Dimension, new DimensionSizingLineTag());

            _leftArrow = new UiAdapterShape<PolygonShape>(CreateArrowPolygon(), ZIndexHint.Dimension, new DimensionLeftArrowTag());

            _rightArrow = new UiAdapterShape<PolygonShape>(CreateArrowPolygon(), ZIndexHint.Dimension, new DimensionRightArrowTag());

            var basePointPosition = _reverse ? _reverseTextBasePointPosition : _textBasePointPosition;

            var text = new Text { Size = Settings.DimensionsTextSize, Brush = new Brush(_dimensionsTextColor), BasePointPosition = basePointPosition };
            _textShape = new UiAdapterShape<Text>(text, ZIndexHint.Dimension, new DimensionTextTag(string.Empty));

            // A non-null onTextChanged needs a non-null subscriber, since both default to null and
            // the subscriber is used without a check.
            if (_onTextChanged != null)
            {
                text.IsEditable = true;
                // Kept in a field so the delegate lives as long as this object, even if the
                // subscriber holds it only weakly.
                _editCallback = newDistance =>
                {
                    _onTextChanged(newDistance);
                };
                _clickEventSubscriber.Subscribe(_textShape, _editCallback);
            }
            UpdateShapes();

            _layer.AddItem(_leftHandle);
            _layer.AddItem(_rightHandle);
            _layer.AddItem(_leftArrow);
            _layer.AddItem(_rightArrow);
            _layer.AddItem(_sizingLine);
            _layer.AddItem(_textShape);
        }

        private Float2[] GetArrowPolygonPath(Float2 direction, Float2 attachmentPoint)
        {
            // The tip sits at attachmentPoint and the two back corners lie arrowSize behind it,
            // turned by plus and minus _arrowAngle. Default arrows are therefore 4 mm long with a
            // 20-degree tip, and BareBottom's zero size collapses them to a point.
            Float2 originalPoint = -direction * IndependentLength(_arrowSize).ToMM();
            Float2 leftHandPoint = (attachmentPoint + originalPoint.Rotate(_arrowAngle));
            Float2 rightHandPoint = (attachmentPoint + originalPoint.Rotate(-_arrowAngle));
            return new[] { attachmentPoint, leftHandPoint, rightHandPoint };
        }

        private float GetBaseOffset()
        {
            return (_baseOffsetWorld + IndependentLength(_baseOffset)).ToMM();
        }

        /// <summary>
        /// Preset sizes are screen lengths; this converts them to world lengths for the current
        /// zoom.
        /// </summary>
        private Distance IndependentLength(Distance l)
        {
            return CoordinateSpaceConverter.ScreenToWorld(l, _zoom);
        }

        /// <summary>
        /// Inline puts the sizing line on the segment with no handles. BareBottom also drops the
        /// arrows and shifts the text 0.05 cm against the normal, using a Top base point that
        /// switches to Bottom when reversed. Any other type throws.
        /// </summary>
        private void SetDimensionType(DimensionType type)
        {
            switch (type)
            {
                case DimensionType.Default:
                    _baseOffset = Distance.FromCM(0.1f);
                    _handleLength = Distance.FromCM(0.9f);
                    _lineOffset = Distance.FromCM(0.6f);
                    _arrowSize = Distance.FromMM(4);
                    _arrowAngle = Angle.FromDegrees(10);
                    _textOffset = Distance.FromCM(0.1f);
                    _reverseTextOffset = -Distance.FromCM(0.1f);
                    _textBasePointPosition = BasePointPosition.Bottom;
                    _reverseTextBasePointPosition = BasePointPosition.Bottom;
                    break;

                case DimensionType.Inline:
                    _baseOffset = Distance.FromCM(0);
                    _handleLength = Distance.FromCM(0);
                    _lineOffset = Distance.FromCM(0);
                    _arrowSize = Distance.FromMM(4);
                    _arrowAngle = Angle.FromDegrees(10);
                    _textOffset = Distance.FromCM(0.1f);
                    _reverseTextOffset = -Distance.FromCM(0.1f);
                    _textBasePointPosition = BasePointPosition.Bottom;
                    _reverseTextBasePointPosition = BasePointPosition.Bottom;

                    break;
                case DimensionType.BareBottom:
                    _baseOffset = Distance.FromCM(0);
                    _handleLength = Distance.FromCM(0);
                    _lineOffset = Distance.FromCM(0);
                    _arrowSize = Distance.FromMM(0);
                    _arrowAngle = Angle.FromDegrees(0);
                    _textOffset = -Distance.FromCM(0.05f);
                    _reverseTextOffset = -Distance.FromCM(0.05f);
                    _textBasePointPosition = BasePointPosition.Top;
                    _reverseTextBasePointPosition = BasePointPosition.Bottom;
                    break;


                default:
                    throw new ArgumentOutOfRangeException("type");
            }
        }

        private void UpdateShapes()
        {
            var p1 = _point1.ToMM();
            var p2 = _point2.ToMM();

            Float2 direction = p1.DirectionTo(p2);
            // Handles, sizing line and text are all offset along this perpendicular, so swapping
            // the two points moves the dimension to the other side of the segment.
            Float2 lineNormal = direction.CcwOrt();

            _leftHandle.Shape.Points = CalculateHandlePoints(lineNormal, _point1);
            _rightHandle.Shape.Points = CalculateHandlePoints(lineNormal, _point2);

            Float2[] sizingLinePoints = CalculateSizingLinePoints(p1, p2, lineNormal);
            Float2 sizingLineP1 = sizingLinePoints[0];
            Float2 sizingLineP2 = sizingLinePoints[1];

            _sizingLine.Shape.Points = new[] { sizingLineP1, sizingLineP2 };
            // The left arrow gets the reversed direction so that both arrowheads point outward,
            // toward the ends of the sizing line.
            _leftArrow.Shape.Path = GetArrowPolygonPath(-direction, sizingLineP1);
            _rightArrow.Shape.Path = GetArrowPolygonPath(direction, sizingLineP2);

            Float2 baseLinePoint = (p1 + p2) / 2;
            // Text sits at the midpoint, pushed along the normal by the base offset plus the line
            // and text offsets. Default gives 1 + 6 + 1 = 8 mm when screen and world lengths
            // match, or 6 mm when reversed.
            _textShape.Shape.BasePoint = baseLinePoint + lineNormal * (GetBaseOffset() + IndependentLength(_lineOffset + _textOffset).ToMM());
            _textShape.Shape.TheText = _text;
            // Taking the angle of the opposite direction keeps the label readable on right-to-left
            // segments.
            if (_reverse)
            {
                _textShape.Shape.Rotation = (-direction).GetPolarAngle();
            }
            else
            {
                _textShape.Shape.Rotation = direction.GetPolarAngle();
            }
            _textShape.UpdateTags(new DimensionTextTag(_text));
        }
    }
}
