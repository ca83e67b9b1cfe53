namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents an arc (curved line) on the map.
/// </summary>
public class MapArc : MapLine
{
    /// <summary>
    /// Identifies the Curvature avalonia property.
    /// </summary>
    public static readonly StyledProperty<double> CurvatureProperty =
        AvaloniaProperty.Register<MapArc, double>(nameof(Curvature), 0.3);

    /// <summary>
    /// Gets or sets the curvature of the arc (0 to 1).
    /// </summary>
    public double Curvature
    {
        get => GetValue(CurvatureProperty);
        set => SetValue(CurvatureProperty, value);
    }
}
