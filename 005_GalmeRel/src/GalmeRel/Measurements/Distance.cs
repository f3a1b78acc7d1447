using System;
using System.Globalization;
using JetBrains.Annotations;
using GalmeRel.Shapes2;

namespace GalmeRel.Measurements
{
	public struct Distance : IEpsilonEquatable<Distance, Distance>, IComparable
	{
		/// <summary>
		/// The native unit is the millimetre; all From and To conversions scale against it.
		/// </summary>
		internal readonly float _value;

		/// <summary>
		/// This field is not readonly, so it can be reassigned.
		/// </summary>
		public static Distance Zero = new Distance(0);
		public static readonly Distance NativeEpsilon = Distance.FromNativeUnits(float.Epsilon);

		private Distance(float value)
		{
			_value = value;
		}

		[Pure]
		public Distance Round(Distance precision)
		{
			// The precision must be an exact power of ten in millimetres, such as 0.01, 1 or 100;
			// any other value throws.
			float precisionNative = precision.ToNativeUnits();
			float logBase10OfPrecisionNative = MathF.Log10(precisionNative);

			if (!MathHelper.IsIntegral(logBase10OfPrecisionNative, 0.0f))
				throw new ArgumentException("Error rounding Distance: " + _value);
			
			float nativeValue = ToNativeUnits();

			float result;
			if (logBase10OfPrecisionNative > 0)
			{
				// for rounding to an integer, we need to round to the least significant place. That is, 
				// if our number is 65 mm and we're rounding to the 100mm (64mm away from lower value) 
				// vs. to the 10mm (5mm away from lower value), we want the 10mm result. Meaning
				// as we move closer to a 100mm order of magnitude, the value to round it to becomes lower.

				// method -- precision is in the power/order of 10
				// so we want to round to the tenth's place up/down depending on means (if 
				// it's in the middle, we go up) -- 65 --> 70 and 300 --> 300. Splitting
				// strings and doing math is a bit dirty, but is the simplest way to 
				// cross-platform-ly check.
				string stringForm = Math.Abs(nativeValue).ToString(CultureInfo.InvariantCulture);
				// The whole part is taken from the invariant string form. Math.Abs drops the sign,
				// so the magnitude is rounded and the sign is restored afterwards.
				string[] split = stringForm.Split('.');


				string decimalPart = split[0];
				int wholeNumberPart = int.Parse(decimalPart);
				int precisionPlaces = (int)precisionNative;
				int precisionRemainder = wholeNumberPart % precisionPlaces; // gets the remainder to cut off
				int roundedBase = wholeNumberPart - precisionRemainder;
				
				// In C#, integers automatically truncate when being divided. Since we round up based on 5 places, if the value has to be truncated already, it should be less than the precision
				int middlePoint = precisionRemainder / (precisionPlaces / 10); // determines where the middle points are for rounding up -- we want to break ties upwards
				
				if (middlePoint >= 5)
				{
					roundedBase += precisionPlaces;
				}

				result = nativeValue < 0 ? -roundedBase : roundedBase;
			}
			else
			{
				// For precisions below 1, the number of decimals is the negated log; for example,
				// 0.01 gives 2 places. Midpoint ties use MathF's default to-even rounding.
				result = MathF.Round(nativeValue, (int)(-logBase10OfPrecisionNative));
			}

			return FromNativeUnits(result);
		}

		#region Unit constructors/From-ers

		[Pure]
		public static Distance FromM(float value)
		{
			return new Distance(value * 1000f);
		}

		[Pure]
		public static Distance FromCM(float value)
		{
			return new Distance(value * 10f);
		}

		[Pure]
		public static Distance FromMM(float mmValue)
		{
			return new Distance(mmValue);
		}
		
		[Pure]
		public static Distance FromNativeUnits(float native)
		{
			return new Distance(native);
		}

		[Pure]
		public static Distance FromInches(float value)
		{
			return new Distance(value * 25.4f);
		}

		#endregion

		#region Operators and Operations

		[Pure]
		public static Distance operator +(Distance distance, Distance length2)
		{
			return new Distance(distance._value + length2._value);
		}

		[Pure]
		public static Distance operator /(Distance distance, float scale)
		{
			// A scale of zero yields infinity and not an exception.
			return distance * (1/scale);
		}

		[Pure]
		public static float operator /(Distance distance, Distance scale)
		{
			return distance._value / scale._value;
		}

		[Pure]
		public static bool operator >(Distance length1, Distance length2)
		{
			return length1._value > length2._value;
		}

		[Pure]
		public static bool operator >=(Distance length1, Distance length2)
		{
			return length1._value >= length2._value;
		}

		[Pure]
		public static bool operator <(Distance length1, Distance length2)
		{
			return length1._value < length2._value;
		}

		[Pure]
		public static bool operator <=(Distance length1, Distance length2)
		{
			return length1._value <= length2._value;
		}

		[Pure]
		public static Distance operator *(Distance distance, float scale)
		{
			return new Distance(distance._value * scale); //this doesn't make sense, logically, but math is math
		}

		[Pure]
		public static Distance operator *(float scale, Distance distance)
		{
			return new Distance(distance._value * scale); //this doesn't make sense, logically, but math is math
		}

		[Pure]
		public static Distance2 operator *(Distance distance, Float2 scale)
		{
			float distanceNative = distance.ToNativeUnits();
			return Distance2.FromNativeUnits(distanceNative * scale.X, distanceNative * scale.Y); //this doesn't make sense, logically, but math is math
		}

		[Pure]
		public static Distance2 operator *(Float2 scale, Distance distance)
		{
           float distanceNative = distance.ToNativeUnits();
            return Distance2.FromNativeUnits(distanceNative * scale.X, distanceNative * scale.Y); //this doesn't make sense, logically, but math is math
		}

		[Pure]
		public static Distance operator *(Distance distance1, Distance distance2)
		{
			return new Distance(distance1._value * distance2._value); //this doesn't make sense, logically, but math is math
		}

		[Pure]
		public static Distance operator -(Distance distance, Distance length2)
		{
			return new Distance(distance._value - length2._value);
		}

		[Pure]
		public static Distance operator -(Distance distance)
		{
			return new Distance(-distance._value);
		}

		[Pure]
		public bool EpsilonEquals(Distance other, Distance epsilon)
		{
			return Math.Abs(this._value - other._value) <= epsilon._value;
		}

		#endregion

		#region To-ers

		[Pure]
		public float ToCM()
		{
			return (_value / 10f);
		}

		[Pure]
		public float ToM()
		{
			return (_value / 1000f);
		}

		[Pure]
		public float ToSquareM()
		{
			// ToSquareM and ToSquareFoot treat the stored value as square millimetres, which
			// matters for results of Distance * Distance.
			return (_value / 1000000f);
		}

		[Pure]
		public float ToSquareFoot()
		{
			return (_value / 1000000f) * 10.7639f;
		}

		[Pure]
		public float ToMM()
		{
			return (_value);
		}

		[Pure]
		public float ToNativeUnits()
		{
			return _value;
		}

		#endregion

		[Pure]
		public override string ToString()
		{
			return String.Concat(_value.ToString(CultureInfo.InvariantCulture), " mm");
		}

		[Pure]
		public int CompareTo(object obj)
		{
			// The unboxing cast throws if obj is null or is not a Distance.
			var other = (Distance) obj;
			return _value.CompareTo(other._value);
		}

		[Pure]
		public Distance Abs()
		{
			return (this._value >= 0) ? this : (-this);
		}

		#region DistanceType definitions
		public enum Units
		{
			Centimeters,
			Millimeters,
			Inches
		}
		#endregion
	}
}
