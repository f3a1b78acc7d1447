/*
 * Gives a straight segment the same treatment as the Bézier splines, and holds the power-basis
 * polynomial types they build on. LineSpline stores x(t) and y(t) as Line values and integrates
 * y·x′ over [0,1]. Cubic, Quad and Line convert Bézier control values to coefficients, evaluate by
 * Horner's rule and differentiate one degree down: Cubic to Quad to Line to a constant. A
 * segment's outline needs no subdivision, only a parallel shift.
 */
using System;

namespace Priteza.Geom2D.Shapes.Tools
{
	public struct LineSpline
	{
		private LineSpline(Line x, Line y)
		{
			this.x = x;
			this.y = y;
		}

		public LineSpline(Point2D p0, Point2D p1)
			: this(Line.FromPoints(p0.X, p1.X), Line.FromPoints(p0.Y, p1.Y))
		{ /*Nothing*/}
		
		public LineSpline(Line2D curve)
			: this(curve.GetP1(), curve.GetP2())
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
		/// With y = a t + b and a constant x′, ∫₀¹ (a t + b)·x′ dt = a·x′/2 + b·x′. This equals the
		/// trapezoid formula of the static overload below.
		/// </summary>
		public double CalculateIntegral()
		{
			double a = y.A;
			double b = y.B;

			double dxdtA = x.GetDerivative();

			double i2 = (a * dxdtA);
			double i1 = (b * dxdtA);
			return ((i2 / 2 + i1));
		}

		public static double CalculateIntegral(Point2D p0, Point2D p1)
		{
			// Trapezoid rule, giving the same value without building a spline. Example: from (0,1)
			// to (4,3) it gives 4·4/2 = 8.
			return (p1.X - p0.X) * (p1.Y + p0.Y) / 2;
		}

		public static double CalculateIntegral(Line2D curve)
		{
			return CalculateIntegral(curve.GetP1(), curve.GetP2());
		}

		public static Line2D GetOutline(Line2D curve, double offset)
		{
			return ShifCurve(curve, offset);
		}

		/// <summary>
		/// Both endpoints move by the same unit normal of the segment, so the result is parallel to
		/// it and of equal length.
		/// </summary>
		private static Line2D ShifCurve(Line2D orig, double offset)
		{
			Point2D srcP1 = orig.GetP1();
			Point2D srcP2 = orig.GetP2();

			Vector2D vnSrc1 = ((srcP2 - srcP1).Normal());
			vnSrc1.Normalize();

			Point2D dstP1 = srcP1 + vnSrc1 * offset;
			Point2D dstP2 = srcP2 + vnSrc1 * offset;

			Line2D lineShift = new Line2D();
			lineShift.SetLine(dstP1, dstP2);
			return lineShift;
		}

		private Line x;
		private Line y;
	}

	public struct Cubic
	{
		private Cubic(double a, double b, double c, double d)
		{
			this.A = a;
			this.B = b;
			this.C = c;
			this.D = d;
		}

		/// <summary>
		/// Converts Bézier control values to power-basis coefficients of A t³ + B t² + C t + D.
		/// Example: 0, 1, 2, 3 gives A = 0, B = 0, C = 3, D = 0, which is the linear 3t.
		/// </summary>
		public static Cubic FromPoints(double p0, double p1, double p2, double p3)
		{
			return new Cubic(
				p3 - 3 * p2 + 3 * p1 - p0,
				3 * p2 - 6 * p1 + 3 * p0,
				3 * p1 - 3 * p0,
				p0);
		}

		public static Cubic FromCoefs(double A, double B, double C, double D)
		{
			return new Cubic(A, B, C, D);
		}

		/// <summary>
		/// Horner evaluation. t is not clamped, so values outside [0,1] extrapolate.
		/// </summary>
		public double this[double t]
		{
			get
			{
				return ((A * t + B) * t + C) * t + D;
			}
		}

		public Quad GetDerivative()
		{
			return Quad.FromCoefs(3 * A, 2 * B, C);
		}

		public double A;
		public double B;
		public double C;
		public double D;
	}

	public struct Quad
	{
		private Quad(double a, double b, double c)
		{
			this.A = a;
			this.B = b;
			this.C = c;
		}

		/// <summary>
		/// Bézier to power basis for a quadratic. Example: 0, 1, 2 gives A = 0, B = 2, C = 0, that
		/// is 2t.
		/// </summary>
		public static Quad FromPoints(double p0, double p1, double p2)
		{
			return FromCoefs(p0 - 2 * p1 + p2, 2 * p1 - 2 * p0, p0);
		}

		public static Quad FromCoefs(double A, double B, double C)
		{
			return new Quad(A, B, C);
		}

		public double this[double t]
		{
			get
			{
				return (A * t + B) * t + C;
			}
		}

		public Line GetDerivative()
		{
			return Line.FromCoefs(2 * A, B);
		}

		public double A;
		public double B;
		public double C;
	}

	public struct Line
	{
		private Line(double a, double b)
		{
			this.A = a;
			this.B = b;
		}

		/// <summary>
		/// A is the change from p0 to p1 and B is the start value.
		/// </summary>
		public static Line FromPoints(double p0, double p1)
		{
			return new Line(p1 - p0, p0);
		}

		public static Line FromCoefs(double A, double B)
		{
			return new Line(A, B);
		}

		public double this[double t]
		{
			get
			{
				return A * t + B;
			}
		}

		public double GetDerivative() { return A;}

		public double A;
		public double B;
	}
}
