namespace Avalonia.Controls.Charts;

/// <summary>
/// What a pie slice label shows.
/// </summary>
public enum PieLabelFormat
{
    Percentage,
    Value,
    Category,
    CategoryAndPercentage
}
