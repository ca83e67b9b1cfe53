using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents a single task within a swimlane
/// </summary>
public record SwimlaneTask(string Name, double Start, double End, int ColorIndex = 0)
{
    /// <summary>
    /// Gets the brush used for the task, if any
    /// </summary>
    public IBrush? Brush { get; init; }
}

/// <summary>
/// Represents a lane/category with tasks
/// </summary>
public record SwimlaneData(string Name, List<SwimlaneTask> Tasks);
