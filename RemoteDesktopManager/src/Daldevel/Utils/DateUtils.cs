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

        public static DateTime? ConvertUtcToLocalTime(this DateTime? utc)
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

        /// <summary>
        /// The date and time as FormatManager shows them; empty for none.
        /// </summary>
        public static string FormatDateTime(this DateTime? value) => Daldevel.RemoteDesktopManager.Managers.FormatManager.FormatDateTime(value);

        /// <summary>
        /// The date in the current culture's short date pattern.
        /// </summary>
        public static string FormatDate(this DateTime value)
        {
            return value.ToString("d");
        }

        /// <summary>
        /// The time of day in the current culture's long time pattern (with seconds).
        /// </summary>
        public static string FormatTime(this DateTime value)
        {
            return value.ToString("T");
        }

        public static DateTime? ConvertLocalTimeToUtc(this DateTime? local)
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

        /// <summary>
        /// The date a text written by ToStringNullable holds; empty or unreadable text gives null.
        /// </summary>
        public static DateTime? ToNullableDateTime(this string value)
        {
            return DateTime.TryParse(value, System.Globalization.CultureInfo.InvariantCulture, System.Globalization.DateTimeStyles.RoundtripKind, out var date) ? date : null;
        }

        /// <summary>
        /// The date as invariant round-trip text ("o"), or an empty string for null.
        /// </summary>
        public static string ToStringNullable(this DateTime? value)
        {
            return value?.ToString("o", System.Globalization.CultureInfo.InvariantCulture) ?? string.Empty;
        }
    }
}
