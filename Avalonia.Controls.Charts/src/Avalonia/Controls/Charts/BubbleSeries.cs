using System.Collections.Generic;
using Avalonia;
using Avalonia.Metadata;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a bubble series that renders circles with variable sizes based on data values.
/// Ideal for visualizing three-dimensional data where the third dimension is represented by bubble size.
/// </summary>
public class BubbleSeries : CartesianSeries
{
    /// <summary>
    /// Defines the SizePath property.
    /// </summary>
    public static readonly StyledProperty<string?> SizePathProperty =
        AvaloniaProperty.Register<BubbleSeries, string?>(nameof(SizePath));

    /// <summary>
    /// Defines the MinBubbleSize property.
    /// </summary>
    public static readonly StyledProperty<double> MinBubbleSizeProperty =
        AvaloniaProperty.Register<BubbleSeries, double>(nameof(MinBubbleSize), 10);

    /// <summary>
    /// Defines the MaxBubbleSize property.
    /// </summary>
    public static readonly StyledProperty<double> MaxBubbleSizeProperty =
        AvaloniaProperty.Register<BubbleSeries, double>(nameof(MaxBubbleSize), 50);

    static BubbleSeries()
    {
        // Bubble series show markers by default, and the size path determines how large each one
        // is drawn.
        ShowMarkersProperty.OverrideDefaultValue<BubbleSeries>(true);
        // Changing the size path or either size bound re-renders the series. The bounds default to
        // 10 and 50 pixels.
        AffectsRender<BubbleSeries>(
            SizePathProperty, MinBubbleSizeProperty, MaxBubbleSizeProperty);
    }

    /// <summary>
    /// Gets or sets the binding path for the third dimension value that determines bubble size.
    /// </summary>
    public string? SizePath
    {
        get => GetValue(SizePathProperty);
        set => SetValue(SizePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the minimum size for the smallest bubble in pixels.
    /// </summary>
    public double MinBubbleSize
    {
        get => GetValue(MinBubbleSizeProperty);
        set => SetValue(MinBubbleSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the maximum size for the largest bubble in pixels.
    /// </summary>
    public double MaxBubbleSize
    {
        get => GetValue(MaxBubbleSizeProperty);
        set => SetValue(MaxBubbleSizeProperty, value);
    }

    private readonly List<double> _sizeCache = new();

    /// <summary>
    /// This lets the series plot against a continuous horizontal axis instead of only discrete
    /// categories.
    /// </summary>
    protected internal override bool SupportsContinuousHorizontalAxis => true;

    /// <summary>
    /// The legend shows a circle so that it matches the bubble shape.
    /// </summary>
    public override LegendMarkerShape GetMarkerShape() => LegendMarkerShape.Circle;
}
