/*
 * Intersects a circle with a snapping primitive through the visitor pattern, lazily yielding zero,
 * one or two points. Lines are solved in coordinates centred on the circle, and the results are
 * shifted back.
 */
using System.Collections.Generic;
using Priteza.WP.Views.TwoD.Snapping.Primitives;
using GalmeRel;
using MathF = System.MathF;

namespace Priteza.WP.Views.TwoD.Snapping
{
	public class CircleIntersector : ISnappingPrimitiveVisitor<IEnumerable<Float2>>
	{
		private readonly Float2 _center;
		private readonly float _radius;

		public CircleIntersector(Float2 center, float radius)
		{
			_center = center;
			_radius = radius;
		}

		public static IEnumerable<Float2> FindIntersection(Float2 center, float radius, ISnappingPrimitive primitive)
		{
			var intersector = new CircleIntersector(center, radius);
			return primitive.Accept(intersector);
		}

		public IEnumerable<Float2> Visit(LineSnappingPrimitive primitive)
		{
			var line = primitive.Line;

			// translate circle's center to the origin
			var translatedLine = new LineN<Float2>(line.Start.Subtract(_center), line.Direction);
			float a, b, c;
			translatedLine.GetABCForm(out a, out b, out c); // aX + bY = c;

			// With the line as aX + bY = c about the origin, s2 = r²(a²+b²) − c² is positive when
			// the line crosses the circle and near zero when it touches. Example: a=1, b=0, c=3,
			// r=5 gives s2=16, s=4 and points (3,−4) and (3,4) before the center is added.
			var p2 = _radius * _radius;
			var len2 = a * a + b * b;
			var s2 = p2 * len2 - c * c;
			if (s2 > 0.01f)
			{
				var s = MathF.Sqrt(s2);
				var x0 = (a * c + b * s) / len2;
				var x1 = (a * c - b * s) / len2;

				var y0 = (b * c - a * s) / len2;
				var y1 = (b * c + a * s) / len2;

				var ip0 = new Float2(x0, y0).Add(_center);
				yield return ip0;

				var ip1 = new Float2(x1, y1).Add(_center);
				yield return ip1;
			}
			else if (MathHelper.EpsilonEquals(s2, 0, 0.01f))
			{
				// A tangent line touches at the foot of the perpendicular from the center.
				var ip0x = a * c / len2;
				var ip0y = b * c / len2;

				var ip0 = new Float2(ip0x, ip0y).Add(_center);
				yield return ip0;
			}
		}

		public IEnumerable<Float2> Visit(PointSnappingPrimitive primitive)
		{
			// A point counts only when it lies on the circle within 0.01.
			if (MathHelper.EpsilonEquals(primitive.Point.DistanceTo(_center), _radius, 0.01f))
			{
				yield return primitive.Point;
			}
		}

		public IEnumerable<Float2> Visit(GridSnappingPrimitive primitive)
		{
			throw new System.NotImplementedException();
		}
	}
}
