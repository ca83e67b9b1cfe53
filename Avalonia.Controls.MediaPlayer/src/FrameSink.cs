/*
 * A pool that creates writable bitmaps of the requested pixel size at 96 DPI, in the format fixed
 * at construction, and disposes each bitmap it replaces.
 */
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

internal class FrameSink(PixelFormat format) :
    FramePool<WriteableBitmap, PixelSize>
{
    protected override WriteableBitmap CreateResource(PixelSize renderData)
    {
        return new WriteableBitmap(renderData, new Vector(96, 96), format);
    }

    protected override void ReleaseResource(WriteableBitmap frame)
    {
        frame?.Dispose();
    }
}
