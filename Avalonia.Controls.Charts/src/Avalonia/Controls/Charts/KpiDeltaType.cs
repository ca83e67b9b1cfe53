namespace Avalonia.Controls.Charts;

/// <summary>
/// How a KPI card expresses its change.
/// </summary>
public enum KpiDeltaType
{
    Percentage,
    Absolute
}
