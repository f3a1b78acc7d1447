/*
 * Represents a cubic Bézier as two power-basis polynomials x(t) and y(t), and computes ∫₀¹ y·x′
 * dt. That is the signed area between the curve and the x-axis, and summed around a closed path it
 * gives the enclosed area up to sign. The same integral drives an adaptive offset routine.
 * GetOutline shifts the whole curve by a normal offset. GetOutlineInternal then halves the source
 * curve, shifts each half and compares the halves' integrals with that of the shifted parent.
 * While they disagree beyond the tolerances it recurses, appending the pieces into a GeneralPath.
 * The static commonCase flag chooses how ShifCurve places the new control points.
 */
using System;
using Priteza.Geom2D.Shapes.Tools;
using Priteza.Geom2D.Shapes;

namespace Priteza.Geom2D.Shapes.Tools
{
	public struct CubicSpline
	{
		private CubicSpline(Cubic x, Cubic y)
		{
			this.x = x;
			this.y = y;
		}

		/// <summary>
		/// Points are in Bézier order: start, first control, second control, end. Each axis is
		/// converted separately by Cubic.FromPoints.
		/// </summary>
		public CubicSpline(Point2D p0, Point2D p1, Point2D p2, Point2D p3)
			: this(Cubic.FromPoints(p0.X, p1.X, p2.X, p3.X), Cubic.FromPoints(p0.Y, p1.Y, p2.Y, p3.Y))
		{ /*Nothing*/}

		public CubicSpline(Double x0, Double y0, Double x1, Double y1, Double x2, Double y2, Double x3, Double y3)
			: this(Cubic.FromPoints(x0, x1, x2, x3), Cubic.FromPoints(y0, y1, y2, y3))
		{ /*Nothing*/}

		public CubicSpline(CubicCurve2D curve)
			: this(curve.GetP1(), curve.GetCtrlP1(), curve.GetCtrlP2(), curve.GetP2())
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
		/// Expands y(t)·x′(t) into powers of t and integrates each term over [0,1]. With y = d t³ +
		/// c t² + b t + a and x′ = f t² + e t + d1, the t⁵ term d·f becomes d·f/6, and so on down
		/// to the constant a·d1. The letters run opposite to the Cubic fields. Example: points with
		/// x 0, 1, 2, 3 and y all 2 give x′ = 3 and y = 2, so the result is 6, the area of the 3 by
		/// 2 rectangle under the curve.
		/// </summary>
		public double CalculateIntegral()
		{
			double d = y.A;
			double c = y.B;
			double b = y.C;
			double a = y.D;

			Quad dxdt1 = x.GetDerivative();

			double f = dxdt1.A;
			double e = dxdt1.B;
			double d1 = dxdt1.C;

			double i4 = d * f;
			double i3 = d * e + c * f;
			double i2 = d * d1 + c * e + b * f;
			double i1 = c * d1 + b * e + a * f;
			double i0 = b * d1 + a * e;
			double ni0 = a * d1;
			return ((((i4 / 6 + i3 / 5) + i2 / 4 + i1 / 3 + i0 / 2) + ni0));
		}

		public static double CalculateIntegral(Point2D p0, Point2D p1, Point2D p2, Point2D p3)
		{
			return new CubicSpline(p0, p1, p2, p3).CalculateIntegral();
		}

		public static double CalculateIntegral(Double x0, Double y0, Double x1, Double y1, Double x2, Double y2, Double x3, Double y3)
		{
			return new CubicSpline(x0, y0, x1, y1, x2, y2, x3, y3).CalculateIntegral();
		}

		public static double CalculateIntegral(CubicCurve2D curve)
		{
			return new CubicSpline(curve).CalculateIntegral();
		}

		public static Shape GetOutline(CubicCurve2D curve, double offset)
		{
			return GetOutline(curve, offset, 1, 0);
		}

		public static Shape GetOutline(CubicCurve2D curve, double offset, double percentagePass, double diffPass)
		{
			// Starts the recursion with the whole curve shifted once, so each level compares two
			// shifted halves with their shifted parent. The shorter overload accepts a 1 percent
			// difference and no absolute difference.
			return GetOutlineInternal(curve, ShifCurve(curve, offset), offset, percentagePass, diffPass, 0);
		}

		private static Shape GetOutlineInternal(CubicCurve2D curve, CubicCurve2D curveShift, double offset, double percentagePass, double diffPass, int depth)
		{
			CubicCurve2D curve1 = new CubicCurve2D();
			CubicCurve2D curve2 = new CubicCurve2D();
			curve.Subdivide(curve1, curve2);

			CubicCurve2D newCurve1 = ShifCurve(curve1, offset);
			CubicCurve2D newCurve2 = ShifCurve(curve2, offset);

			// These values are the ∫y dx integrals, not arc lengths. An accurate offset makes the
			// two halves' integrals add up to the parent's.
			double length1 = CubicSpline.CalculateIntegral(newCurve1);
			double length2 = CubicSpline.CalculateIntegral(newCurve2);
			double originalLength = CubicSpline.CalculateIntegral(curveShift);

			// If the halves' integrals sum to zero, the division gives NaN or infinity, so the
			// percentage test cannot pass and only the absolute or depth tests can stop here.
			double percentage = Math.Abs((length1 + length2 - originalLength) / (length1 + length2)) * 100;
			double lengthDif = Math.Abs(length1 + length2 - originalLength);

			// Depth starts at 0 and the test is depth > 10, so the deepest call is at depth 11.
			// One curve therefore yields at most 2^11 = 2048 pieces.
			if (lengthDif <= diffPass || percentage <= percentagePass || depth > 10)
			{
				return curveShift;
			}

			// A NaN difference, for example from a NaN control point produced by ShifCurve, fails
			// every comparison above except the depth test. It is caught here so that recursion
			// stops at once with the current shifted curve.
			if (double.IsNaN(lengthDif))
			{
				return curveShift;
			}

			GeneralPath path = new GeneralPath();
			// true asks Append to connect the pieces. The unshifted half is passed down so that
			// the next level subdivides the source curve, not an already shifted one.
			path.Append(GetOutlineInternal(curve1, newCurve1, offset, percentagePass, diffPass, depth + 1), true);
			path.Append(GetOutlineInternal(curve2, newCurve2, offset, percentagePass, diffPass, depth + 1), true);

			return path;
		}

		/// <summary>
		/// Moves each endpoint by offset along the unit normal of its end handle. The end handle
		/// points from P2 back to its control point, so its normal is negated to land on the same
		/// side as the start normal.
		/// </summary>
		private static CubicCurve2D ShifCurve(CubicCurve2D orig, double offset)
		{
			Point2D srcP1 = orig.GetP1();
			Point2D srcCtrP1 = orig.GetCtrlP1();
			Point2D srcCtrP2 = orig.GetCtrlP2();
			Point2D srcP2 = orig.GetP2();

			Vector2D vSrc1 = (srcCtrP1 - srcP1);
			Vector2D vnSrc1 = (((srcCtrP1 - srcP1).Normal()));
			vnSrc1.Normalize();

			Vector2D vSrc2 = (srcCtrP2 - srcP2);
			Vector2D vnSrc2 = ((-(srcCtrP2 - srcP2).Normal()));
			vnSrc2.Normalize();

			Point2D dstP1 = srcP1 + vnSrc1 * offset;
			Point2D dstP2 = srcP2 + vnSrc2 * offset;

			Point2D dstCtrP1;
			Point2D dstCtrP2;

			if (commonCase)
			{
				// factor = √(dst² / src²) = new chord / old chord, so the handles keep their
				// direction and scale with the chord. Example: a chord of 10 that becomes 12
				// lengthens both handles by 1.2.
				double factor = 1 / Math.Sqrt(srcP1.DistanceSqr(srcP2) / dstP1.DistanceSqr(dstP2));
				dstCtrP1 = dstP1 + vSrc1 * factor;
				dstCtrP2 = dstP2 + vSrc2 * factor;
			}
			else
			{
                // Each new control point is the crossing of two lines through the shifted
                // endpoints, with directions taken from the source control points. AbsoluteCross
                // returns Point2D.NaN when the lines are nearly parallel, and GetOutlineInternal
                // then sees a NaN difference.
                StreightLine2D lineSrc1 = new StreightLine2D(dstP1, srcCtrP1 - srcP1);
                StreightLine2D lineSrc2 = new StreightLine2D(dstP2, srcCtrP1 - srcP2);
				dstCtrP1 = lineSrc1.AbsoluteCross(lineSrc2);

				StreightLine2D lineToDst1 = new StreightLine2D(dstP2, srcCtrP2 - srcP2);
				StreightLine2D lineToSrc2 = new StreightLine2D(dstP1, srcCtrP2 - srcP1);
				dstCtrP2 = lineToDst1.AbsoluteCross(lineToSrc2);
			}


			CubicCurve2D cubic = new CubicCurve2D();
			cubic.SetCurve(dstP1, dstCtrP1, dstCtrP2, dstP2);
			return cubic;
		}

		/// <summary>
		/// Static and writable, so one setting applies to every caller. true selects the
		/// chord-scaled handles; false selects the line-crossing construction.
		/// </summary>
		public static bool commonCase = true;

		private Cubic x;
		private Cubic y;
	}
}
