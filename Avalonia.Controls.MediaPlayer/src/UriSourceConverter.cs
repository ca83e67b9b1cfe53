/*
 * Converts between a UriSource and its source text for binding; ConvertBack builds a UriSource
 * only from non-empty text and returns null for anything else.
 */
using System;
using System.Globalization;
using Avalonia.Media;
using Avalonia.Data.Converters;

internal class UriSourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is UriSource uriSource ? uriSource.Source.ToString() : null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        return value is string { Length: > 0 } stringValue ? new UriSource(new Uri(stringValue)) : null;
    }
}
