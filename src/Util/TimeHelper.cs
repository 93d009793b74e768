/*
 * Converts millisecond timestamps to DateTime and formats times as day.month.year and 24-hour
 * clock strings.
 */
using System;

namespace Util
{
    public static class TimeHelper
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Server times are milliseconds since 1970 in UTC.
        /// </summary>
        public static DateTime MilisecondsToDatetime(this long milliseconds)
        {
            // The result has Kind Utc, and no local conversion happens, so formatting shows UTC
            // unless the caller converts it. For example, 3600000 lands one hour after the epoch.
            return Epoch.AddMilliseconds(milliseconds);
        }

        public static string ToTimeString(DateTime time)
        {
            // HH is the 24-hour clock, and ':' is replaced by the current culture's time
            // separator.
            return time.ToString("HH:mm");
        }

        public static string ToDateString(this DateTime time)
        {
            // The dots are literal, so the order is always day, month, then the four-digit year.
            return time.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// Joins the date and time formats with a space; unlike ToDateString, it is not an
        /// extension method.
        /// </summary>
        public static string ToDateTimeString(DateTime time)
        {
            return time.ToString("dd.MM.yyyy HH:mm");
        }
    }
}
