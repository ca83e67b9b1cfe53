using System.Collections.Generic;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart element that selects its data points by index.
/// </summary>
public interface IIndexSelectableChart
{
    int SelectedIndex { get; set; }
    IReadOnlyCollection<int> SelectedIndexes { get; }
    bool TrySelectDataPoint(int index);
    bool IsDataPointSelected(int index);
    void ClearSelection();
}
