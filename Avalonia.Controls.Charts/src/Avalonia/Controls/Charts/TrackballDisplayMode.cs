namespace Avalonia.Controls.Charts;

/// <summary>
/// How trackball values are shown.
/// </summary>
public enum TrackballDisplayMode
{
    AllSeries,
    FloatAllPoints
}
