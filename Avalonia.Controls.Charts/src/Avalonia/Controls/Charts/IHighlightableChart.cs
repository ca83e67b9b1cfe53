namespace Avalonia.Controls.Charts;

/// <summary>
/// A chart whose data points can be highlighted on hover.
/// </summary>
public interface IHighlightableChart
{
    bool IsHighlightEnabled { get; set; }
}
