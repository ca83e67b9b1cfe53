/*
 * Runs the lifecycle of an iLO console session. ConnectAsync leaves Idle or Errored and, if the
 * connect fails, cleans up and settles in Idle (when cancelled) or Errored. Channels connect
 * through a handshake, and a failure status from that handshake becomes a typed connection error.
 * While connected, video-decoder events redraw the screen buffer through the renderer, and
 * command-channel events are raised again as session events. A user disconnect, Dispose or a
 * server reset each cancel the shared session token and record the first disconnect reason under
 * stateLock. A run-once cleanup then disposes both channels, logs out of Redfish and disposes the
 * token source.
 */
namespace PririLix.ILo;

using System.Buffers.Binary;
using System.Collections.Concurrent;
using System.Runtime.InteropServices;
using PririLix.Core;
using PririLix.ILo.Decoder;
using PririLix.ILo.Input;
using PririLix.ILo.Protocol;
using PririLix.ILo.Protocol.Handshake;
using PririLix.ILo.Transport;

/// <summary>
/// An iLO native console session: DVC+DTC transport, IRC handshake, and the
/// IRC command channel.
/// </summary>
public partial class ILoSession : ISession
    {
    private readonly IRenderer renderer;
    private readonly ILoSessionSettings settings;
    private readonly DvcDecoder dvcDecoder;
    /// <summary>
    /// Guards state and disconnectReason; the State setter raises StateChanged only after leaving
    /// this lock.
    /// </summary>
    private readonly object stateLock = new object();
    /// <summary>
    /// Guards the mouse fields, the pending move report and the keyboard state, which are shared by
    /// input calls and the pointer pump.
    /// </summary>
    private readonly object inputLock = new object();
    private readonly ILoKeyboard keyboard = new ILoKeyboard();
    private SessionState state;
    private RedfishSessionClient? redfish;
    private ILoChannel? dvcChannel;
    private ILoChannel? commandChannel;
    private CancellationTokenSource? sessionCts;
    private Task? runTask;
    private Task? connectTask;
    /// <summary>
    /// The first recorded reason wins; it is set by a user disconnect, Dispose or server events,
    /// and MonitorAsync defaults it to TransportClosed.
    /// </summary>
    private ILoDisconnectReason? disconnectReason;
    /// <summary>
    /// Passed to the error mapper so a failure can be classified by whether the console was already
    /// up.
    /// </summary>
    private bool consoleEstablished;
    /// <summary>
    /// Holds 0 or 1 and is swapped with Interlocked so cleanup runs once per connection;
    /// ConnectAsync resets it to 0.
    /// </summary>
    private int cleanupStarted;
    /// <summary>
    /// Holds the last size reported by the decoder; full-frame rendering and mouse reports are
    /// built with these values.
    /// </summary>
    private int displayWidth;
    private int displayHeight;
    private bool disposed;

    // Pointer coalescing (NativeBmcPlugIn coalesces mouse move sends to 30ms).
    private byte mouseButtonMask;
    /// <summary>
    /// Button and wheel reports reuse this position, since those events carry no coordinates of
    /// their own.
    /// </summary>
    private int lastMouseX;
    private int lastMouseY;
    /// <summary>
    /// Only the newest move survives: each move overwrites it, and it is cleared when sent or when
    /// a button or wheel report replaces it.
    /// </summary>
    private byte[]? pendingMoveReport;

    /// <summary>Creates a session with the stage-agnostic renderer.</summary>
    public ILoSession(IRenderer renderer, ILoSessionSettings settings)
        {
        this.renderer = renderer;
        this.settings = settings;
        // Decoder handlers are attached once here and stay attached across reconnects, so each
        // invalidation redraws the whole frame.
        dvcDecoder = new DvcDecoder(settings.Log);
        dvcDecoder.OnInvalidateScreen += (_, _) => RenderFullFrame();
        dvcDecoder.OnSetScreenDimensions += OnDecoderSetScreenDimensions;
        dvcDecoder.OnNoVideo += OnDecoderNoVideo;
        dvcDecoder.OnRequestResync += OnDecoderRequestResync;
        dvcDecoder.OnSetStatus += (_, status) => StatusTextChanged?.Invoke(this, status);
        dvcDecoder.OnReplaceScreen += (_, text) => settings.Log?.Invoke($"replace screen: {text}");
        dvcDecoder.OnUnsupportedVideoMode += (_, _) => UnsupportedVideoMode?.Invoke(this, EventArgs.Empty);
        }

    /// <summary>Current lifecycle state.</summary>
    public SessionState State
        {
        get
            {
            return state;
            }

        private set
            {
            var changed = false;
            // The comparison and the write happen under the lock, but the event fires outside it
            // and only on a real change, so setting Connecting twice raises StateChanged once.
            lock (stateLock)
                {
                changed = state != value;
                state = value;
                }

            if (changed)
                {
                StateChanged?.Invoke(this, value);
                }
            }
        }

    /// <inheritdoc />
    public event EventHandler<SessionState>? StateChanged;

    /// <inheritdoc />
    public event EventHandler<SessionError>? ErrorOccurred;

    /// <summary>Raised with the new (width, height) when the remote display size changes.</summary>
    public event EventHandler<(int Width, int Height)>? DisplaySizeChanged;

    /// <summary>Raised when host power state changes (true = on).</summary>
    public event EventHandler<bool>? PowerStateChanged;

    /// <summary>Raised when the derived system health changes.</summary>
    public event EventHandler<ILoHealthState>? HealthStateChanged;

    /// <summary>Raised with each new POST code.</summary>
    public event EventHandler<string>? PostCodeReceived;

    /// <summary>Raised when POST has completed.</summary>
    public event EventHandler? PostCompleted;

    /// <summary>Raised with console status text (infrared sync state, shared console).</summary>
    public event EventHandler<string>? StatusTextChanged;

    /// <summary>Raised when the host stops sending video.</summary>
    public event EventHandler? NoVideo;

    /// <summary>Raised when the host signals an unsupported video mode.</summary>
    public event EventHandler? UnsupportedVideoMode;

    /// <summary>Raised with the reason when a session ends (expected or not).</summary>
    public event EventHandler<ILoDisconnectReason>? SessionDisconnected;

    /// <summary>Transport factory override (non-browser proxies). Test hook.</summary>
    internal Func<Uri, string, IILoTransport>? TransportFactory { get; set; }

    /// <summary>
    /// Authenticate via Redfish, establish the DVC+DTC and IRC command transports, and run
    /// the IRC handshake. Returns once the console session is established; the
    /// decode and command loops then run in the background until <see cref="DisconnectAsync"/>.
    /// </summary>
    public async Task ConnectAsync(CancellationToken cancellationToken = default)
        {
        ObjectDisposedException.ThrowIf(disposed, this);

        // Only Idle or Errored may connect; calling this while Connecting or Connected throws
        // instead of starting a second session.
        if (State != SessionState.Idle && State != SessionState.Errored)
            {
            throw new SessionException(new SessionError(
                SessionErrorKind.ConnectionFailure, $"cannot connect while {State}", true, null));
            }

        // Per-connection fields are reset so that a reconnect after an earlier session starts
        // clean, which includes letting cleanup run again.
        disconnectReason = null;
        runTask = null;
        cleanupStarted = 0;
        consoleEstablished = false;

        sessionCts = new CancellationTokenSource();
        State = SessionState.Connecting;

        // Either the caller's token or the session token cancels the connect. The linked source is
        // disposed when this method returns, while sessionCts outlives it for the background
        // loops.
        using var linkedCts = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken, sessionCts.Token);
        var connection = this.ConnectCoreAsync(linkedCts.Token, sessionCts.Token);
        // Stored so DisconnectAsync can wait for an in-flight connect before tearing down.
        this.connectTask = connection;

        try
            {
            await connection.ConfigureAwait(false);
            }
        catch (OperationCanceledException)
            {
            // Cancellation cleans up and returns to Idle without raising ErrorOccurred.
            await this.CleanupConnectionAsync().ConfigureAwait(false);
            State = SessionState.Idle;
            throw;
            }
        catch (Exception ex)
            {
            // Any other failure is treated as fatal: cleanup runs, the state becomes Errored, and
            // one mapped ErrorOccurred is raised before the exception is rethrown.
            await this.CleanupConnectionAsync().ConfigureAwait(false);
            State = SessionState.Errored;
            var error = ILoErrorMapper.FromException(ex, isFatal: true, consoleEstablished);
            ErrorOccurred?.Invoke(this, error);
            throw;
            }
        finally
            {
            connectTask = null;
            }
        }

    private async Task<HandshakeResult> ConnectChannelAsync(
        ILoChannel channel,
        ILoGeneration generation,
        string channelName,
        CancellationToken cancellationToken)
        {
        HandshakeResult result;
        try
            {
            result = await channel.ConnectAsync(
                    generation,
                    settings.GenerationProbeTimeout,
                    settings.ConsoleBusyCallback,
                    cancellationToken)
                .ConfigureAwait(false);
            }
        catch (OperationCanceledException)
            {
            // Cancellation passes through unwrapped so ConnectAsync treats it as a cancel, not a
            // failure; other exceptions are wrapped with the channel name in the message.
            throw;
            }
        catch (Exception ex)
            {
            throw new ILoConnectionException(
                ILoConnectFailure.ConnectionFailure,
                $"{channelName} channel connection failed: {ex.Message}",
                ex);
            }

        // A handshake that completes can still report a failure status, which is turned into an
        // exception here.
        ThrowIfHandshakeFailed(result, channelName);
        return result;
        }

    private static void ThrowIfHandshakeFailed(HandshakeResult result, string channelName)
        {
        if (result.Success)
            {
            return;
            }

        // Status codes are grouped into failure kinds; for example, 87 becomes NoLicense, and any
        // unlisted code such as 9 becomes BadState.
        ILoConnectFailure kind = result.Result switch
            {
            1 or 81 => ILoConnectFailure.Denied,
            2 or 6 or 83 or 88 or 89 => ILoConnectFailure.NoSessions,
            7 or 87 => ILoConnectFailure.NoLicense,
            3 or 4 or 5 => ILoConnectFailure.ServerError,
            82 or 84 or 85 or 86 => ILoConnectFailure.BadState,
            255 => ILoConnectFailure.InternalError,
            _ => ILoConnectFailure.BadState,
            };

        throw new ILoConnectionException(
            kind,
            $"{channelName} channel handshake failed with status {result.Result}");
        }

    private CmdDecoder CreateCmdDecoder(CancellationToken sessionToken)
        {
        // Replies go to whatever commandChannel holds at send time, so once cleanup sets it to
        // null they are dropped.
        CmdDecoder cmdDecoder = new((reply, _) =>
            {
            commandChannel?.Send(reply);
            return Task.CompletedTask;
            });

        cmdDecoder.OnPostComplete += (_, _) => PostCompleted?.Invoke(this, EventArgs.Empty);
        cmdDecoder.OnPowerState += (_, on) => PowerStateChanged?.Invoke(this, on);
        cmdDecoder.OnHealthState += (_, health) => HealthStateChanged?.Invoke(this, health);
        cmdDecoder.OnPostCode += (_, code) => PostCodeReceived?.Invoke(this, code);
        cmdDecoder.OnUnauthorized += (_, flags) => settings.Log?.Invoke($"server reported unauthorized: {flags}");
        cmdDecoder.OnUnhandledIrc += (_, cmd) => settings.Log?.Invoke($"unhandled IRC from server: {cmd}");
        // These three server messages end the session through the same path as a user disconnect,
        // and differ only in the reason they record.
        cmdDecoder.OnFirmwareUpdate += (_, _) => BeginServerInitiatedDisconnect(ILoDisconnectReason.FirmwareUpdate);
        cmdDecoder.OnLicenseViolation += (_, _) => BeginServerInitiatedDisconnect(ILoDisconnectReason.LicenseViolation);
        cmdDecoder.OnReset += (_, _) => BeginServerInitiatedDisconnect(ILoDisconnectReason.ServerReset);
        cmdDecoder.SeizeDecider = settings.SeizeRequestCallback;
        cmdDecoder.ShareDecider = settings.ShareRequestCallback;

        return cmdDecoder;
        }

    private void BeginServerInitiatedDisconnect(ILoDisconnectReason reason)
        {
        lock (stateLock)
            {
            // An earlier reason is kept: if the user already disconnected, a later server reset
            // still reports UserRequested.
            disconnectReason ??= reason;
            }

        settings.Log?.Invoke($"server-initiated disconnect: {reason}");
        this.CancelSession();
        }

    private void CancelSession()
        {
        try
            {
            sessionCts?.Cancel();
            }
        catch (ObjectDisposedException)
            {
            // Cancellation source already disposed; nothing to cancel.
            }
        }

    private async Task MonitorAsync(Task<bool> dvcLoop, Task<bool> cmdLoop)
        {
        // Whichever loop ends first, for any reason, ends the session.
        await Task.WhenAny(dvcLoop, cmdLoop).ConfigureAwait(false);

        // Cancel the other loop so both stop.
        this.CancelSession();
        await Task.WhenAll(dvcLoop, cmdLoop).ConfigureAwait(false);

        ILoDisconnectReason reason;
        lock (stateLock)
            {
            // Both lines run under one lock, so no concurrent writer can change the reason between
            // the read and the default.
            reason = disconnectReason ?? ILoDisconnectReason.TransportClosed;
            disconnectReason ??= ILoDisconnectReason.TransportClosed;
            }

        // The order is Disconnecting, then cleanup, then Idle, then SessionDisconnected, so
        // handlers see Idle when they are notified.
        State = SessionState.Disconnecting;
        await CleanupConnectionAsync().ConfigureAwait(false);
        State = SessionState.Idle;
        SessionDisconnected?.Invoke(this, reason);
        }

    /// <summary>Disconnect gracefully (console slot released via HTTP DELETE logout).</summary>
    public async Task DisconnectAsync()
        {
        lock (stateLock)
            {
            disconnectReason ??= ILoDisconnectReason.UserRequested;
            }

        this.CancelSession();

        // An in-flight connect is awaited with its errors swallowed, because ConnectAsync has
        // already cleaned up and set the state on failure.
        var connect = connectTask;
        if (connect is not null)
            {
            try
                {
                await connect.ConfigureAwait(false);
                }
            catch
                {
                }
            }

        // With a running session, the run task performs cleanup and notification; otherwise
        // cleanup happens here unless the session is already Idle.
        var run = runTask;
        if (run is not null)
            {
            await run.ConfigureAwait(false);
            }
        else if (State != SessionState.Idle)
            {
            await this.CleanupConnectionAsync().ConfigureAwait(false);
            State = SessionState.Idle;
            }
        }

    private async Task CleanupConnectionAsync()
        {
        // The monitor, a failed connect, DisconnectAsync and Dispose can all reach this point; the
        // exchange lets only the first caller proceed.
        if (Interlocked.Exchange(ref cleanupStarted, 1) != 0)
            {
            return;
            }

        // Channels are closed before logout, and a logout failure is only logged, so Redfish and
        // the token source are still disposed.
        if (dvcChannel is not null)
            {
            await dvcChannel.DisposeAsync().ConfigureAwait(false);
            dvcChannel = null;
            }

        if (commandChannel is not null)
            {
            await commandChannel.DisposeAsync().ConfigureAwait(false);
            commandChannel = null;
            }

        if (redfish is not null)
            {
            try
                {
                await redfish.LogoutAsync().ConfigureAwait(false);
                }
            catch (Exception ex)
                {
                settings.Log?.Invoke($"Redfish logout failed: {ex.Message}");
                }

            await redfish.DisposeAsync().ConfigureAwait(false);
            redfish = null;
            }

        // Once the field is nulled here, later CancelSession calls do nothing.
        sessionCts?.Dispose();
        sessionCts = null;
        }

    private void OnDecoderSetScreenDimensions(object? sender, (int Width, int Height) size)
        {
        // The size is stored before the renderer is resized, so later full-frame renders and mouse
        // reports use the new bounds.
        displayWidth = size.Width;
        displayHeight = size.Height;
        renderer.Resize(size.Width, size.Height);
        DisplaySizeChanged?.Invoke(this, size);
        }

    private void OnDecoderNoVideo(object? sender, EventArgs e)
        {
        var buffer = dvcDecoder.ScreenBuffer;
        if (buffer is not null)
            {
            // Every pixel is overwritten with the same fixed value and redrawn, so the last image
            // does not stay on screen.
            Array.Fill(buffer, unchecked((int)0xFF000000));
            RenderFullFrame();
            }

        NoVideo?.Invoke(this, EventArgs.Empty);
        }

    private void OnDecoderRequestResync(object? sender, EventArgs e)
        {
        settings.Log?.Invoke("requesting resync");
        // Sent on the video channel; when no channel is open, the request is skipped without
        // error.
        dvcChannel?.Send(IrcMessages.Build(IrcMessages.Commands.UnsyncVideo));
        }

    private void RenderFullFrame()
        {
        var buffer = dvcDecoder.ScreenBuffer;
        var width = displayWidth;
        var height = displayHeight;

        // Guard example: at 1024 by 768 the buffer needs 786432 entries, so a shorter buffer or an
        // unset size skips the frame.
        if (buffer is null || width <= 0 || height <= 0 || buffer.Length < width * height)
            {
            return;
            }

        // Reinterprets the int span as bytes without copying; 786432 pixels become 3145728 bytes.
        ReadOnlySpan<byte> pixels = MemoryMarshal.AsBytes(buffer.AsSpan(0, width * height));

        // Decoded ILO pixels are platform-native 32-bit values, which the renderer's Rgba8888
        // contract describes as a little-endian uint32.
        renderer.BeginFrame();
        renderer.RenderPixels(pixels, width, height, PririLix.Core.PixelFormat.Rgba8888);
        renderer.EndFrame();
        }

    /// <inheritdoc />
    public void Dispose()
        {
        if (disposed)
            {
            return;
            }

        // Set first so that repeated calls return early and ConnectAsync rejects this instance.
        disposed = true;
        lock (stateLock)
            {
            disconnectReason ??= ILoDisconnectReason.UserRequested;
            }

        this.CancelSession();
        // Teardown runs without blocking the caller; only a faulted teardown is observed, and its
        // base exception message is logged.
        this.DisconnectAsync().ContinueWith(
            t => settings.Log?.Invoke("dispose teardown failed: " + t.Exception?.GetBaseException().Message),
            CancellationToken.None,
            TaskContinuationOptions.OnlyOnFaulted,
            TaskScheduler.Default);

        GC.SuppressFinalize(this);
        }
}
