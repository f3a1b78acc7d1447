using System;
using JetBrains.Annotations;

namespace GalmeRel.Measurements
{
	/// <summary>
	/// A 3D point or size in real units; the native unit is the millimetre, as for Distance.
	/// Values are not changed in place: SetX and SetY return new values.
	/// </summary>
	[Serializable]
	public struct Distance3 : IEquatable<Distance3>
	{
		public Distance X;
		public Distance Y;
		public Distance Z;

		public static readonly Distance3 Zero = FromNativeUnits(0f, 0f, 0f);

		public Distance3(Distance x, Distance y, Distance z)
		{
			X = x;
			Y = y;
			Z = z;
		}

		public Distance3(Distance2 xy, Distance z) : this(xy.X, xy.Y, z)
		{
		}

		#region Unit constructors/From-ers

		[Pure]
		public static Distance3 FromCM(float v)
		{
			return FromCM(v, v, v);
		}

		[Pure]
		public static Distance3 FromCM(float x, float y, float z)
		{
			return new Distance3(Distance.FromCM(x), Distance.FromCM(y), Distance.FromCM(z));
		}

		[Pure]
		public static Distance3 FromInches(float x, float y, float z)
		{
			return new Distance3(Distance.FromInches(x), Distance.FromInches(y), Distance.FromInches(z));
		}

		[Pure]
		public static Distance3 FromMM(float v)
		{
			return new Distance3(Distance.FromMM(v), Distance.FromMM(v), Distance.FromMM(v));
		}

		[Pure]
		public static Distance3 FromMM(Float3 v)
		{
			return new Distance3(Distance.FromMM(v.X), Distance.FromMM(v.Y), Distance.FromMM(v.Z));
		}

		[Pure]
		public static Distance3 FromNativeUnits(Float3 v)
		{
			return FromNativeUnits(v.X, v.Y, v.Z);
		}

		[Pure]
		public static Distance3 FromNativeUnits(float x, float y, float z)
		{
			return new Distance3(Distance.FromNativeUnits(x), Distance.FromNativeUnits(y), Distance.FromNativeUnits(z));
		}

		#endregion

		#region To-ers

		[Pure]
		public Float3 ToCM()
		{
			return new Float3(X.ToCM(), Y.ToCM(), Z.ToCM());
		}

		[Pure]
		public Float3 ToMM()
		{
			return new Float3(X.ToMM(), Y.ToMM(), Z.ToMM());
		}

		[Pure]
		public Float3 ToNativeUnits()
		{
			return new Float3(X.ToNativeUnits(), Y.ToNativeUnits(), Z.ToNativeUnits());
		}

		[Pure]
		public Distance2 XY()
		{
			return new Distance2(X, Y);
		}

		[Pure]
		public Distance2 XZ()
		{
			return new Distance2(X, Z);
		}

		#endregion

		#region Operations

		/// <summary>
		/// Rotates about an axis through the origin, counter-clockwise seen from the axis tip.
		/// </summary>
		[Pure]
		public Distance3 RotateAround(Float3 axis, Angle angle)
		{
			return FromNativeUnits(ToNativeUnits().RotateAround(axis, angle));
		}

		/// <summary>
		/// Rounds each component with Distance.Round, so the same precision rules apply.
		/// </summary>
		[Pure]
		public Distance3 Round(Distance precision)
		{
			return new Distance3(X.Round(precision), Y.Round(precision), Z.Round(precision));
		}

		[Pure]
		public Distance3 SetX(Distance x)
		{
			return new Distance3(x, Y, Z);
		}

		[Pure]
		public Distance3 SetY(Distance y)
		{
			return new Distance3(X, y, Z);
		}

		[Pure]
		public static Distance3 operator +(Distance3 a, Distance3 b)
		{
			return new Distance3(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
		}

		[Pure]
		public static Distance3 operator -(Distance3 a, Distance3 b)
		{
			return new Distance3(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
		}

		/// <summary>
		/// Component-wise ratio, each held as a native value: (100, 50, 20) / (50, 50, 40) is
		/// (2, 1, 0.5).
		/// </summary>
		[Pure]
		public static Distance3 operator /(Distance3 a, Distance3 b)
		{
			return FromNativeUnits(a.X / b.X, a.Y / b.Y, a.Z / b.Z);
		}

		#endregion

		#region Equality

		[Pure]
		public bool Equals(Distance3 other)
		{
			return X.ToNativeUnits() == other.X.ToNativeUnits() && Y.ToNativeUnits() == other.Y.ToNativeUnits() &&
				Z.ToNativeUnits() == other.Z.ToNativeUnits();
		}

		[Pure]
		public override bool Equals(object obj)
		{
			return obj is Distance3 other && Equals(other);
		}

		[Pure]
		public override int GetHashCode()
		{
			return ToNativeUnits().GetHashCode();
		}

		[Pure]
		public static bool operator ==(Distance3 a, Distance3 b)
		{
			return a.Equals(b);
		}

		[Pure]
		public static bool operator !=(Distance3 a, Distance3 b)
		{
			return !a.Equals(b);
		}

		#endregion

		[Pure]
		public override string ToString()
		{
			return String.Concat("(", X.ToString(), ", ", Y.ToString(), ", ", Z.ToString(), ")");
		}
	}
}
