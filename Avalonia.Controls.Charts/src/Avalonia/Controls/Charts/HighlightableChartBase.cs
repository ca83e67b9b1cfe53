using Avalonia;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Abstract base class for charts that support data point highlighting on hover.
/// </summary>
public abstract class HighlightableChartBase : ChartBase, IHighlightableChart
{
    /// <summary>
    /// Defines the <see cref="IsHighlightEnabled"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsHighlightEnabledProperty =
        AvaloniaProperty.Register<HighlightableChartBase, bool>(
            nameof(IsHighlightEnabled),
            defaultValue: false);

    /// <summary>
    /// Gets or sets whether data point highlighting is enabled on hover.
    /// </summary>
    public bool IsHighlightEnabled
    {
        get => GetValue(IsHighlightEnabledProperty);
        set => SetValue(IsHighlightEnabledProperty, value);
    }

    /// <summary>
    /// Changing IsHighlightEnabled only requests a redraw; the pointer input that starts a
    /// highlight is handled by the base chart through IsSelectionHighlightable.
    /// </summary>
    static HighlightableChartBase()
    {
        AffectsRender<HighlightableChartBase>(IsHighlightEnabledProperty);
    }

    /// <summary>
    /// Highlighting is opt-in: with the default of false, hover never highlights a data point on
    /// this chart.
    /// </summary>
    internal override bool IsSelectionHighlightable() => IsHighlightEnabled;
}
