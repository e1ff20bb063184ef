using System;

namespace Zaltanix.Core.Game.Utils.ExtensionMethods
{
    public static class DateTimeExtensions
    {
        private static readonly DateTime Epoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

        /// <summary>
        /// Unix seconds of the date, taken as UTC.
        /// </summary>
        public static int ToTimestamp(this DateTime date)
        {
            return (int)(date.ToUniversalTime() - Epoch).TotalSeconds;
        }

        /// <summary>
        /// The UTC date of a Unix timestamp in seconds.
        /// </summary>
        public static DateTime ToDate(this int timestamp)
        {
            return Epoch.AddSeconds(timestamp);
        }
    }

    public static class StringExtensions
    {
        /// <summary>
        /// The enum member of that name, or the fallback for a name the enum does not hold.
        /// </summary>
        public static T ToEnum<T>(this string value, T fallback) where T : struct
        {
            T result;
            if (Enum.TryParse(value, true, out result) && Enum.IsDefined(typeof(T), result))
            {
                return result;
            }

            return fallback;
        }
    }

    public static class ObjectExtensions
    {
        public static bool IsNull(this object obj)
        {
            return obj == null;
        }
    }
}
