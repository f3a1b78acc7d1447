using System;
using System.Globalization;
using GalmeRel.Measurements;

namespace Priteza.WP.Utils
{
    /// <summary>
    /// Reads lengths as users type them: a number, a fraction or both ("12.5", "1/2", "3 1/2"),
    /// optionally in feet and inches ("5' 3 1/2\"") or with a unit ("250 mm", "2 m", "4\"", "4 in").
    /// Without a unit the number is in centimetres in metric output and in inches in imperial
    /// output.
    /// </summary>
    public static class DistanceParser
    {
        /// <summary>
        /// Throws FormatException when the text is not a length.
        /// </summary>
        public static Distance Parse(string text, CultureInfo culture)
        {
            Distance result;
            if (!TryParse(text, out result, culture))
            {
                throw new FormatException("Not a length: " + text);
            }
            return result;
        }

        public static bool TryParse(string text, out Distance result, CultureInfo culture)
        {
            result = Distance.Zero;
            if (text == null) return false;

            var rest = text.Trim().ToLowerInvariant();
            if (rest.Length == 0) return false;

            Distance feet = Distance.Zero;
            bool hasFeet = false;
            int feetMark = rest.IndexOf('\'');
            if (feetMark >= 0)
            {
                float feetValue;
                if (!TryParseNumber(rest.Substring(0, feetMark), culture, out feetValue)) return false;
                feet = Distance.FromInches(feetValue * 12f);
                hasFeet = true;
                rest = rest.Substring(feetMark + 1).Trim();
                if (rest.Length == 0)
                {
                    result = feet;
                    return true;
                }
            }

            string unit = null;
            foreach (var candidate in new[] { "\"", "in", "mm", "cm", "m" })
            {
                if (rest.EndsWith(candidate, StringComparison.Ordinal))
                {
                    unit = candidate;
                    rest = rest.Substring(0, rest.Length - candidate.Length).Trim();
                    break;
                }
            }

            if (unit == null)
            {
                unit = hasFeet || Settings.OutputUnits == Settings.Units.Imperial ? "in" : "cm";
            }
            else if (hasFeet && unit != "\"" && unit != "in")
            {
                return false;
            }

            float value;
            if (!TryParseNumber(rest, culture, out value)) return false;

            switch (unit)
            {
                case "mm":
                    result = Distance.FromMM(value);
                    break;
                case "cm":
                    result = Distance.FromCM(value);
                    break;
                case "m":
                    result = Distance.FromM(value);
                    break;
                default:
                    result = feet + Distance.FromInches(value);
                    break;
            }
            return true;
        }

        /// <summary>
        /// A sum of space-separated parts, each a number or a fraction: "3 1/2" is 3.5.
        /// </summary>
        private static bool TryParseNumber(string text, CultureInfo culture, out float value)
        {
            value = 0;
            var parts = text.Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
            if (parts.Length == 0) return false;

            foreach (var part in parts)
            {
                float partValue;
                int slash = part.IndexOf('/');
                if (slash >= 0)
                {
                    float numerator, denominator;
                    if (!float.TryParse(part.Substring(0, slash), NumberStyles.Float, culture, out numerator)) return false;
                    if (!float.TryParse(part.Substring(slash + 1), NumberStyles.Float, culture, out denominator)) return false;
                    if (denominator == 0) return false;
                    partValue = numerator / denominator;
                }
                else if (!float.TryParse(part, NumberStyles.Float, culture, out partValue))
                {
                    return false;
                }
                value += partValue;
            }
            return true;
        }
    }
}
