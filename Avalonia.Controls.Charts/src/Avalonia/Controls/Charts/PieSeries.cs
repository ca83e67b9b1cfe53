using System.Collections;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Renders a Pie series.
/// </summary>
public class PieSeries : ChartSeries
{
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<PieSeries, string?>(nameof(LabelPath));

    /// <summary>
    /// A fraction of the space available to the pie; the default 0.9 leaves a margin around it.
    /// </summary>
    public static readonly StyledProperty<double> RadiusFactorProperty =
        AvaloniaProperty.Register<PieSeries, double>(nameof(RadiusFactor), 0.9);

    /// <summary>
    /// When this is null the series draws a full pie; any value turns it into a donut with a hole
    /// of that relative size.
    /// </summary>
    public static readonly StyledProperty<double?> InnerRadiusFactorProperty =
        AvaloniaProperty.Register<PieSeries, double?>(nameof(InnerRadiusFactor));

    /// <summary>
    /// Angles are in degrees, so -90 puts the first slice at twelve o'clock and 0 would put it at
    /// three o'clock.
    /// </summary>
    public static readonly StyledProperty<double> StartAngleProperty =
        AvaloniaProperty.Register<PieSeries, double>(nameof(StartAngle), -90.0);

    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<PieSeries, bool>(nameof(ShowLabels), true);

    public static readonly StyledProperty<PieLabelPosition> LabelPositionProperty =
        AvaloniaProperty.Register<PieSeries, PieLabelPosition>(
            nameof(LabelPosition), PieLabelPosition.Inside);

    public static readonly StyledProperty<PieLabelFormat> SliceLabelFormatProperty =
        AvaloniaProperty.Register<PieSeries, PieLabelFormat>(
            nameof(SliceLabelFormat), PieLabelFormat.Percentage);

    public static readonly StyledProperty<double> LabelFontSizeProperty =
        AvaloniaProperty.Register<PieSeries, double>(nameof(LabelFontSize), 11.0);

    public static readonly StyledProperty<IBrush?> LabelForegroundProperty =
        AvaloniaProperty.Register<PieSeries, IBrush?>(nameof(LabelForeground));

    static PieSeries()
    {
        AffectsRender<PieSeries>(
            RadiusFactorProperty,
            InnerRadiusFactorProperty,
            StartAngleProperty,
            ShowLabelsProperty,
            LabelPositionProperty,
            SliceLabelFormatProperty,
            LabelFontSizeProperty,
            LabelForegroundProperty,
            LabelPathProperty);
    }

    /// <summary>
    /// Gets or sets the property path used for the slice labels. When unset, the item's ToString() is used.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    /// <summary>
    /// Gets or sets the radial extent of the pie.
    /// </summary>
    public double RadiusFactor
    {
        get => GetValue(RadiusFactorProperty);
        set => SetValue(RadiusFactorProperty, value);
    }

    /// <summary>
    /// Gets or sets the inner radius factor, making this a Donut chart if set.
    /// </summary>
    public double? InnerRadiusFactor
    {
        get => GetValue(InnerRadiusFactorProperty);
        set => SetValue(InnerRadiusFactorProperty, value);
    }

    /// <summary>
    /// Gets or sets the starting angle in degrees. -90 starts at the top.
    /// </summary>
    public double StartAngle
    {
        get => GetValue(StartAngleProperty);
        set => SetValue(StartAngleProperty, value);
    }

    /// <summary>
    /// Gets or sets a value indicating whether slice labels are shown.
    /// </summary>
    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    /// <summary>
    /// Gets or sets where labels are placed relative to the slice.
    /// </summary>
    public PieLabelPosition LabelPosition
    {
        get => GetValue(LabelPositionProperty);
        set => SetValue(LabelPositionProperty, value);
    }

    /// <summary>
    /// Gets or sets what each slice label displays.
    /// </summary>
    public PieLabelFormat SliceLabelFormat
    {
        get => GetValue(SliceLabelFormatProperty);
        set => SetValue(SliceLabelFormatProperty, value);
    }

    /// <summary>
    /// Gets or sets the font size used for slice labels.
    /// </summary>
    public double LabelFontSize
    {
        get => GetValue(LabelFontSizeProperty);
        set => SetValue(LabelFontSizeProperty, value);
    }

    /// <summary>
    /// Gets or sets the brush used for label text.
    /// </summary>
    public IBrush? LabelForeground
    {
        get => GetValue(LabelForegroundProperty);
        set => SetValue(LabelForegroundProperty, value);
    }

    /// <summary>
    /// Yields each item's label/value/raw-item tuple, applying <see cref="LabelPath"/>
    /// (or falling back to ToString) to the display label.
    /// </summary>
    internal IEnumerable<(object? Category, double Value, object? Item)> GetSlices()
    {
        // A null source yields no slices, so callers see an empty sequence rather than an
        // exception.
        if (ItemsSource == null) yield break;

        // The source is read lazily on each enumeration, so every call reflects the current items
        // and applies LabelPath again.
        foreach (var item in ItemsSource)
        {
            object? category = GetSliceLabel(item);
            // The value is taken as extracted; how zero or negative values are handled is left to
            // the code that lays out the slices.
            double value = ExtractValue(item);
            yield return (category, value, item);
        }
    }

    protected override void OnItemsSourceChanged(IEnumerable? oldValue, IEnumerable? newValue)
    {
        // The base handler runs first so the new source is in place before the animation is
        // replayed.
        base.OnItemsSourceChanged(oldValue, newValue);
        // When the items are replaced, the chart's entry animation is replayed so the slices
        // animate in again instead of jumping to the new sizes.
        if (OwnerChart?.IsAnimationEnabled == true)
        {
            OwnerChart.ReplayAnimation();
        }
    }

    /// <summary>
    /// Returns the label to render for a pie slice by applying LabelPath, falling back to ToString.
    /// </summary>
    private object? GetSliceLabel(object item)
    {
        // An empty path is treated the same as an unset one.
        if (string.IsNullOrEmpty(LabelPath))
        {
            // This assumes item is not null; a null entry in the items source would throw here.
            return item.ToString();
        }

        return PropertyAccessor.GetPropertyValue<object?>(item, LabelPath);
    }
}
