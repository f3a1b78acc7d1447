using System;

namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// An ellipse inscribed in the frame rectangle (x, y, width, height).
	/// </summary>
	public class Ellipse2D : Shape
	{
		// Length of the cubic control arms, as a share of the radius, that makes a quarter arc
		// pass through its 45° point: 4/3·(√2 - 1).
		internal const double QuarterArcControl = 0.55228474983079356;

		private readonly double _x;
		private readonly double _y;
		private readonly double _width;
		private readonly double _height;

		public Ellipse2D(double x, double y, double w, double h)
		{
			_x = x;
			_y = y;
			_width = w;
			_height = h;
		}

		/// <summary>
		/// The circle of the radius around the centre.
		/// </summary>
		public Ellipse2D(Point2D center, double radius)
			: this(center.X - radius, center.Y - radius, 2 * radius, 2 * radius)
		{
		}

		public Rectangle2D GetBounds()
		{
			return new Rectangle2D(_x, _y, _width, _height);
		}

		/// <summary>
		/// One closed subpath of four cubic quarter arcs, starting at the point of largest x and
		/// turning towards larger y: MoveTo, four CubicTo, Close.
		/// </summary>
		public PathIterator GetPathIterator(AffineTransform at)
		{
			double rx = _width / 2;
			double ry = _height / 2;
			double cx = _x + rx;
			double cy = _y + ry;
			double kx = rx * QuarterArcControl;
			double ky = ry * QuarterArcControl;

			GeneralPath path = new GeneralPath();
			path.MoveTo(cx + rx, cy);
			path.CurveTo(cx + rx, cy + ky, cx + kx, cy + ry, cx, cy + ry);
			path.CurveTo(cx - kx, cy + ry, cx - rx, cy + ky, cx - rx, cy);
			path.CurveTo(cx - rx, cy - ky, cx - kx, cy - ry, cx, cy - ry);
			path.CurveTo(cx + kx, cy - ry, cx + rx, cy - ky, cx + rx, cy);
			path.ClosePath();
			return path.GetPathIterator(at);
		}

		public PathIterator GetPathIterator(AffineTransform at, double flatness)
		{
			return new FlatteningPathIterator(GetPathIterator(at), flatness);
		}

		/// <summary>
		/// Strictly inside the exact ellipse; an ellipse with no width or height holds nothing.
		/// </summary>
		public bool Contains(Point2D p)
		{
			if (_width <= 0 || _height <= 0)
				return false;
			double nx = (p.X - _x) / _width - 0.5;
			double ny = (p.Y - _y) / _height - 0.5;
			return nx * nx + ny * ny < 0.25;
		}
	}
}
