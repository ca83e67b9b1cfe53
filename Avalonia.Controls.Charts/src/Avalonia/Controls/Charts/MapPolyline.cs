/*
 * Holds an open path through a list of map coordinates, with its stroke brush, thickness and
 * optional dash pattern, each stored as a styled property; unlike MapPolygon it has no Fill.
 */
using System.Collections.Generic;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

public class MapPolyline : AvaloniaObject
{
    /// <summary>
    /// No default list is registered, because a registered default would be one list shared by
    /// every MapPolyline; the constructor supplies each instance its own.
    /// </summary>
    public static readonly StyledProperty<IList<MapLatLng>> PointsProperty =
        AvaloniaProperty.Register<MapPolyline, IList<MapLatLng>>(nameof(Points));

    public static readonly StyledProperty<IBrush?> StrokeProperty =
        AvaloniaProperty.Register<MapPolyline, IBrush?>(nameof(Stroke));

    /// <summary>
    /// StrokeThickness defaults to 2, the same as MapLine.
    /// </summary>
    public static readonly StyledProperty<double> StrokeThicknessProperty =
        AvaloniaProperty.Register<MapPolyline, double>(nameof(StrokeThickness), 2);

    public static readonly StyledProperty<DashStyle?> StrokeDashStyleProperty =
        AvaloniaProperty.Register<MapPolyline, DashStyle?>(nameof(StrokeDashStyle));

    /// <summary>
    /// Without this assignment Points would read null, so code can add coordinates straight to a
    /// new instance's list.
    /// </summary>
    public MapPolyline() => Points = new AvaloniaList<MapLatLng>();

    public IList<MapLatLng> Points
    {
        get => GetValue(PointsProperty);
        set => SetValue(PointsProperty, value);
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

    public DashStyle? StrokeDashStyle
    {
        get => GetValue(StrokeDashStyleProperty);
        set => SetValue(StrokeDashStyleProperty, value);
    }
}
