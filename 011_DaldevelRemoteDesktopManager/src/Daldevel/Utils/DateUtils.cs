using System;

namespace Daldevel.Utils
{
    /// <summary>
    /// Date helpers: bounds of days and months (keeping the date's Kind), UTC conversion and
    /// durations.
    /// </summary>
    public static class DateUtils
    {
        public static DateTime GetStartOfDay(DateTime date)
        {
            return date.Date;
        }

        /// <summary>
        /// The last tick of the day, so a "less or equal" comparison includes the whole day.
        /// </summary>
        public static DateTime GetEndOfDay(DateTime date)
        {
            return date.Date.AddDays(1).AddTicks(-1);
        }

        public static DateTime GetStartOfMonth(DateTime date)
        {
            return new DateTime(date.Year, date.Month, 1, 0, 0, 0, date.Kind);
        }

        public static DateTime GetEndOfMonth(DateTime date)
        {
            return GetStartOfMonth(date).AddMonths(1).AddTicks(-1);
        }

        public static DateTime GetStartOfLastMonth(DateTime date)
        {
            return GetStartOfMonth(date).AddMonths(-1);
        }

        public static DateTime GetEndOfLastMonth(DateTime date)
        {
            return GetStartOfMonth(date).AddTicks(-1);
        }

        public static DateTime? ConvertUtcToLocalTime(DateTime? utc)
        {
            return utc.HasValue ? ConvertUtcToLocalTime(utc.Value) : null;
        }

        /// <summary>
        /// A date of unspecified kind is taken as UTC, as the data sources store it.
        /// </summary>
        public static DateTime ConvertUtcToLocalTime(DateTime utc)
        {
            return utc.Kind == DateTimeKind.Local ? utc : DateTime.SpecifyKind(utc, DateTimeKind.Utc).ToLocalTime();
        }

        public static DateTime? ConvertLocalTimeToUtc(DateTime? local)
        {
            return local?.Kind == DateTimeKind.Utc ? local : local?.ToUniversalTime();
        }

        public static long GetUnixTimestampNow()
        {
            return DateTimeOffset.UtcNow.ToUnixTimeSeconds();
        }

        /// <summary>
        /// Formats a duration as "h:mm:ss.fff", the hours counting whole days too.
        /// </summary>
        public static string FormatMilliseconds(TimeSpan duration)
        {
            return $"{(int)duration.TotalHours}:{duration:mm\\:ss\\.fff}";
        }
    }
}
