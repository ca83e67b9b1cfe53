namespace Avalonia.Controls.Charts;

/// <summary>
/// The kind of sparkline drawn.
/// </summary>
public enum SparklineType
{
    Line,
    Area,
    Bar,
    WinLoss
}
