/*
 * Converts measurement and vector values to and from JSON fields on a JObject, storing scalars as
 * invariant-culture strings and vectors as nested objects keyed x, y, z and w. Each Read method
 * mirrors a Write method: ReadFloat2 reads the child object that WriteFloat2 creates, and
 * ReadLength reads the unit-suffixed text that ParseDistance understands. All parsing uses the
 * invariant culture, so a document reads back the same whatever the machine's locale.
 */
using System;
using System.Globalization;
using JetBrains.Annotations;
using Newtonsoft.Json.Linq;
using GalmeRel;
using GalmeRel.Measurements;

namespace Priteza.WP.Serialization {

public static class JsonExtensions {

    /// <summary>
    /// The stored token is turned into text first, so this works whether the field holds a JSON
    /// string or a JSON number; a missing key makes o[key] null and the ToString call throws.
    /// </summary>
    public static Angle ReadAngle(this JObject o, string key) {
        return Angle.Parse(o[key].ToString(), CultureInfo.InvariantCulture);
    }

    public static float ReadFloat(this JObject o, string key) {
        return float.Parse(o[key].ToString(), CultureInfo.InvariantCulture);
    }

    public static Float2 ReadFloat2(this JObject o, string name) {
        // The cast throws InvalidCastException if the field holds a non-object value; a missing
        // field gives null, which is rejected just below.
        var child = (JObject)o[name];
        if (child == null) {
            throw new ArgumentException("Float2 parse failed for. Child does not exist");
        }
        var x = child.ReadFloat("x");
        var y = child.ReadFloat("y");
        return new Float2(x, y);
    }

    public static Float3 ReadFloat3(this JObject o, string name) {
        var child = (JObject)o[name];
        var x = child.ReadFloat("x");
        var y = child.ReadFloat("y");
        var z = child.ReadFloat("z");
        return new Float3(x, y, z);
    }

    public static Float4 ReadFloat4(this JObject o, string name) {
        var child = (JObject)o[name];
        var x = child.ReadFloat("x");
        var y = child.ReadFloat("y");
        var z = child.ReadFloat("z");
        var w = child.ReadFloat("w");
        return new Float4(x, y, z, w);
    }

    public static Distance ReadLength(this JObject o, string key) {
        return ParseDistance(o[key].ToString(), CultureInfo.InvariantCulture);
    }

    public static Distance2 ReadLength2(this JObject o, string name) {

        var child = (JObject)o[name];
        var x = child.ReadLength("x");
        var y = child.ReadLength("y");
        return new Distance2(x, y);
    }

    public static Distance3 ReadLength3(this JObject o, string name) {
        var child = (JObject)o[name];
        var x = child.ReadLength("x");
        var y = child.ReadLength("y");
        var z = child.ReadLength("z");
        return new Distance3(x, y, z);
    }

    public static void WriteAngle(this JObject o, string key, Angle value) {
        o[key] = value.ToString(CultureInfo.InvariantCulture);
    }

    public static void WriteFloat(this JObject o, string key, float value) {
        // The "R" round-trip format writes enough digits that ReadFloat parses back exactly the
        // same float.
        o[key] = value.ToString("R", CultureInfo.InvariantCulture);
    }

    public static void WriteFloat2(this JObject o, string key, Float2 value) {
        var child = new JObject();
        child.WriteFloat("x", value.X);
        child.WriteFloat("y", value.Y);
        o[key] = child;
    }

    public static void WriteFloat3(this JObject o, string key, Float3 value) {
        var child = new JObject();
        child.WriteFloat("x", value.X);
        child.WriteFloat("y", value.Y);
        child.WriteFloat("z", value.Z);
        o[key] = child;
    }

    public static void WriteFloat4(this JObject o, string key, Float4 value) {
        var child = new JObject();
        // Key order inside the child has no effect on reading, because ReadFloat4 looks up each
        // component by name.
        child.WriteFloat("w", value.W);
        child.WriteFloat("x", value.X);
        child.WriteFloat("y", value.Y);
        child.WriteFloat("z", value.Z);
        o[key] = child;
    }

    public static void WriteLength(this JObject o, string key, Distance value) {
        // ReadLength can read this back only if the text has the form number, one space, then an
        // optional mm or cm unit, which is what TryParseDistance accepts.
        o[key] = value.ToString();
    }

    public static void WriteLength2(this JObject o, string key, Distance2 value) {
        var child = new JObject();
        child.WriteLength("x", value.X);
        child.WriteLength("y", value.Y);
        o[key] = child;
    }

    public static void WriteLength3(this JObject o, string key, Distance3 value) {
        var child = new JObject();
        child.WriteLength("x", value.X);
        child.WriteLength("y", value.Y);
        child.WriteLength("z", value.Z);
        o[key] = child;
    }

    /// <summary>
    /// Throwing wrapper over TryParseDistance used by ReadLength; the exception message carries the
    /// rejected string.
    /// </summary>
    [Pure]
    internal static Distance ParseDistance(this string s, CultureInfo cultureInfo) {
        Distance result;
        if (!TryParseDistance(s, out result, cultureInfo)) {
            throw new ArgumentException("Distance parse failed for string: " + s);
        }
        return result;
    }

    [Pure]
    internal static bool TryParseDistance(string s, out Distance result, CultureInfo cultureInfo) {
        result = Distance.Zero;
        // Example: "12.5 mm" splits to ["12.5", "mm"] and yields 12.5 millimetres, while "4" has
        // no unit part and is read as 4 centimetres.
        var parts = s.Split(' ');
        if (parts.Length == 0) {
            return false;
        }
        float value;
        if (!float.TryParse(parts[0], NumberStyles.AllowDecimalPoint | NumberStyles.Float | NumberStyles.AllowTrailingWhite | NumberStyles.AllowLeadingWhite | NumberStyles.AllowLeadingSign, cultureInfo, out value)) {
            return false;
        }

        var unitsString = "cm"; // defaults to cm
        // Only the second part is examined: a double space leaves it empty and the parse fails,
        // and any text after it is ignored.
        if (parts.Length > 1) {
            unitsString = parts[1].ToLower(cultureInfo);
        }
        // Units are compared after lower-casing, so "MM" and "Cm" are accepted; any other unit,
        // such as "in", returns false with result left at Distance.Zero.
        if (unitsString == "mm") {
            result = Distance.FromMM(value);
        } else if (unitsString == "cm") {
            result = Distance.FromCM(value);
        } else {
            return false;
        }
        return true;
    }
}
}
