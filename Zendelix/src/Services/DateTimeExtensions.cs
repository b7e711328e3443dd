/*
 * Converts a DateTime to milliseconds since the Unix epoch, shifting it to UTC first, and converts
 * such a count back into a UTC DateTime.
 */
using System;

namespace Zendelix.Services
{
    public static class DateTimeExtensions
    {
        private static System.DateTime Jan1st1970 = new System.DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
        public static long ToMilliseconds(this System.DateTime d)
        {
            return (long) (d.ToUniversalTime() - Jan1st1970).TotalMilliseconds;
        }

        public static System.DateTime ToDateTime(this long d)
        {
            return Jan1st1970.AddMilliseconds(d);
        }
    }
}
