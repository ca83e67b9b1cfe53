using System;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Vortice.Direct3D11;
using Vortice.DXGI;

/// <summary>
/// A software frame: the engine draws the video into a GPU texture, which is read back through a
/// staging texture into this frame's BGRA pixels; the renderer draws a bitmap made from them.
/// </summary>
internal sealed class SurfaceFrame : IDisposable
{
    private readonly GraphicsDevice _device;
    private readonly PixelSize _size;
    private readonly byte[] _pixels;
    private ID3D11Texture2D? _staging;
    private bool _hasPixels;

    public SurfaceFrame(PixelSize size, GraphicsDevice device)
    {
        _size = size;
        _device = device;
        _pixels = new byte[size.Width * size.Height * 4];
        _staging = device.Device.CreateTexture2D(new Texture2DDescription(
            Format.B8G8R8A8_UNorm, (uint)size.Width, (uint)size.Height, 1, 1,
            BindFlags.None, ResourceUsage.Staging, CpuAccessFlags.Read, 1, 0, ResourceOptionFlags.None));
    }

    /// <summary>
    /// The frame to draw, or null until a video frame has been read back.
    /// </summary>
    public SurfaceFrame? Platform => _hasPixels ? this : null;

    /// <summary>
    /// A bitmap holding a copy of the pixels; the caller disposes it.
    /// </summary>
    public unsafe Bitmap Lock()
    {
        fixed (byte* pixels = _pixels)
            return new Bitmap(PixelFormat.Bgra8888, AlphaFormat.Premul, (nint)pixels, _size, new Vector(96, 96), _size.Width * 4);
    }

    internal unsafe void Update(MediaFoundationPlayer2 mediaPlayer, PixelSize mediaSize)
    {
        if (_staging is null)
            return;

        using Surface texture = _device.CreateTexture((uint)_size.Width, (uint)_size.Height, access =>
        {
            access.Mutex?.AcquireSync(0, int.MaxValue);
            mediaPlayer.TransferFrame(access.Surface, mediaSize);
        });

        // The writer released the texture with key 1; the copy takes it with that key.
        ID3D11DeviceContext context = _device.Device.ImmediateContext;
        texture.Mutex?.AcquireSync(1, int.MaxValue);
        context.CopyResource(_staging, texture.Texture);
        texture.Mutex?.ReleaseSync(0);

        MappedSubresource mapped = context.Map(_staging, 0, MapMode.Read, Vortice.Direct3D11.MapFlags.None);
        try
        {
            // Rows are copied one by one, since the mapped row pitch may be wider than the frame.
            int rowBytes = _size.Width * 4;
            fixed (byte* pixels = _pixels)
                for (int row = 0; row < _size.Height; row++)
                    System.Buffer.MemoryCopy((byte*)mapped.DataPointer + row * mapped.RowPitch, pixels + row * rowBytes, rowBytes, rowBytes);
        }
        finally
        {
            context.Unmap(_staging, 0);
        }
        _hasPixels = true;
    }

    public void Dispose()
    {
        _staging?.Dispose();
        _staging = null;
        _hasPixels = false;
    }
}
