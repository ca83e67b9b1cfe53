using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Represents an item in a VennDiagramChart.
/// </summary>
public class VennItem
{
    /// <summary>
    /// Gets or sets the value.
    /// </summary>
    public double Value { get; set; }

    /// <summary>
    /// Gets or sets the sets this item belongs to.
    /// </summary>
    public IList<string> Sets { get; set; } = new List<string>();

    /// <summary>
    /// Gets or sets the name.
    /// </summary>
    public string? Name { get; set; }

    /// <summary>
    /// Gets or sets the fill brush.
    /// </summary>
    public IBrush? Fill { get; set; }
}
