namespace Avalonia.Controls.Charts;

/// <summary>
/// The shape of a flow chart node.
/// </summary>
public enum FlowShape
{
    Rectangle,
    RoundedRect,
    Circle,
    Diamond,
    Parallelogram,
    Icon
}
