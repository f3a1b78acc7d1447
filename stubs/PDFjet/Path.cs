// Stands in for PDFjet.NET's Path class: a polyline or curve stroked or filled on a page.
using System.Collections.Generic;
using PdfSharp.Drawing;

namespace PDFjet.NET
{
	/// <summary>
	/// Points joined by straight lines, or by cubic curves where two control points stand between
	/// two plain points. It is stroked with its colour and width, or filled with its colour.
	/// </summary>
	public class Path
	{
		/// <summary>
		/// Length of the control arms of a cubic curve that follows a quarter of a circle, as a
		/// share of the radius.
		/// </summary>
		private const double Kappa = 0.5522847498;

		private readonly List<Point> _points = new List<Point>();
		private int _color = Color.black;
		private double _width = 0.3;
		private bool _fillShape;
		private bool _closePath;

		public void Add(Point point)
		{
			_points.Add(point);
		}

		public void SetColor(int color)
		{
			_color = color;
		}

		public void SetWidth(double width)
		{
			_width = width;
		}

		public void SetFillShape(bool fillShape)
		{
			_fillShape = fillShape;
		}

		public void SetClosePath(bool closePath)
		{
			_closePath = closePath;
		}

		/// <summary>
		/// Returns the lower right corner of the points' bounds.
		/// </summary>
		public float[] DrawOn(Page page)
		{
			var maxX = 0.0;
			var maxY = 0.0;
			foreach (var point in _points)
			{
				if (point.X > maxX) maxX = point.X;
				if (point.Y > maxY) maxY = point.Y;
			}
			if (_points.Count < 2) return new[] {(float) maxX, (float) maxY};

			var points = new List<Point>(_points);
			if (_fillShape)
			{
				var brush = new XSolidBrush(Page.ToXColor(_color));
				page.Draw(g => g.DrawPath(brush, ToGraphicsPath(points, true)));
			}
			else
			{
				var pen = new XPen(Page.ToXColor(_color), _width);
				var close = _closePath;
				page.Draw(g => g.DrawPath(pen, ToGraphicsPath(points, close)));
			}
			return new[] {(float) maxX, (float) maxY};
		}

		/// <summary>
		/// The four points (start, two control points, end) of a cubic curve along one quarter of
		/// the ellipse around (x, y) with radii r1 and r2. Segment 0 runs from the right end to
		/// the bottom, and each next segment goes on a quarter further, so the end of one is the
		/// start of the next.
		/// </summary>
		public static List<Point> GetCurvePoints(float x, float y, float r1, float r2, int segment)
		{
			// Unit directions of the quarter's start and end, in page coordinates (y down).
			var directions = new[] {new[] {1, 0}, new[] {0, 1}, new[] {-1, 0}, new[] {0, -1}};
			var start = directions[segment & 3];
			var end = directions[(segment + 1) & 3];
			return new List<Point>
			{
				new Point(x + start[0]*r1, y + start[1]*r2),
				new Point(x + (start[0] + Kappa*end[0])*r1, y + (start[1] + Kappa*end[1])*r2, true),
				new Point(x + (end[0] + Kappa*start[0])*r1, y + (end[1] + Kappa*start[1])*r2, true),
				new Point(x + end[0]*r1, y + end[1]*r2)
			};
		}

		/// <summary>
		/// One figure through the points: a plain point is reached by a line, two control points
		/// and the plain point after them by a cubic curve.
		/// </summary>
		internal static XGraphicsPath ToGraphicsPath(List<Point> points, bool close)
		{
			var path = new XGraphicsPath();
			var i = 1;
			while (i < points.Count)
			{
				var from = ToXPoint(points[i - 1]);
				if (points[i].IsControlPoint && i + 2 < points.Count)
				{
					path.AddBezier(from, ToXPoint(points[i]), ToXPoint(points[i + 1]), ToXPoint(points[i + 2]));
					i += 3;
				}
				else
				{
					path.AddLine(from, ToXPoint(points[i]));
					i++;
				}
			}
			if (close) path.CloseFigure();
			return path;
		}

		private static XPoint ToXPoint(Point point)
		{
			return new XPoint(point.X, point.Y);
		}
	}
}
