namespace Avalonia.Controls.Charts;

/// <summary>
/// How a missing value is drawn.
/// </summary>
public enum EmptyPointMode
{
    Gap,
    Zero,
    Average,
    Interpolate
}
