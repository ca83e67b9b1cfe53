/*
 * Shows frames and a cursor from a SPICE session in an Avalonia control, and turns local pointer,
 * wheel and key input into events with remote coordinates. A background caller pushes pixels
 * through UpdateFramebuffer, which copies them into one of two alternating buffers under _lock and
 * queues a FrameData; the UI thread's Render takes that frame, copies it into a reused
 * WriteableBitmap, letterboxes it into the control and draws the cursor overlay on top. Cursor
 * shape and visibility arrive through UpdateCursorShape and SetCursorVisible, which share _lock
 * with Render. Input handlers and the Inject methods only raise events, and only while
 * IsInputEnabled is true. Detaching from the visual tree sets _disposed, after which the update
 * methods return at once.
 */
using System;
using System.Runtime.InteropServices;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Input;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Rendering.SceneGraph;
using Avalonia.Skia;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Daldevel.Protocols.Core;
using SkiaSharp;
using MouseButton = Daldevel.Protocols.Core.MouseButton;

namespace Daldevel.Protocols;

public class SpiceView : Control
{
    private volatile bool _disposed;

    // Two pixel buffers that alternate per frame. Double-buffered so the UI thread
    // can safely read pixels in Render() while the SPICE thread writes a new frame.
    // Without this, Render() could blit a partially-written frame (the SPICE display
    // loop runs continuously and can complete a frame mid-blit). Each buffer is grown
    // to fit and reused; the UI thread is always reading _bufferB while the background
    // thread writes _bufferA, or vice versa.
    private byte[]? _bufferA;
    private byte[]? _bufferB;

    /// <summary>
    /// Records which buffer the last UpdateFramebuffer call filled, so the next call writes into
    /// the other one.
    /// </summary>
    private volatile bool _lastWroteA;

    /// <summary>
    /// Guards the pixel copies into and out of the frame buffers, and every read or write of the
    /// cursor bitmap and its size and hot spot.
    /// </summary>
    private readonly object _lock = new object();

    // The framebuffer data for UpdateFramebuffer
    private sealed class FrameData
    {
        /// <summary>
        /// Holds a reference to one of the two shared buffers, not a private copy, so a later
        /// UpdateFramebuffer can overwrite these bytes under _lock.
        /// </summary>
        public readonly byte[] Pixels;
        public readonly int Width;
        public readonly int Height;
        public readonly int Stride;

        public FrameData(byte[] pixels, int width, int height, int stride)
        {
            Pixels = pixels;
            Width = width;
            Height = height;
            Stride = stride;
        }
    }

    // Custom draw operation for a SPICE frame.
    // Uses a [ThreadStatic] _paint — each thread that renders the operation owns its own instance.
    private sealed class SpiceFrameDrawOp : ICustomDrawOperation
    {
        /// <summary>
        /// Each thread that renders creates its paint once, on first use, and reuses it for every
        /// later draw operation on that thread.
        /// </summary>
        [System.ThreadStatic]
        static SKPaint? _paint;

        private readonly FrameData _frame;
        private readonly Rect _destRect;

        public SpiceFrameDrawOp(FrameData frame, Rect destRect)
        {
            _frame = frame;
            _destRect = destRect;
        }

        public Rect Bounds => _destRect;

        public bool HitTest(Point p) => _destRect.Contains(p);

        /// <summary>
        /// Leases the Skia canvas and returns without drawing when the context lacks that feature.
        /// Otherwise it copies the pixels into a new SKImage as opaque BGRA and scales it into
        /// _destRect with linear filtering.
        /// </summary>
        public void Render(ImmediateDrawingContext context)
        {
            var lease = context.TryGetFeature<ISkiaSharpApiLeaseFeature>()?.Lease();
            if (lease == null)
                return;

            using (lease)
            {
                _paint ??= new SKPaint();
                var info = new SKImageInfo(_frame.Width, _frame.Height, SKColorType.Bgra8888, SKAlphaType.Opaque);
                using var image = SKImage.FromPixelCopy(info, _frame.Pixels, _frame.Stride);
                lease.SkCanvas.DrawImage(image, new SKRect((float)_destRect.X, (float)_destRect.Y, (float)_destRect.Right, (float)_destRect.Bottom), new SKSamplingOptions(SKFilterMode.Linear), _paint);
            }
        }

        /// <summary>
        /// Returning false makes every instance compare unequal to any other operation, including
        /// one holding the same frame.
        /// </summary>
        public bool Equals(ICustomDrawOperation? other) => false;

        public void Dispose() { }
    }

    // Latest frame queued from background thread; UI thread drains on next Render
    private volatile FrameData? _pendingFrame;
    /// <summary>
    /// Used only on the UI thread; it keeps the last frame so repaints with no new frame still draw
    /// the previous image.
    /// </summary>
    private FrameData? _currentFrame;

    // Base bitmap — reused across frames when dimensions are stable.
    // Recreated only when the SPICE channel resolution changes.
    private WriteableBitmap? _renderBitmap;
    /// <summary>
    /// The size the render bitmap was made for. Render compares it with each frame and rebuilds the
    /// bitmap on a mismatch.
    /// </summary>
    private int _renderBitmapWidth;
    private int _renderBitmapHeight;

    // Remote (SPICE) resolution
    private int _remoteWidth;
    private int _remoteHeight;

    // Scaling and offset when displaying
    private double _offsetX;
    /// <summary>
    /// Offset of the letterboxed image in local coordinates, centring the image on the axis with
    /// spare room.
    /// </summary>
    private double _offsetY;

    // Mouse cursor — drawn as an overlay in Render.
    private WriteableBitmap? _cursorAvaloniaBitmap;
    /// <summary>
    /// Cursor size in remote pixels. A width of zero means no usable cursor shape, and the overlay
    /// is then skipped.
    /// </summary>
    private int _cursorWidth;
    private int _cursorHeight;
    private int _cursorHotX;
    private int _cursorHotY;
    private bool _cursorVisible;
    private Point _cursorPosition;

    // Diagnostics counters.
    internal long DiagRenderCount;
    /// <summary>
    /// Diagnostic counts are raised with Interlocked because some of them are updated from the
    /// thread that feeds frames.
    /// </summary>
    internal long DiagCursorDrawnCount;
    internal long DiagPointerMovedCount;
    internal long DiagFrameReceivedCount;

    // Input State
    private Point _lastMousePosition;
    private bool _hasLastMousePosition;
    private long _lastCursorRenderTicks;
    /// <summary>
    /// Caps repaints caused by pointer motion at one per 8 ms. Frame updates still post their own
    /// repaints.
    /// </summary>
    private const int CURSOR_RENDER_INTERVAL_MS = 8; // Max ~120 FPS cursor updates

    // Local coordinates for relative motion (VM rotation)
    private double _lastLocalX;
    private double _lastLocalY;
    private bool _hasLastLocalPosition;

    // Scale, set by CalculateScaling
    private double _scaleX = 1.0;
    private double _scaleY = 1.0;

    /// <summary>
    /// Starts true so the first Render with a frame computes scale and offset. It is set again on
    /// resize or resolution change.
    /// </summary>
    private bool _scalingDirty = true;

    /// <summary>
    /// Focusable lets key events reach this control; ClipToBounds keeps the cursor overlay from
    /// drawing outside it.
    /// </summary>
    public SpiceView()
    {
        Focusable = true;
        ClipToBounds = true;

        PointerPressed += OnPointerPressed;
        PointerReleased += OnPointerReleased;
        PointerMoved += OnPointerMoved;
        PointerWheelChanged += OnPointerWheelChanged;
        KeyDown += OnKeyDown;
        KeyUp += OnKeyUp;
    }

    /// <summary>
    /// Arguments are remote x, remote y, button and true for press or false for release.
    /// </summary>
    public event Action<int, int, MouseButton, bool>? MouseButtonChanged;
    public event Action<int, int>? MouseMoved;
    /// <summary>
    /// Relative deltas in local units, truncated to whole numbers, unlike MouseMoved, which reports
    /// clamped remote coordinates.
    /// </summary>
    public event Action<int, int>? MouseMotion;
    public event Action<int>? MouseWheelScrolled;
    public event Action<int>? KeyPressed;
    public event Action<int>? KeyReleased;

    public int RemoteWidth => _remoteWidth;
    public int RemoteHeight => _remoteHeight;

    /// <summary>
    /// Starts false. Until it is set, every input handler and every Inject method raises nothing,
    /// though the pointer still moves the local cursor overlay.
    /// </summary>
    public bool IsInputEnabled { get; set; } = false;

    /// <summary>
    /// Raised with the caller's buffer, width, height and stride.
    /// </summary>
    public event Action<byte[], int, int, int>? FrameUpdated;

    /// <summary>
    /// Fires with the current cursor overlay when the shared cursor bitmap changes.
    /// The bitmap has BGRA with premultiplied alpha so the consumer can bake the cursor
    /// into its accessibility image. Fires with null when the cursor is hidden.
    /// </summary>
    public event Action<WriteableBitmap?, int, int, bool>? CursorOverlayChanged;

    /// <summary>
    /// Called off the UI thread. It fills the buffer not written last time, publishes it as the
    /// pending frame and posts a repaint.
    /// </summary>
    public void UpdateFramebuffer(byte[] sourcePixels, int width, int height, int stride)
    {
        if (_disposed || width <= 0 || height <= 0)
            return;

        Interlocked.Increment(ref DiagFrameReceivedCount);
        // Raised for every frame with positive dimensions, before the length check, so subscribers
        // also see frames that this method then drops.
        FrameUpdated?.Invoke(sourcePixels, width, height, stride);

        // Example: 1920 pixels × 4 bytes gives a stride of 7680; × 1080 rows, needed is 8,294,400
        // bytes.
        int needed = stride * height;
        if (sourcePixels.Length < needed) return;

        // A buffer is made on first use and replaced only when it is too small, so a lower
        // resolution reuses the larger array.
        bool writeA = !_lastWroteA;
        byte[] dest;
        if (writeA) { dest = _bufferA ??= new byte[needed]; if (dest.Length < needed) dest = _bufferA = new byte[needed]; }
        else { dest = _bufferB ??= new byte[needed]; if (dest.Length < needed) dest = _bufferB = new byte[needed]; }

        // Render copies out of the same arrays under _lock, so a copy in progress here never
        // interleaves with Render's read.
        lock (_lock)
        {
            Buffer.BlockCopy(sourcePixels, 0, dest, 0, needed);
        }

        // The flag is flipped only after the copy, and the frame is published last. A frame still
        // pending is replaced, so Render sees only the newest one.
        _lastWroteA = writeA;
        _pendingFrame = new FrameData(dest, width, height, stride);
        Dispatcher.UIThread.Post(InvalidateVisual);
    }

    /// <summary>
    /// Replaces the cursor image. A null, null-backed or empty bitmap leaves no cursor, with width
    /// zero. In that case the hot spot keeps its earlier values.
    /// </summary>
    public unsafe void UpdateCursorShape(SKBitmap? bitmap, int hotX, int hotY)
    {
        if (_disposed)
            return;

        lock (_lock)
        {
            if (_disposed)
                return;

            (_cursorAvaloniaBitmap as IDisposable)?.Dispose();
            _cursorAvaloniaBitmap = null;

            // Zeroed before the check so any rejected bitmap hides the cursor rather than leaving
            // the old size with no bitmap.
            _cursorWidth = 0;
            _cursorHeight = 0;

            if (bitmap is { IsNull: false } && bitmap.Width > 0 && bitmap.Height > 0)
            {
                _cursorWidth = bitmap.Width;
                _cursorHeight = bitmap.Height;
                _cursorHotX = hotX;
                _cursorHotY = hotY;

                _cursorAvaloniaBitmap = new WriteableBitmap(
                    new PixelSize(bitmap.Width, bitmap.Height),
                    new Vector(96, 96),
                    PixelFormat.Bgra8888,
                    AlphaFormat.Premul);

                // Copies RowBytes × Height bytes straight into the locked WriteableBitmap. That
                // byte count is also passed as the destination size, so the copy relies on both
                // layouts matching.
                using (var fb = _cursorAvaloniaBitmap.Lock())
                {
                    var ptr   = bitmap.GetPixels();
                    int bytes = bitmap.RowBytes * bitmap.Height;
                    Buffer.MemoryCopy(ptr.ToPointer(), fb.Address.ToPointer(), bytes, bytes);
                }
            }
        }

        // Publish overlay so a screen reader can composite the cursor into the frame image.
        CursorOverlayChanged?.Invoke(
            _cursorAvaloniaBitmap,
            _cursorHotX,
            _cursorHotY,
            _cursorVisible && _cursorAvaloniaBitmap != null && _cursorWidth > 0);

        Dispatcher.UIThread.Post(InvalidateVisual);
    }

    public void SetCursorVisible(bool visible)
    {
        if (_disposed)
            return;

        _cursorVisible = visible;
        // Hiding passes a null bitmap and false, while the stored shape is kept for when the
        // cursor is shown again.
        CursorOverlayChanged?.Invoke(visible ? _cursorAvaloniaBitmap : null, _cursorHotX, _cursorHotY,
            visible && _cursorAvaloniaBitmap != null && _cursorWidth > 0);
        Dispatcher.UIThread.Post(InvalidateVisual);
    }

    /// <summary>
    /// Only a real size change marks scaling dirty; a repaint is posted either way.
    /// </summary>
    public void SetRemoteResolution(int width, int height)
    {
        if (_disposed || width <= 0 || height <= 0)
            return;

        if (_remoteWidth != width || _remoteHeight != height)
        {
            _remoteWidth = width;
            _remoteHeight = height;
            _scalingDirty = true;
        }
        Dispatcher.UIThread.Post(InvalidateVisual);
    }

    /// <summary>
    /// Runs on the UI thread. It paints black first, so the letterbox bars are black and something
    /// is drawn even when there is no frame or the view is detached.
    /// </summary>
    public unsafe override void Render(DrawingContext context)
    {
        base.Render(context);

        context.FillRectangle(Brushes.Black, new Rect(Bounds.Size));

        if (_disposed)
            return;

        Interlocked.Increment(ref DiagRenderCount);

        // Exchange takes and clears the pending frame in one step, so each queued frame is taken
        // only once, even if several repaints run.
        var frame = Interlocked.Exchange(ref _pendingFrame, null);
        if (frame != null)
        {
            _currentFrame = frame;
            // The frame's own size overrides any resolution set earlier, and forces the scale and
            // offset to be computed again.
            if (_remoteWidth != frame.Width || _remoteHeight != frame.Height)
            {
                _remoteWidth = frame.Width;
                _remoteHeight = frame.Height;
                _scalingDirty = true;
            }
        }

        var f = _currentFrame;
        if (f == null)
            return;

        if (_scalingDirty)
            CalculateScaling();

        try
        {
            // The bitmap is rebuilt only when the frame size changes. Otherwise the same bitmap is
            // filled again on every render.
            if (_renderBitmap == null || _renderBitmapWidth != f.Width || _renderBitmapHeight != f.Height)
            {
                (_renderBitmap as IDisposable)?.Dispose();
                _renderBitmap = new WriteableBitmap(
                    new PixelSize(f.Width, f.Height),
                    new Vector(96, 96),
                    PixelFormat.Bgra8888,
                    AlphaFormat.Opaque);
                _renderBitmapWidth  = f.Width;
                _renderBitmapHeight = f.Height;
            }

            using (var fb = _renderBitmap.Lock())
            {
                lock (_lock)
                fixed (byte* pixPtr = f.Pixels)
                {
                    // Copy row by row, never past the source row or the
                    // bitmap's row.
                    int rowBytes = Math.Min(f.Stride, fb.RowBytes);
                    byte* dstPtr = (byte*)fb.Address.ToPointer();
                    // Each row starts at its own stride in the source and its own RowBytes in the
                    // bitmap. Only the shorter of the two widths is copied, so padding differences
                    // stay safe.
                    for (int y = 0; y < f.Height; y++)
                        Buffer.MemoryCopy(pixPtr + (long)y * f.Stride, dstPtr + (long)y * fb.RowBytes, fb.RowBytes, rowBytes);
                }
            }

            Rect srcRect = new Rect(0, 0, f.Width, f.Height);
            // Uses the scale and offset from CalculateScaling. The 1920×1080 frame in an 800×600
            // control lands at (0, 75), size 800×450.
            Rect destRect = new Rect(_offsetX, _offsetY, (double)_remoteWidth * _scaleX, (double)_remoteHeight * _scaleY);
            context.DrawImage(_renderBitmap, srcRect, destRect);
        }
        catch { }

        // Snapshot the cursor AFTER the frame blit so any cursor-shape update that arrived
        // while we were drawing the video frame is included in this draw.
        int cursorW, cursorH, cursorHotX, cursorHotY;
        WriteableBitmap? cursorBitmap;
        bool cursorVisible;
        lock (_lock)
        {
            cursorBitmap = _cursorAvaloniaBitmap;
            cursorVisible = _cursorVisible && cursorBitmap != null && _cursorWidth > 0;
            if (cursorVisible)
            {
                cursorW = _cursorWidth;
                cursorH = _cursorHeight;
                cursorHotX = _cursorHotX;
                cursorHotY = _cursorHotY;
            }
            else
            {
                cursorW = cursorH = cursorHotX = cursorHotY = 0;
            }
        }
        // The cursor is drawn at the last local pointer position, shifted by the hot spot scaled
        // like the frame, so the hot spot sits under the pointer.
        if (cursorVisible)
        {
            Interlocked.Increment(ref DiagCursorDrawnCount);
            var r = _cursorPosition;
            var cw = (double)cursorW * _scaleX;
            var ch = (double)cursorH * _scaleY;
            var dx = r.X - cursorHotX * _scaleX;
            var dy = r.Y - cursorHotY * _scaleY;
            try { context.DrawImage(cursorBitmap!, new Rect(dx, dy, cw, ch)); } catch { }
        }
    }

    /// <summary>
    /// Fits the remote image into Bounds with one uniform scale and centres it. Example: 800×600
    /// bounds and a 1920×1080 remote give scale 0.4167, image 800×450, offsets (0, 75).
    /// </summary>
    private void CalculateScaling()
    {
        _scalingDirty = false;

        if (_remoteWidth <= 0 || _remoteHeight <= 0)
            return;

        // The smaller ratio wins so the whole image fits, and the other axis gets equal bars on
        // both sides.
        double scaleX = Bounds.Width / _remoteWidth;
        double scaleY = Bounds.Height / _remoteHeight;
        double scale = Math.Min(scaleX, scaleY);

        _scaleX = scale;
        _scaleY = scale;

        double scaledW = _remoteWidth * scale;
        double scaledH = _remoteHeight * scale;
        _offsetX = (Bounds.Width - scaledW) / 2;
        _offsetY = (Bounds.Height - scaledH) / 2;
    }

    /// <summary>
    /// Reverses CalculateScaling. With the example above, local (400, 300) maps to remote (960,
    /// 540).
    /// </summary>
    private (int x, int y) LocalToRemote(Point localPoint)
    {
        if (_remoteWidth <= 0 || _remoteHeight <= 0)
            return (0, 0);

        double x = (localPoint.X - _offsetX) / _scaleX;
        double y = (localPoint.Y - _offsetY) / _scaleY;

        // Casting truncates toward zero, and the clamp then keeps points in the bars on the edge.
        // Local (10, 20) gives y = −132, which becomes 0.
        int rx = (int)x;
        int ry = (int)y;

        rx = Math.Clamp(rx, 0, _remoteWidth - 1);
        ry = Math.Clamp(ry, 0, _remoteHeight - 1);

        return (rx, ry);
    }

    internal event Action<double, double>? ViewSizeChanged;

    /// <summary>
    /// A new size changes the fit, so scaling is marked dirty and recomputed on the next Render.
    /// </summary>
    protected override void OnSizeChanged(SizeChangedEventArgs e)
    {
        base.OnSizeChanged(e);
        _scalingDirty = true;
        InvalidateVisual();
        ViewSizeChanged?.Invoke(Bounds.Width, Bounds.Height);
    }

    private static readonly Cursor _hiddenCursor = new Cursor(StandardCursorType.None);

    /// <summary>
    /// Hides the system pointer over the view, since Render draws the remote cursor shape in its
    /// place.
    /// </summary>
    protected override void OnPointerEntered(PointerEventArgs e)
    {
        base.OnPointerEntered(e);
        Cursor = _hiddenCursor;
    }

    protected override void OnPointerExited(PointerEventArgs e)
    {
        base.OnPointerExited(e);
        Cursor = Cursor.Default;
    }

    /// <summary>
    /// Sets _disposed, drops both buffers and frames, and disposes both bitmaps, the cursor one
    /// under _lock. Nothing shown here clears _disposed again.
    /// </summary>
    protected override void OnDetachedFromVisualTree(VisualTreeAttachmentEventArgs e)
    {
        Cursor = Cursor.Default;
        _disposed = true;
        _pendingFrame = null;
        _currentFrame = null;
        _bufferA = null;
        _bufferB = null;
        (_renderBitmap as System.IDisposable)?.Dispose();
        _renderBitmap = null;
        lock (_lock)
        {
            (_cursorAvaloniaBitmap as System.IDisposable)?.Dispose();
            _cursorAvaloniaBitmap = null;
        }
        base.OnDetachedFromVisualTree(e);
    }

    // ===== Input Handling =====

    private void OnPointerPressed(object? sender, PointerPressedEventArgs e)
    {
        // Focus is taken before the input check, so clicking gives the view keyboard focus even
        // while input is disabled.
        Focus();
        if (!IsInputEnabled) return;

        var point = e.GetCurrentPoint(this);
        var (rx, ry) = LocalToRemote(point.Position);

        var button = point.Properties.PointerUpdateKind switch
        {
            PointerUpdateKind.LeftButtonPressed => MouseButton.Left,
            PointerUpdateKind.RightButtonPressed => MouseButton.Right,
            PointerUpdateKind.MiddleButtonPressed => MouseButton.Middle,
            _ => MouseButton.Left
        };

        MouseButtonChanged?.Invoke(rx, ry, button, true);
        e.Handled = true;
    }

    private void OnPointerReleased(object? sender, PointerReleasedEventArgs e)
    {
        if (!IsInputEnabled) return;

        var point = e.GetCurrentPoint(this);
        var (rx, ry) = LocalToRemote(point.Position);

        // Uses the button that started the press, so the release matches the press event sent
        // earlier. Unknown buttons fall back to Left, as in OnPointerPressed.
        var button = e.InitialPressMouseButton switch
        {
            Avalonia.Input.MouseButton.Left => MouseButton.Left,
            Avalonia.Input.MouseButton.Right => MouseButton.Right,
            Avalonia.Input.MouseButton.Middle => MouseButton.Middle,
            _ => MouseButton.Left
        };

        MouseButtonChanged?.Invoke(rx, ry, button, false);
        e.Handled = true;
    }

    private void OnPointerMoved(object? sender, PointerEventArgs e)
    {
        var point = e.GetCurrentPoint(this);

        // The previous position is saved before it is overwritten, to compute the relative delta
        // further down.
        var lastPos = _lastMousePosition;
        bool hadLastPos = _hasLastMousePosition;

        _lastMousePosition = point.Position;
        _hasLastMousePosition = true;
        _cursorPosition = point.Position;
        Interlocked.Increment(ref DiagPointerMovedCount);

        // Throttle InvalidateVisual to cursor motion only.
        var ticks = Environment.TickCount64;
        // A move inside the 8 ms window does not repaint, so the overlay may lag until the next
        // repaint is requested.
        if (ticks - _lastCursorRenderTicks >= CURSOR_RENDER_INTERVAL_MS)
        {
            _lastCursorRenderTicks = ticks;
            InvalidateVisual();
        }

        if (!IsInputEnabled)
            return;

        var (rx, ry) = LocalToRemote(point.Position);

        if (hadLastPos)
        {
            // Deltas are truncated each event and the last position is updated anyway. Steps of
            // 0.6 units each give dx = 0 every time and never add up.
            int dx = (int)(point.Position.X - lastPos.X);
            int dy = (int)(point.Position.Y - lastPos.Y);
            if (dx != 0 || dy != 0)
            {
                MouseMotion?.Invoke(dx, dy);
            }
        }

        MouseMoved?.Invoke(rx, ry);
    }

    private void OnPointerWheelChanged(object? sender, PointerWheelEventArgs e)
    {
        if (!IsInputEnabled) return;
        // SPICE expects WHEEL_DELTA units (120 per notch)
        int delta = (int)(e.Delta.Y * 120);
        MouseWheelScrolled?.Invoke(delta);
        e.Handled = true;
    }

    private void OnKeyDown(object? sender, KeyEventArgs e)
    {
        if (!IsInputEnabled) return;

        // Sends the Avalonia Key enum value cast to int, not a hardware scan code from the event.
        int scanCode = (int)e.Key;
        KeyPressed?.Invoke(scanCode);
        e.Handled = true;
    }

    private void OnKeyUp(object? sender, KeyEventArgs e)
    {
        if (!IsInputEnabled) return;

        int scanCode = (int)e.Key;
        KeyReleased?.Invoke(scanCode);
        e.Handled = true;
    }

    /// <summary>
    /// Like OnPointerMoved, but for points in an image of the caller's size instead of this
    /// control's Bounds. It keeps its own last position, separate from the pointer's.
    /// </summary>
    public void InjectMouseMove(double localX, double localY, double imageWidth, double imageHeight)
    {
        if (!IsInputEnabled || _remoteWidth <= 0 || _remoteHeight <= 0)
            return;

        if (_hasLastLocalPosition)
        {
            int dx = (int)(localX - _lastLocalX);
            int dy = (int)(localY - _lastLocalY);

            if (dx != 0 || dy != 0)
            {
                MouseMotion?.Invoke(dx, dy);
            }
        }

        _lastLocalX = localX;
        _lastLocalY = localY;
        _hasLastLocalPosition = true;

        // The same letterbox fit as CalculateScaling, on the given image size. Example: a 960×540
        // image with a 1920×1080 remote gives scale 0.5 and zero offsets, so local (100, 50) maps
        // to (200, 100).
        double scaleX = imageWidth / _remoteWidth;
        double scaleY = imageHeight / _remoteHeight;
        double scale = Math.Min(scaleX, scaleY);

        double scaledW = _remoteWidth * scale;
        double scaledH = _remoteHeight * scale;
        double offsetX = (imageWidth - scaledW) / 2;
        double offsetY = (imageHeight - scaledH) / 2;

        int rx = (int)((localX - offsetX) / scale);
        int ry = (int)((localY - offsetY) / scale);

        rx = Math.Clamp(rx, 0, _remoteWidth - 1);
        ry = Math.Clamp(ry, 0, _remoteHeight - 1);

        MouseMoved?.Invoke(rx, ry);
    }

    /// <summary>
    /// Maps the point the same way as InjectMouseMove and raises one button event. It does not
    /// change the stored motion position or the drawn cursor.
    /// </summary>
    public void InjectMouseButton(double localX, double localY, double imageWidth, double imageHeight, MouseButton button, bool pressed)
    {
        if (!IsInputEnabled || _remoteWidth <= 0 || _remoteHeight <= 0)
            return;

        double scaleX = imageWidth / _remoteWidth;
        double scaleY = imageHeight / _remoteHeight;
        double scale = Math.Min(scaleX, scaleY);

        double scaledW = _remoteWidth * scale;
        double scaledH = _remoteHeight * scale;
        double offsetX = (imageWidth - scaledW) / 2;
        double offsetY = (imageHeight - scaledH) / 2;

        int rx = (int)((localX - offsetX) / scale);
        int ry = (int)((localY - offsetY) / scale);

        rx = Math.Clamp(rx, 0, _remoteWidth - 1);
        ry = Math.Clamp(ry, 0, _remoteHeight - 1);

        MouseButtonChanged?.Invoke(rx, ry, button, pressed);
    }

    /// <summary>
    /// The delta is passed through unchanged, unlike OnPointerWheelChanged, which multiplies by
    /// 120.
    /// </summary>
    public void InjectMouseWheel(int delta)
    {
        if (!IsInputEnabled) return;
        MouseWheelScrolled?.Invoke(delta);
    }

    public void InjectKeyDown(int keyCode)
    {
        if (!IsInputEnabled) return;
        KeyPressed?.Invoke(keyCode);
    }

    public void InjectKeyUp(int keyCode)
    {
        if (!IsInputEnabled) return;
        KeyReleased?.Invoke(keyCode);
    }
}
