/*
 * Converts text to and from Base64 through UTF-8 bytes; for example, "hi" becomes "aGk=". Invalid
 * Base64 input makes FromBase64String throw FormatException.
 */
using System;
using System.Text;

namespace Alpha
{
    public static class StringExtensions
    {
        public static string ToBase64String(this string input)
        {
            return Convert.ToBase64String(Encoding.UTF8.GetBytes(input));
        }

        public static string FromBase64String(this string input)
        {
            return Encoding.UTF8.GetString(Convert.FromBase64String(input));
        }
    }
}
