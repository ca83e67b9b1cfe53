/*
 * Maps a TimeSpan to its total seconds as a double and back again, so 90.5 becomes 1 minute 30.5
 * seconds. A value of any other type gives 0 forward and TimeSpan.Zero back.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

namespace Avalonia.Themes.Converters;

internal class TimeSpanToDoubleConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is TimeSpan timeSpan)
            return timeSpan.TotalSeconds;

        return 0d;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is double seconds)
            return TimeSpan.FromSeconds(seconds);

        return TimeSpan.Zero;
    }
}
