/*
 * Moves video frames from a producer to the renderer through a pool of reusable premultiplied BGRA
 * bitmaps. FrameBufferAllocator gives the producer one frame whose lock, present and abort steps
 * are guarded by an atomic stage value. Each frame carries a FramePresentation task that resolves
 * to Presented when MediaOperation draws it, or to Discarded when the frame is replaced, aborted,
 * cleared or released. MediaOperation receives DrawPayload messages carrying the pool consumer and
 * advances that consumer on each update. Message handling, update and render all share one lock.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;

/// <summary>
/// Message for MediaOperation.OnMessage. Only the Update command reads Consumer, and an Update with
/// a null Consumer is ignored.
/// </summary>
internal readonly record struct DrawPayload(
    HandlerCommand Command,
    FramePool<FrameBuffer, PixelSize>.IFrameConsumer? Consumer = null);

/// <summary>
/// A pooled bitmap with at most one pending presentation, swapped atomically so that producer and
/// render threads can resolve it concurrently.
/// </summary>
internal sealed class FrameBuffer(WriteableBitmap bitmap)
{
    private FramePresentation? _currentPresentation;

    public WriteableBitmap Bitmap => bitmap;

    public FramePresentation BeginPresentation()
    {
        var presentation = new FramePresentation();
        // When a reused buffer starts a new presentation, the previous one is resolved as
        // Discarded, so no earlier waiter is left pending.
        Interlocked.Exchange(ref _currentPresentation, presentation)
            ?.SetResult(CustomMediaBackendFrameBuffer.PresentationResult.Discarded);
        return presentation;
    }

    /// <summary>
    /// Render calls this after drawing the bitmap. It resolves the pending presentation as
    /// Presented and detaches it.
    /// </summary>
    public void CancelPresentation() =>
        Interlocked.Exchange(ref _currentPresentation, null)
            ?.SetResult(CustomMediaBackendFrameBuffer.PresentationResult.Presented);

    public void CompletePresentation() =>
        Interlocked.Exchange(ref _currentPresentation, null)
            ?.SetResult(CustomMediaBackendFrameBuffer.PresentationResult.Discarded);

    public void ReleasePresentation(FramePresentation presentation)
    {
        // Resolves the presentation only while it is still current. If BeginPresentation has
        // already replaced it, it was resolved as Discarded there, and the newer presentation is
        // left untouched.
        if (ReferenceEquals(
                Interlocked.CompareExchange(ref _currentPresentation, null, presentation),
                presentation))
            presentation.SetResult(CustomMediaBackendFrameBuffer.PresentationResult.Discarded);
    }

    internal sealed class FramePresentation
    {
        public Task<CustomMediaBackendFrameBuffer.PresentationResult> Result => _completion.Task;

        public void SetResult(CustomMediaBackendFrameBuffer.PresentationResult result)
        {
            // TrySetResult keeps the first result and ignores any later ones from competing paths.
            _completion.TrySetResult(result);
        }

        /// <summary>
        /// Continuations run asynchronously, so awaiting code never runs inline inside
        /// MediaOperation's lock or the resolving thread.
        /// </summary>
        private readonly TaskCompletionSource<CustomMediaBackendFrameBuffer.PresentationResult> _completion =
            new(TaskCreationOptions.RunContinuationsAsynchronously);
    }
}

internal sealed class FrameChain :
    FramePool<FrameBuffer, PixelSize>
{
    /// <summary>
    /// The pool keys bitmaps by size. Each one is 96 DPI, BGRA8888 and premultiplied, which matches
    /// the zero-fill in ClearTexture.
    /// </summary>
    protected override FrameBuffer CreateResource(PixelSize key) => new(new WriteableBitmap(
        key,
        new Vector(96, 96),
        PixelFormats.Bgra8888,
        AlphaFormat.Premul));

    protected override void ReleaseResource(FrameBuffer value)
    {
        // The pending presentation is resolved as Discarded before the bitmap is disposed, so no
        // waiter hangs on a destroyed frame.
        value.CompletePresentation();
        value.Bitmap.Dispose();
    }
}

internal sealed class FrameBufferAllocator(
    FramePool<FrameBuffer, PixelSize>.FramePoolEntry lease,
    Action submit)
{
    public CustomMediaBackendFrameBuffer CreateFrameBuffer(PixelSize size)
    {
        if (size.Width <= 0 || size.Height <= 0)
            throw new ArgumentOutOfRangeException(nameof(size), "The frame size must be positive.");

        // state is the pooled FrameBuffer for this size. buffer is the frame handle, which is
        // disposed only by a successful present.
        IDisposable buffer = lease.BeginFrame(size, out var state);
        var presentation = state.BeginPresentation();

        // Normal flow: Active→Locked on lock, Locked→Submitted on unlock, Submitted→Completing on
        // present. Aborting is terminal. Abandoning marks an abort that arrived while the frame
        // was locked.
        const int Active = 0;
        const int Locked = 1;
        const int Submitted = 2;
        const int Completing = 3;
        const int Aborting = 4;
        const int Abandoning = 5;
        var stage = Active;

        return new CustomMediaBackendFrameBuffer(
            () =>
            {
                // A second lock call, or a lock after present or abort, finds a stage other than
                // Active and throws.
                if (Interlocked.CompareExchange(ref stage, Locked, Active) != Active)
                    throw new InvalidOperationException("The framebuffer can be locked only once.");

                ILockedFramebuffer framebuffer;
                try
                {
                    framebuffer = state.Bitmap.Lock();
                }
                catch
                {
                    // Aborting makes a later present throw and a later abort do nothing. The
                    // presentation resolves as Discarded before Publish.
                    Interlocked.Exchange(ref stage, Aborting);
                    state.ReleasePresentation(presentation);
                    lease.Publish();
                    throw;
                }

                var disposed = 0;
                return new LockedFramebuffer(
                    framebuffer.Address,
                    framebuffer.Size,
                    framebuffer.RowBytes,
                    framebuffer.Dpi,
                    framebuffer.Format,
                    framebuffer.AlphaFormat,
                    () =>
                    {
                        // A disposal flag makes repeated Dispose calls no-ops, so the stage logic
                        // below runs at most once.
                        if (Interlocked.Exchange(ref disposed, 1) != 0)
                            return;

                        try
                        {
                            framebuffer.Dispose();
                        }
                        finally
                        {
                            // Normally this moves Locked→Submitted. If an abort came in while the
                            // frame was locked, the stage reads Abandoning. The second exchange
                            // then claims it, so the deferred release and Publish happen here
                            // once.
                            if (Interlocked.CompareExchange(ref stage, Submitted, Locked) == Abandoning
                                && Interlocked.CompareExchange(ref stage, Aborting, Abandoning) == Abandoning)
                            {
                                state.ReleasePresentation(presentation);
                                lease.Publish();
                            }
                        }
                    });
            },
            () =>
            {
                // Calling present again after success returns the same task instead of submitting
                // twice.
                var before = Interlocked.CompareExchange(ref stage, Completing, Submitted);
                if (before == Completing)
                    return presentation.Result;
                if (before != Submitted)
                    throw new InvalidOperationException("Lock and dispose the framebuffer before presenting the frame.");

                try
                {
                    // The frame handle is disposed before submit, so the consumer side can see the
                    // frame when it is notified.
                    buffer.Dispose();
                    submit();
                }
                catch
                {
                    // The presentation resolves as Discarded, but the stage stays Completing. A
                    // retry therefore returns this Discarded task and does not call submit again.
                    state.ReleasePresentation(presentation);
                    throw;
                }

                return presentation.Result;
            },
            () =>
            {
                while (true)
                {
                    // The loop retries whenever another thread changes the stage between this read
                    // and the exchange.
                    var before = Volatile.Read(ref stage);
                    if (before == Locked)
                    {
                        // The bitmap is still locked for writing, so the release is deferred.
                        // Marking Abandoning leaves the release and Publish to the locked
                        // framebuffer's Dispose.
                        if (Interlocked.CompareExchange(ref stage, Abandoning, Locked) != Locked)
                            continue;
                        return;
                    }

                    // The frame is already presented or aborted, so there is nothing to undo.
                    if (before is Completing or Aborting or Abandoning)
                        return;

                    // From Active or Submitted, this thread claims Aborting and then releases the
                    // frame itself.
                    if (Interlocked.CompareExchange(ref stage, Aborting, before) == before)
                        break;
                }

                state.ReleasePresentation(presentation);
                lease.Publish();
            });
    }
}

internal sealed class MediaOperation : MediaRenderer
{
    public MediaOperation()
    {
    }

    public MediaOperation(Action invalidate, Action requestRender) : base(invalidate, requestRender)
    {
    }

    public override void OnMessage(object message)
    {
        lock (_gate)
        {
            // Messages that are not a DrawPayload are ignored.
            if (message is not DrawPayload(var command, var renderConsumer)) return;
            switch (command)
            {
                case HandlerCommand.Update:
                    if (renderConsumer is null) return;
                    // A different consumer replaces the old one, which is disposed. Resending the
                    // same instance only re-registers the update.
                    if (!ReferenceEquals(_renderConsumer, renderConsumer))
                    {
                        _renderConsumer?.Dispose();
                        _renderConsumer = renderConsumer;
                    }
                    DoRegisterNextUpdate();
                    break;
                case HandlerCommand.Pause:
                case HandlerCommand.Resume:
                    // Pause and Resume lift the clear flag, so Update and Render go back to
                    // drawing frames.
                    _clearInvalidatedTexture = false;
                    DoRegisterNextUpdate();
                    break;
                case HandlerCommand.Wake:
                    DoRegisterNextUpdate();
                    break;
                case HandlerCommand.Clear:
                    // While the flag is set, Update does nothing and Render blanks the texture
                    // instead of drawing it. Ready frames are resolved as Discarded.
                    _clearInvalidatedTexture = true;
                    ReleaseLatestReadyTextures();
                    ClearTexture();
                    DoInvalidate();
                    break;
                case HandlerCommand.Dispose:
                    ReleaseLatestReadyTextures();
                    ClearTexture();
                    _renderConsumer?.Dispose();
                    _renderConsumer = null;
                    DoInvalidate();
                    break;
            }
        }
    }

    public override void Update(TimeSpan time)
    {
        lock (_gate)
        {
            if (_clearInvalidatedTexture || _renderConsumer is null) return;
            // Advances past empty slots to the first frame that is present. If none arrives, this
            // method registers no further update until a message wakes it.
            while (_renderConsumer.TryAdvance())
            {
                var frame = _renderConsumer.Current;
                if (frame is not null)
                {
                    DoInvalidate();
                    DoRegisterNextUpdate();
                    break;
                }
            }
        }
    }

    public override void Render(ImmediateDrawingContext context, Rect sourceRect, TimeSpan renderTime)
    {
        lock (_gate)
        {
            FrameBuffer? frame = _renderConsumer?.Current;
            if (frame is null) return;
            // A cleared renderer zeroes the bitmap and leaves its presentation unresolved.
            if (_clearInvalidatedTexture)
            {
                ClearTexture();
                return;
            }

            // The whole bitmap is scaled into a rectangle at the origin with the size of
            // sourceRect.
            context.DrawBitmap(frame.Bitmap, new Rect(frame.Bitmap.Size), new Rect(sourceRect.Size));
            frame.CancelPresentation();
        }
    }

    private readonly object _gate = new();
    private FramePool<FrameBuffer, PixelSize>.IFrameConsumer? _renderConsumer;
    private bool _clearInvalidatedTexture;

    /// <summary>
    /// Drains the consumer to its newest frame, resolving the current frame and every one it passes
    /// as Discarded.
    /// </summary>
    private void ReleaseLatestReadyTextures()
    {
        var consumer = _renderConsumer;
        if (consumer is null) return;
        consumer.Current?.CompletePresentation();
        while (consumer.TryAdvance())
            consumer.Current?.CompletePresentation();
    }

    private unsafe void ClearTexture()
    {
        var frame = _renderConsumer?.Current;
        if (frame is null) return;
        using var renderFramebuffer = frame.Bitmap.Lock();
        // Assumes rows lie RowBytes apart, so RowBytes × Height covers the whole bitmap. All-zero
        // premultiplied BGRA is transparent black.
        var buffer = new Span<byte>(renderFramebuffer.Address.ToPointer(),
            renderFramebuffer.RowBytes * renderFramebuffer.Size.Height);
        buffer.Clear();
    }
}
