/*
 * Turns Distance values into display strings in the unit system chosen by Settings.OutputUnits.
 * Imperial output gives inches with 1/32-inch fractions; anything else gives centimetres,
 * millimetres or square metres. The public Get*String methods add an optional localized unit
 * suffix to the text made by the private To*String helpers, and the Current* methods only choose
 * which pair to call. The cm, mm and area helpers first snap to a 1 mm step and print with the
 * invariant culture, so the decimal separator is always a dot.
 */
using GalmeRel.Measurements;
using System;
using System.Globalization;

namespace Priteza.WP.Views.TwoD.Dimensions
{
    public static class DistanceFormatter
    {
        #region Current Units

        /// <summary>
        /// Imperial output gives inches here and in the small-units variant; metric output gives
        /// centimetres here and millimetres there.
        /// </summary>
        public static string GetCurrentUnitsDimensionString(this Distance distance, bool addExtension = false)
        {
            if (Settings.OutputUnits == Settings.Units.Imperial)
            {
                return GetInchesString(distance, addExtension);
            }
            else
            {
                return GetCMString(distance, addExtension);
            }
        }

        public static string GetCurrentSmallUnitsDimensionString(this Distance distance, bool addExtension)
        {
            if (Settings.OutputUnits == Settings.Units.Imperial)
            {
                return GetInchesString(distance, addExtension);
            }
            else
            {
                return GetMMString(distance, addExtension);
            }
        }

        /// <summary>
        /// Square feet for imperial and square metres otherwise, each rounded to two decimals.
        /// </summary>
        public static string GetCurrentUnitsAreaString(this Distance distance, bool addExtension)
        {
            if (Settings.OutputUnits == Settings.Units.Imperial)
            {
                return GetSquareFootString(distance, addExtension);
            }
            else
            {
                return GetSquareMetersString(distance, addExtension);
            }
        }

        #endregion

        public static string GetCMString(this Distance distance, bool addExtension)
        {
            string rep = distance.ToCMString();
            if (addExtension)
            {
                rep += " " + Localization.Get("CORE_DIMENSIONS_UNITS_CM");
            }
            return rep;
        }

        public static string GetMMString(this Distance distance, bool addExtension)
        {
            string rep = distance.ToMMString();
            if (addExtension)
            {
                rep += " " + Localization.Get("CORE_DIMENSIONS_UNITS_MM");
            }
            return rep;
        }

        /// <summary>
        /// The inch mark is appended in every case; addExtension is not consulted, unlike in the
        /// other Get*String methods.
        /// </summary>
        public static string GetInchesString(this Distance distance, bool addExtension)
        {
            string rep = distance.ToInchesString();
            rep += "\"";
            return rep;
        }

        public static string GetSquareMetersString(this Distance distance, bool addExtension)
        {
            string rep = distance.ToSquareMetersString();
            if (addExtension)
            {
                rep += " " + Localization.Get("CORE_AREA_UNITS_M");
            }
            return rep;
        }

        public static string GetSquareFootString(this Distance distance, bool addExtension)
        {
            string rep = distance.ToSquareFootString();
            if (addExtension)
            {
                rep += " " + Localization.Get("CORE_AREA_UNITS_FEET");
            }
            return rep;
        }

        private static string ToCMString(this Distance distance)
        {
            return distance.Round(Distance.FromMM(1)).ToCM().ToString(CultureInfo.InvariantCulture);
        }

        private static string ToMMString(this Distance distance)
        {
            return distance.Round(Distance.FromMM(1)).ToMM().ToString(CultureInfo.InvariantCulture);
        }

        private static string ToSquareMetersString(this Distance distance)
        {
            // The length is rounded to 1 mm first, then the converted area is rounded again to two
            // decimals by the float Round helper below.
            return distance.Round(Distance.FromMM(1)).ToSquareM().Round(2).ToString(CultureInfo.InvariantCulture);
        }

        private static string ToSquareFootString(this Distance distance)
        {
            return distance.Round(Distance.FromMM(1)).ToSquareFoot().Round(2).ToString(CultureInfo.InvariantCulture);
        }

        private static string ToInchesString(this Distance distance)
        {
            string s = string.Empty;
            // 0.0393701 is the number of inches per millimetre.
            float totalInches = distance.ToMM() * 0.0393701f;
            // Rounding to two decimals before the int cast makes values within 0.005 below a whole
            // number count as that number, and the cast then truncates toward zero. Example: 2.996
            // becomes 3.0 and then 3, while 2.99 stays 2.
            int intValue = (int)Math.Round(totalInches, 2);
            float doubleValue = totalInches - intValue;

            // Counts the remainder in 1/32-inch steps, and a remainder that rounds up to 32/32
            // carries into the integer part. Example: 2.99 in leaves 0.99, which is 31.68 steps;
            // that rounds to 32, so intValue becomes 3.
            int partToRound = (int)Math.Round(doubleValue / 0.03125d);
            if (partToRound == 32)
            {
                intValue++;
            }
            // The fraction is recomputed from the possibly incremented integer. After a carry the
            // remainder is near zero and gives an empty string, so 2.99 in prints as 3.
            string fractionValue = GetFraction32(totalInches, intValue);

            bool displayFraction = !string.IsNullOrEmpty(fractionValue);
            // The integer is written when it is non-zero, or when it is zero and there is no
            // fraction. So zero prints as 0, 1.5 in prints as 1 1/2, and 0.5 in prints as just
            // 1/2.
            bool displayIntegerValue = (intValue != 0) || (intValue == 0 && string.IsNullOrEmpty(fractionValue));
            if (displayIntegerValue)
                s += intValue;
            if (displayIntegerValue && displayFraction)
                s += " ";
            if (displayFraction)
                s += fractionValue;

            return s;
        }

        private static string GetFraction32(float doubleValue, int intValue)
        {
            double actual = doubleValue - intValue;

            // Math.Round uses its default to-even midpoint rule, so a remainder exactly halfway
            // between two steps goes to the even one: 1.5 steps and 2.5 steps both give 2, shown
            // as 1/16.
            int partToRound = (int)Math.Round(actual / 0.03125d);
            string partToDisplay = string.Empty;
            // The absolute step count is used, so the fraction text never carries a sign. A count
            // of 0, or one outside 1 to 32, leaves the result empty.
            switch (Math.Abs(partToRound))
            {
                case 1:
                    partToDisplay = "1/32";
                    break;
                case 2:
                    partToDisplay = "1/16";
                    break;
                case 3:
                    partToDisplay = "3/32";
                    break;
                case 4:
                    partToDisplay = "1/8";
                    break;
                case 5:
                    partToDisplay = "5/32";
                    break;
                case 6:
                    partToDisplay = "3/16";
                    break;
                case 7:
                    partToDisplay = "7/32";
                    break;
                case 8:
                    partToDisplay = "1/4";
                    break;
                case 9:
                    partToDisplay = "9/32";
                    break;
                case 10:
                    partToDisplay = "5/16";
                    break;
                case 11:
                    partToDisplay = "11/32";
                    break;
                case 12:
                    partToDisplay = "3/8";
                    break;
                case 13:
                    partToDisplay = "13/32";
                    break;
                case 14:
                    partToDisplay = "7/16";
                    break;
                case 15:
                    partToDisplay = "15/32";
                    break;
                case 16:
                    partToDisplay = "1/2";
                    break;
                case 17:
                    partToDisplay = "17/32";
                    break;
                case 18:
                    partToDisplay = "9/16";
                    break;
                case 19:
                    partToDisplay = "19/32";
                    break;
                case 20:
                    partToDisplay = "5/8";
                    break;
                case 21:
                    partToDisplay = "21/32";
                    break;
                case 22:
                    partToDisplay = "11/16";
                    break;
                case 23:
                    partToDisplay = "23/32";
                    break;
                case 24:
                    partToDisplay = "3/4";
                    break;
                case 25:
                    partToDisplay = "25/32";
                    break;
                case 26:
                    partToDisplay = "13/16";
                    break;
                case 27:
                    partToDisplay = "27/32";
                    break;
                case 28:
                    partToDisplay = "7/8";
                    break;
                case 29:
                    partToDisplay = "29/32";
                    break;
                case 30:
                    partToDisplay = "15/16";
                    break;
                case 31:
                    partToDisplay = "31/32";
                    break;
                case 32:
                    partToDisplay = "1";
                    break;
            }
            return partToDisplay;
        }

        /// <summary>
        /// Float overload used by the area helpers; MathF.Round applies the default to-even
        /// midpoint rule.
        /// </summary>
        private static float Round(this float f, int digits)
        {
            return System.MathF.Round(f, digits);
        }
    }
}
