using Avalonia.Media;
using Avalonia.Rendering.Composition;

namespace Avalonia.Controls;

/// <summary>
/// The visual the player draws video into. It asks for the video's natural size, scaled down
/// uniformly to fit, and keeps the player's composition visual as large as itself.
/// </summary>
public class MediaPlayerPresenter : Control
{
    private Size? _naturalSize;

    public void SetNaturalSize(Size naturalSize)
    {
        _naturalSize = naturalSize;
        InvalidateMeasure();
    }

    protected override Size MeasureOverride(Size availableSize)
    {
        if (_naturalSize is not { Width: > 0, Height: > 0 } size)
            return default;

        var scale = Math.Min(1, Math.Min(availableSize.Width / size.Width, availableSize.Height / size.Height));
        return size * scale;
    }

    protected override Size ArrangeOverride(Size finalSize)
    {
        if (ElementComposition.GetElementChildVisual(this) is { } visual)
            visual.Size = new Vector(finalSize.Width, finalSize.Height);

        return finalSize;
    }
}
