using Avalonia;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a latitude and longitude coordinate that can be bound in XAML and updated at runtime.
/// </summary>
public class MapLatLng : AvaloniaObject
{
    /// <summary>
    /// Identifies the <see cref="Latitude"/> property.
    /// </summary>
    public static readonly StyledProperty<double> LatitudeProperty =
        AvaloniaProperty.Register<MapLatLng, double>(nameof(Latitude));

    /// <summary>
    /// Identifies the <see cref="Longitude"/> property.
    /// </summary>
    public static readonly StyledProperty<double> LongitudeProperty =
        AvaloniaProperty.Register<MapLatLng, double>(nameof(Longitude));

    /// <summary>
    /// Gets or sets the latitude in degrees.
    /// </summary>
    public double Latitude
    {
        get => GetValue(LatitudeProperty);
        set => SetValue(LatitudeProperty, value);
    }

    /// <summary>
    /// Gets or sets the longitude in degrees.
    /// </summary>
    public double Longitude
    {
        get => GetValue(LongitudeProperty);
        set => SetValue(LongitudeProperty, value);
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MapLatLng"/> class.
    /// </summary>
    public MapLatLng()
    {
    }

    /// <summary>
    /// Initializes a new instance of the <see cref="MapLatLng"/> class.
    /// </summary>
    /// <param name="latitude">The latitude in degrees.</param>
    /// <param name="longitude">The longitude in degrees.</param>
    public MapLatLng(double latitude, double longitude)
    {
        // Setting through the styled properties raises change notices, which VectorLayer uses to
        // redraw shapes that contain this point.
        Latitude = latitude;
        Longitude = longitude;
    }
}
