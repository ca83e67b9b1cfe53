namespace Avalonia.Controls.Charts;

/// <summary>
/// The shape of a data point marker.
/// </summary>
public enum MarkerShape
{
    Circle,
    Square,
    Diamond,
    Triangle
}
