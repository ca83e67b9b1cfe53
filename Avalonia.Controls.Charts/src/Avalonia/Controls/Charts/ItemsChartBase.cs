using Avalonia;
using Avalonia.Media;
using System.Collections;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Abstract base class for charts that support data item binding.
/// </summary>
public abstract class ItemsChartBase : HighlightableChartBase
{
    /// <summary>
    /// Defines the <see cref="ItemsSource"/> property.
    /// </summary>
    public static readonly StyledProperty<IEnumerable?> ItemsSourceProperty =
        AvaloniaProperty.Register<ItemsChartBase, IEnumerable?>(nameof(ItemsSource));

    /// <summary>
    /// Defines the <see cref="ValuePath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> ValuePathProperty =
        AvaloniaProperty.Register<ItemsChartBase, string?>(nameof(ValuePath));

    /// <summary>
    /// Defines the <see cref="LabelPath"/> property.
    /// </summary>
    public static readonly StyledProperty<string?> LabelPathProperty =
        AvaloniaProperty.Register<ItemsChartBase, string?>(nameof(LabelPath));

    /// <summary>
    /// Defines the <see cref="ShowLabels"/> property.
    /// </summary>
    public static readonly StyledProperty<bool> ShowLabelsProperty =
        AvaloniaProperty.Register<ItemsChartBase, bool>(nameof(ShowLabels), defaultValue: true);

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
    /// Each of these properties changes what is drawn, so setting any of them, including replacing
    /// ItemsSource, repaints the chart. Changes inside the collection are not observed here.
    /// </summary>
    static ItemsChartBase()
    {
        AffectsRender<ItemsChartBase>(
            ItemsSourceProperty,
            ValuePathProperty,
            LabelPathProperty,
            ShowLabelsProperty);
    }
}
