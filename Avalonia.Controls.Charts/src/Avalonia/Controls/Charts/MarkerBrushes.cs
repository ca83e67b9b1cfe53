using Avalonia.Media;

namespace Avalonia.Controls.Charts;

/// <summary>
/// Holds the fill and stroke brushes for rendering data point markers.
/// </summary>
/// <param name="Fill">The fill brush for the marker.</param>
/// <param name="Stroke">The stroke brush for the marker outline.</param>
public readonly record struct MarkerBrushes(IBrush Fill, IBrush Stroke);
