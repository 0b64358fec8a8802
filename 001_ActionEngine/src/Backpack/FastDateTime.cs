using System;
using System.Globalization;

namespace Backpack
{
    /// <summary>
    /// Dates as fixed-format UTC text ("2024-05-01T09:30:00.0000000Z"), the same on every device
    /// and culture.
    /// </summary>
    public static class FastDateTime
    {
        private const string FORMAT = "yyyy-MM-dd'T'HH:mm:ss.fffffff'Z'";

        public static string ToString(DateTime dateTime)
        {
            return dateTime.ToUniversalTime().ToString(FORMAT, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// A missing date (null or empty text) gives default(DateTime); other text that is not in
        /// the format throws FormatException.
        /// </summary>
        public static DateTime Parse(string text)
        {
            if (string.IsNullOrEmpty(text))
            {
                return default(DateTime);
            }

            return DateTime.ParseExact(text, FORMAT, CultureInfo.InvariantCulture,
                DateTimeStyles.AdjustToUniversal | DateTimeStyles.AssumeUniversal);
        }
    }
}
