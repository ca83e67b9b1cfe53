/*
 * Holds the settings for a straight segment between two map coordinates, given as separate From
 * and To latitude and longitude values, plus its stroke brush, thickness and optional dash
 * pattern. Every setting is a styled property, and the CLR properties below are only wrappers over
 * GetValue and SetValue, so changes go through Avalonia's property system.
 */
using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class MapLine : AvaloniaObject
{
    /// <summary>
    /// All four coordinates default to 0, so a line with only ToLatitude and ToLongitude set starts
    /// at latitude 0, longitude 0.
    /// </summary>
    public static readonly StyledProperty<double> FromLatitudeProperty =
        AvaloniaProperty.Register<MapLine, double>(nameof(FromLatitude));

    public static readonly StyledProperty<double> FromLongitudeProperty =
        AvaloniaProperty.Register<MapLine, double>(nameof(FromLongitude));

    public static readonly StyledProperty<double> ToLatitudeProperty =
        AvaloniaProperty.Register<MapLine, double>(nameof(ToLatitude));

    public static readonly StyledProperty<double> ToLongitudeProperty =
        AvaloniaProperty.Register<MapLine, double>(nameof(ToLongitude));

    /// <summary>
    /// StrokeThickness defaults to 2, twice the default outline thickness of MapCircle and
    /// MapPolygon.
    /// </summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<MapLine, double>(nameof(StrokeThickness), 2);

    /// <summary>
    /// Stroke has no registered default, so it reads null until a brush is assigned.
    /// </summary>
    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<MapLine, IBrush?>(nameof(Stroke));

    /// <summary>
    /// A null StrokeDashStyle is the default, leaving the dash pattern unset unless a DashStyle is
    /// assigned.
    /// </summary>
    public static readonly StyledProperty<DashStyle?> StrokeDashStyleProperty =
        AvaloniaProperty.Register<MapLine, DashStyle?>(nameof(StrokeDashStyle));

    /// <summary>
    /// No range check is registered for any coordinate; values are stored exactly as set.
    /// </summary>
    public double FromLatitude
    {
        get => GetValue(FromLatitudeProperty);
        set => SetValue(FromLatitudeProperty, value);
    }

    public double FromLongitude
    {
        get => GetValue(FromLongitudeProperty);
        set => SetValue(FromLongitudeProperty, value);
    }

    public double ToLatitude
    {
        get => GetValue(ToLatitudeProperty);
        set => SetValue(ToLatitudeProperty, value);
    }

    public double ToLongitude
    {
        get => GetValue(ToLongitudeProperty);
        set => SetValue(ToLongitudeProperty, value);
    }

    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }

    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public DashStyle? StrokeDashStyle
    {
        get => GetValue(StrokeDashStyleProperty);
        set => SetValue(StrokeDashStyleProperty, value);
    }
}
