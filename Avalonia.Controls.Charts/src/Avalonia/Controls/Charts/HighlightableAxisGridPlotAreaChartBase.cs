using Avalonia;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Axis-based chart with plot area support and data point highlighting on hover.
/// </summary>
public abstract class HighlightableAxisGridPlotAreaChartBase : AxisGridPlotAreaChartBase, IHighlightableChart
{
    /// <summary>
    /// Defines the <see cref="IsHighlightEnabled"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsHighlightEnabledProperty =
        HighlightableChartBase.IsHighlightEnabledProperty.AddOwner<HighlightableAxisGridPlotAreaChartBase>();

    /// <summary>
    /// Gets or sets whether data point highlighting is enabled on hover.
    /// </summary>
    public bool IsHighlightEnabled
    {
        get => GetValue(IsHighlightEnabledProperty);
        set => SetValue(IsHighlightEnabledProperty, value);
    }

    /// <summary>
    /// Registered per owner type so that flipping the flag repaints charts that derive from the
    /// plot area base.
    /// </summary>
    static HighlightableAxisGridPlotAreaChartBase()
    {
        AffectsRender<HighlightableAxisGridPlotAreaChartBase>(IsHighlightEnabledProperty);
    }

    /// <summary>
    /// The same rule as the other highlightable bases: highlighting applies only while
    /// IsHighlightEnabled is true.
    /// </summary>
    internal override bool IsSelectionHighlightable() => IsHighlightEnabled;
}
