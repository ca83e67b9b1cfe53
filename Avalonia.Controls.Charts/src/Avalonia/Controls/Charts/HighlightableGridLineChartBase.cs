using Avalonia;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Abstract base class for grid line charts that support data point highlighting on hover.
/// </summary>
public abstract class HighlightableGridLineChartBase : GridLineChartBase, IHighlightableChart
{
    /// <summary>
    /// Defines the <see cref="IsHighlightEnabled"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsHighlightEnabledProperty =
        HighlightableChartBase.IsHighlightEnabledProperty.AddOwner<HighlightableGridLineChartBase>();

    /// <summary>
    /// Gets or sets whether data point highlighting is enabled on hover.
    /// </summary>
    public bool IsHighlightEnabled
    {
        get => GetValue(IsHighlightEnabledProperty);
        set => SetValue(IsHighlightEnabledProperty, value);
    }

    /// <summary>
    /// AddOwner shares the one property with HighlightableChartBase, so styles and values set
    /// through either owner go to the same property.
    /// </summary>
    static HighlightableGridLineChartBase()
    {
        AffectsRender<HighlightableGridLineChartBase>(IsHighlightEnabledProperty);
    }

    /// <summary>
    /// Without this override the grid line base decides on its own whether hover highlighting
    /// applies.
    /// </summary>
    internal override bool IsSelectionHighlightable() => IsHighlightEnabled;
}
