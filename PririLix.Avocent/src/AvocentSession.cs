/*
 * Runs one remote console session: connects through AvocentConnector, renders decoded frames into
 * a caller-owned renderer, and forwards keyboard and mouse input. ConnectAsync resets per-attempt
 * state in BeginConnecting, awaits the connector, then starts three background tasks: the
 * connection's own run loop, a writer that drains the outbound channel, and a pointer pump that
 * flushes coalesced moves. MonitorAsync watches those three tasks and drives teardown and the
 * final state. Input methods build protocol messages under inputLock and write them to an
 * unbounded channel, except mouse moves, which are held in pendingMoveMessage until flushed. Every
 * teardown path goes through CleanupConnectionAsync, which caches one cleanup task per connection
 * attempt.
 */
using System.Runtime.CompilerServices;
using System.Threading.Channels;
using PririLix.Avocent.Connection;
using PririLix.Avocent.Protocol.Avsp;
using PririLix.Avocent.Video;
using PririLix.Core;

namespace PririLix.Avocent;

/// <summary>Public Avocent console session. The SDK never creates or installs a renderer.</summary>
public sealed class AvocentSession : ISession, IDisposable
{
    /// <summary>
    /// Caller-owned renderer: it is resized whenever the frame size changes and receives every
    /// frame after pixel conversion.
    /// </summary>
    private readonly IRenderer renderer;
    private readonly AvocentSessionSettings settings;
    /// <summary>
    /// Guards state and the reset performed in BeginConnecting.
    /// </summary>
    private readonly object stateLock = new();
    /// <summary>
    /// Guards cleanupTask, so every teardown path shares a single cleanup run.
    /// </summary>
    private readonly object cleanupLock = new();
    /// <summary>
    /// Guards held keys, button mask, last position, pending move, localViewOnly and every enqueue,
    /// so the input checks and the channel writes stay atomic.
    /// </summary>
    private readonly object inputLock = new();
    /// <summary>
    /// The set answers membership, and the list keeps press order so that releases can be sent in
    /// reverse order.
    /// </summary>
    private readonly HashSet<ushort> heldKeys = [];
    private readonly List<ushort> heldKeyOrder = [];
    /// <summary>
    /// Replaced on every connect by ResetInputState. RunOutboundWriterAsync is its only reader.
    /// </summary>
    private Channel<byte[]> outboundQueue = CreateOutboundQueue();
    /// <summary>
    /// Reusable conversion buffer. It grows to the largest frame seen and never shrinks.
    /// </summary>
    private byte[] frameScratch = [];
    private SessionState state = SessionState.Disconnected;
    private AvocentEstablishedConnection? established;
    private CancellationTokenSource? sessionCts;
    private Task? runTask;
    private Task? connectTask;
    private Task? cleanupTask;
    /// <summary>
    /// Passed to the error mapper so it can tell failures before console establishment from
    /// failures after it.
    /// </summary>
    private bool consoleEstablished;
    /// <summary>
    /// Set by DisconnectAsync or Dispose. It makes MonitorAsync end in Disconnected instead of
    /// Error.
    /// </summary>
    private bool disconnectRequested;
    private bool serverDisconnectPending;
    private bool localViewOnly;
    /// <summary>
    /// Set from the login video flags. It blocks input independently of the local view-only
    /// setting.
    /// </summary>
    private bool passiveSharing;
    private int displayWidth;
    private int displayHeight;
    private bool disposed;
    /// <summary>
    /// Bits come from AvspMouseCodec.ButtonBit. The mask is sent with every mouse message.
    /// </summary>
    private byte mouseButtonMask;
    /// <summary>
    /// Last clamped position, reused by button and wheel messages, which carry no coordinates of
    /// their own.
    /// </summary>
    private int lastMouseX;
    private int lastMouseY;
    /// <summary>
    /// Holds only the newest move. Each SendMouseMove overwrites it, and it is sent by the pointer
    /// pump or just before a key message.
    /// </summary>
    private byte[]? pendingMoveMessage;
    /// <summary>
    /// Drives the pointer pump delay and is handed to the connector, so timing can be substituted.
    /// </summary>
    internal TimeProvider TimeProvider { get; set; } = TimeProvider.System;

    /// <summary>Creates a session that renders into caller-owned host/device objects.</summary>
    public AvocentSession(IRenderer renderer, AvocentSessionSettings settings)
    {
        ArgumentNullException.ThrowIfNull(renderer);
        ArgumentNullException.ThrowIfNull(settings);
        this.renderer = renderer;
        this.settings = settings;
        // The same settings value is restored again on each connect by BeginConnecting.
        this.localViewOnly = settings.ViewOnly;
    }

    /// <inheritdoc />
    public SessionState State
    {
        get => state;
        private set
        {
            bool changed;
            // The state is compared and assigned under the lock, but the event is raised after the
            // lock is released, so handlers never run while holding stateLock.
            lock (stateLock)
            {
                changed = state != value;
                state = value;
            }
            if (changed) StateChanged?.Invoke(this, value);
        }
    }

    /// <inheritdoc />
    public event EventHandler<SessionState>? StateChanged;
    /// <inheritdoc />
    public event EventHandler<SessionError>? ErrorOccurred;
    /// <summary>Raised when the remote framebuffer dimensions change.</summary>
    public event EventHandler<(int Width, int Height)>? DisplaySizeChanged;
    /// <summary>Raised when the server reports remote keyboard LED state changes.</summary>
    public event EventHandler<AvocentKeyboardLedState>? KeyboardLedsChanged;
    /// <summary>Raised when the server requests an authenticated disconnect.</summary>
    public event EventHandler<AvocentDisconnectStatus>? DisconnectPending;
    /// <summary>Raised when the server reports that video streaming stopped.</summary>
    public event EventHandler<AvocentVideoStatus>? VideoStatusChanged;
    /// <summary>Raised after a decoded frame has been rendered.</summary>
    public event EventHandler? FrameReceived;
    /// <summary>
    /// True if either the local switch or the server's passive sharing mode is on.
    /// </summary>
    public bool IsViewOnly => localViewOnly || passiveSharing;

    /// <summary>Gets or sets local view-only mode. Enabling it releases all held keys and the mouse button.</summary>
    public bool ViewOnly
    {
        get => localViewOnly;
        set
        {
            // Turning view-only off only clears the local flag; passive sharing can still block
            // input.
            if (value) EnableLocalViewOnly();
            else
                lock (inputLock)
                {
                    localViewOnly = false;
                }
        }
    }

    /// <summary>
    /// Connects, authenticates, opens Console F2, and returns once the console is established.
    /// The remainder of the session continues in a background task until disconnect or error.
    /// </summary>
    public async Task ConnectAsync(CancellationToken cancellationToken = default)
    {
        ObjectDisposedException.ThrowIf(disposed, this);
        ValidateSettings(settings);
        // BeginConnecting writes the state field directly, so no event fires there. The Connecting
        // notification is raised by hand two lines below.
        var sessionToken = BeginConnecting();
        // Either the caller's token or the session token returned by BeginConnecting can abort the
        // connect phase.
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, sessionToken);
        StateChanged?.Invoke(this, SessionState.Connecting);
        var currentConnectTask = ConnectCoreAsync(linkedCts.Token, sessionToken);
        // Stored so that DisconnectAsync can wait for a connect that is still in progress.
        connectTask = currentConnectTask;
        try
        {
            await currentConnectTask.ConfigureAwait(false);
        }
        catch (OperationCanceledException)
        {
            // Cancellation cleans up, returns the session to Disconnected and rethrows the
            // OperationCanceledException without mapping it.
            try { await CleanupConnectionAsync().ConfigureAwait(false); }
            catch (Exception cleanupError) { settings.Log?.Invoke("cleanup after cancelled Avocent connection failed: " + cleanupError.Message); }
            State = SessionState.Disconnected;
            throw;
        }
        catch (Exception error)
        {
            // Any other failure cleans up, moves to Error, raises the mapped error and throws it
            // as a SessionException. Cleanup errors are only logged.
            try { await CleanupConnectionAsync().ConfigureAwait(false); }
            catch (Exception cleanupError) { settings.Log?.Invoke("cleanup after failed Avocent connection failed: " + cleanupError.Message); }
            State = SessionState.Error;
            var mapped = AvocentErrorMapper.FromException(error, isFatal: true, established: consoleEstablished);
            ErrorOccurred?.Invoke(this, mapped);
            throw new SessionException(mapped);
        }
        finally { connectTask = null; }
    }

    private async Task ConnectCoreAsync(CancellationToken cancellationToken, CancellationToken sessionToken)
    {
        // Without a custom factory, a TCP transport to ServerAddress:Port is used.
        var transportFactory = settings.TransportFactory ?? (() => new TcpSessionTransport(settings.ServerAddress, settings.Port));
        var options = new AvocentConnectionOptions
        {
            TransportFactory = transportFactory,
            TargetHost = settings.ServerAddress,
            Username = settings.Username,
            Password = settings.Password,
            ConnectTimeout = settings.ConnectTimeout,
            ResponseTimeout = settings.ResponseTimeout,
            ShareCallbackTimeout = settings.ShareDecisionTimeout,
            SharedSessionRetryCallback = settings.SharedSessionRetryCallback is { } retryCallback
                ? token => new ValueTask<bool>(retryCallback(token)) : null,
            ShareRequestCallback = settings.ShareRequestCallback is { } shareCallback
                ? (request, token) => RunShareRequestCallbackAsync(shareCallback, request, token) : null,
            CertificateValidationCallback = settings.CertificateValidationCallback,
            AllowUnencryptedTransport = settings.AllowUnencryptedTransport,
            DisconnectStatusCallback = OnDisconnectStatus,
            VideoStoppedStatusCallback = OnVideoStopped,
            KeyboardLedCallback = OnKeyboardLed,
            OpaqueFrameCallback = OnOpaqueFrame,
            TimeProvider = TimeProvider
        };
        established = await AvocentConnector.ConnectAsync(options, cancellationToken).ConfigureAwait(false);
        // A passive-sharing login makes IsViewOnly true for the whole session, whatever ViewOnly
        // says.
        passiveSharing = established.VideoFlags.HasFlag(AvspLoginVideoFlags.PassiveSharing);
        // Subscribed before RunAsync starts, so the first decoded frame already reaches the
        // renderer.
        established.FrameReady += OnFrameReady;
        displayWidth = established.Width;
        displayHeight = established.Height;
        // The renderer is sized to the initial dimensions before Connected is published.
        ResizeRenderer(displayWidth, displayHeight);
        consoleEstablished = true;
        State = SessionState.Connected;
        DisplaySizeChanged?.Invoke(this, (displayWidth, displayHeight));
        // The long-running tasks use only the session token. The linked token is disposed when
        // ConnectAsync returns, so the caller's token governs only the connect phase.
        var establishedRun = established.RunAsync(sessionToken);
        var writerRun = RunOutboundWriterAsync(established, sessionToken);
        var pointerRun = RunPointerPumpAsync(sessionToken);
        // From this point MonitorAsync owns the session's end, including cleanup and the final
        // state.
        runTask = MonitorAsync(establishedRun, writerRun, pointerRun);
    }

    private async ValueTask<AvspShareAction> RunShareRequestCallbackAsync(
        Func<AvocentShareRequest, CancellationToken, Task<AvocentShareDecision>> callback,
        AvspShareRequest request, CancellationToken cancellationToken)
    {
        // The protocol request is translated for the caller: the name is decoded as UTF-8, and a
        // TimeoutSeconds of zero or less becomes null. For example, 30 becomes a 30-second
        // TimeSpan.
        var siblingRequest = new AvocentShareRequest(
            System.Text.Encoding.UTF8.GetString(request.Username),
            request.UserId,
            request.TimeoutSeconds <= 0 ? null : TimeSpan.FromSeconds(request.TimeoutSeconds));
        var decision = await callback(siblingRequest, cancellationToken).ConfigureAwait(false);
        // Any decision value not listed maps to Timeout.
        return decision switch
        {
            AvocentShareDecision.Reject => AvspShareAction.Reject,
            AvocentShareDecision.FullAccess => AvspShareAction.Accept,
            AvocentShareDecision.ViewOnly => AvspShareAction.Passive,
            _ => AvspShareAction.Timeout
        };
    }

    private void OnDisconnectStatus(AvspDisconnectStatus status)
    {
        // Marks the coming teardown as server-initiated, so MonitorAsync reports Disconnected even
        // if a task faults.
        serverDisconnectPending = true;
        DisconnectPending?.Invoke(this, new AvocentDisconnectStatus(status.Reason));
    }
    private void OnVideoStopped(AvspVideoStoppedStatus status) =>
        VideoStatusChanged?.Invoke(this, new AvocentVideoStatus(
            status.Reason, status.AdditionalInformation, status.Width, status.Height, status.ColorDepth));
    private void OnKeyboardLed(AvspKeyboardLedStatus status) =>
        KeyboardLedsChanged?.Invoke(this, (AvocentKeyboardLedState)status.Mask);

    /// <summary>
    /// Unrecognised messages are only logged; the type prints as four uppercase hex digits.
    /// </summary>
    private void OnOpaqueFrame(AvocentOpaqueFrame frame) =>
        settings.Log?.Invoke($"unhandled Avocent {frame.Family} message 0x{frame.MessageType:X4} ({frame.Bytes.Length} bytes)");

    private void OnFrameReady(AvocentVideoDecoder decoder)
    {
        // Any renderer or conversion failure, including the overflow check in RenderFrame, leaves
        // here as an AvocentRendererException.
        try { RenderFrame(decoder); }
        // Keep fatal renderer failures distinguishable from ordinary transport failures.
        catch (Exception error) when (error is not AvocentRendererException) { throw new AvocentRendererException(error); }
    }

    private void RenderFrame(AvocentVideoDecoder decoder)
    {
        var width = decoder.Width;
        var height = decoder.Height;
        // A frame without positive dimensions is skipped entirely.
        if (width <= 0 || height <= 0) return;
        // On a size change the renderer is resized first, then the cached size is updated and the
        // event raised. ClampX and ClampY use the new bounds from then on.
        if (width != displayWidth || height != displayHeight)
        {
            ResizeRenderer(width, height);
            displayWidth = width;
            displayHeight = height;
            DisplaySizeChanged?.Invoke(this, (width, height));
        }
        var format = renderer.PreferredPixelFormat;
        var bytesPerPixel = AvocentPixelConverter.BytesPerPixel(format);
        // For example, 1920 by 1080 at 4 bytes per pixel gives 8,294,400 bytes. A product beyond
        // int range throws OverflowException instead of wrapping.
        var byteCount = checked(width * height * bytesPerPixel);
        if (frameScratch.Length < byteCount) frameScratch = new byte[byteCount];
        AvocentPixelConverter.Convert(decoder.Framebuffer.Span, frameScratch.AsSpan(0, byteCount), format);
        // EndFrame runs even if RenderPixels throws, and FrameReceived fires only after a frame
        // renders without error.
        renderer.BeginFrame();
        try { renderer.RenderPixels(frameScratch.AsSpan(0, byteCount), width, height, format); }
        finally { renderer.EndFrame(); }
        FrameReceived?.Invoke(this, EventArgs.Empty);
    }

    private void ResizeRenderer(int width, int height)
    {
        // Wrapping the error keeps renderer failures distinct from transport failures when errors
        // are mapped.
        try { renderer.Resize(width, height); }
        catch (Exception error) { throw new AvocentRendererException(error); }
    }

    private async Task MonitorAsync(Task establishedRun, Task writerTask, Task pointerTask)
    {
        // Whichever of the three tasks finishes first, by completion, fault or cancellation, ends
        // the session, and CancelSession stops the other two.
        await Task.WhenAny(establishedRun, writerTask, pointerTask).ConfigureAwait(false);
        CancelSession();
        // Faults are checked in the order run loop, writer, pointer pump, and the first
        // non-cancellation fault wins. The pointer pump loops forever, so it ends only by
        // cancellation or fault.
        Exception? failure = await AwaitIgnoringCancellationAsync(establishedRun).ConfigureAwait(false);
        failure ??= await AwaitIgnoringCancellationAsync(writerTask).ConfigureAwait(false);
        failure ??= await AwaitIgnoringCancellationAsync(pointerTask).ConfigureAwait(false);
        State = SessionState.Disconnecting;
        // A cleanup failure is reported only if no task failed first.
        try { await CleanupConnectionAsync().ConfigureAwait(false); }
        catch (Exception error) { failure ??= error; }
        // A local or server-requested disconnect suppresses the Error state and the error event,
        // even when a task faulted.
        bool requested = disconnectRequested || serverDisconnectPending;
        if (failure is not null && !requested)
        {
            State = SessionState.Error;
            var mapped = AvocentErrorMapper.FromException(failure, isFatal: true, established: true);
            ErrorOccurred?.Invoke(this, mapped);
        }
        else State = SessionState.Disconnected;
    }

    /// <summary>Waits for a task and returns its fault, treating cancellation as a clean finish.</summary>
    private static async Task<Exception?> AwaitIgnoringCancellationAsync(Task task)
    {
        try
        {
            await task.ConfigureAwait(false);
            return null;
        }
        catch (OperationCanceledException) { return null; }
        catch (Exception error) { return error; }
    }

    /// <summary>Requests cancellation and releases native resources exactly once.</summary>
    public async Task DisconnectAsync()
    {
        // Set first so that MonitorAsync, once woken by the cancel below, treats any task fault as
        // part of a requested disconnect.
        disconnectRequested = true;
        // A live Console F2 owns all held keys. Release them through graceful teardown; any
        // failure is logged but does not mask disconnect.
        if (State == SessionState.Connected && established is { } liveConnection)
        {
            using var releaseCancellation = new CancellationTokenSource(TimeSpan.FromSeconds(1));
            await ReleaseHeldKeysForTeardownAsync(liveConnection, releaseCancellation.Token).ConfigureAwait(false);
        }
        CancelSession();
        // Waits for an in-flight connect. Its exception is ignored here because ConnectAsync
        // already reported it to its own caller.
        if (connectTask is { } pending)
        {
            try { await pending.ConfigureAwait(false); }
            catch { /* connect already reported its own outcome; teardown still runs */ }
        }
        // When the run tasks were started, MonitorAsync performs cleanup and sets the final state.
        // Otherwise the connect never got that far, and cleanup happens here.
        if (runTask is { } currentRun) await currentRun.ConfigureAwait(false);
        else if (State != SessionState.Disconnected)
        {
            await CleanupConnectionAsync().ConfigureAwait(false);
            State = SessionState.Disconnected;
        }
    }

    /// <summary>Cancels the session without waiting for the caller.</summary>
    private void CancelSession()
    {
        // Cleanup disposes sessionCts, so a late cancel can hit a disposed source. That case is
        // ignored.
        try { sessionCts?.Cancel(); }
        catch (ObjectDisposedException) { /* cleanup already completed */ }
    }

    private Task CleanupConnectionAsync()
    {
        // DisposeAsync is not idempotent by contract. Serialize callers and retain the first
        // outcome so concurrent disconnect/error paths cannot double-dispose native objects.
        lock (cleanupLock) return cleanupTask ??= CleanupConnectionCoreAsync();
    }

    private async Task CleanupConnectionCoreAsync()
    {
        Exception? cleanupFailure = null;
        if (established is { } currentEstablished)
        {
            try
            {
                // Unsubscribed before disposal so that no frame callback runs against a connection
                // being torn down.
                currentEstablished.FrameReady -= OnFrameReady;
                await currentEstablished.DisposeAsync().ConfigureAwait(false);
            }
            catch (Exception failure) { cleanupFailure = failure; }
            finally { established = null; }
        }
        // Completing the queue makes the writer's WaitToReadAsync return false. Any later TryWrite
        // fails and triggers NotifyInputQueueClosed.
        CompleteOutboundQueue();
        sessionCts?.Dispose();
        sessionCts = null;
        // The failure is rethrown with its original stack only after the queue and the token
        // source are released.
        if (cleanupFailure is not null) System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(cleanupFailure).Throw();
    }

    /// <summary>Disposes synchronously and logs any teardown failure.</summary>
    public void Dispose()
    {
        // Repeated calls do nothing. Teardown is started but not awaited, and a faulted teardown
        // is only logged by the continuation.
        if (disposed) return;
        disposed = true;
        disconnectRequested = true;
        _ = DisconnectAsync().ContinueWith(
            t => settings.Log?.Invoke("dispose teardown failed: " + t.Exception?.GetBaseException().Message),
            CancellationToken.None, TaskContinuationOptions.OnlyOnFaulted, TaskScheduler.Default);
        GC.SuppressFinalize(this);
    }

    private static void ValidateSettings(AvocentSessionSettings settings)
    {
        if (string.IsNullOrEmpty(settings.ServerAddress)) throw ConfigurationError("ServerAddress must be set");
        // For example, port 0 or 65536 is rejected; 1 through 65535 is accepted.
        if (settings.Port is <= 0 or > 65_535) throw ConfigurationError("Port must be between 1 and 65535");
        if (settings.ConnectTimeout <= TimeSpan.Zero || settings.ResponseTimeout <= TimeSpan.Zero ||
            settings.ShareDecisionTimeout <= TimeSpan.Zero || settings.PointerCoalesceInterval <= TimeSpan.Zero)
            throw ConfigurationError("timeouts must be positive");
    }

    /// <summary>
    /// Configuration and state errors use InvalidState and are marked fatal.
    /// </summary>
    private static SessionException ConfigurationError(string detail) =>
        new(new SessionError(SessionErrorKind.InvalidState, detail, true, null));
    /// <summary>
    /// Transitions the state machine and returns the private cancellation token stored in the same
    /// transaction. As a result DisconnectAsync can never pair a new runTask with an old token.
    /// </summary>
    private CancellationToken BeginConnecting()
    {
        lock (stateLock)
        {
            // A connect is allowed only from Disconnected or Error. Connecting, Connected or
            // Disconnecting throw.
            if (state is not SessionState.Disconnected and not SessionState.Error)
                throw ConfigurationError($"cannot connect while {state}");
            runTask = null;
            cleanupTask = null;
            consoleEstablished = false;
            disconnectRequested = false;
            serverDisconnectPending = false;
            // inputLock is taken inside stateLock here, and again inside ResetInputState below.
            lock (inputLock) localViewOnly = settings.ViewOnly;
            passiveSharing = false;
            established = null;
            displayWidth = 0;
            displayHeight = 0;
            // Besides clearing input tracking, this completes the previous queue and creates a new
            // one, so no message from an earlier connection is carried over.
            ResetInputState();
            // Create inside the same publication that stores and returns the token. A racing
            // DisconnectAsync can then never dispose a token before the connect path observes it.
            sessionCts = new CancellationTokenSource();
            // The field is written directly, so no StateChanged fires here; ConnectAsync raises
            // Connecting itself.
            state = SessionState.Connecting;
            return sessionCts.Token;
        }
    }

    /// <inheritdoc />
    public void SendMouseMove(int x, int y)
    {
        // Clamped to the current display. With a width of 1024, x = 2000 becomes 1023 and x = -5
        // becomes 0.
        int clampedX = ClampX(x);
        int clampedY = ClampY(y);
        lock (inputLock)
        {
            if (!CanSendInputLocked()) return;
            lastMouseX = clampedX;
            lastMouseY = clampedY;
            // Nothing is enqueued here. Three moves inside one coalescing interval result in only
            // the last one being sent.
            pendingMoveMessage = AvspMouseCodec.BuildRequest(
                mouseButtonMask, (ushort)clampedX, (ushort)clampedY, wheel: 0);
        }
    }

    /// <inheritdoc />
    public void SendMouseButton(int button, bool isDown)
    {
        byte bit = AvspMouseCodec.ButtonBit(button);
        // A bit of zero means the codec does not recognise the button.
        if (bit == 0) return; // Unknown button; forwarding a guess would click the wrong target.
        bool enqueueFailed;
        lock (inputLock)
        {
            if (!CanSendInputLocked()) return;
            // A button action carries the current position itself, so any queued move is dropped
            // rather than sent after the button change.
            pendingMoveMessage = null;
            // Sets or clears one bit. For example, a mask of 0b11 with button bit 0b01 released
            // becomes 0b10.
            mouseButtonMask = isDown ? (byte)(mouseButtonMask | bit) : (byte)(mouseButtonMask & ~bit);
            var message = AvspMouseCodec.BuildRequest(mouseButtonMask, (ushort)lastMouseX, (ushort)lastMouseY, 0);
            enqueueFailed = !TryEnqueueInputLocked(message);
        }
        // Raised outside the lock so error handlers never run while inputLock is held.
        if (enqueueFailed) NotifyInputQueueClosed();
    }

    /// <inheritdoc />
    public void SendMouseWheel(int delta)
    {
        if (delta == 0) return;
        // The delta is clamped to the short range; for example, 40000 becomes 32767.
        short wheel = (short)Math.Clamp(delta, short.MinValue, short.MaxValue);
        bool enqueueFailed;
        lock (inputLock)
        {
            if (!CanSendInputLocked()) return;
            // A wheel action carries the current position itself, so any queued move is dropped.
            pendingMoveMessage = null;
            var message = AvspMouseCodec.BuildRequest(mouseButtonMask, (ushort)lastMouseX, (ushort)lastMouseY, wheel);
            enqueueFailed = !TryEnqueueInputLocked(message);
        }
        if (enqueueFailed) NotifyInputQueueClosed();
    }

    /// <inheritdoc />
    public void SendKey(ushort keyCode, bool isDown)
    {
        bool enqueueFailed = false;
        lock (inputLock)
        {
            if (!CanSendInputLocked()) return;
            // Queued pointer movement is sent ahead of the key message to keep input ordered.
            var queuedMove = pendingMoveMessage;
            pendingMoveMessage = null;
            // A repeated key-down is not added to the order list twice. A key-up for a key that is
            // not held is still sent.
            if (isDown) { if (heldKeys.Add(keyCode)) heldKeyOrder.Add(keyCode); }
            else { heldKeys.Remove(keyCode); heldKeyOrder.Remove(keyCode); }
            // The move is written before the key message, so the remote side sees the pointer
            // position first.
            if (queuedMove is not null && !TryEnqueueInputLocked(queuedMove)) enqueueFailed = true;
            var data = AvspKeyboardCodec.BuildKeyRequest(keyCode, isDown);
            if (!TryEnqueueInputLocked(data)) enqueueFailed = true;
        }
        if (enqueueFailed) NotifyInputQueueClosed();
    }

    /// <inheritdoc />
    public void ReleaseAllKeys()
    {
        bool enqueueFailed = false;
        lock (inputLock)
        {
            if (!CanSendInputLocked() || heldKeys.Count == 0) return;
            // Keys are released in reverse press order: pressing Ctrl, Alt, Del yields Del, Alt,
            // Ctrl. ToArray takes a snapshot before the lists are cleared.
            foreach (var key in heldKeyOrder.AsEnumerable().Reverse().ToArray())
                if (!TryEnqueueInputLocked(AvspKeyboardCodec.BuildKeyRequest(key, false))) enqueueFailed = true;
            // Tracking is cleared even if an enqueue failed.
            heldKeys.Clear();
            heldKeyOrder.Clear();
        }
        if (enqueueFailed) NotifyInputQueueClosed();
    }

    private void EnableLocalViewOnly()
    {
        bool enqueueFailed = false;
        lock (inputLock)
        {
            // Calling this while already in view-only mode does nothing.
            if (localViewOnly) return;
            // The releases are enqueued without the Connected check used by the public input
            // methods. If the queue has already completed, the writes fail and
            // NotifyInputQueueClosed decides whether to report it.
            if (heldKeyOrder.Count > 0 || mouseButtonMask != 0)
            {
                foreach (var key in heldKeyOrder.AsEnumerable().Reverse())
                    if (!TryEnqueueInputLocked(AvspKeyboardCodec.BuildKeyRequest(key, false))) enqueueFailed = true;
                heldKeys.Clear();
                heldKeyOrder.Clear();
                if (mouseButtonMask != 0)
                {
                    // Release all buttons at the last sent position before leaving live control.
                    if (!TryEnqueueInputLocked(AvspMouseCodec.BuildRequest(0, (ushort)lastMouseX, (ushort)lastMouseY, 0)))
                        enqueueFailed = true;
                    mouseButtonMask = 0;
                }
            }
            // A queued move is discarded instead of being sent once input is blocked.
            pendingMoveMessage = null;
            localViewOnly = true;
        }
        if (enqueueFailed) NotifyInputQueueClosed();
    }

    /// <summary>All user input is accepted only for an interactive established Console F2 connection.</summary>
    private bool CanSendInputLocked() =>
        State == SessionState.Connected && !localViewOnly && !passiveSharing;

    /// <summary>Clamps pointer coordinates to the current display.</summary>
    private int ClampX(int x) => Math.Clamp(x, 0, Math.Max(0, displayWidth - 1));
    private int ClampY(int y) => Math.Clamp(y, 0, Math.Max(0, displayHeight - 1));

    /// <summary>Picks up the most recent coalesced move even if no keyboard or button event follows it.</summary>
    private void FlushPendingMove()
    {
        bool enqueueFailed = false;
        lock (inputLock)
        {
            // Called by the pointer pump on every interval. Only a move that is still pending is
            // sent; view-only mode and reconnect clear it beforehand.
            var queuedMove = pendingMoveMessage;
            pendingMoveMessage = null;
            if (queuedMove is not null && !TryEnqueueInputLocked(queuedMove)) enqueueFailed = true;
        }
        if (enqueueFailed) NotifyInputQueueClosed();
    }

    /// <summary>
    /// Enqueue under inputLock so validation and enqueue are atomic with state/view-only transitions.
    /// </summary>
    private bool TryEnqueueInputLocked(byte[] message) => outboundQueue.Writer.TryWrite(message);

    /// <summary>Reports a final transport failure that makes the interactive session unable to accept input.</summary>
    private void NotifyInputQueueClosed()
    {
        // Reported as a non-fatal transport failure, and only while the state is still Connected.
        if (State == SessionState.Connected)
            ErrorOccurred?.Invoke(this, new SessionError(
                SessionErrorKind.TransportFailure,
                "the Avocent input queue is no longer accepting messages",
                false));
    }

    private async Task ReleaseHeldKeysForTeardownAsync(AvocentEstablishedConnection established, CancellationToken cancellationToken)
    {
        ushort[] keys;
        // Claim synchronously so a concurrent ReleaseAllKeys cannot release the same keys twice.
        lock (inputLock) { keys = heldKeyOrder.AsEnumerable().Reverse().ToArray(); heldKeys.Clear(); heldKeyOrder.Clear(); }
        foreach (var key in keys)
        {
            try
            {
                var release = AvspKeyboardCodec.BuildKeyRequest(key, isDown: false);
                await established.SendPrimaryAsync(release, cancellationToken).ConfigureAwait(false);
            }
            // Shutdown and cancellation must remain usable even if the server has stopped reading.
            catch (Exception error)
            {
                settings.Log?.Invoke("failed to release held Avocent keys during teardown: " + error.Message);
                // The first failed send stops the remaining releases.
                break;
            }
        }
    }

    private async Task RunOutboundWriterAsync(
        AvocentEstablishedConnection established, CancellationToken cancellationToken)
    {
        var reader = outboundQueue.Reader;
        // Once the queue completes, the loop exits normally, and MonitorAsync treats that as the
        // end of the session. Cancellation surfaces as OperationCanceledException, which
        // MonitorAsync treats as a clean finish.
        while (await reader.WaitToReadAsync(cancellationToken).ConfigureAwait(false))
        {
            // Drains everything available before waiting again. Sends are awaited one at a time,
            // which keeps queue order.
            while (reader.TryRead(out var message))
                await established.SendPrimaryAsync(message, cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>Flushes high-rate local motion at a bounded protocol rate.</summary>
    private async Task RunPointerPumpAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            // Cancellation throws out of the delay and ends the loop; that is the pump's normal
            // way to stop.
            await Task.Delay(settings.PointerCoalesceInterval, TimeProvider, cancellationToken).ConfigureAwait(false);
            FlushPendingMove();
        }
    }

    /// <summary>Starts a new logical pointer/keyboard sequence for the next connection.</summary>
    private void ResetInputState()
    {
        lock (inputLock)
        {
            heldKeys.Clear();
            heldKeyOrder.Clear();
            mouseButtonMask = 0;
            lastMouseX = 0;
            lastMouseY = 0;
            pendingMoveMessage = null;
        }
        // The old queue is completed before it is replaced, so a writer still reading it can
        // finish.
        CompleteOutboundQueue();
        outboundQueue = CreateOutboundQueue();
    }

    private void CompleteOutboundQueue() => outboundQueue.Writer.TryComplete();

    private static Channel<byte[]> CreateOutboundQueue() =>
        Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
}
