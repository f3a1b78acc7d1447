/*
 * Approximates circular and elliptical arcs by polylines, with a rotation step derived from the
 * radius.
 */
using System;
using System.Collections.Generic;
using GalmeRel;

namespace Priteza.WP.Drawing.Shapes
{
	public static class ShapeHelper
	{
		public static float GetRotationStep(float radius)
		{
			// 2πr/360 is the arc length of one degree, so 10 divided by it is the angle in degrees
			// that spans 10 units. That angle is clamped to 2–22.5°; for example, radius 100 gives
			// about 5.7°, and radius 10 clamps to 22.5°.
			var circumferenceCm = ((radius+radius)*MathHelper.Pi)/360;

			var numSegmentsForCm = 10/circumferenceCm;
			numSegmentsForCm = MathHelper.Clamp(numSegmentsForCm, 2, 22.5f);

			return MathHelper.ToRadians(numSegmentsForCm);
		}

		public static Float2[] TransformArcToLineSegments(Float2 vcCenter, float fStartDeg, float fEndDeg, float radiusX, float radiusY, float step = float.NaN)
		{
			if (float.IsNaN(step))
				step = GetRotationStep(radiusX);

			// Angles are shifted by −90°, so an input of 0° produces the point (center.X, center.Y
			// − radiusY).
			var fCurrentDeg = MathHelper.ToRadians(fStartDeg - 90);
			var fToDeg = MathHelper.ToRadians(fEndDeg - 90);

			var currentRad = fCurrentDeg;

			var vcPoints = new List<Float2>();
			var ry = radiusY/radiusX;
			while (true)
			{
				// Clamping the final step to the end angle means the end point is always emitted;
				// when start is at or past end, exactly one point results.
				if (currentRad >= fToDeg)
					currentRad = fToDeg;

				var px = vcCenter.X + radiusX*Math.Cos(currentRad);
				var py = vcCenter.Y + radiusX*Math.Sin(currentRad)*ry;
				vcPoints.Add(new Float2((float) px, (float) py));

				if (currentRad >= fToDeg)
					break;

				currentRad += step;
			}

			return vcPoints.ToArray();
		}
	}
}
