using System.Collections;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart element that selects its data items.
/// </summary>
public interface IItemSelectableChart
{
    object? SelectedItem { get; set; }
    IList? SelectedItems { get; set; }
}
