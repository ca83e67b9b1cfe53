/*
 * Two-way binding conversion between a TimeSpan and its total seconds as a double; input of any
 * other type maps to zero in either direction.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;

internal class TimeSpanSecondsConverter : IValueConverter
{
    public object Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is TimeSpan duration ? duration.TotalSeconds : 0.0;
    }

    public object ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is double seconds ? TimeSpan.FromSeconds(seconds) : TimeSpan.Zero;
    }
}
