using PririLix.Core;

namespace PririLix.IronVnc.Core.Tests;

/// <summary>A renderer that keeps the blitted pixels as BGRA and counts finished frames.</summary>
internal sealed class TestRenderer : IRenderer
{
    private readonly object _gate = new();
    private byte[] _surface = Array.Empty<byte>();

    public TestRenderer(PixelFormat format = PixelFormat.Bgra32) => PreferredPixelFormat = format;

    public int Width { get; private set; }

    public int Height { get; private set; }

    public PixelFormat PreferredPixelFormat { get; }

    public int Frames { get; private set; }

    public void BeginFrame()
    {
    }

    public void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, PixelFormat format)
        => RenderRegion(pixels, 0, 0, width, height, format);

    public void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, PixelFormat format)
    {
        lock (_gate)
        {
            for (var row = 0; row < height; row++)
            {
                pixels.Slice(row * width * 4, width * 4).CopyTo(_surface.AsSpan((((y + row) * Width) + x) * 4));
            }
        }
    }

    public void EndFrame()
    {
        lock (_gate)
        {
            Frames++;
        }
    }

    public void Resize(int width, int height)
    {
        lock (_gate)
        {
            (Width, Height) = (width, height);
            _surface = new byte[width * height * 4];
        }
    }

    /// <summary>The pixel at (x, y) as stored: B, G, R, A for BGRA32 and R, G, B, A for RGBA32.</summary>
    public byte[] Pixel(int x, int y)
    {
        lock (_gate)
        {
            return _surface.AsSpan(((y * Width) + x) * 4, 4).ToArray();
        }
    }

    public void Dispose()
    {
    }
}
