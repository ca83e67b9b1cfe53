using System;

namespace Avalonia.Controls.Charts;

/// <summary>
/// A sampled rectangle of a dense series. Financial sampling stores Open, High, Low and Close in
/// X, Y, Width and Height.
/// </summary>
public struct MetricSample
{
    public int Index { get; set; }
    public DateTime Timestamp { get; set; }
    public double X { get; set; }
    public double Y { get; set; }
    public double Width { get; set; }
    public double Height { get; set; }
    public bool IsVisible { get; set; }
    public object? Tag { get; set; }
}
