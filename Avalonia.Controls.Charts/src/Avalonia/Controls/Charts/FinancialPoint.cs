using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// One open-high-low-close sample of a financial series.
/// </summary>
public struct FinancialPoint
{
    public DateTime Date { get; set; }
    public double Open { get; set; }
    public double High { get; set; }
    public double Low { get; set; }
    public double Close { get; set; }

    /// <summary>Gets or sets the axis text used instead of the date, when set.</summary>
    public string? Label { get; set; }

    /// <summary>Gets or sets the source item the point was read from.</summary>
    public object? DataItem { get; set; }

    /// <summary>Gets whether the period closed at or above its open.</summary>
    public readonly bool IsBullish => Close >= Open;

    /// <summary>Gets whether all four prices are finite numbers.</summary>
    public readonly bool HasFiniteValues =>
        double.IsFinite(Open) && double.IsFinite(High) && double.IsFinite(Low) && double.IsFinite(Close);
}
