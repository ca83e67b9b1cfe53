using System;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;

/// <summary>
/// Renderer message of the VLC backend: the command, the frame consumer for Update, and the part
/// of each frame that holds the picture.
/// </summary>
internal readonly record struct VideoSurfaceData(
    HandlerCommand Command,
    FramePool<WriteableBitmap, PixelSize>.IFrameConsumer? Consumer,
    Rect DisplaySize);

/// <summary>
/// Draws the frames VLC decodes into the backend's frame sink. Update hands over the consumer and
/// starts presenting; Pause holds the current frame, Resume presents again, Clear blanks the view
/// until the next Update or Resume, and Dispose releases the consumer.
/// </summary>
internal sealed class PlayerOperation : MediaRenderer
{
    private readonly object _gate = new();
    private FramePool<WriteableBitmap, PixelSize>.IFrameConsumer? _consumer;
    private Rect _sourceRect;
    private bool _presenting;
    private bool _cleared;

    public PlayerOperation()
    {
    }

    public PlayerOperation(Action invalidate, Action registerNextUpdate) : base(invalidate, registerNextUpdate)
    {
    }

    public override void OnMessage(object message)
    {
        if (message is not VideoSurfaceData(var command, var consumer, var displaySize)) return;
        lock (_gate)
        {
            switch (command)
            {
                case HandlerCommand.Update:
                    if (consumer is null) return;
                    if (!ReferenceEquals(_consumer, consumer))
                    {
                        _consumer?.Dispose();
                        _consumer = consumer;
                    }
                    _sourceRect = displaySize;
                    _presenting = true;
                    _cleared = false;
                    DoRegisterNextUpdate();
                    break;
                case HandlerCommand.Resume:
                    _presenting = true;
                    _cleared = false;
                    DoRegisterNextUpdate();
                    break;
                case HandlerCommand.Pause:
                    _presenting = false;
                    DoRegisterNextUpdate();
                    break;
                case HandlerCommand.Clear:
                    _presenting = false;
                    _cleared = true;
                    DoInvalidate();
                    break;
                case HandlerCommand.Dispose:
                    _presenting = false;
                    _cleared = true;
                    _consumer?.Dispose();
                    _consumer = null;
                    DoInvalidate();
                    break;
            }
        }
    }

    /// <summary>
    /// Moves to the next finished frame, skipping slots that never held one; while presenting it asks
    /// for the next tick.
    /// </summary>
    public override void Update(TimeSpan compositorTime)
    {
        lock (_gate)
        {
            while (!_cleared && _consumer is not null && _consumer.TryAdvance())
            {
                if (_consumer.Current is null) continue;
                DoInvalidate();
                break;
            }

            if (_presenting)
                DoRegisterNextUpdate();
        }
    }

    public override void Render(ImmediateDrawingContext context, Rect renderBounds, TimeSpan renderTime)
    {
        lock (_gate)
        {
            if (_cleared || _consumer?.Current is not { } bitmap) return;
            context.DrawBitmap(bitmap, _sourceRect, new Rect(renderBounds.Size));
        }
    }
}
