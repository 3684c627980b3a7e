/*
 * Converts a Unix timestamp in seconds into a DateTime in local time.
 */
using System;

namespace Bueffeln
{
    public static class IntExtensions
    {
        /// <summary>
        /// https://stackoverflow.com/questions/249760/how-can-i-convert-a-unix-timestamp-to-datetime-and-vice-versa
        /// </summary>
        public static DateTime UnixTimeStampToDateTime(this int unixTimeStamp)
        {
            DateTime returnValue = new DateTime(1970, 1, 1, 0, 0, 0, 0, System.DateTimeKind.Utc);
            // Adding the seconds to the UTC epoch gives UTC time, which ToLocalTime then shifts.
            // For example, 0 becomes 01:00 on the epoch day in a zone at UTC+1.
            returnValue = returnValue.AddSeconds(unixTimeStamp).ToLocalTime();
            return returnValue;
        }
    }
}
