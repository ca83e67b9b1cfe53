using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>A task bar in a swimlane chart row.</summary>
public record class SwimlaneTask(string Name, double Start, double End, int ColorIndex)
{
    /// <summary>Gets or sets an explicit fill brush for this task bar (overrides palette).</summary>
    public IBrush? Brush { get; init; }
}
