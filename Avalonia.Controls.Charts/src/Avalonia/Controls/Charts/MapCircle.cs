/*
 * Holds the settings for one circle placed at a latitude and longitude: its position, radius, fill
 * brush, and outline brush and thickness. Each value is an Avalonia styled property, so the CLR
 * properties below only read and write through GetValue and SetValue, and styles or bindings can
 * set the same values.
 */
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class MapCircle : AvaloniaObject
{
    public static readonly StyledProperty<double> LatitudeProperty =
        AvaloniaProperty.Register<MapCircle, double>(nameof(Latitude));

    public static readonly StyledProperty<double> LongitudeProperty =
        AvaloniaProperty.Register<MapCircle, double>(nameof(Longitude));

    /// <summary>
    /// With no value set, Radius reads 20 and StrokeThickness reads 1, while Latitude and Longitude
    /// read 0 and both brushes read null.
    /// </summary>
    public static readonly StyledProperty<double> RadiusProperty =
        AvaloniaProperty.Register<MapCircle, double>(nameof(Radius), 20);

    public static readonly StyledProperty<IBrush?> FillProperty =
        AvaloniaProperty.Register<MapCircle, IBrush?>(nameof(Fill));

    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<MapCircle, IBrush?>(nameof(Stroke));

    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<MapCircle, double>(nameof(StrokeThickness), 1);

    /// <summary>
    /// No validation or coercion callback is registered, so a latitude outside -90 to 90 is stored
    /// as given.
    /// </summary>
    public double Latitude
    {
        get => GetValue(LatitudeProperty);
        set => SetValue(LatitudeProperty, value);
    }

    public double Longitude
    {
        get => GetValue(LongitudeProperty);
        set => SetValue(LongitudeProperty, value);
    }

    public double Radius
    {
        get => GetValue(RadiusProperty);
        set => SetValue(RadiusProperty, value);
    }

    public IBrush? Fill
    {
        get => GetValue(FillProperty);
        set => SetValue(FillProperty, value);
    }

    public IBrush? Stroke
    {
        get => GetValue(StrokeProperty);
        set => SetValue(StrokeProperty, value);
    }

    public double StrokeThickness
    {
        get => GetValue(StrokeThicknessProperty);
        set => SetValue(StrokeThicknessProperty, value);
    }
}
