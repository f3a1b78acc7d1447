using System;

namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// A quadratic Bézier segment from P1 to P2 pulled towards one control point:
	/// B(t) = (1-t)²·P1 + 2t(1-t)·C + t²·P2 for t in [0, 1].
	/// </summary>
	public class QuadCurve2D : ShapePart
	{
		private double _x1;
		private double _y1;
		private double _ctrlX;
		private double _ctrlY;
		private double _x2;
		private double _y2;

		public QuadCurve2D()
		{
		}

		public QuadCurve2D(Point2D p1, Point2D c, Point2D p2)
		{
			SetCurve(p1, c, p2);
		}

		public QuadCurve2D(double x1, double y1, double cx, double cy, double x2, double y2)
		{
			SetCurve(x1, y1, cx, cy, x2, y2);
		}

		public override Point2D GetP1()
		{
			return new Point2D(_x1, _y1);
		}

		public override Point2D GetP2()
		{
			return new Point2D(_x2, _y2);
		}

		public Point2D GetCtrlPt()
		{
			return new Point2D(_ctrlX, _ctrlY);
		}

		public void SetCurve(Point2D p1, Point2D c, Point2D p2)
		{
			SetCurve(p1.X, p1.Y, c.X, c.Y, p2.X, p2.Y);
		}

		private void SetCurve(double x1, double y1, double cx, double cy, double x2, double y2)
		{
			_x1 = x1;
			_y1 = y1;
			_ctrlX = cx;
			_ctrlY = cy;
			_x2 = x2;
			_y2 = y2;
		}

		/// <summary>
		/// Splits the curve at t = 0.5 into the two halves, which together trace the same curve:
		/// left runs from P1 to the middle point, right from the middle point to P2.
		/// </summary>
		public void Subdivide(QuadCurve2D left, QuadCurve2D right)
		{
			double ax = (_x1 + _ctrlX) / 2;
			double ay = (_y1 + _ctrlY) / 2;
			double bx = (_ctrlX + _x2) / 2;
			double by = (_ctrlY + _y2) / 2;
			double mx = (ax + bx) / 2;
			double my = (ay + by) / 2;
			// Read everything before writing, as this curve may be one of the halves.
			double x1 = _x1, y1 = _y1, x2 = _x2, y2 = _y2;
			left.SetCurve(x1, y1, ax, ay, mx, my);
			right.SetCurve(mx, my, bx, by, x2, y2);
		}

		#region Shape

		/// <summary>
		/// The tight bounds of the curve: its end points and the point where it turns in x or y.
		/// </summary>
		public override Rectangle2D GetBounds()
		{
			double[] b = { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
			AddToBounds(b, _x1, _y1, _ctrlX, _ctrlY, _x2, _y2);
			return new Rectangle2D(b[0], b[1], b[2] - b[0], b[3] - b[1]);
		}

		/// <summary>
		/// A MoveTo to P1 and one QuadTo, with no close.
		/// </summary>
		public override PathIterator GetPathIterator(AffineTransform at)
		{
			GeneralPath path = new GeneralPath();
			path.MoveTo(_x1, _y1);
			path.QuadTo(_ctrlX, _ctrlY, _x2, _y2);
			return path.GetPathIterator(at);
		}

		public override PathIterator GetPathIterator(AffineTransform at, double flatness)
		{
			return new FlatteningPathIterator(GetPathIterator(at), flatness);
		}

		/// <summary>
		/// Inside the region between the curve and its chord.
		/// </summary>
		public override bool Contains(Point2D p)
		{
			return GeneralPath.ContainsPoint(GetPathIterator(null), p.X, p.Y);
		}

		#endregion

		/// <summary>
		/// Widens the bounds {minX, minY, maxX, maxY} to take in the curve from (x0, y0) through
		/// control (cx, cy) to (x1, y1).
		/// </summary>
		internal static void AddToBounds(double[] b, double x0, double y0, double cx, double cy, double x1, double y1)
		{
			GeneralPath.AddToBounds(b, x0, y0);
			GeneralPath.AddToBounds(b, x1, y1);
			// Each coordinate turns where its derivative 2((1-t)(c-p0) + t(p1-c)) is zero.
			double tx = Extremum(x0, cx, x1);
			double ty = Extremum(y0, cy, y1);
			if (tx > 0 && tx < 1)
				GeneralPath.AddToBounds(b, Eval(x0, cx, x1, tx), Eval(y0, cy, y1, tx));
			if (ty > 0 && ty < 1)
				GeneralPath.AddToBounds(b, Eval(x0, cx, x1, ty), Eval(y0, cy, y1, ty));
		}

		private static double Extremum(double p0, double c, double p1)
		{
			double d = p0 - 2 * c + p1;
			return d == 0 ? -1 : (p0 - c) / d;
		}

		private static double Eval(double p0, double c, double p1, double t)
		{
			double u = 1 - t;
			return u * u * p0 + 2 * t * u * c + t * t * p1;
		}
	}
}
