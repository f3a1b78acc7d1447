/*
 * Draws an angle marker as a pie arc of fixed on-screen radius at a world position, with a text
 * label placed beyond it along the bisector of the two directions. The constructor stores the
 * geometry and colours, then builds both shapes and adds them to its layer. UpdateZoom recomputes
 * sizes and placement so that screen-based offsets stay constant as the view zooms. When an
 * angle-change callback is given, the label is made editable and registered with the subscriber.
 */
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using Priteza.WP.Shared;
using Priteza.WP.Shared.DataModel;
using System;
using Priteza.WP.Views.TwoD.Dimensions.Helpers;

namespace Priteza.WP.Views.TwoD.Dimensions
{
	public class AngleDimension
	{
		private readonly Distance _angleRadius;
		private readonly Distance _angleOffset;
		private readonly Distance _baseOffset;
		private readonly Distance _baseOffsetWorld;
		private readonly IAngleEditEventSubscriber _clickEventSubscriber;
		private readonly Float4 _dimensionsColor;
		private readonly Float4 _dimensionsTextColor;
		private readonly Action<Angle> _onAngleChanged;
		private readonly string _text;
		private readonly SimpleDrawingLayer2D _layer = new SimpleDrawingLayer2D("dimension layer");
		private readonly BasePointPosition _textBasePointPosition;
		private readonly Distance _textOffset;
		private Angle _angle;
		private UiAdapterShape<Pie> _anglePie;
		private Float2 _direction0;
		private Float2 _direction1;
		private Action<Angle> _editCallback;
		private Distance2 _position;
		private UiAdapterShape<Text> _textShape;
		private float _zoom;

		public AngleDimension(string text,
			Distance2 position,
			Float2 vector0,
			Float2 vector1,
			Distance baseOffsetWorld,
			Float4 dimensionColor,
			Float4 dimensionsTextColor,
			bool isClockwize,
			float zoom,
			Action<Angle> onAngleChanged = null,
			IAngleEditEventSubscriber clickEventSubscriber = null)
		{
			// These offsets and the radius are screen lengths, which IndependentLength turns into
			// world lengths at the current zoom.
			_baseOffset = Distance.FromCM(0.1f);
			_angleOffset = Distance.FromCM(0.6f);
			_textOffset = Distance.FromCM(0.1f);
			_angleRadius = Distance.FromMM(5);
			_textBasePointPosition = BasePointPosition.Middle;

			_text = text;

			_position = position;
			// When not clockwise the directions are swapped, so the arc always runs from
			// _direction0 to _direction1.
			if (isClockwize)
			{
				_direction0 = vector0;
				_direction1 = vector1;
			}
			else
			{
				_direction0 = vector1;
				_direction1 = vector0;
			}

			_zoom = zoom;
			_onAngleChanged = onAngleChanged;
			_clickEventSubscriber = clickEventSubscriber;

			_baseOffsetWorld = baseOffsetWorld;
			_dimensionsColor = dimensionColor;
			_dimensionsTextColor = dimensionsTextColor;

			CreateAngleDimensionsShapes();
		}

		public IDrawingLayer<IUiAdapterShape> GetDrawingLayer() => _layer;
		public void UpdateZoom(float zoom)
		{
			_zoom = zoom;
			UpdateShapes();
		}

		private void CreateAngleDimensionsShapes()
		{
			// The radius of 100 is replaced by UpdateShapes before the pie is added to the layer.
			var shape = new Pie
			{
				Brush = new Brush(Colors.Empty),
				Pen = new Pen(_dimensionsColor),
				RadiusX = 100,
				RadiusY = 100
			};

			_anglePie = new UiAdapterShape<Pie>(shape, ZIndexHint.Dimension, new AngleDimensionTag());

			var textShape = new Text
			{
				Size = Settings.DimensionsTextSize,
				Brush = new Brush(_dimensionsTextColor),
				BasePointPosition = _textBasePointPosition,
			};

			_textShape =
				new UiAdapterShape<Text>(textShape, ZIndexHint.Dimension, new AngleDimensionTextTag(string.Empty));


			// clickEventSubscriber is used without a null check here, so it must be supplied
			// whenever onAngleChanged is.
			if (_onAngleChanged!= null)
			{
				textShape.IsEditable = true;

				_editCallback = (Angle newAngle) =>
				{
					_onAngleChanged(newAngle);
				};
				_clickEventSubscriber.Subscribe(_textShape, _editCallback);
			}

			// The geometry is set before the shapes join the layer.
			UpdateShapes();

			_layer.AddItem(_anglePie);
			_layer.AddItem(_textShape);
		}

		private float GetBaseOffset()
		{
			// The world base offset plus a screen-fixed gap converted at the current zoom, in
			// millimetres.
			return (_baseOffsetWorld + IndependentLength(_baseOffset)).ToMM();
		}

		private Distance IndependentLength(Distance l)
		{
			return CoordinateSpaceConverter.ScreenToWorld(l, _zoom);
		}

		private void UpdateShapes()
		{
			var location = _position.ToMM();

			var a0 = _direction0.GetAngle(Float2.UnitY);
			var a1 = _direction1.GetAngle(Float2.UnitY);

			// Angles from +Y are shifted by 180 degrees and wrapped, and if the end falls below
			// the start it gains 360 so the sweep is positive. For example, a0 = 90 and a1 = -90
			// give 270 and 90, then 450, so da = 180 and the midpoint am = 360.
			var sa0 = ((a0.ToDegrees() + 180) % 360f);
			var sa1 = ((a1.ToDegrees() + 180) % 360f);
			if (sa1 < sa0)
				sa1 += 360f;

			a0 = Angle.FromDegrees(sa0);
			a1 = Angle.FromDegrees(sa1);
			var da = a1 - a0;
			var am = a0 + da / 2;

			// d points opposite to UnitY rotated by the mid angle; the label is pushed from the
			// vertex along it.
			var d = -Float2Extensions.Rotate(Float2.UnitY, am);

			_anglePie.Shape.Location = location;
			_anglePie.Shape.StartDegree = a0;
			_anglePie.Shape.EndDegree = a1;
			_anglePie.Shape.RadiusX =
				IndependentLength(_angleRadius).ToMM();
			_anglePie.Shape.RadiusY =
				IndependentLength(_angleRadius).ToMM();
			// The label distance is the base offset plus the screen-fixed text and angle offsets,
			// all in millimetres.
			_textShape.Shape.BasePoint =
				location + d * (GetBaseOffset() + IndependentLength(_textOffset + _angleOffset).ToMM());

			_textShape.Shape.TheText = _text;
			// The tag is rebuilt with the current text on each update.
			_textShape.UpdateTags(new AngleDimensionTextTag(_text));
		}
	}
}
