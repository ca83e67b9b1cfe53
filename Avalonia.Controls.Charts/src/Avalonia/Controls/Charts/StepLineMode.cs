namespace Avalonia.Controls.Charts;

/// <summary>
/// Where a step line changes level between two points.
/// </summary>
public enum StepLineMode
{
    HorizontalFirst,
    VerticalFirst,
    Center
}
