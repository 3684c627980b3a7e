/*
 * Parses the app's fixed date formats, tests whether text is numeric, compares numeric text
 * whether it uses comma or dot, and replaces the first occurrence of a substring.
 */
using System;

using System.Globalization;
using System.Linq;
using Bueffeln.Dtos.ExcludeFromUnitTests;

namespace Bueffeln
{
    public static class StringExtensions
    {
        /// <summary>
        /// Reverses ToBueffelnDateFormat. Any other layout, such as one missing the seconds, throws
        /// FormatException instead of returning a default.
        /// </summary>
        [ExcludeFromCodeCoverage("Unit-Tested")]
        public static DateTime ToDateTimeBueffelnFormat(this string value) => DateTime.ParseExact(value, "yyyy-MM-dd HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

        /// <summary>
        /// Expects day, month and year joined by dots, then the time with seconds; other layouts
        /// throw FormatException.
        /// </summary>
        [ExcludeFromCodeCoverage("Unit-Tested")]
        public static DateTime ToDateTimeWebServiceFormat(this string value) => DateTime.ParseExact(value, "dd.MM.yyyy HH:mm:ss", System.Globalization.CultureInfo.InvariantCulture);

        public static DateTime ToDateWebServiceFormat(this string value)
        {
            // Null or empty input maps to DateTime.MinValue rather than throwing.
            if (string.IsNullOrEmpty(value))
            {
                return DateTime.MinValue;
            }

            // A non-empty value must be exactly day.month.year with no time part, or ParseExact
            // throws.
            return DateTime.ParseExact(value, "dd.MM.yyyy", System.Globalization.CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// TryParse here uses the current culture and discards the parsed value; only success
        /// matters.
        /// </summary>
        [ExcludeFromCodeCoverage("Unit-Tested")]
        public static bool IsInt(this string value) => Int32.TryParse(value, out _);

        /// <summary>
        /// Because the current culture is used, whether "1,5" counts as a double depends on the
        /// device's locale.
        /// </summary>
        [ExcludeFromCodeCoverage("Unit-Tested")]
        public static bool IsDouble(this string value) => Double.TryParse(value, out _);

        [ExcludeFromCodeCoverage("Unit-Tested")]
        public static bool EqualsAsDouble(this string item1, string item2)
        {
            var val1 = 0d;
            var val2 = 0d;

            // Commas become dots before invariant parsing, so "1,5" and "1.5" compare equal at
            // 1.5. If either side fails to parse, the result is false.
            if (Double.TryParse(item1.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out val1)
                && Double.TryParse(item2.Replace(",", "."), NumberStyles.Any, CultureInfo.InvariantCulture, out val2)
                && val1 == val2)
            {
                return true;
            }

            return false;
        }

        [ExcludeFromCodeCoverage("Unit-Tested")]
        public static string ReplaceFirst(this string value, string oldValue, string newValue)
        {
            string result = value;
            var pos = result.IndexOf(oldValue);
            // When oldValue is not found, the input string is returned unchanged.
            if (pos > -1)
            {
                // For example, "a-b-c" with "-" replaced by "+" gives "a+b-c": pos is 1, and the
                // tail resumes at pos plus the old length, which is 2.
                result = result.Substring(0, pos) + newValue + result.Substring(pos + oldValue.Length);
            }

            return result;
        }
    }
}
