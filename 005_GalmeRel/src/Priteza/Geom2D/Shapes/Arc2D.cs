using System;

namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// A part of the ellipse inscribed in a frame rectangle, from the Start angle turning by the
	/// Extent angle, both in degrees. Angle 0 points along +x and 90 along +y, so a positive
	/// extent turns from +x towards +y.
	/// </summary>
	public class Arc2D : ShapePart
	{
		private readonly double _x;
		private readonly double _y;
		private readonly double _width;
		private readonly double _height;
		private readonly double _start;
		private readonly double _extent;
		private readonly Arc2DType _type;

		public Arc2D(Rectangle2D bounds, double start, double extent, Arc2DType type)
		{
			_x = bounds.X;
			_y = bounds.Y;
			_width = bounds.Width;
			_height = bounds.Height;
			_start = start;
			_extent = extent;
			_type = type;
		}

		#region Properties

		public double Start
		{
			get { return _start; }
		}

		public double Extent
		{
			get { return _extent; }
		}

		public double CenterX
		{
			get { return _x + _width / 2; }
		}

		public double CenterY
		{
			get { return _y + _height / 2; }
		}

		public Point2D Center
		{
			get { return new Point2D(CenterX, CenterY); }
		}

		/// <summary>
		/// Half the frame width: the radius when the arc is circular.
		/// </summary>
		public double Radius
		{
			get { return _width / 2; }
		}

		#endregion

		#region Points

		public Point2D GetStartPoint()
		{
			return PointAt(_start);
		}

		public Point2D GetStartPointAbsolute()
		{
			return PointAt(_start);
		}

		public Point2D GetEndPointAbsolute()
		{
			return PointAt(_start + _extent);
		}

		public override Point2D GetP1()
		{
			return GetStartPointAbsolute();
		}

		public override Point2D GetP2()
		{
			return GetEndPointAbsolute();
		}

		private Point2D PointAt(double degrees)
		{
			double a = degrees * Math.PI / 180;
			return new Point2D(CenterX + _width / 2 * Math.Cos(a), CenterY + _height / 2 * Math.Sin(a));
		}

		#endregion

		public Shape Copy()
		{
			return new Arc2D(GetBounds(), _start, _extent, _type);
		}

		/// <summary>
		/// The circular arc that leaves p1 along the tangent line through p3 and ends at p2. The
		/// tangent at p1 points away from p3 (p3 lies behind p1); with reverse set it points
		/// towards p3. Null when the tangent runs along the chord p1-p2 or a point coincides, as
		/// no circle fits then.
		/// </summary>
		public static Arc2D ConstructArcBy2Points(Point2D p1, Point2D p2, Point2D p3, bool reverse)
		{
			double tx = p1.X - p3.X;
			double ty = p1.Y - p3.Y;
			if (reverse)
			{
				tx = -tx;
				ty = -ty;
			}
			double dx = p2.X - p1.X;
			double dy = p2.Y - p1.Y;

			// The centre lies on the normal of the tangent at p1, p1 + s·n, and as far from p2 as
			// from p1, which fixes s = |d|² / (2 n·d).
			double nx = -ty;
			double ny = tx;
			double nd = nx * dx + ny * dy;
			double dd = dx * dx + dy * dy;
			if (Math.Abs(nd) <= 1e-12 * Math.Sqrt(dd * (nx * nx + ny * ny)) || dd == 0)
				return null;
			double s = dd / (2 * nd);
			double cx = p1.X + s * nx;
			double cy = p1.Y + s * ny;
			double r = Math.Sqrt((p1.X - cx) * (p1.X - cx) + (p1.Y - cy) * (p1.Y - cy));

			// The arc turns by twice the angle between the tangent and the chord.
			double chordAngle = Math.Atan2(tx * dy - ty * dx, tx * dx + ty * dy);
			double extent = 2 * chordAngle * 180 / Math.PI;
			double start = Math.Atan2(p1.Y - cy, p1.X - cx) * 180 / Math.PI;
			return new Arc2D(new Rectangle2D(cx - r, cy - r, 2 * r, 2 * r), start, extent, Arc2DType.Open);
		}

		#region Shape

		/// <summary>
		/// The frame of the whole ellipse, not only of the arc's part: an arc built from these
		/// bounds with the same angles is the same arc.
		/// </summary>
		public override Rectangle2D GetBounds()
		{
			return new Rectangle2D(_x, _y, _width, _height);
		}

		/// <summary>
		/// MoveTo the start point, then one CubicTo per started 90° of the extent (at most a full
		/// turn). Chord adds Close; Pie adds a LineTo to the centre and Close.
		/// </summary>
		public override PathIterator GetPathIterator(AffineTransform at)
		{
			double extent = Math.Max(-360, Math.Min(360, _extent));
			int pieces = Math.Max(1, (int)Math.Ceiling(Math.Abs(extent) / 90 - 1e-9));
			double step = extent / pieces * Math.PI / 180;
			// Control arm length per unit radius for a piece of this angle: 4/3·tan(step/4); its
			// sign follows the turning direction.
			double k = 4.0 / 3 * Math.Tan(step / 4);
			double rx = _width / 2;
			double ry = _height / 2;

			GeneralPath path = new GeneralPath();
			double a = _start * Math.PI / 180;
			double x0 = CenterX + rx * Math.Cos(a);
			double y0 = CenterY + ry * Math.Sin(a);
			path.MoveTo(x0, y0);
			if (extent != 0)
			{
				for (int i = 0; i < pieces; i++)
				{
					double b = a + step;
					double x1 = CenterX + rx * Math.Cos(b);
					double y1 = CenterY + ry * Math.Sin(b);
					// Tangents are the derivatives (-rx·sin, ry·cos) at both ends.
					path.CurveTo(x0 - k * rx * Math.Sin(a), y0 + k * ry * Math.Cos(a),
						x1 + k * rx * Math.Sin(b), y1 - k * ry * Math.Cos(b),
						x1, y1);
					a = b;
					x0 = x1;
					y0 = y1;
				}
			}
			if (_type == Arc2DType.Pie)
				path.LineTo(CenterX, CenterY);
			if (_type != Arc2DType.Open)
				path.ClosePath();
			return path.GetPathIterator(at);
		}

		public override PathIterator GetPathIterator(AffineTransform at, double flatness)
		{
			return new FlatteningPathIterator(GetPathIterator(at), flatness);
		}

		/// <summary>
		/// Inside the region the arc encloses when closed as its type says; an open arc is
		/// closed by its chord.
		/// </summary>
		public override bool Contains(Point2D p)
		{
			return GeneralPath.ContainsPoint(GetPathIterator(null), p.X, p.Y);
		}

		#endregion
	}
}
