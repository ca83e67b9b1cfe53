/*
 * Pools WriteableBitmaps keyed by size. Each resource is a 96-DPI Bgra8888 bitmap built from the
 * requested size and disposed when the pool releases it.
 */
using System;
using Avalonia.Media.Imaging;

#nullable enable
#pragma warning disable IDE0055
#pragma warning disable IDE0046

internal class VisualUpdate:
    FramePool<Avalonia.Media.Imaging.WriteableBitmap, Avalonia.Size>
{
    public    readonly Avalonia.Size BitmapSize;

    public VisualUpdate(Avalonia.Size size)
    {
        BitmapSize = size;
    }

    protected override Avalonia.Media.Imaging.WriteableBitmap CreateResource(Avalonia.Size from)
    {
        // The width and height are truncated to whole pixels, so 1280.7 becomes 1280. The size
        // comes from the argument, not from BitmapSize.
        return new Avalonia.Media.Imaging.WriteableBitmap(new Avalonia.PixelSize((int)from.Width, (int)from.Height), new Avalonia.Vector(
                (System.Double)(96),
                (System.Double)(96)), Avalonia.Platform.PixelFormat.Bgra8888, default);
    }

    protected override void ReleaseResource(Avalonia.Media.Imaging.WriteableBitmap value)
    {
        value.Dispose();
    }
}
