using System;

namespace Priteza.Geom2D.Shapes
{
	/// <summary>
	/// A cubic Bézier segment from P1 to P2 with two control points:
	/// B(t) = (1-t)³·P1 + 3t(1-t)²·C1 + 3t²(1-t)·C2 + t³·P2 for t in [0, 1]. The curve leaves P1
	/// towards C1 and arrives at P2 coming from C2.
	/// </summary>
	public class CubicCurve2D : ShapePart
	{
		private double _x1;
		private double _y1;
		private double _ctrlX1;
		private double _ctrlY1;
		private double _ctrlX2;
		private double _ctrlY2;
		private double _x2;
		private double _y2;

		public CubicCurve2D()
		{
		}

		public CubicCurve2D(Point2D p1, Point2D c1, Point2D c2, Point2D p2)
		{
			SetCurve(p1, c1, c2, p2);
		}

		public CubicCurve2D(double x1, double y1, double cx1, double cy1, double cx2, double cy2, double x2, double y2)
		{
			SetCurve(x1, y1, cx1, cy1, cx2, cy2, x2, y2);
		}

		public override Point2D GetP1()
		{
			return new Point2D(_x1, _y1);
		}

		public override Point2D GetP2()
		{
			return new Point2D(_x2, _y2);
		}

		public Point2D GetCtrlP1()
		{
			return new Point2D(_ctrlX1, _ctrlY1);
		}

		public Point2D GetCtrlP2()
		{
			return new Point2D(_ctrlX2, _ctrlY2);
		}

		public void SetCurve(Point2D p1, Point2D c1, Point2D c2, Point2D p2)
		{
			SetCurve(p1.X, p1.Y, c1.X, c1.Y, c2.X, c2.Y, p2.X, p2.Y);
		}

		private void SetCurve(double x1, double y1, double cx1, double cy1, double cx2, double cy2, double x2, double y2)
		{
			_x1 = x1;
			_y1 = y1;
			_ctrlX1 = cx1;
			_ctrlY1 = cy1;
			_ctrlX2 = cx2;
			_ctrlY2 = cy2;
			_x2 = x2;
			_y2 = y2;
		}

		/// <summary>
		/// Splits the curve at t = 0.5 into the two halves, which together trace the same curve:
		/// left runs from P1 to the middle point, right from the middle point to P2.
		/// </summary>
		public void Subdivide(CubicCurve2D left, CubicCurve2D right)
		{
			// Midpoints of the control polygon, of those, and the point on the curve.
			double ax = (_x1 + _ctrlX1) / 2, ay = (_y1 + _ctrlY1) / 2;
			double bx = (_ctrlX1 + _ctrlX2) / 2, by = (_ctrlY1 + _ctrlY2) / 2;
			double cx = (_ctrlX2 + _x2) / 2, cy = (_ctrlY2 + _y2) / 2;
			double abx = (ax + bx) / 2, aby = (ay + by) / 2;
			double bcx = (bx + cx) / 2, bcy = (by + cy) / 2;
			double mx = (abx + bcx) / 2, my = (aby + bcy) / 2;
			// Read everything before writing, as this curve may be one of the halves.
			double x1 = _x1, y1 = _y1, x2 = _x2, y2 = _y2;
			left.SetCurve(x1, y1, ax, ay, abx, aby, mx, my);
			right.SetCurve(mx, my, bcx, bcy, cx, cy, x2, y2);
		}

		#region Shape

		/// <summary>
		/// The tight bounds of the curve: its end points and the points where it turns in x or y.
		/// </summary>
		public override Rectangle2D GetBounds()
		{
			double[] b = { double.MaxValue, double.MaxValue, double.MinValue, double.MinValue };
			AddToBounds(b, _x1, _y1, _ctrlX1, _ctrlY1, _ctrlX2, _ctrlY2, _x2, _y2);
			return new Rectangle2D(b[0], b[1], b[2] - b[0], b[3] - b[1]);
		}

		/// <summary>
		/// A MoveTo to P1 and one CubicTo, with no close.
		/// </summary>
		public override PathIterator GetPathIterator(AffineTransform at)
		{
			GeneralPath path = new GeneralPath();
			path.MoveTo(_x1, _y1);
			path.CurveTo(_ctrlX1, _ctrlY1, _ctrlX2, _ctrlY2, _x2, _y2);
			return path.GetPathIterator(at);
		}

		public override PathIterator GetPathIterator(AffineTransform at, double flatness)
		{
			return new FlatteningPathIterator(GetPathIterator(at), flatness);
		}

		/// <summary>
		/// Inside the region that the curve and its chord enclose.
		/// </summary>
		public override bool Contains(Point2D p)
		{
			return GeneralPath.ContainsPoint(GetPathIterator(null), p.X, p.Y);
		}

		#endregion

		/// <summary>
		/// Widens the bounds {minX, minY, maxX, maxY} to take in the curve from (x0, y0) with
		/// controls (c1x, c1y), (c2x, c2y) to (x1, y1).
		/// </summary>
		internal static void AddToBounds(double[] b, double x0, double y0, double c1x, double c1y,
			double c2x, double c2y, double x1, double y1)
		{
			GeneralPath.AddToBounds(b, x0, y0);
			GeneralPath.AddToBounds(b, x1, y1);
			double[] ts = new double[4];
			int n = Extrema(x0, c1x, c2x, x1, ts, 0);
			n = Extrema(y0, c1y, c2y, y1, ts, n);
			for (int i = 0; i < n; i++)
				GeneralPath.AddToBounds(b, Eval(x0, c1x, c2x, x1, ts[i]), Eval(y0, c1y, c2y, y1, ts[i]));
		}

		/// <summary>
		/// Stores the t in (0, 1) where the coordinate's derivative is zero, from index n on, and
		/// returns the new count. The derivative divided by 3 is a·t² + b·t + c.
		/// </summary>
		private static int Extrema(double p0, double c1, double c2, double p1, double[] ts, int n)
		{
			double a = -p0 + 3 * c1 - 3 * c2 + p1;
			double b = 2 * (p0 - 2 * c1 + c2);
			double c = c1 - p0;
			if (Math.Abs(a) < 1e-12)
			{
				if (b != 0)
					n = AddRoot(-c / b, ts, n);
				return n;
			}
			double disc = b * b - 4 * a * c;
			if (disc < 0)
				return n;
			double sq = Math.Sqrt(disc);
			n = AddRoot((-b + sq) / (2 * a), ts, n);
			n = AddRoot((-b - sq) / (2 * a), ts, n);
			return n;
		}

		private static int AddRoot(double t, double[] ts, int n)
		{
			if (t > 0 && t < 1)
				ts[n++] = t;
			return n;
		}

		private static double Eval(double p0, double c1, double c2, double p1, double t)
		{
			double u = 1 - t;
			return u * u * u * p0 + 3 * t * u * u * c1 + 3 * t * t * u * c2 + t * t * t * p1;
		}
	}
}
