/*
 * A frame pool keyed by PixelSize that creates SharedTextureSource objects on one GraphicsDevice
 * and disposes them on release, ignoring null.
 */
using Avalonia;

internal class SurfaceHandle(PixelSize size, GraphicsDevice device) : FramePool<SharedTextureSource, PixelSize>
{
    public PixelSize Size { get; } = size;

    protected override SharedTextureSource CreateResource(PixelSize frameSize)
    {
        // Uses the size the pool passes in, which need not equal Size.
        return new SharedTextureSource(device, frameSize);
    }

    protected override void ReleaseResource(SharedTextureSource source)
    {
        source?.Dispose();
    }
}
