/*
 * Two frame pools keyed by PixelSize, each bound to one GraphicsDevice. One builds SurfaceFrame
 * objects and the other builds SharedTextureFrame objects. Both dispose a frame when the FramePool
 * base releases it, and the base pool decides when to call these overrides.
 */
using Avalonia;

internal class SurfaceBuffer(PixelSize size, GraphicsDevice device) : FramePool<SurfaceFrame, PixelSize>
{
    /// <summary>
    /// Four bytes per pixel in int arithmetic: 1920×1080 gives 8,294,400, and in an unchecked
    /// context a product past int.MaxValue wraps around.
    /// </summary>
    public int ByteCount => Size.Width * Size.Height * 4;

    public PixelSize Size { get; } = size;

    /// <summary>
    /// Builds from the size the pool passes in, which need not equal Size.
    /// </summary>
    protected override SurfaceFrame CreateResource(PixelSize frameSize)
    {
        return new SurfaceFrame(frameSize, device);
    }

    protected override void ReleaseResource(SurfaceFrame frame)
    {
        frame.Dispose();
    }
}

internal class SurfaceBufferAlt(PixelSize size, GraphicsDevice device) : FramePool<SharedTextureFrame, PixelSize>
{
    public int ByteCount => Size.Width * Size.Height * 4;

    public PixelSize Size { get; } = size;

    protected override SharedTextureFrame CreateResource(PixelSize frameSize)
    {
        return new SharedTextureFrame(device, frameSize);
    }

    protected override void ReleaseResource(SharedTextureFrame frame)
    {
        // The null-conditional call makes release a no-op for a null frame.
        frame?.Dispose();
    }
}
