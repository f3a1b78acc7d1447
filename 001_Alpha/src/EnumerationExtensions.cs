/*
 * Bit-flag helpers on enums. Each first checks that both arguments have the same enum type, then
 * unboxes both to int to set, test or clear bits. The int unboxing works only for enums whose
 * underlying type is int; others throw InvalidCastException.
 */
using System;

namespace Alpha
{
    public static class EnumerationExtensions
    {
        public static T Add<T>(this Enum flag, T value) where T : struct
        {
            if( flag.GetType() != value.GetType())
            {
                throw new ArgumentException();
            }
            return (T)(object)((int)(object)flag | (int)(object)value);
        }

        public static bool Has<T>(this Enum flag, T value) where T : struct
        {
            if (flag.GetType() != value.GetType())
            {
                throw new ArgumentException();
            }
            // This is true only if every bit of value is set. With flag 5 and value 4, 5 & 4 = 4,
            // so the result is true. A value of 0 is always reported as present.
            return ((int)(object)flag & (int)(object)value) == (int)(object)value;
        }

        public static T Remove<T>(this Enum flag, T value) where T : struct
        {
            if (flag.GetType() != value.GetType())
            {
                throw new ArgumentException();
            }
            return (T)(object)((int)(object)flag & ~(int)(object)value);
        }
    }
}
