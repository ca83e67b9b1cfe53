using System.Collections;
using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A radar (spider web) chart series that displays multi-axis data in a circular layout.
/// </summary>
public class RadarSeries : ChartSeries
{
    /// <summary>
    /// Defines the <see cref="MaxValue"/> property.
    /// </summary>
    public static readonly StyledProperty<double> MaxValueProperty =
        AvaloniaProperty.Register<RadarSeries, double>(nameof(MaxValue), 100);

    /// <summary>
    /// Defines the <see cref="FillOpacity"/> property.
    /// </summary>
    public static readonly StyledProperty<double> FillOpacityProperty =
        AvaloniaProperty.Register<RadarSeries, double>(nameof(FillOpacity), 0.3);

    /// <summary>
    /// Defines the <see cref="ShowMarkers"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowMarkersProperty =
        CartesianSeries.ShowMarkersProperty.AddOwner<RadarSeries>();

    /// <summary>
    /// Defines the <see cref="MarkerSize"/> property.
    /// </summary>
    public static readonly StyledProperty<double> MarkerSizeProperty =
        CartesianSeries.MarkerSizeProperty.AddOwner<RadarSeries>();

    static RadarSeries()
    {
        // These properties only change drawing, so a change triggers a re-render and leaves the
        // series' data untouched.
        AffectsRender<RadarSeries>(MaxValueProperty, FillOpacityProperty, ShowMarkersProperty, MarkerSizeProperty);
        // Radar series show markers by default, unlike the shared default registered on
        // CartesianSeries.
        ShowMarkersProperty.OverrideDefaultValue<RadarSeries>(true);
    }

    /// <summary>
    /// Gets or sets the maximum value for scaling.
    /// </summary>
    public double MaxValue
    {
        get => GetValue(MaxValueProperty);
        set => SetValue(MaxValueProperty, value);
    }

    /// <summary>
    /// Gets or sets the fill opacity.
    /// </summary>
    public double FillOpacity
    {
        get => GetValue(FillOpacityProperty);
        set => SetValue(FillOpacityProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to show markers at data points.
    /// </summary>
    public bool ShowMarkers
    {
        get => GetValue(ShowMarkersProperty);
        set => SetValue(ShowMarkersProperty, value);
    }

    /// <summary>
    /// Gets or sets the size of markers in pixels.
    /// </summary>
    public double MarkerSize
    {
        get => GetValue(MarkerSizeProperty);
        set => SetValue(MarkerSizeProperty, value);
    }

    /// <inheritdoc />
    public override LegendMarkerShape GetMarkerShape()
    {
        return LegendMarkerShape.Radar;
    }

    /// <summary>
    /// Gets the data values from the items source.
    /// </summary>
    public IEnumerable<double> GetValues()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            yield return ExtractValue(item);
        }
    }

    /// <summary>
    /// Gets the data values with their original items.
    /// </summary>
    public IEnumerable<RadarValueWithItem> GetValuesWithItems()
    {
        if (ItemsSource == null)
            yield break;

        foreach (var item in ItemsSource)
        {
            yield return new RadarValueWithItem(ExtractValue(item), item);
        }
    }
}
