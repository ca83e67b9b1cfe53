namespace Avalonia.Controls.Charts;

/// <summary>
/// How clicking data points changes the selection.
/// </summary>
public enum ChartSelectionMode
{
    None,
    Single,
    SingleDeselect,
    Multiple
}
