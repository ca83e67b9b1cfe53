using System;
using System.Globalization;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager.Managers
{
    /// <summary>
    /// Formats dates, times, durations and sizes for display, in the current culture.
    /// </summary>
    public static class FormatManager
    {
        private static readonly string[] SizeUnits = { "B", "KB", "MB", "GB", "TB", "PB" };

        /// <summary>
        /// The date and time formats the patterns below are read from, when the front end sets it
        /// (ServiceInitializer); else the current culture's.
        /// </summary>
        public static Func<DateTimeFormatInfo> DateTimeFormatInfoGetter { get; set; }

        private static DateTimeFormatInfo DateTimeFormatInfo => DateTimeFormatInfoGetter?.Invoke() ?? CultureInfo.CurrentCulture.DateTimeFormat;

        /// <summary>The culture's short date pattern, or its long one.</summary>
        public static string GetDateFormat(bool longFormat = false)
        {
            var info = DateTimeFormatInfo;
            return longFormat ? info.LongDatePattern : info.ShortDatePattern;
        }

        /// <summary>The culture's time pattern, with or without seconds.</summary>
        public static string GetTimeFormat(bool showSeconds = false)
        {
            var info = DateTimeFormatInfo;
            return showSeconds ? info.LongTimePattern : info.ShortTimePattern;
        }

        public static string GetDateTimeFormat(bool longFormat = false, bool showSeconds = true) => GetDateFormat(longFormat) + " " + GetTimeFormat(showSeconds);

        /// <summary>A missing date gives an empty text.</summary>
        public static string FormatDate(DateTime? date, bool longFormat = false) => date?.ToString(GetDateFormat(longFormat)) ?? string.Empty;

        public static string FormatDateTime(DateTime? date, bool longFormat = false) => date?.ToString(GetDateTimeFormat(longFormat)) ?? string.Empty;

        /// <summary>A size with the largest unit that keeps it above 1: 1536 gives "1.5 KB" (bits and "b" units when asked).</summary>
        public static string FormatByteToString(this long size, bool inBits = false, bool withDecimals = true)
        {
            double value = inBits ? size * 8d : size;
            int unit = 0;
            while (Math.Abs(value) >= 1024 && unit < SizeUnits.Length - 1)
            {
                value /= 1024;
                unit++;
            }
            var name = inBits ? SizeUnits[unit].Replace('B', 'b') : SizeUnits[unit];
            return (withDecimals && unit > 0 ? value.ToString("0.##", CultureInfo.CurrentCulture) : Math.Round(value).ToString(CultureInfo.CurrentCulture)) + " " + name;
        }

        /// <summary>The size right-aligned in 10 characters, for columns and logs.</summary>
        public static string FormatFileSize(long size) => FormatByteToString(size).PadLeft(10);

        /// <summary>"1.02:03:04" for a day and more, "02:03:04" below.</summary>
        public static string FormatTimeSpan(TimeSpan time)
        {
            var text = time.Duration().ToString(time.Duration().Days > 0 ? @"d\.hh\:mm\:ss" : @"hh\:mm\:ss", CultureInfo.InvariantCulture);
            return time < TimeSpan.Zero ? "-" + text : text;
        }

        /// <summary>The time between the two dates; an open end counts up to now.</summary>
        public static string GetDurationText(DateTime start, DateTime? end) => FormatTimeSpan((end ?? DateTime.Now) - start);

        /// <summary>A duration given in seconds.</summary>
        public static string FormatTimeSpan(int seconds) => FormatTimeSpan(TimeSpan.FromSeconds(seconds));

        /// <summary>As above; a session with no start gives an empty text.</summary>
        public static string GetDurationText(DateTime? start, DateTime? end) => start == null ? string.Empty : GetDurationText(start.Value, end);

        /// <summary>The days left until the date ("5 days"), or Expired once it has passed.</summary>
        public static string GetRemaining(DateTime date, bool withTime = false)
        {
            var left = date - (withTime ? DateTime.Now : DateTime.Today);
            if (left < TimeSpan.Zero)
                return UIResources.lblExpired;
            if (left.Days == 0 && withTime)
                return $"{left.Hours} {UIResources.lblHoursLowercase}";
            return $"{left.Days} {UIResources.lblDaysLowercase}";
        }

        /// <summary>The age of a date in years, months or days, whichever is the largest whole unit.</summary>
        public static string GetAge(DateTime? date, bool withDays = true)
        {
            if (date == null)
                return string.Empty;
            var today = DateTime.Today;
            int months = (today.Year - date.Value.Year) * 12 + today.Month - date.Value.Month - (today.Day < date.Value.Day ? 1 : 0);
            if (months >= 12)
                return $"{months / 12} {UIResources.lblYearLowercase}";
            if (months > 0 || !withDays)
                return $"{Math.Max(months, 0)} {UIResources.lblMonthsLowercase}";
            return $"{Math.Max((today - date.Value.Date).Days, 0)} {UIResources.lblDaysLowercase}";
        }

        /// <summary>How long ago the date was, in its largest unit; the date itself when asked and over a day old.</summary>
        public static string ToAgoString(DateTime date, bool dateWhenOld = true)
        {
            var ago = DateTime.Now - date;
            if (ago.TotalDays >= 1)
                return dateWhenOld ? FormatDate(date) : $"{(int)ago.TotalDays} {UIResources.lblDaysLowercase}";
            if (ago.TotalHours >= 1)
                return $"{(int)ago.TotalHours} {UIResources.lblHoursLowercase}";
            if (ago.TotalMinutes >= 1)
                return $"{(int)ago.TotalMinutes} {UIResources.lblMinutesLowercase}";
            return $"{Math.Max((int)ago.TotalSeconds, 0)} {UIResources.lblSeconds}";
        }
    }
}
