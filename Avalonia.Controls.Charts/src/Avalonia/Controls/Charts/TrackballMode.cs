namespace Avalonia.Controls.Charts;

/// <summary>
/// Which line a trackball follows the pointer with.
/// </summary>
public enum TrackballMode
{
    None,
    Vertical,
    Horizontal
}
