using System;
using System.Collections.Generic;
using System.Linq;
using JetBrains.Annotations;

namespace GalmeRel.Measurements
{
	/// <summary>
	/// A 2D point or offset in real units. Like Distance, the native unit is the millimetre, so
	/// native and millimetre values are the same numbers.
	/// </summary>
	[Serializable]
	public struct Distance2 : IEquatable<Distance2>
	{
		public Distance X;
		public Distance Y;

		public static readonly Distance2 Zero = new Distance2(Distance.FromNativeUnits(0), Distance.FromNativeUnits(0));

		public Distance2(Distance x, Distance y)
		{
			X = x;
			Y = y;
		}

		#region Unit constructors/From-ers

		[Pure]
		public static Distance2 FromCM(float x, float y)
		{
			return new Distance2(Distance.FromCM(x), Distance.FromCM(y));
		}

		[Pure]
		public static Distance2 FromMM(float x, float y)
		{
			return new Distance2(Distance.FromMM(x), Distance.FromMM(y));
		}

		[Pure]
		public static Distance2 FromMM(Float2 v)
		{
			return FromMM(v.X, v.Y);
		}

		[Pure]
		public static Distance2 FromNativeUnits(Float2 v)
		{
			return FromNativeUnits(v.X, v.Y);
		}

		[Pure]
		public static Distance2 FromNativeUnits(float x, float y)
		{
			return new Distance2(Distance.FromNativeUnits(x), Distance.FromNativeUnits(y));
		}

		[Pure]
		public static Distance2[] FromNativeArray(Float2[] v)
		{
			return v.Select(FromNativeUnits).ToArray();
		}

		[Pure]
		public static List<Distance2> FromNativeArray(List<Float2> v)
		{
			return v.Select(FromNativeUnits).ToList();
		}

		/// <summary>
		/// The point at the given length from the origin in the direction of the angle, measured
		/// counter-clockwise from the X axis.
		/// </summary>
		[Pure]
		public static Distance2 InDirection(Angle angle, Distance length)
		{
			return length * Float2.FromPolarCoordinates(angle, 1f);
		}

		[Pure]
		public static Distance2 InDirection(Float2 direction, Distance length)
		{
			return length * direction.Normalize();
		}

		#endregion

		#region To-ers

		[Pure]
		public static Float2[] ToNativeArray(Distance2[] v)
		{
			return v.Select(t => t.ToNativeUnits()).ToArray();
		}

		[Pure]
		public static Float2[] ToMmArray(Distance2[] v)
		{
			return v.Select(t => t.ToMM()).ToArray();
		}

		[Pure]
		public Float2 ToMM()
		{
			return new Float2(X.ToMM(), Y.ToMM());
		}

		[Pure]
		public Float2 ToNativeUnits()
		{
			return new Float2(X.ToNativeUnits(), Y.ToNativeUnits());
		}

		[Pure]
		public Priteza.Geom2D.Point2D ToPriteZaPoint()
		{
			return new Priteza.Geom2D.Point2D(X.ToNativeUnits(), Y.ToNativeUnits());
		}

		#endregion

		#region Operations

		[Pure]
		public Distance DistanceTo(Distance2 other)
		{
			return Distance.FromNativeUnits(Float2.Distance(ToNativeUnits(), other.ToNativeUnits()));
		}

		[Pure]
		public bool EpsilonEquals(Distance2 other, Distance epsilon)
		{
			return X.EpsilonEquals(other.X, epsilon) && Y.EpsilonEquals(other.Y, epsilon);
		}

		/// <summary>
		/// Counter-clockwise for a positive angle.
		/// </summary>
		[Pure]
		public Distance2 RotateAround(Distance2 center, Angle angle)
		{
			return FromNativeUnits(ToNativeUnits().RotateAround(center.ToNativeUnits(), angle));
		}

		[Pure]
		public Distance2 Scale(float f)
		{
			return new Distance2(X * f, Y * f);
		}

		/// <summary>
		/// Moves the point by d along the direction, which need not be of unit length.
		/// </summary>
		[Pure]
		public Distance2 MoveInDirection(Float2 direction, Distance d)
		{
			return this + InDirection(direction, d);
		}

		[Pure]
		public static Distance2 operator +(Distance2 a, Distance2 b)
		{
			return new Distance2(a.X + b.X, a.Y + b.Y);
		}

		[Pure]
		public static Distance2 operator -(Distance2 a, Distance2 b)
		{
			return new Distance2(a.X - b.X, a.Y - b.Y);
		}

		[Pure]
		public static Distance2 operator -(Distance2 a)
		{
			return new Distance2(-a.X, -a.Y);
		}

		/// <summary>
		/// Component-wise product.
		/// </summary>
		[Pure]
		public static Distance2 operator *(Distance2 a, Float2 b)
		{
			return new Distance2(a.X * b.X, a.Y * b.Y);
		}

		[Pure]
		public static Distance2 operator *(Distance2 a, float b)
		{
			return a.Scale(b);
		}

		[Pure]
		public static Distance2 operator /(Distance2 a, float b)
		{
			return new Distance2(a.X / b, a.Y / b);
		}

		/// <summary>
		/// Component-wise ratio.
		/// </summary>
		[Pure]
		public static Float2 operator /(Distance2 a, Distance2 b)
		{
			return new Float2(a.X / b.X, a.Y / b.Y);
		}

		#endregion

		#region Equality

		[Pure]
		public bool Equals(Distance2 other)
		{
			return X.ToNativeUnits() == other.X.ToNativeUnits() && Y.ToNativeUnits() == other.Y.ToNativeUnits();
		}

		[Pure]
		public override bool Equals(object obj)
		{
			return obj is Distance2 other && Equals(other);
		}

		[Pure]
		public override int GetHashCode()
		{
			return ToNativeUnits().GetHashCode();
		}

		[Pure]
		public static bool operator ==(Distance2 a, Distance2 b)
		{
			return a.Equals(b);
		}

		[Pure]
		public static bool operator !=(Distance2 a, Distance2 b)
		{
			return !a.Equals(b);
		}

		#endregion

		[Pure]
		public override string ToString()
		{
			return String.Concat("(", X.ToString(), ", ", Y.ToString(), ")");
		}
	}
}
