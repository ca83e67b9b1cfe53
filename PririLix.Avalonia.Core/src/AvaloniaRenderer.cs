using System.Runtime.InteropServices;
using Avalonia;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using PririLix.Core;
using CorePixelFormat = PririLix.Core.PixelFormat;

namespace PririLix.Avalonia.Core;

/// <summary>
/// A session's surface for an Avalonia view. Sessions blit into a BGRA back buffer from their own
/// threads; the view's present loop copies what changed into a <see cref="WriteableBitmap"/> on the
/// UI thread, replacing the bitmap when the remote size changes.
/// </summary>
public sealed class AvaloniaRenderer : IRenderer
{
    private readonly object _gate = new();
    private byte[] _buffer = Array.Empty<byte>();
    private int _width;
    private int _height;
    /// <summary>
    /// The union of regions blitted since the last present, with exclusive right and bottom edges;
    /// meaningful only while _dirty is set.
    /// </summary>
    private PixelRect _dirtyRect;
    private bool _dirty;
    private bool _sizeChanged = true;
    private long _producedFrames;
    private long _presentedFrames;
    private bool _disposed;

    public AvaloniaRenderer(int width, int height)
    {
        Resize(width, height);
    }

    public int Width
    {
        get { lock (_gate) { return _width; } }
    }

    public int Height
    {
        get { lock (_gate) { return _height; } }
    }

    public CorePixelFormat PreferredPixelFormat => CorePixelFormat.Bgra32;

    /// <summary>The bitmap the view shows; null until the first present with a non-empty size.</summary>
    public WriteableBitmap? Bitmap { get; private set; }

    public long ProducedFrames => Interlocked.Read(ref _producedFrames);

    public long PresentedFrames => Interlocked.Read(ref _presentedFrames);

    public void BeginFrame()
    {
    }

    public void RenderPixels(ReadOnlySpan<byte> pixels, int width, int height, CorePixelFormat format)
        => RenderRegion(pixels, 0, 0, width, height, format);

    public void RenderRegion(ReadOnlySpan<byte> pixels, int x, int y, int width, int height, CorePixelFormat format)
    {
        if (format is not (CorePixelFormat.Bgra32 or CorePixelFormat.Rgba32))
        {
            throw new NotSupportedException($"The Avalonia renderer takes BGRA32 or RGBA32 pixels, not {format}.");
        }

        lock (_gate)
        {
            // The part outside the surface is dropped; the session resizes before drawing past it.
            var region = new PixelRect(x, y, width, height).Intersect(new PixelRect(0, 0, _width, _height));
            for (var row = region.Y; row < region.Bottom; row++)
            {
                var source = pixels.Slice((((row - y) * width) + (region.X - x)) * 4, region.Width * 4);
                var target = _buffer.AsSpan(((row * _width) + region.X) * 4, region.Width * 4);
                source.CopyTo(target);
                if (format == CorePixelFormat.Rgba32)
                {
                    for (var i = 0; i < target.Length; i += 4)
                    {
                        (target[i], target[i + 2]) = (target[i + 2], target[i]);
                    }
                }
            }

            if (region.Width > 0 && region.Height > 0)
            {
                _dirtyRect = _dirty ? _dirtyRect.Union(region) : region;
                _dirty = true;
            }
        }
    }

    public void EndFrame() => Interlocked.Increment(ref _producedFrames);

    /// <summary>Resizes the back buffer, keeping the part of the old picture that still fits.</summary>
    public void Resize(int width, int height)
    {
        width = Math.Max(0, width);
        height = Math.Max(0, height);
        lock (_gate)
        {
            if (width == _width && height == _height && !_sizeChanged)
            {
                return;
            }

            var buffer = new byte[width * height * 4];
            for (var row = 0; row < Math.Min(height, _height); row++)
            {
                _buffer.AsSpan(row * _width * 4, Math.Min(width, _width) * 4).CopyTo(buffer.AsSpan(row * width * 4));
            }

            (_buffer, _width, _height, _sizeChanged) = (buffer, width, height, true);
        }
    }

    /// <summary>
    /// Copies what changed since the last call into <see cref="Bitmap"/>; UI thread only. Returns
    /// true when the bitmap was replaced, so the view must show the new one.
    /// </summary>
    public bool Present()
    {
        Dispatcher.UIThread.VerifyAccess();
        lock (_gate)
        {
            if (_disposed)
            {
                return false;
            }

            var replaced = false;
            if (_sizeChanged)
            {
                _sizeChanged = false;
                replaced = true;
                RetireBitmap(Bitmap);
                Bitmap = _width > 0 && _height > 0
                    ? new WriteableBitmap(new PixelSize(_width, _height), new Vector(96, 96), global::Avalonia.Platform.PixelFormat.Bgra8888, AlphaFormat.Opaque)
                    : null;
                _dirtyRect = new PixelRect(0, 0, _width, _height);
                _dirty = Bitmap is not null;
            }

            if (_dirty && Bitmap is not null)
            {
                using var target = Bitmap.Lock();
                for (var row = _dirtyRect.Y; row < _dirtyRect.Bottom; row++)
                {
                    Marshal.Copy(_buffer, ((row * _width) + _dirtyRect.X) * 4, target.Address + (row * target.RowBytes) + (_dirtyRect.X * 4), _dirtyRect.Width * 4);
                }

                _dirty = false;
                Interlocked.Increment(ref _presentedFrames);
            }

            return replaced;
        }
    }

    /// <summary>
    /// Disposes a bitmap the view no longer shows, once the UI thread has moved past the frame
    /// that may still draw it.
    /// </summary>
    public static void RetireBitmap(Bitmap? bitmap)
    {
        if (bitmap is not null)
        {
            Dispatcher.UIThread.Post(bitmap.Dispose, DispatcherPriority.Background);
        }
    }

    public void Dispose()
    {
        lock (_gate)
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            RetireBitmap(Bitmap);
            Bitmap = null;
        }
    }
}
