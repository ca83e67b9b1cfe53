/*
 * Draws the current video frame through a composition custom visual. Player commands arrive
 * through OnMessage and set the play, pause, step and clear flags. Update keeps requesting redraws
 * while playing, or once after a step. Render runs under a lock. Its first call only probes the
 * graphics backend, sets RenderMode and raises RenderModeChanged. Later calls pull a frame from
 * ContentSource and dispatch on RenderMode to a software, shared D3D11 texture or Vulkan path. A
 * bitmap imported on the texture path is cached across renders and released on the pool's last
 * frame, on clear and on dispose.
 */
using Avalonia;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.OpenGL;
using Avalonia.Platform;
using Avalonia.Rendering.Composition;
using Avalonia.Skia;
using SkiaSharp;
using System;
using System.Linq;
// The software frame, under the name this renderer gives it.
using SoftwareFrame = SurfaceFrame;

class MediaPlayerRenderer : MediaRenderer
{
    public class ModeChangedEventArgs
    {
        public StreamState RenderMode { get; set; }
    }

    private bool _isPlaying;
    /// <summary>
    /// _stop makes Render clear the area instead of drawing; _doStep lets Update run one pass while
    /// paused.
    /// </summary>
    private bool _stop;
    private bool _doStep;
    /// <summary>
    /// Set only when the first-render probe selects the GPU mode; RenderGpu imports textures
    /// through it.
    /// </summary>
    private IExternalObjectsRenderInterfaceContextFeature _externalObjects;
    private readonly object _lock = new();
    private bool _isDisposed;
    /// <summary>
    /// _currentTime accumulates the gaps between successive Render timestamps, and _lastTime holds
    /// the previous one. Because _lastTime starts at zero, renders at 2.000 s and 2.016 s leave
    /// _currentTime at 2.000 s and then at 2.016 s.
    /// </summary>
    private TimeSpan _currentTime;
    private TimeSpan _lastTime;
    /// <summary>
    /// Guards the one-time backend probe at the start of Render.
    /// </summary>
    private bool _isModeInitialized;
    private StreamState _mode;
    public StreamState RenderMode
    {
        get => _mode;
        private set => _mode = value;
    }

    public event EventHandler<ModeChangedEventArgs> RenderModeChanged;

    private Bitmap _bitmap;
    private IBitmapImpl _bitmapImpl;

    public MediaPlayerRenderer() : base()
    {
    }

    public MediaPlayerRenderer(Action invalidate,
        Action doDispose)
        : base(invalidate, doDispose)
    {
    }

    /// <summary>
    /// Called on each render to fetch the frame object to draw; a null result clears the area.
    /// </summary>
    public Func<object> ContentSource { get; set; }

    public override void OnMessage(object message)
    {
        // Messages that are not a PlayerCommand, and unknown commands, are ignored.
        PlayerCommand command;
        if (message is PlayerCommand)
            command = (PlayerCommand)message;
        else
            return;

        switch (command.Command)
        {
            case HandlerCommand.Update:
                _ = command.Parameter1;
                // do nothing
                break;
            // Start and Resume both restart the update loop; Resume also redraws at once.
            case HandlerCommand.Start:
                _isPlaying = true;
                _stop = false;
                DoRegisterNextUpdate();
                break;
            case HandlerCommand.Clear:
                _isPlaying = false;
                _stop = true;
                DoInvalidate();
                break;
            case HandlerCommand.Pause:
                _isPlaying = false;
                DoInvalidate();
                break;
            // Step keeps playback stopped but sets _doStep, so the next Update runs once.
            case HandlerCommand.Step:
                _isPlaying = false;
                _stop = false;
                _doStep = true;
                DoInvalidate();
                DoRegisterNextUpdate();
                break;
            case HandlerCommand.Resume:
                _isPlaying = true;
                _stop = false;
                DoInvalidate();
                DoRegisterNextUpdate();
                break;
            // Dispose takes the render lock, so it waits for any Render in progress.
            case HandlerCommand.Dispose:
                _isPlaying = false;
                this.Dispose();
                break;
            default:
                return;
        }
    }

    public override void Update(TimeSpan timeSpan)
    {
        // Without play or a pending step, the method returns without registering again, which ends
        // the update loop until a command restarts it. The same happens after disposal.
        if (!_isPlaying && !_doStep)
        {
            return;
        }

        if (_isDisposed)
        {
            return;
        }

        // Clearing the flag limits a step to one invalidation.
        _doStep = false;
        DoInvalidate();
        DoRegisterNextUpdate();
    }

    public override void Render(ImmediateDrawingContext ctx, Rect bounds, TimeSpan timeSpan)
    {
        // The lock keeps Dispose from releasing bitmaps while a frame is being drawn.
        lock (_lock)
        {
            if (_isDisposed)
            {
                return;
            }

            // The first render only probes the backend and draws nothing. Opening is the fallback
            // and selects the software path, unless the probe upgrades it to Open.
            if (_isModeInitialized == false && RenderMode == StreamState.Idle)
            {
                RenderMode = StreamState.Opening;
                var skiaFeature = ctx.TryGetFeature<ISkiaSharpApiLeaseFeature>();

                if (skiaFeature is not null)
                {
                    using ISkiaSharpApiLease? lease = skiaFeature.Lease();
                    using ISkiaSharpPlatformGraphicsApiLease? sharpLease = lease.TryLeasePlatformGraphicsApi();

                    // The GPU path needs a Skia platform context whose GL external-objects feature
                    // can import D3D11 textures by global shared handle.
                    if (sharpLease?.Context is IPlatformGraphicsContext context &&
                        context.TryGetFeature<IGlContextExternalObjectsFeature>() is { } externalObjects &&
                        externalObjects.SupportedImportableExternalImageTypes
                            ?.Contains(KnownPlatformGraphicsExternalImageHandleTypes.D3D11TextureGlobalSharedHandle)
                        == true)
                    {
                        RenderMode = StreamState.Open;
                    }
                }

                if (RenderMode != StreamState.Opening)
                {
                    // The compositor's external-objects feature is fetched by blocking on its task
                    // result.
                    Compositor compositor = AvaloniaLocator.Current.GetService<Compositor>();
                    _externalObjects = (IExternalObjectsRenderInterfaceContextFeature)compositor.TryGetRenderInterfaceFeature(
                        typeof(IExternalObjectsRenderInterfaceContextFeature)).Result!;
                }

                RenderModeChanged?.Invoke(this,
                    new MediaPlayerRenderer.ModeChangedEventArgs() { RenderMode = RenderMode });

                _isModeInitialized = true;
                return;
            }

            Size size = bounds.Size;
            Rect destRect = new Rect(size);
            var frame = ContentSource?.Invoke();
            // With no frame, or after Clear, the area is filled transparent and the cached bitmap
            // is released, so the next frame is imported afresh.
            if (frame is null || _stop)
            {
                // clear frame
                ctx.DrawRectangle(Brushes.Transparent, null, destRect);
                _bitmap?.Dispose();
                _bitmapImpl?.Dispose();
                _bitmap = null;
                _bitmapImpl = null;
                return;
            }

            try
            {
                _currentTime = _currentTime + (timeSpan - _lastTime);
                _lastTime = timeSpan;

                // Any other mode draws nothing.
                switch (RenderMode)
                {
                    case StreamState.Opening:
                        RenderSoftware(ctx, destRect, frame);
                        break;
                    case StreamState.Open:
                        RenderGpu(ctx, destRect, frame);
                        break;
                    case StreamState.Closing:
                        RenderVulkan(ctx, destRect, frame, size);
                        break;
                }
            }
            catch (Exception ex)
            {
                Logger.TryGet(LogEventLevel.Error, LogArea.Visual)?.Log(this, "Failed to render frame: {Exception}", ex);
            }
        }
    }

    /// <summary>
    /// Frames from another pool type are ignored. The platform bitmap is locked only for the draw,
    /// and when the pool reports its last frame another redraw is requested.
    /// </summary>
    private void RenderSoftware(ImmediateDrawingContext ctx, Rect destRect, object frame)
    {
        if (frame is not FramePool<SoftwareFrame, PixelSize>.Frame softwareFrame)
            return;

        SoftwareFrame mediaFrame = softwareFrame.Value;

        if (mediaFrame is not null)
        {
            using var bitmap = mediaFrame.Platform?.Lock();
            if (bitmap is { })
            {
                ctx.DrawBitmap(bitmap, new Rect(bitmap.Size), destRect);
            }
        }

        if (softwareFrame.IsLastFrame())
        {
            DoInvalidate();
        }
    }

    /// <summary>
    /// The first texture is imported once and wrapped as a bitmap. Later calls redraw that cached
    /// bitmap without importing, until the pool's last frame releases it and the next call imports
    /// anew.
    /// </summary>
    private void RenderGpu(ImmediateDrawingContext ctx, Rect destRect, object frame)
    {
        if (frame is not FramePool<SharedTextureFrame, PixelSize>.Frame videoFrame)
            return;

        SharedTextureFrame textureFrame = videoFrame.Value;

        if (textureFrame is not null)
        {
            if (_bitmap is not null)
            {
                ctx.DrawBitmap(_bitmap, new Rect(_bitmap.Size), destRect);
            }
            else
            {
                // Import may leave _bitmapImpl null, and then nothing is drawn this time. Either
                // way, the frame's texture is disposed after the import attempt.
                textureFrame.Texture?.Import(_externalObjects, out _bitmapImpl);

                if (_bitmapImpl is { })
                {
                    _bitmap = new PlatformBitmap(_bitmapImpl);
                    ctx.DrawBitmap(_bitmap, new Rect(_bitmap.Size), destRect);
                }

                textureFrame.Dispose();
            }
        }

        if (videoFrame.IsLastFrame())
        {
            _bitmap?.Dispose();
            _bitmapImpl?.Dispose();
            _bitmap = null;
            _bitmapImpl = null;

            DoInvalidate();
        }
    }

    /// <summary>
    /// Draws straight to the leased Skia canvas, scaled to the bounds size, by wrapping the Vulkan
    /// image as a backend texture on each call. _bitmap is set only by RenderGpu; if it is present,
    /// it is drawn instead.
    /// </summary>
    private void RenderVulkan(ImmediateDrawingContext ctx, Rect destRect, object frame, Size size)
    {
        if (frame is not FramePool<SharedTextureSource, PixelSize>.Frame vulkanFrame)
            return;

        SharedTextureSource textureSource = vulkanFrame.Value;

        if (_bitmap is not null)
        {
            ctx.DrawBitmap(_bitmap, new Rect(_bitmap.Size), destRect);
        }
        else if (textureSource is not null)
        {
            ImportedImage image = textureSource.Image;

            if (image is not null)
            {
                var skiaFeature = ctx.TryGetFeature<ISkiaSharpApiLeaseFeature>();
                if (skiaFeature is null)
                    return;

                using ISkiaSharpApiLease lease = skiaFeature.Lease();

                // Fields are copied from the imported image, with one sample and unprotected
                // memory fixed.
                var imageInfo = new GRVkImageInfo
                {
                    ImageTiling = (uint)image.Tiling,
                    Format = (uint)image.Format,
                    ImageLayout = (uint)image.CurrentLayout,
                    SampleCount = 1,
                    LevelCount = image.MipLevels,
                    Image = image.Image.Value,
                    ImageUsageFlags = (uint)image.Usage,
                    SharingMode = (uint)image.SharingMode,
                    Alloc = new GRVkAlloc
                    {
                        Memory = image.Memory.Value,
                        Size = image.Size
                    },
                    Protected = false
                };

                using var backendTexture = new GRBackendTexture(image.Width, image.Height, imageInfo);
                using var skImage = SKImage.FromTexture(lease.GrContext, backendTexture, GRSurfaceOrigin.TopLeft, SKColorType.Bgra8888);

                if (skImage is not null)
                {
                    // Drawing and flushing both happen while the texture source is acquired, so
                    // the GPU work is submitted before it is released.
                    using (textureSource.Acquire())
                    {
                        using var paint = new SKPaint { IsAntialias = true };
                        var sampling = new SKSamplingOptions(SKFilterMode.Linear, SKMipmapMode.Linear);
                        lease.SkCanvas.DrawImage(skImage, new SKRect(0, 0, (float)size.Width, (float)size.Height), sampling, paint);
                        lease.SkCanvas.Flush();
                    }
                }
            }
        }

        if (vulkanFrame.IsLastFrame())
        {
            _bitmap?.Dispose();
            _bitmapImpl?.Dispose();
            _bitmap = null;
            _bitmapImpl = null;

            DoInvalidate();
        }
    }

    /// <summary>
    /// A second call returns early. After disposal, Render and Update return at once.
    /// </summary>
    private void Dispose()
    {
        lock (_lock)
        {
            if (_isDisposed)
            {
                return;
            }
            _bitmap?.Dispose();
            _bitmapImpl?.Dispose();

            _bitmap = null;
            _bitmapImpl = null;

            _isDisposed = true;
            _currentTime = TimeSpan.Zero;
            _lastTime = TimeSpan.Zero;
            _isPlaying = false;
        }
    }
}
