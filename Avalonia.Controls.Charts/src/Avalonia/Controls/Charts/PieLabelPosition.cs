namespace Avalonia.Controls.Charts;

/// <summary>
/// Where a pie slice label is drawn.
/// </summary>
public enum PieLabelPosition
{
    Inside,
    Outside
}
