namespace Avalonia.Controls.Charts;

/// <summary>
/// The kind of moving average computed.
/// </summary>
public enum MovingAverageType
{
    Simple,
    Exponential,
    Weighted,
    Triangular
}
