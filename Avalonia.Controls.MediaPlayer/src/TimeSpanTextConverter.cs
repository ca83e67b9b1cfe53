/*
 * Formats a TimeSpan as clock text, growing from minutes and seconds to hours and then days as
 * needed, and parses that text back; values that are not a TimeSpan show as 00:00.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

internal class TimeSpanTextConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is TimeSpan time)
        {
            var hasDays = time.Days > 0;
            var hasHours = hasDays || time.Hours > 0;
            
            var format = hasDays ? @"d\:hh\:mm\:ss" : hasHours ? @"hh\:mm\:ss" : @"mm\:ss";
            var result = time.ToString(format);
            // Trimming leading zeros turns 01:05:09 into 1:05:09; a day count such as 2:03:04:05
            // has no leading zero to remove.
            if (hasHours || hasDays)
                result = result.TrimStart('0');

            return result;
        }

        return "00:00";
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string timeString)
        {
            // Same shapes Convert emits, hour with or without its leading zero; unparsable or non-string input gives zero.
            var formats = new[] { @"d\:hh\:mm\:ss", @"hh\:mm\:ss", @"h\:mm\:ss", @"mm\:ss" };

            if (TimeSpan.TryParseExact(timeString, formats, culture, out var result))
                return result;
        }

        return TimeSpan.Zero;
    }
}
