/*
 * Holds a shape's vertices as a list of map coordinates, together with its fill brush, stroke
 * brush and stroke thickness, each stored as a styled property.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class MapPolygon : AvaloniaObject
{
    /// <summary>
    /// No default list is registered, because a registered default would be one list shared by
    /// every MapPolygon; the constructor gives each instance its own list.
    /// </summary>
    public static readonly StyledProperty<IList<MapLatLng>> PointsProperty =
        AvaloniaProperty.Register<MapPolygon, IList<MapLatLng>>(nameof(Points));

    public static readonly StyledProperty<IBrush?> FillProperty =
        AvaloniaProperty.Register<MapPolygon, IBrush?>(nameof(Fill));

    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<MapPolygon, IBrush?>(nameof(Stroke));

    /// <summary>
    /// StrokeThickness defaults to 1, and both brushes read null until set.
    /// </summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<MapPolygon, double>(nameof(StrokeThickness), 1);

    /// <summary>
    /// Without this assignment Points would read null; it stores a local value, which a later
    /// assignment can replace with a whole new list.
    /// </summary>
    public MapPolygon() => Points = new AvaloniaList<MapLatLng>();

    public IList<MapLatLng> Points
    {
        get => GetValue(PointsProperty);
        set => SetValue(PointsProperty, value);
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
