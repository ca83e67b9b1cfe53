/*
 * Plays frames from a frame consumer onto the screen, driven by messages. OnMessage takes
 * DrawPayload2 commands that swap the consumer and set the presenting, step and clear flags.
 * Update runs once per scheduled tick: it calls the wakeup action, advances the consumer,
 * invalidates when a new frame is ready, and schedules itself again only while presenting. Render
 * draws the consumer's current bitmap from the stored display rectangle into the bounds, or
 * zero-fills the bitmap when a clear was requested. Render and Dispose share _lock, while
 * OnMessage and Update do not take it; Start throws unless an Update message has already supplied
 * a consumer.
 */
using System;
using Avalonia;
using Avalonia.Media;
using System.Threading;
using Avalonia.Media.Imaging;

internal class BitmapMediaRenderer : MediaRenderer
{
    private bool _presenting;
    private bool _disposed = false;
    private Action _wakeup;
    /// <summary>
    /// Set by Step and Wake so that Update calls the wakeup action even when not presenting; Update
    /// clears it again while not presenting.
    /// </summary>
    private bool _step = false;
    /// <summary>
    /// Set only by Step, and forces one invalidate in the next Update even if TryAdvance reports no
    /// new frame.
    /// </summary>
    private bool _stepPerform = false;
    private FramePool<WriteableBitmap, Size>.IFrameConsumer _consumer;
    private readonly object _lock = new object();
    /// <summary>
    /// Source rectangle inside the bitmap; Render draws nothing while it is null.
    /// </summary>
    private Rect? _consumerRect = null;
    /// <summary>
    /// While set, Render zero-fills the bitmap instead of drawing it.
    /// </summary>
    private bool _shouldClear = false;

    public BitmapMediaRenderer()
    {
    }

    public BitmapMediaRenderer(Action operation)
    {
        // Invoked from Update on every tick while presenting or stepping.
        _wakeup = operation;
    }

    public BitmapMediaRenderer(Action callback, Action disposal, Action operation) : base(callback, disposal)
    {
        _wakeup = operation;
    }

    public override void OnMessage(object message)
    {
        if (message is not DrawPayload2 hmsg)
            return;

        // Reset on every message, so only Clear and Dispose leave a clear pending.
        _shouldClear = false;
        switch(hmsg.Command)
        {
            case HandlerCommand.Update:
            {
                // An Update without a consumer is ignored, and the current consumer stays in
                // place.
                if (hmsg.Consumer == null)
                    break;

                // The previous consumer is disposed before it is replaced.
                _consumer?.Dispose();
                _consumerRect = hmsg.DisplaySize;
                _consumer = hmsg.Consumer;
                break;
            }
            case HandlerCommand.Start:
            {
                if (_consumer == null)
                    throw new InvalidOperationException("Frame consumer is null");

                _presenting = true;
                _shouldClear = false;
                DoRegisterNextUpdate();
                break;
            }
            case HandlerCommand.Clear:
            {
                _presenting = false;
                _shouldClear = true;
                DoInvalidate();
                break;
            }
            case HandlerCommand.Pause:
            {
                _presenting = false;
                DoInvalidate();
                break;
            }
            case HandlerCommand.Resume:
            {
                _presenting = true;
                DoRegisterNextUpdate();
                break;
            }
            case HandlerCommand.Step:
            {
                // Unlike Wake, Step also forces a redraw, so a paused player shows the stepped
                // frame.
                _step = true;
                _stepPerform = true;
                DoRegisterNextUpdate();
                break;
            }
            case HandlerCommand.Wake:
            {
                _step = true;
                DoRegisterNextUpdate();
                break;
            }
            case HandlerCommand.Dispose:
            {
                _presenting = false;
                _shouldClear = true;
                DoInvalidate();
                // Dispose marks the renderer disposed and releases the consumer, so later Update
                // and Render calls return at once.
                Dispose();
                break;
            }
        }
    }

    public override void Update(TimeSpan deltaTime)
    {
        if (_disposed)
            return;
            
        // When paused, a Wake sets _step, so the action runs once; _step is then cleared below and
        // no further tick is scheduled.
        if (_presenting || _step)
        {
            _wakeup?.Invoke();
        }

        if (_consumer != null)
        {
            // TryAdvance returning true means a new frame is current.
            if (_consumer.TryAdvance() || _stepPerform)
            {
                DoInvalidate();
            }
        }

        _stepPerform = false;

        if (!_presenting)
        {
            _step = false;
        }

        if (_presenting)
        {
            DoRegisterNextUpdate();
        }
    }

    public override unsafe void Render(ImmediateDrawingContext context, Rect bounds, TimeSpan time)
    {
        lock (_lock)
        {
            if (_disposed || _consumer == null || _consumerRect == null)
                return;

            var bitmap = _consumer.Current;
            if (bitmap == null)
                return;

            if (_shouldClear)
            {
                // Zero-fills RowBytes × Height bytes of the locked buffer; for example, RowBytes
                // 7680 and Height 1080 give 8,294,400 bytes.
                using var buffer = bitmap.Lock();
                var ptr = buffer.Address;
                var size = buffer.Size;
                var count = buffer.RowBytes * size.Height;
                var span = new Span<byte>(ptr.ToPointer(), count);
                span.Clear();
                return;
            }

            var boundsSize = bounds.Size;
            var tagetRect = new Rect(boundsSize);
            // Scales the source rectangle to fill the bounds, starting at (0,0).
            context.DrawBitmap(bitmap, _consumerRect.Value, tagetRect);
        }
    }

    private void Dispose()
    {
        // Guarded by _disposed under the lock, so a second call does nothing.
        lock (_lock)
        {
            if (_disposed)
                return;

            _disposed = true;
            _presenting = false;
            _shouldClear = true;
            if (_consumer != null)
            {
                _consumer.Dispose();
                _consumer = null;
            }
        }
    }
}
