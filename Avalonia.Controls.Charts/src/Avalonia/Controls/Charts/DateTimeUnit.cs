namespace Avalonia.Controls.Charts;

/// <summary>
/// The unit of a date-time axis step.
/// </summary>
public enum DateTimeUnit
{
    Second,
    Minute,
    Hour,
    Day,
    Week,
    Month,
    Year
}
