/*
 * Visitor that clones each world-space shape, converts its coordinates to pixels with the given
 * scale and offset, and passes the copy on to a wrapped visitor such as the collector used in
 * View2DBase. The constructor computes the visible world rectangle in millimetres once from the
 * pixel origin and the view's pixel size. Lines are clipped to that rectangle, and the grid's
 * start offsets and line counts are derived from it. A line that misses the view is passed on as
 * an EmptyShape with the same Id.
 */
using System;
using GalmeRel;
using GalmeRel.Measurements;
using Priteza.Geom2D.Shapes;
using Priteza.WP.Drawing;
using Priteza.WP.Drawing.Shapes;
using AffineTransform = Priteza.Geom2D.Shapes.AffineTransform;

namespace Priteza.WP.Views.TwoD
{
	public class ViewZoomOffsetHelper : IUiAdapterShapesVisitor
	{
		/// <summary>
		/// World corners in millimetres of pixel (0,0) and of the view's pixel size.
		/// </summary>
		public readonly Float2 WorldViewMaximum;
		public readonly Float2 WorldViewZero;
		private readonly Distance _gridLineStep;
		private readonly Distance2 _offset;
		private readonly float _scale;
		private readonly IUiAdapterShapesVisitor _visitor;

		public ViewZoomOffsetHelper(IUiAdapterShapesVisitor visitor, Distance2 offset, Float2 viewPixelSize, float scale, Distance gridLineStep)
		{
			_visitor = visitor;
			_offset = offset;
			_scale = scale;
			_gridLineStep = gridLineStep;

			WorldViewZero = CoordinateSpaceConverter.PixelToWorld(new Float2(0, 0), scale, offset).ToMM();
			WorldViewMaximum = CoordinateSpaceConverter.PixelToWorld(viewPixelSize, scale, offset).ToMM();
		}

		public void Accept(IUiAdapterShape<AreaShape> area)
		{
			_visitor.Accept(Transform(area, clone =>
			{
				clone.Area = clone.Area.TransformSingle(new AreaTransformer(WorldToPixel));
			}));
		}

		private class AreaTransformer : AffineTransform
		{
			private readonly Func<Float2, Float2> _transform;

			public AreaTransformer(Func<Float2, Float2> transform)
			{
				_transform = transform;
			}

			/// <summary>
			/// Coordinates are interleaved x,y pairs and numPts counts points, so each iteration
			/// reads two source values and writes two destination values, narrowing them to float
			/// on the way in.
			/// </summary>
			public override void Transform(double[] srcPts, int srcOff, double[] dstPts, int dstOff, int numPts)
			{
				while (--numPts >= 0)
				{
					var point = new Float2((float)srcPts[srcOff++], (float) srcPts[srcOff++]);
					var result = _transform(point);
					dstPts[dstOff++] = result.X;
					dstPts[dstOff++] = result.Y;
				}
			}
		}

		public void Accept(IUiAdapterShape<PolygonShape> polygon)
		{
			_visitor.Accept(Transform(polygon, clone =>
			{
				var pathPoints = clone.Path;
				// The converter takes the array by ref; the array it returns becomes the new path.
				clone.Path = WorldToPixel(ref pathPoints);
			}));
		}

		public void Accept(IUiAdapterShape<Pie> ellipse)
		{
			_visitor.Accept(Transform(ellipse, clone =>
			{
				clone.Location = WorldToPixel(clone.Location);
				// Radii are lengths, so they go through the length overload, which cancels the
				// offset.
				clone.RadiusX = WorldToPixel(clone.RadiusX);
				clone.RadiusY = WorldToPixel(clone.RadiusY);
			}));
		}

		public void Accept(IUiAdapterShape<Path> path)
		{
			_visitor.Accept(Transform(path, clone =>
			{
				var points = path.Shape.Points;
				clone.Points = WorldToPixel(ref points);
			}));
		}

		public void Accept(IUiAdapterShape<LineShape> lineShape)
		{
			// Clips the line to the visible rectangle, so what gets drawn is a finite two-point
			// Path.
			LineSegment lineSegment = TransformLineToSegment(lineShape.Shape.Line);
			if (lineSegment == null)
			{
				_visitor.Accept(new EmptyShape(lineShape.Id));
			}
			else
			{
				var points = new[] {lineSegment.Start, lineSegment.End};
				var shape = new Path {Pen = lineShape.Shape.Pen, Points = points};

				_visitor.Accept(new UiAdapterShape<Path>(shape, lineShape));
			}
		}

		public void Accept(IUiAdapterShape<Image> image)
		{
			_visitor.Accept(Transform(image, clone =>
			{
				clone.Location = WorldToPixel(clone.Location);
				// Scale components are converted as lengths, like the radii above.
				clone.Scale = new Float2(WorldToPixel(clone.Scale.X), WorldToPixel(clone.Scale.Y));
			}));
		}

		public void Accept(IUiAdapterShape<Text> text)
		{
			_visitor.Accept(Transform(text, clone => { clone.BasePoint = WorldToPixel(clone.BasePoint); }));
		}

		public void Accept(IUiAdapterShape<TheGridShape> grid)
		{
			// The grid shape is updated in place rather than cloned, then passed on unchanged in
			// identity.
			float gridStep = _gridLineStep.ToMM();
			grid.Shape.LinesStep = CoordinateSpaceConverter.WorldDistanceMmToPixelDistance(gridStep, _scale);

			float offsetX, offsetY;
			GridHelper.GetGridLinesStart(WorldViewZero.X, WorldViewZero.Y,
				gridStep,
				out offsetX, out offsetY);

			Float2 firstOffset = CoordinateSpaceConverter.WorldMmToPixel(new Float2(offsetX, offsetY), _scale, _offset);
			grid.Shape.FirstVerticalLineOffset = firstOffset.X;
			grid.Shape.FirstHorizontalLineOffset = firstOffset.Y;

			int verticalLines, horizontalLines;
			GridHelper.GetLinesCount(BoundingBoxN.FromPoints(new[] {WorldViewZero, WorldViewMaximum}), gridStep, offsetX, offsetY,
				out verticalLines, out horizontalLines);
			grid.Shape.HorizontalLines = verticalLines;
			grid.Shape.VerticalLines = horizontalLines;

			int horizontalOffset, verticalOffset;
			GridHelper.GetBigLinesOffset(offsetX, offsetY, gridStep, out verticalOffset, out horizontalOffset);
			grid.Shape.HorizontalBigLineOffset = horizontalOffset;
			grid.Shape.VerticalBigLineOffset = verticalOffset;
			_visitor.Accept(grid);
		}

		public void Accept(EmptyShape emptyShape)
		{
			_visitor.Accept(emptyShape);
		}

		public LineSegment TransformLineToSegment(LineN<Float2> line)
		{
			Float2 screenMin = WorldViewZero;
			Float2 screenMax = WorldViewMaximum;

			// Intersection tolerance is 0.001 in millimetre units.
			LineSegment intersection = line.GetRectangleIntersection(new BoundingBoxN<Float2>(screenMin, screenMax), 0.001f);
			if (intersection == null)
				return null;
			return new LineSegment(CoordinateSpaceConverter.WorldMmToPixel(intersection.Start, _scale, _offset),
				CoordinateSpaceConverter.WorldMmToPixel(intersection.End, _scale, _offset));
		}

		private float WorldToPixel(float lengthMm)
		{
			// Converts a length by taking the difference of two converted points. For a map x →
			// x·s + o the result is (L·s + o) − (0·s + o) = L·s. Only the X axis is used.
			return (WorldToPixel(new Float2(lengthMm, 0))).X - (WorldToPixel(new Float2(0))).X;
		}

		private Float2 WorldToPixel(Float2 pointMm)
		{
			return CoordinateSpaceConverter.WorldToPixel(Distance2.FromMM(pointMm), _scale, _offset);
		}

		private Float2[] WorldToPixel(ref Float2[] pointsMm)
		{
			return CoordinateSpaceConverter.WorldToPixel(ref pointsMm, _scale, _offset.ToNativeUnits());
		}

		private IUiAdapterShape<T> Transform<T>(IUiAdapterShape<T> shape, Action<T> transform) where T : ShapeBase<T>
		{
			// Cloning leaves the world-space shape unchanged for the next pass, and the wrapper
			// keeps the link to the source shape.
			T clone = shape.Shape.Clone();
			transform(clone);
			return new UiAdapterShape<T>(clone, shape);
		}
	}
}
