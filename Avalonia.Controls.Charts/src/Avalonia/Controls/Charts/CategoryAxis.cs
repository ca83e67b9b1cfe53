namespace Avalonia.Controls.Charts;

/// <summary>
/// A horizontal axis with one slot per category, labelled with the categories' text.
/// </summary>
public class CategoryAxis : ChartAxis
{
}
