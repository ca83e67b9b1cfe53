using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Avalonia.Themes.Converters;

internal class TimeSpanToStringConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not TimeSpan timeSpan)
            return "00:00";

        var hasDays = timeSpan.Days > 0;
        var hasHours = hasDays || timeSpan.Hours > 0;
        // The format grows with length: 75 s gives 01:15, 3725 s gives 01:02:05, and a day adds a
        // leading d field.
        var format = hasDays ? @"d\:hh\:mm\:ss" : hasHours ? @"hh\:mm\:ss" : @"mm\:ss";
        var text = timeSpan.ToString(format);

        // Only the longer formats lose their leading zero, so 01:02:05 becomes 1:02:05.
        if (hasHours || hasDays)
            text = text.TrimStart('0');

        return text;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is not string text)
            return TimeSpan.Zero;

        // Accepts any of the three shapes, the hour with or without its leading zero. Text that
        // fails to parse falls back to zero.
        return TimeSpan.TryParseExact(text, new[] { @"d\:hh\:mm\:ss", @"hh\:mm\:ss", @"h\:mm\:ss", @"mm\:ss" }, culture, out var result)
            ? result
            : TimeSpan.Zero;
    }
}
