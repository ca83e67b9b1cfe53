using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart element whose data points can be selected.
/// </summary>
public interface ISelectableChart
{
    bool IsSelectionEnabled { get; set; }
    ChartSelectionMode SelectionMode { get; set; }
    event EventHandler<ChartSelectionChangingEventArgs>? SelectionChanging;
    event EventHandler<ChartSelectionChangedEventArgs>? SelectionChanged;
}
