using Avalonia;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Abstract base class for axis-based grid charts that support data point highlighting on hover.
/// Provides highlight functionality for charts that use the axis and grid infrastructure.
/// </summary>
public abstract class HighlightableAxisGridChartBase : AxisGridChartBase, IHighlightableChart
{
    /// <summary>
    /// Defines the <see cref="IsHighlightEnabled"/> styled property.
    /// </summary>
    public static readonly StyledProperty<bool> IsHighlightEnabledProperty =
        HighlightableChartBase.IsHighlightEnabledProperty.AddOwner<HighlightableAxisGridChartBase>();

    /// <summary>
    /// Gets or sets whether data point highlighting is enabled on hover.
    /// </summary>
    public bool IsHighlightEnabled
    {
        get => GetValue(IsHighlightEnabledProperty);
        set => SetValue(IsHighlightEnabledProperty, value);
    }

    /// <summary>
    /// This shares the one IsHighlightEnabled property, so a style setter aimed at
    /// HighlightableChartBase also applies to axis grid charts.
    /// </summary>
    static HighlightableAxisGridChartBase()
    {
        AffectsRender<HighlightableAxisGridChartBase>(IsHighlightEnabledProperty);
    }

    /// <summary>
    /// Returns the flag as it is; false, the default, turns hover highlighting off even while axes
    /// and grid are drawn.
    /// </summary>
    internal override bool IsSelectionHighlightable() => IsHighlightEnabled;
}
