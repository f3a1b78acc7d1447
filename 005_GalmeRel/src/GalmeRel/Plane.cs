using System;

namespace GalmeRel
{
	/// <summary>
	/// The plane of points p with Normal·p = D, so D times a unit Normal is the point of the plane
	/// nearest the origin. Distance is positive on the side the normal points to.
	/// </summary>
	[Serializable]
	public struct Plane
	{
		public Float3 Normal;
		public float D;

		public Plane(Float3 point, Float3 normal)
		{
			Normal = normal;
			D = Float3.Dot(normal, point);
		}

		/// <summary>
		/// The normal is the unit cross product of (p2 - p1) and (p3 - p1).
		/// </summary>
		public Plane(Float3 p1, Float3 p2, Float3 p3)
		{
			Normal = Float3.Cross(p2 - p1, p3 - p1).Normalize();
			D = Float3.Dot(Normal, p1);
		}

		/// <summary>
		/// The plane a·x + b·y + c·z + d = 0.
		/// </summary>
		public Plane(float a, float b, float c, float d)
		{
			Normal = new Float3(a, b, c);
			D = -d;
		}

		/// <summary>
		/// Signed distance, measured in lengths of Normal: true distance only once normalized.
		/// </summary>
		public float Distance(Float3 point)
		{
			return Float3.Dot(Normal, point) - D;
		}

		/// <summary>
		/// Scales the normal to unit length and D with it, so the plane stays where it is.
		/// </summary>
		public void Normalize()
		{
			var length = Normal.Length();
			if (length == 0f)
				return;

			Normal = Normal / length;
			D /= length;
		}

		public static float DotNormal(Plane plane, Float3 v)
		{
			return Float3.Dot(plane.Normal, v);
		}

		/// <summary>
		/// Moves a pair of opposite planes inwards by the same amount until the nearer of them
		/// touches the vertices, so the pair stays symmetric. When a vertex lies on or behind
		/// either plane the planes are returned unchanged.
		/// </summary>
		public static void AdjacentIsoscelesPlanes(Float3[] vertices, Plane a, Plane b, out Plane ra, out Plane rb)
		{
			var shift = float.PositiveInfinity;
			foreach (var vertex in vertices)
			{
				shift = Math.Min(shift, Math.Min(a.Distance(vertex), b.Distance(vertex)));
			}

			ra = a;
			rb = b;
			if (shift <= 0f || float.IsInfinity(shift))
				return;

			ra.D += shift;
			rb.D += shift;
		}
	}
}
