namespace Avalonia.Controls.Charts;

/// <summary>
/// How dendrogram branches are drawn.
/// </summary>
public enum DendrogramLinkStyle
{
    Elbow,
    Straight
}
