using Avalonia;
using Avalonia.Input;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Selectable chart with hover highlighting. Combines <see cref="SelectableChartBase"/>
/// selection state with <see cref="IHighlightableChart"/> highlight support.
/// </summary>
public abstract class HighlightableSelectableChartBase : SelectableChartBase, IHighlightableChart
{
    /// <summary>
    /// Defines the <see cref="IsHighlightEnabled"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> IsHighlightEnabledProperty =
        HighlightableChartBase.IsHighlightEnabledProperty.AddOwner<HighlightableSelectableChartBase>();

    /// <summary>
    /// Gets or sets whether data point highlighting is enabled on hover.
    /// </summary>
    public bool IsHighlightEnabled
    {
        get => GetValue(IsHighlightEnabledProperty);
        set => SetValue(IsHighlightEnabledProperty, value);
    }

    /// <summary>
    /// AffectsRender has to be registered again for this owner type, because AddOwner does not
    /// carry the render invalidation along.
    /// </summary>
    static HighlightableSelectableChartBase()
    {
        AffectsRender<HighlightableSelectableChartBase>(IsHighlightEnabledProperty);
    }

    /// <summary>
    /// Selection state lives in SelectableChartBase; this flag only controls whether hovering over
    /// a point draws a highlight.
    /// </summary>
    internal override bool IsSelectionHighlightable() => IsHighlightEnabled;
}
