/*
 * Converts DateTime values to Unix seconds and to invariant-culture strings, including the fixed
 * yyyy-MM-dd HH:mm:ss layout.
 */
using System;

using System.Globalization;


namespace Bueffeln
{
    /// <summary>
    /// https://stackoverflow.com/questions/12323988/how-do-i-convert-datetime-to-unix-timestamp-and-convert-it-back-in-c-sharp
    /// </summary>
    public static class DateTimeExtensions
    {
        public static int ToUnixTimestamp(this DateTime dt, bool toUtc = true)
        {
            // With toUtc false, the value is subtracted from the UTC epoch as it is, because
            // subtraction ignores Kind. The seconds are truncated to int, so 90.9 seconds after
            // the epoch gives 90.
            return (int)(toUtc ? dt.ToUniversalTime() : dt).Subtract(new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc)).TotalSeconds;
        }

        public static string ToBueffelnDateFormat(this DateTime dt)
        {
            // This layout is the one ToDateTimeBueffelnFormat parses back.
            return dt.ToString("yyyy-MM-dd HH:mm:ss", CultureInfo.InvariantCulture);
        }

        public static string ToFormattedString(this DateTime dt, string format)
        {
            return dt.ToString(format, CultureInfo.InvariantCulture);
        }
    }
}
