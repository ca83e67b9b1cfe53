/*
 * Converts between a UriSource and its text for bindings. Forward gives the source Uri's string
 * form, back builds a UriSource from non-empty text, and any other input gives null.
 */
using System;
using System.Globalization;
using Avalonia.Data.Converters;
using Avalonia.Media;

namespace Avalonia.Themes.Converters;

internal class StringToUriSourceConverter : IValueConverter
{
    public object? Convert(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is UriSource uriSource)
            return uriSource.Source.ToString();

        return null;
    }

    public object? ConvertBack(object? value, Type targetType, object? parameter, CultureInfo culture)
    {
        if (value is string text && !string.IsNullOrEmpty(text))
            return new UriSource(new Uri(text));

        return null;
    }
}
