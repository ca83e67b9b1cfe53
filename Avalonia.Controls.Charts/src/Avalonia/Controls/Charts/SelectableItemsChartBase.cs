using Avalonia;
using Avalonia.Input;
using Avalonia.Media;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Abstract base class for charts that combine data item binding with
/// data point hover highlighting and selection.
/// </summary>
public abstract class SelectableItemsChartBase : HighlightableSelectableChartBase
{
    /// <summary>
    /// Defines the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<SelectableItemsChartBase, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="ValuePath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<SelectableItemsChartBase, string?>(nameof(ValuePath));

    /// <summary>
    /// Defines the <see cref="LabelPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<SelectableItemsChartBase, string?>(nameof(LabelPath));

    /// <summary>
    /// Defines the <see cref="ShowLabels"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<SelectableItemsChartBase, bool>(nameof(ShowLabels), defaultValue: true);

    /// <summary>
    /// Gets or sets the collection of data items to display in the chart.
    /// </summary>
    public IEnumerable? ItemsSource
    {
        get => GetValue(ItemsSourceProperty);
        set => SetValue(ItemsSourceProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path used to extract values from data items.
    /// </summary>
    public string? ValuePath
    {
        get => GetValue(ValuePathProperty);
        set => SetValue(ValuePathProperty, value);
    }

    /// <summary>
    /// Gets or sets the property path used to extract labels from data items.
    /// </summary>
    public string? LabelPath
    {
        get => GetValue(LabelPathProperty);
        set => SetValue(LabelPathProperty, value);
    }

    /// <summary>
    /// Gets or sets whether to display labels for data points.
    /// </summary>
    public bool ShowLabels
    {
        get => GetValue(ShowLabelsProperty);
        set => SetValue(ShowLabelsProperty, value);
    }

    /// <summary>
    /// This class registers its own ItemsSource, ValuePath, LabelPath and ShowLabels properties,
    /// separate from the ones in ItemsChartBase, because it derives from the selectable branch.
    /// Styles written for one class therefore do not reach the other.
    /// </summary>
    static SelectableItemsChartBase()
    {
        AffectsRender<SelectableItemsChartBase>(
            ItemsSourceProperty,
            ValuePathProperty,
            LabelPathProperty,
            ShowLabelsProperty);
    }
}
