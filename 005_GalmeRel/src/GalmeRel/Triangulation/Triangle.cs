/*
 * Stores a 2D triangle as three vertices plus a path array, and tests containment with the signed
 * values from Weight, whose absolute value halved gives the area.
 */
using System;
using GalmeRel.Shapes2;

namespace GalmeRel.Triangulation
{
	public class Triangle
	{
		Float2 _point1;
		Float2 _point2;
		Float2 _point3;

		public Triangle() { }

		public Triangle(Float2 p1, Float2 p2, Float2 p3)
		{
			_point1 = p1;
			_point2 = p2;
			_point3 = p3;
			// Path is set only by these constructors; later changes to P1, P2 or P3 do not update
			// it, and the parameterless constructor leaves it null.
			Path = new[] { p1, p2, p3 };
		}

		public Triangle(Float2[] path)
		{
			_point1 = path[0];
			_point2 = path[1];
			_point3 = path[2];
			Path = path;
		}

		const float Epsilon = 1e-6f;

		public float Area
		{
			get { return Math.Abs(Weight(P1, P2, P3) / 2); }
		}

		public Float2 P1
		{
			get { return _point1; }
			set { _point1 = value; }
		}

		public Float2 P2
		{
			get { return _point2; }
			set { _point2 = value; }
		}

		public Float2 P3
		{
			get { return _point3; }
			set { _point3 = value; }
		}

		public Float2[] Path { get; set; }

		public static float Weight(Float2 p1, Float2 p2, Float2 p3)
		{
			var v1 = p1 - p2;
			var v2 = p2 - p3;

			var cv2 = v2.CcwOrt();
			var weight = v1 * cv2;
			return weight;
		}

		public bool Contains(Float2 p)
		{
			int zeros = 0;

			float weight = Weight(P1, P2, p);
			if (weight <= -Epsilon) return false;
			if (weight < Epsilon) zeros++;

			weight = Weight(P1, p, P3);
			if (weight <= -Epsilon) return false;
			if (weight < Epsilon) zeros++;

			weight = Weight(p, P2, P3);
			if (weight <= -Epsilon) return false;
			if (weight < Epsilon) zeros++;

			// Any weight at or below -Epsilon puts p outside, so only one winding can contain
			// points. Near-zero weights put p on an edge line, and two of them put it on a vertex,
			// which is rejected.
			return zeros < 2;
		}
	}
}
