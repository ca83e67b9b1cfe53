namespace Avalonia.Controls.Charts;

/// <summary>
/// How a pictorial bar fills its bar with the symbol.
/// </summary>
public enum PictorialRenderMode
{
    Stretch,
    Clip
}
