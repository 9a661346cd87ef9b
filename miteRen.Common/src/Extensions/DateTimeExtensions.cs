/*
 * Formats dates as day.month.year strings and ISO-like strings, and parses such strings back
 * without throwing. The nullable overloads delegate to the plain DateTime ones. Each parser builds
 * its own DateTimeFormatInfo with the expected patterns before calling TryParse.
 */
using System;
using System.Globalization;

namespace miteRen.Common.Extensions
{
    public static class DateTimeExtensions
    {
        /// <summary>
        /// Dots in a custom format are literal, so 5 March 2024 becomes "05.03.2024" under any
        /// culture.
        /// </summary>
        public static string ToShortDateStringSlo(this DateTime value)
        {
            return value.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// A null value becomes DateTime.MinValue through GetValueOrDefault, so it formats as
        /// "01.01.0001" instead of throwing.
        /// </summary>
        public static string ToShortDateStringSlo(this DateTime? value)
        {
            return value.GetValueOrDefault().ToShortDateStringSlo();
        }

        public static string ToShortDateStringSlo(this DateTimeOffset value)
        {
            return value.ToString("dd.MM.yyyy");
        }

        /// <summary>
        /// The unquoted ':' is the current culture's time separator, so 5 March 2024 14:30 gives
        /// "05.03.2024 14:30" wherever that separator is a colon.
        /// </summary>
        public static string ToLongDateStringSlo(this DateTime value)
        {
            return value.ToString("dd.MM.yyyy HH:mm");
        }

        /// <summary>
        /// Null becomes DateTime.MinValue and is formatted rather than rejected.
        /// </summary>
        public static string ToLongDateStringSlo(this DateTime? value)
        {
            return value.GetValueOrDefault().ToLongDateStringSlo();
        }

        /// <summary>
        /// Only the clock time of the value is written, and its offset is not part of the string.
        /// </summary>
        public static string ToLongDateStringSlo(this DateTimeOffset value)
        {
            return value.ToString("dd.MM.yyyy HH:mm");
        }

        public static string ToISODateString(this DateTime value)
        {
            return value.ToString("yyyy-MM-dd");
        }

        public static string ToISODateString(this DateTimeOffset value)
        {
            return value.ToString("yyyy-MM-dd");
        }

        /// <summary>
        /// Quoting each separator keeps it literal under any culture. Seven 'f' digits keep full
        /// tick precision, and no time-zone designator is written.
        /// </summary>
        public static string ToISODateTimeString(this DateTime value)
        {
            return value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffff");
        }

        public static string ToISODateTimeString(this DateTimeOffset value)
        {
            return value.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss'.'fffffff");
        }

        /// <summary>
        /// Whitespace is allowed anywhere, and values without a zone are read as local time.
        /// TryParse's success flag is discarded, so unparseable input, including null, yields
        /// DateTime.MinValue rather than an exception.
        /// </summary>
        public static DateTime ToDateTimeSlo(this string value)
        {
            DateTimeFormatInfo sloDateTimeFormat = new DateTimeFormatInfo
            {
                ShortDatePattern = "dd.MM.yyyy",
                ShortTimePattern = "HH:mm",
                TimeSeparator = ":",
                DateSeparator = ".",
                LongTimePattern = "HH:mm:ss",
                FullDateTimePattern = "dd.MM.yyyy HH:mm:ss",
            };

            DateTime.TryParse(value, sloDateTimeFormat, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out var result);

            return result;
        }

        /// <summary>
        /// Follows the same parsing rules as ToDateTimeSlo. AssumeLocal gives inputs without an
        /// offset the local offset, and a failed parse returns DateTimeOffset.MinValue.
        /// </summary>
        public static DateTimeOffset ToDateTimeOffsetSlo(this string value)
        {
            DateTimeFormatInfo sloDateTimeFormat = new DateTimeFormatInfo
            {
                ShortDatePattern = "dd.MM.yyyy",
                ShortTimePattern = "HH:mm",
                TimeSeparator = ":",
                DateSeparator = ".",
                LongTimePattern = "HH:mm:ss",
                FullDateTimePattern = "dd.MM.yyyy HH:mm:ss",
            };

            DateTimeOffset.TryParse(value, sloDateTimeFormat, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out var result);

            return result;
        }

        /// <summary>
        /// Uses year-month-day patterns with '-' as the date separator, and a failed parse returns
        /// DateTime.MinValue as in the other parsers.
        /// </summary>
        public static DateTime ToDateTimeISO(this string value)
        {
            DateTimeFormatInfo sloDateTimeFormat = new DateTimeFormatInfo
            {
                ShortDatePattern = "yyyy-MM-dd",
                ShortTimePattern = "HH:mm",
                TimeSeparator = ":",
                DateSeparator = "-",
                LongTimePattern = "HH:mm:ss.",
                FullDateTimePattern = "yyyy-MM-dd'T'HH:mm:ss.fffffff",
            };

            DateTime.TryParse(value, sloDateTimeFormat, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out var result);

            return result;
        }

        public static DateTimeOffset ToDateTimeOffsetISO(this string value)
        {
            DateTimeFormatInfo sloDateTimeFormat = new DateTimeFormatInfo
            {
                ShortDatePattern = "yyyy-MM-dd",
                ShortTimePattern = "HH:mm",
                TimeSeparator = ":",
                DateSeparator = "-",
                LongTimePattern = "HH:mm:ss",
                FullDateTimePattern = "yyyy-MM-dd'T'HH:mm:ss.fffffff",
            };

            DateTimeOffset.TryParse(value, sloDateTimeFormat, DateTimeStyles.AllowLeadingWhite | DateTimeStyles.AllowTrailingWhite | DateTimeStyles.AllowInnerWhite | DateTimeStyles.AssumeLocal, out var result);

            return result;
        }
    }
}
