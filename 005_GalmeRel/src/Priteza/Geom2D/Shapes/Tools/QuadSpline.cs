/*
 * Quadratic counterpart of the cubic spline. x(t) and y(t) are Quad polynomials built from a
 * start, control and end point, and CalculateIntegral returns ∫₀¹ y·x′ dt. GetOutline builds an
 * offset curve by the same halve, shift and compare recursion, joining the pieces into a
 * GeneralPath. The shift always places the new control point by crossing two lines.
 */
using System;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom2D.Shapes.Tools
{
	public struct QuadSpline
	{
		private QuadSpline(Quad x, Quad y)
		{
			this.x = x;
			this.y = y;
		}

		public QuadSpline(Point2D p0, Point2D p1, Point2D p2)
			: this(Quad.FromPoints(p0.X, p1.X, p2.X), Quad.FromPoints(p0.Y, p1.Y, p2.Y))
		{ /*Nothing*/}

		public QuadSpline(Double x0, Double y0, Double x1, Double y1, Double x2, Double y2)
			: this(Quad.FromPoints(x0, x1, x2), Quad.FromPoints(y0, y1, y2))
		{ /*Nothing*/}

		public QuadSpline(QuadCurve2D curve)
			: this(curve.GetP1(), curve.GetCtrlPt(), curve.GetP2())
		{ /*Nothing*/}

		public double X(double t)
		{
			return x[t];
		}

		public double Y(double t)
		{
			return y[t];
		}

		/// <summary>
		/// y = a t² + b t + c and x′ = d t + e expand to a·d t³ + (a·e + b·d) t² + (b·e + c·d) t +
		/// c·e, which is integrated term by term over [0,1]. Example: points (0,1), (1,1), (2,1)
		/// give x = 2t and y = 1, so only c·e = 1·2 = 2 remains.
		/// </summary>
		public double CalculateIntegral()
		{
			double a = y.A;
			double b = y.B;
			double c = y.C;

			Line dxdt1 = x.GetDerivative();

			double d = dxdt1.A;
			double e = dxdt1.B;

			double i3 = a * d;
			double i2 = a * e + b * d;
			double i1 = b * e + c * d;
			double i0 = c * e;
			return ((i3 / 4 + i2 / 3 + i1 / 2 + i0));
		}

		public static double CalculateIntegral(Point2D p0, Point2D p1, Point2D p2)
		{
			return new QuadSpline(p0, p1, p2).CalculateIntegral();
		}

		public static double CalculateIntegral(Double x0, Double y0, Double x1, Double y1, Double x2, Double y2)
		{
			return new QuadSpline(x0, y0, x1, y1, x2, y2).CalculateIntegral();
		}

		public static double CalculateIntegral(QuadCurve2D curve)
		{
			return new QuadSpline(curve).CalculateIntegral();
		}

		public static Shape GetOutline(QuadCurve2D curve, double offset)
		{
			return GetOutline(curve, offset,1,0);
		}

		public static Shape GetOutline(QuadCurve2D curve, double offset, double percentagePass, double diffPass)
		{
			return GetOutlineInternal(curve, ShifCurve(curve, offset), offset, percentagePass, diffPass, 0);
		}

		/// <summary>
		/// Halves the source curve, shifts each half and compares the sum of their integrals with
		/// the integral of curveShift. If either tolerance is met, or depth passes 10, it returns
		/// the current shifted curve. Otherwise both halves recurse and are appended in order.
		/// </summary>
		private static Shape GetOutlineInternal(QuadCurve2D curve, QuadCurve2D curveShift, double offset, double percentagePass, double diffPass, int depth)
		{
			QuadCurve2D curve1 = new QuadCurve2D();
			QuadCurve2D curve2 = new QuadCurve2D();
			curve.Subdivide(curve1, curve2);

			QuadCurve2D newCurve1 = ShifCurve(curve1, offset);
			QuadCurve2D newCurve2 = ShifCurve(curve2, offset);

			double length1 = QuadSpline.CalculateIntegral(newCurve1);
			double length2 = QuadSpline.CalculateIntegral(newCurve2);
			double originalLength = QuadSpline.CalculateIntegral(curveShift);

			// A NaN difference fails all three comparisons except the depth test, so such a curve
			// recurses down to depth 11.
			double percentage = Math.Abs((length1 + length2 - originalLength) / (length1 + length2)) * 100;
			double lengthDif = Math.Abs(length1 + length2 - originalLength);

			if (lengthDif <= diffPass || percentage <= percentagePass || depth > 10)
			{
				return curveShift;
			}



			GeneralPath path = new GeneralPath();
			path.Append(GetOutlineInternal(curve1, newCurve1, offset, percentagePass, diffPass, depth + 1), true);
			path.Append(GetOutlineInternal(curve2, newCurve2, offset, percentagePass, diffPass, depth + 1), true);
		
            return path;
		}

		/// <summary>
		/// Endpoints move along the unit normals of their handles; the end normal is negated
		/// because its handle points from P2 back to the control point. The new control point is
		/// where the lines through the moved endpoints, parallel to the original handles, meet.
		/// Nearly parallel handles, as on a nearly straight curve, give Point2D.NaN.
		/// </summary>
		private static QuadCurve2D ShifCurve(QuadCurve2D orig, double offset)
		{
			Point2D srcP1 = orig.GetP1();
			Point2D srcCtrP = orig.GetCtrlPt();
			Point2D srcP2 = orig.GetP2();

			Vector2D vnSrc1 = ((srcCtrP - srcP1).Normal());
			vnSrc1.Normalize();
			Vector2D vnSrc2 = -((srcCtrP - srcP2).Normal());
			vnSrc2.Normalize();

			Point2D dstP1 = srcP1 + vnSrc1 * offset;
			Point2D dstP2 = srcP2 + vnSrc2 * offset;


            StreightLine2D lineSrc1 = new StreightLine2D(dstP1, srcCtrP - srcP1);
			StreightLine2D lineSrc2 = new StreightLine2D(dstP2, srcCtrP - srcP2);

			Point2D dstCtrP = lineSrc1.AbsoluteCross(lineSrc2);

			QuadCurve2D cubic = new QuadCurve2D();
			cubic.SetCurve(dstP1, dstCtrP, dstP2);
			return cubic;
		}

		public static bool commonCase = true;
		private Quad x;
		private Quad y;
	}
}
