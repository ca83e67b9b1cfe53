/*
 * Runs one IronVnc client connection behind ISession. ConnectAsync drives the connector handshake
 * over a framed stream, swapping in upgraded streams and filtering iDRAC messages, then builds a
 * Daldevel.IronVnc.Session and starts a writer loop, a server-read loop and a user-action loop.
 * Input and feature methods mostly post UserAction items; the action loop turns each into wire
 * bytes under _sessionLock and queues them on _writeChannel, which only the writer loop drains,
 * behind _writeGate. The server loop processes frames under the same lock, and PollSessionEvents
 * maps session events to .NET events and paces coalesced damage into renderer frames. CleanupAsync
 * tears everything down and clears every negotiated capability.
 */
using System.Buffers.Binary;
using System.Diagnostics;
using System.Runtime.CompilerServices;
using System.Text;
using System.Threading.Channels;
using Daldevel.IronVnc;
using PririLix.Core;

namespace PririLix.IronVnc.Core;

/// <summary>
/// Owns one ironvnc VNC client lifecycle and its background loops.
/// </summary>
public class VncSession : ISession, IDisposable
{
    // ── Extended clipboard negotiation (Text format) ─────────────────────────
    //
    // A server proves it speaks extended clipboard by sending a clipboard
    // capabilities message listing the Text format among its formats. Until
    // such a proof is seen, SendClipboardText keeps the legacy ClientCutText
    // encoding.

    // Server extended-clipboard state, refreshed by every server capabilities
    // message.
    private bool _extendedTextAvailable;
    private bool _extendedProvideAvailable;
    private bool _extendedNotifyAvailable;
    private bool _extendedRequestAvailable;
    /// <summary>
    /// The server's advertised byte limit for Text. It is 0 when the server gave none or after a
    /// reset, and SelectClipboardTextRoute reads 0 as "no unsolicited Provide", which sends large
    /// or unbounded text down the Notify path.
    /// </summary>
    private uint _extendedTextMaxSize;

    // Text staged for a Notify → Request exchange with the server. Read and
    // cleared on the server's Request.
    private byte[]? _pendingExtendedText;

    /// <summary>
    /// Target of every resize and region copy. Its Width and Height also seed the desktop size
    /// requested when the session is built.
    /// </summary>
    private readonly IRenderer _renderer;
    private readonly VncSessionSettings _settings;
    /// <summary>
    /// Created at the start of ConnectCoreAsync (custom factory or TCP), closed first and disposed
    /// last by CleanupAsync.
    /// </summary>
    private ISessionTransport? _transport;
    /// <summary>
    /// The framing layer for every handshake read and write and for the loops. It is replaced
    /// whenever a transport upgrade or ARD encryption wraps the stream, so code must always read
    /// the field rather than keep an old instance.
    /// </summary>
    private Framed<Stream>? _framed;
    /// <summary>
    /// The last stream produced by an upgrade or by ARD encryption, kept so CleanupAsync can
    /// dispose it separately from the transport.
    /// </summary>
    private Stream? _upgradedStream;
    /// <summary>
    /// Set once the transport has connected. VncErrorMapper uses it to tell failures before
    /// connecting from failures after, and TrySendShutdownAsync sends nothing while it is false.
    /// </summary>
    private bool _transportEstablished;
    private ArdAvcVideoTransport? _ardAvcVideo;
    /// <summary>
    /// Built at the end of InitializeSessionAsync. After the loops start it is touched only under
    /// _sessionLock, and CleanupAsync disposes it under the same lock.
    /// </summary>
    private Daldevel.IronVnc.Session? _session;
    private Task? _serverTask;
    private Task? _userTask;
    /// <summary>
    /// Raised by the server and writer loops when they end the session on their own. ConnectAsync
    /// and DisconnectAsync then know a CleanupAsync is still owed even though State already reads
    /// Disconnected or FailedToConnect.
    /// </summary>
    private volatile bool _cleanupPending;
    /// <summary>
    /// Set when the writer loop stops, so tracked requests fail fast with WriteFailed instead of
    /// waiting on a queue no one drains. StartActiveSessions clears it.
    /// </summary>
    private volatile bool _writerUnavailable;
    private Task? _writerTask;
    /// <summary>
    /// The handshake's cancellation source and task. CancelConnectAsync uses them to abort a
    /// handshake in progress. ConnectAsync compares the source by reference to learn whether it
    /// still owns the attempt or a disconnect has taken over.
    /// </summary>
    private CancellationTokenSource? _connectCancellationTokenSource;
    private Task? _connectTask;
    private CancellationTokenSource? _cancellationTokenSource;
    /// <summary>
    /// Snapshot of the loops' token. Before the first StartActiveSessions it is the default token,
    /// whose CanBeCanceled is false, which is what the clipboard and ARD request paths test to
    /// refuse work before a session runs.
    /// </summary>
    private CancellationToken _sessionLifetimeToken;
    /// <summary>
    /// Volatile because the loops, the handshake and caller threads all read it. It is written only
    /// through the State setter, which raises StateChanged.
    /// </summary>
    private volatile SessionState _state;
    private bool _disposed;
    /// <summary>
    /// Opaque processing state returned by PollEnd. It must be passed back into the next
    /// FindFrameLength, ProcessFrame or ProcessAction call, so it is only replaced after a poll
    /// that did not terminate.
    /// </summary>
    private ReadyToProcess? _readyToProcess;
    private bool _isArd;
    private VncSecurityType? _negotiatedSecurityType;
    /// <summary>
    /// Starts at minus the interval so the very first dirty poll passes the pacing test: at now =
    /// 0, 0 − (−8) = 8 ≥ 8.
    /// </summary>
    private long _lastStageMs = -MinStageIntervalMs;
    /// <summary>
    /// Union of framebuffer damage since the last staged frame, kept as left/top with exclusive
    /// right/bottom. It is meaningful only while _coalDirty is true.
    /// </summary>
    private int _coalLeft;
    private int _coalTop;
    private int _coalRight;
    private int _coalBottom;
    private bool _coalDirty;
    /// <summary>
    /// Minimum milliseconds between staged frames. Damage that arrives sooner keeps growing the
    /// union until a later poll is allowed to stage it.
    /// </summary>
    private const long MinStageIntervalMs = 8;
    private bool _serverSupportsResize;
    private bool _chatAvailable;
    private bool _fileTransferAvailable;
    /// <summary>
    /// Byte length of each ARD AVC master-key buffer that StartArdAvcVideo allocates and fills from
    /// the session-prepare payload.
    /// </summary>
    private const int ArdAvcMasterKeyLength = 46;
    private FileSystemProvider? _fileSystemProvider;
    private ZipArchiver? _zipArchiver;
    /// <summary>
    /// Progress state for the one transfer in flight. Started sets the direction and total, Chunk
    /// and Progress add to the done count, and Completed or Failed clear the upload flag.
    /// </summary>
    private bool _fileTransferIsUpload;
    private bool _fileTransferSessionOpen;
    private long _fileTransferTotalBytes;
    private long _fileTransferBytesDone;
    /// <summary>
    /// Exact key length that ValidateIDracSettings demands before a connection starts. Any other
    /// length fails ConnectAsync with InvalidState.
    /// </summary>
    public const int IDracVirtualConsoleKeyLength = 24;
    private bool _idracAvailable;
    /// <summary>
    /// The iDRAC filter and its reply buffer exist only during the connector handshake.
    /// HandOverIDracFilter passes the filter into the built session and releases both, and
    /// DisposeIDracFilter releases them on any other path.
    /// </summary>
    private IdracFilter? _idracFilter;
    private WriteBuf? _idracWriteBuf;
    private bool _isVmrc;
    private bool _isQemu;
    private bool _vmrcMultiMonitorAvailable;
    private bool _qemuExtendedKeysAvailable;
    /// <summary>
    /// One-shot flags that keep audio notices to a single log line per connection.
    /// ResetNegotiatedCapabilities clears them.
    /// </summary>
    private bool _vmrcAudioLogged;
    private bool _qemuAudioLogged;

    /// <summary>
    /// No BOM, and throwOnInvalidBytes set. Text holding an unpaired surrogate therefore makes
    /// EncodeExtendedText throw, and SendClipboardText reports that through its catch as
    /// ClipboardFailed.
    /// </summary>
    private static readonly UTF8Encoding StrictUtf8 = new(false, true);

    /// <summary>Clipboard text carriers, in negotiation order.</summary>
    private static readonly VncClipboardFormat[] AllFormats =
    {
        VncClipboardFormat.Text,
        VncClipboardFormat.Rtf,
        VncClipboardFormat.Html,
        VncClipboardFormat.Bitmap,
    };

    /// <summary>
    /// Raised when the ARD server reports a session state change: display power,
    /// connection pause or resume, control permission, or the device lock state.
    /// State changes with no meaning here are logged through
    /// <see cref="VncSessionSettings.Log"/> instead of surfaced.
    /// </summary>
    public event EventHandler<VncArdSessionState>? ArdSessionStateChanged;

    /// <summary>
    /// Only StateChange events are mapped to ArdSessionStateChanged. Every other ARD event kind is
    /// logged and dropped.
    /// </summary>
    private void HandleArdEvent(Daldevel.IronVnc.ArdEvent ardEvent)
    {
        if (ardEvent.EnumType != ArdEventEnum.StateChange)
        {
            _settings.Log?.Invoke("ARD: server reported a drag gesture over the session.");
            return;
        }

        // Each known state change maps one-to-one; an unrecognised code becomes Other, which is
        // only logged with its raw code below.
        var state = ardEvent.StateChange switch
        {
            ArdStateChange.UserClosedConnection => VncArdSessionState.UserClosedConnection,
            ArdStateChange.DisplaysAsleep => VncArdSessionState.DisplaysAsleep,
            ArdStateChange.DisplaysActive => VncArdSessionState.DisplaysActive,
            ArdStateChange.Paused => VncArdSessionState.Paused,
            ArdStateChange.Resumed => VncArdSessionState.Resumed,
            ArdStateChange.ControlAllowed => VncArdSessionState.ControlAllowed,
            ArdStateChange.ObserveOnly => VncArdSessionState.ObserveOnly,
            ArdStateChange.DeviceLocked => VncArdSessionState.DeviceLocked,
            ArdStateChange.DeviceUnlocked => VncArdSessionState.DeviceUnlocked,
            ArdStateChange.UserSessionChanged => VncArdSessionState.UserSessionChanged,
            _ => VncArdSessionState.Other,
        };

        if (state == VncArdSessionState.Other)
        {
            _settings.Log?.Invoke($"ARD: state change {ardEvent.StateChangeCode} (not surfaced).");
            return;
        }

        ArdSessionStateChanged?.Invoke(this, state);
    }

    // ── Chat ─────────────────────────────────────────────────────────────────

    /// <summary>
    /// Raised when the server's chat surface becomes available.
    /// </summary>
    public event EventHandler? ChatOpened;

    /// <summary>
    /// Raised for each chat message the peer sends.
    /// </summary>
    public event EventHandler<string>? ChatMessageReceived;

    /// <summary>
    /// Raised when the server closes its chat surface.
    /// </summary>
    public event EventHandler? ChatClosed;

    /// <summary>
    /// Opens the chat with the connected peer.
    /// </summary>
    /// <remarks>
    /// Ignored when not connected or when the server does not support chat.
    /// </remarks>
    public void OpenChat()
    {
        // The method group is stored as the builder; EnqueueAction invokes it at once on the
        // calling thread.
        EnqueueChatAction("chat open", Daldevel.IronVnc.Action.ChatOpen);
    }

    /// <summary>
    /// Sends a chat line to the peer.
    /// </summary>
    /// <remarks>
    /// Ignored when not connected, when the server does not support chat, or
    /// for an empty message.
    /// </remarks>
    public void SendChatMessage(string message)
    {
        // Null and empty messages return silently, before the connection and chat-support checks,
        // so they are never logged.
        if (string.IsNullOrEmpty(message))
        {
            return;
        }

        EnqueueChatAction("chat message", () => Daldevel.IronVnc.Action.ChatMessage(message));
    }

    /// <summary>
    /// Closes the chat.
    /// </summary>
    /// <remarks>
    /// Ignored when not connected or when the server does not support chat.
    /// </remarks>
    public void CloseChat()
    {
        EnqueueChatAction("chat close", Daldevel.IronVnc.Action.ChatClose);
    }

    /// <summary>
    /// Whether the connected server supports chat. Always
    /// <see langword="false"/> while disconnected and after a disconnect.
    /// Enabling the Dell iDRAC preset makes this <see langword="true"/>.
    /// </summary>
    public bool ChatSupported => _chatAvailable;

    // Queues a chat user action after the connection and chat-support gates.
    private void EnqueueChatAction(string description, Func<Daldevel.IronVnc.Action> build)
    {
        // A disconnected session drops the request silently, while a connected server without chat
        // gets a log line, so the embedding app can tell the two apart.
        if (State != SessionState.Connected)
        {
            return;
        }

        if (!_chatAvailable)
        {
            _settings.Log?.Invoke($"Ignored {description}: this server does not support chat.");
            return;
        }

        EnqueueAction(description, build);
    }

    // Maps one IronVnc chat event to its .NET event.
    private void HandleChatEvent(Daldevel.IronVnc.ChatEvent chatEvent)
    {
        // Kinds not listed here are ignored.
        switch (chatEvent.EnumType)
        {
            case ChatEventEnum.Opened:
                ChatOpened?.Invoke(this, EventArgs.Empty);
                break;
            case ChatEventEnum.Message:
                ChatMessageReceived?.Invoke(this, chatEvent.Message);
                break;
            case ChatEventEnum.Closed:
                ChatClosed?.Invoke(this, EventArgs.Empty);
                break;
        }
    }

    /// <summary>
    /// How the session sends clipboard text: as ClientCutText, as an extended
    /// Provide, as an extended Notify⇒Request exchange, or not at all because
    /// the server can receive nothing legible.
    /// </summary>
    internal enum ClipboardTextRoute
    {
        /// <summary>ClientCutText.</summary>
        Legacy,

        /// <summary>Extended Provide, Format Data in UTF-8.</summary>
        Provide,

        /// <summary>Extended Notify, which a well-formed server answers with Request.</summary>
        Notify,

        /// <summary>Cannot be sent under this server's advertised limits.</summary>
        Unsupported,
    }

    /// <summary>
    /// Picks the route for outgoing text. An ARD session, or text made only of
    /// Latin-1 characters, always takes the legacy route. Beyond those, Provide
    /// wins over Notify.
    /// </summary>
    internal static ClipboardTextRoute SelectClipboardTextRoute(
        string text,
        bool isArd,
        bool textAvailable,
        bool provideAvailable,
        bool notifyAvailable,
        bool requestAvailable,
        uint maxSize)
    {
        // Worked cases: "café" has every character at or below 0xFF and goes Legacy. "€" (U+20AC)
        // encodes to 3 UTF-8 bytes plus a NUL, 4 in all, so with maxSize 1024 it goes Provide, and
        // with maxSize 2 or 0 it goes Notify only if the server offers both Notify and Request. An
        // empty string also matches the Latin-1 test and comes out as Legacy.
        if (isArd || text.All(character => character <= 0xFF))
        {
            return ClipboardTextRoute.Legacy;
        }

        // Without Text or Provide in the server's capabilities, non-Latin-1 text has no route at
        // all. Notify alone is not enough because the answer to its Request is itself a Provide.
        if (!textAvailable || !provideAvailable)
        {
            return ClipboardTextRoute.Unsupported;
        }

        // The server's advertised bound on unsolicited Text; 0 means it takes
        // none unsolicited.
        var encodedLength = (uint)EncodeExtendedText(text).Length;
        if (maxSize > 0 && encodedLength <= maxSize)
        {
            return ClipboardTextRoute.Provide;
        }

        return notifyAvailable && requestAvailable
            ? ClipboardTextRoute.Notify
            : ClipboardTextRoute.Unsupported;
    }

    /// <summary>
    /// The Text of an extended exchange: UTF-8, CR LF newlines, NUL-terminated.
    /// </summary>
    internal static byte[] EncodeExtendedText(string text)
    {
        // Example: "a\nb" becomes "a\r\nb\0", 5 bytes. ReplaceLineEndings also turns lone CR and
        // the other Unicode newline characters into CR LF, and the strict encoder throws on an
        // unpaired surrogate.
        return StrictUtf8.GetBytes(text.ReplaceLineEndings("\r\n") + '\0');
    }

    /// <summary>
    /// Takes the staged Text when the server's Request asks for the Text format.
    /// A request that lacks Text leaves the staged payload in place.
    /// </summary>
    /// <remarks>
    /// <paramref name="pending"/> is cleared through the reference when taken.
    /// </remarks>
    internal static byte[]? TakePendingText(ref byte[]? pending, bool requestedText)
    {
        // A Request that lacks Text returns null and keeps the staged bytes for a later Request. A
        // Request with Text hands back whatever is staged, which may itself be null, and always
        // leaves the field empty.
        if (!requestedText)
        {
            return null;
        }

        var text = pending;
        pending = null;
        return text;
    }

    // Builds a Provide carrying only Text.
    private static Daldevel.IronVnc.Action BuildTextProvide(byte[] payload)
    {
        // Exactly one format is set, so the server receives Text only, in the NUL-terminated form
        // built by EncodeExtendedText.
        var provide = ClipboardProvide.New();
        provide.SetFormatData(ClipboardFormat.Text, payload);
        return Daldevel.IronVnc.Action.SendClipboardProvide(provide);
    }

    // Builds a Notify advertising only Text.
    private static Daldevel.IronVnc.Action BuildTextNotify()
    {
        // Announces Text without data. The bytes stay in _pendingExtendedText until
        // HandleClipboardRequest sees the server's Request.
        var formats = ClipboardFormatSet.New();
        formats.Add(ClipboardFormat.Text);
        return Daldevel.IronVnc.Action.SendClipboardNotify(formats);
    }

    /// <summary>
    /// Queues a clipboard message and reports an empty write or a write failure
    /// through the error event.
    /// </summary>
    private bool TryQueueClipboardTextAction(UserAction action, string description)
    {
        // The token is read once so the checks and the queued action use the same session. A
        // default token (no session started yet) or a cancelled one refuses the write, as does a
        // stopped writer.
        var requestToken = _sessionLifetimeToken;
        if (State != SessionState.Connected || _writerUnavailable
            || !requestToken.CanBeCanceled || requestToken.IsCancellationRequested)
        {
            return false;
        }

        // RunContinuationsAsynchronously keeps the reporter's continuation off the writer loop's
        // thread when the write completes. The empty-output error is what EnqueueWrite raises if
        // the action produced no bytes.
        var port = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        action.WriteCompletion = port;
        action.CancellationToken = requestToken;
        action.EmptyWriteError = new SessionError(
            SessionErrorKind.ClipboardFailed,
            $"IronVNC produced no {description} wire message.");

        // An unbounded channel refuses only after its writer has been completed. A refusal is
        // returned to the caller, who reports it in its own words.
        if (!_userActionChannel.Writer.TryWrite(action))
        {
            return false;
        }

        // Deliberately not awaited. The reporter turns a later cancellation or write failure into
        // a non-fatal ClipboardFailed error, while success raises nothing.
        _ = ReportClipboardWriteAsync(port.Task, description);
        return true;
    }

    private async Task ReportClipboardWriteAsync(Task write, string description)
    {
        try
        {
            // Cancellation comes from the writer or action loop when the session stops or the
            // token fires before the bytes reach the transport.
            await write.ConfigureAwait(false);
        }
        catch (OperationCanceledException exception)
        {
            RaiseError(
                SessionErrorKind.ClipboardFailed,
                isFatal: false,
                $"Failed to send {description}: the connection closed before the clipboard write.",
                exception);
        }
        catch (Exception exception)
        {
            RaiseError(
                SessionErrorKind.ClipboardFailed,
                isFatal: false,
                $"Failed to send {description}: {exception.Message}",
                exception);
        }
    }

    // Resets the negotiation state at the connection boundary, so a previous
    // connection's server capability never leaks into the next connection and
    // staged text never survives its session.
    private void ResetClipboardNegotiation()
    {
        // Called from ResetNegotiatedCapabilities during CleanupAsync, so until the next server
        // capabilities message arrives, outgoing text falls back to the Latin-1-or-Unsupported
        // decision.
        _extendedTextAvailable = false;
        _extendedProvideAvailable = false;
        _extendedNotifyAvailable = false;
        _extendedRequestAvailable = false;
        _extendedTextMaxSize = 0;
        _pendingExtendedText = null;
    }

    // ── Rich clipboard ───────────────────────────────────────────────────────

    /// <summary>
    /// Raised with each carrier payload decoded from a received extended
    /// Provide. A Text payload is raised here and additionally, decoded,
    /// through <see cref="ClipboardReceived"/>.
    /// </summary>
    public event EventHandler<(VncClipboardFormat Format, byte[] Data)>? ClipboardDataReceived;

    /// <summary>
    /// Raised when the server announces the formats it holds (extended Notify).
    /// </summary>
    public event EventHandler<IReadOnlyList<VncClipboardFormat>>? ClipboardFormatsAvailable;

    /// <summary>
    /// Raised when the server requests formats this library does not answer
    /// itself; apps answer with <see cref="SendClipboardData"/>.
    /// </summary>
    public event EventHandler<IReadOnlyList<VncClipboardFormat>>? ClipboardDataRequested;

    /// <summary>
    /// Raised on a server Peek.
    /// </summary>
    public event EventHandler? ClipboardFormatsPeeked;

    /// <summary>
    /// Declares the extended-clipboard capabilities: the given formats with
    /// their maximum sizes, and the Caps, Request, Peek, Notify and Provide
    /// actions. Ignored when not connected.
    /// </summary>
    public void SendClipboardCapabilities(IReadOnlyDictionary<VncClipboardFormat, uint> formats)
    {
        // The builder runs immediately on the calling thread, so the dictionary is read now, in
        // its own enumeration order. The five actions are always advertised together, whatever
        // formats are passed.
        EnqueueAction("clipboard capabilities", () =>
        {
            var capabilities = ClipboardCapabilities.New();
            foreach (var (format, capabilityMaxSize) in formats)
            {
                capabilities.SetFormat(ToFfiFormat(format), capabilityMaxSize);
            }

            capabilities.AddAction(ClipboardAction.Caps);
            capabilities.AddAction(ClipboardAction.Request);
            capabilities.AddAction(ClipboardAction.Peek);
            capabilities.AddAction(ClipboardAction.Notify);
            capabilities.AddAction(ClipboardAction.Provide);
            return Daldevel.IronVnc.Action.SendClipboardCapabilities(capabilities);
        });
    }

    /// <summary>
    /// Asks the server for the listed carriers. Ignored when not connected.
    /// </summary>
    public void RequestClipboard(IReadOnlyList<VncClipboardFormat> formats)
    {
        // Formats go out in caller order through ToFfiFormatSet; an unknown enum value becomes
        // Text.
        EnqueueAction("clipboard request", () => Daldevel.IronVnc.Action.SendClipboardRequest(ToFfiFormatSet(formats)));
    }

    /// <summary>
    /// Requests ARD's legacy pasteboard-request action. Unlike
    /// <see cref="RequestClipboard"/>, this sends no clipboard sharing
    /// capabilities or extended Request message. The server may answer with a
    /// legacy ClientCutText, handled through <see cref="ClipboardReceived"/>.
    /// </summary>
    /// <exception cref="SessionException">
    /// Thrown immediately when the session is not connected, is not ARD, or
    /// cannot accept another action.
    /// </exception>
    /// <exception cref="OperationCanceledException">Thrown when the action is cancelled.</exception>
    public Task RequestArdClipboard(CancellationToken cancellationToken = default)
        => RequestArdClipboardAsync(cancellationToken);

    /// <summary>
    /// Requests ARD's legacy pasteboard-request action and returns when its
    /// outbound message has reached the transport, is cancelled, or fails.
    /// </summary>
    /// <exception cref="SessionException">
    /// Thrown immediately when the session is not connected, is not ARD, or
    /// cannot accept another action.
    /// </exception>
    /// <exception cref="OperationCanceledException">
    /// Thrown when cancellation wins or the session shuts down before the
    /// action message is sent.
    /// </exception>
    public async Task RequestArdClipboardAsync(CancellationToken cancellationToken = default)
    {
        // A caller token that is already cancelled throws before any state check, so cancellation
        // wins over every SessionException below.
        cancellationToken.ThrowIfCancellationRequested();

        if (State != SessionState.Connected)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.InvalidState,
                "An ARD clipboard request requires a connected session."));
        }

        // Unlike EnqueueArdAction, which only logs for a non-ARD server, this path throws so the
        // awaiting caller sees the refusal.
        if (!IsArd)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.WriteNotSupported,
                "The server does not support ARD clipboard requests."));
        }

        // Rejects a session whose loops never started (default token), whose token is cancelled,
        // or whose writer has stopped. Each of these would leave the completion unsettled or
        // cancelled.
        var sessionLifetime = _sessionLifetimeToken;
        if (!sessionLifetime.CanBeCanceled || sessionLifetime.IsCancellationRequested || _writerUnavailable)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.WriteFailed,
                "The VNC connection is no longer accepting writes.",
                isFatal: true));
        }

        // Either the caller's token or the session's shutdown cancels the request. The
        // registration settles the completion directly, so the await ends even if the action never
        // reaches the writer.
        using var requestCancellation = CancellationTokenSource.CreateLinkedTokenSource(
            cancellationToken,
            sessionLifetime);
        var requestToken = requestCancellation.Token;
        var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
        using var cancellationRegistration = requestToken.Register(() => completion.TrySetCanceled(requestToken));

        try
        {
            // Rechecked after the linked source is set up, because the writer or the state may
            // have changed meanwhile. A refused channel write becomes a WriteFailed
            // SessionException.
            if (_writerUnavailable
                || State != SessionState.Connected
                || !_userActionChannel.Writer.TryWrite(
                    new UserAction
                    {
                        ActionType = UserActionType.ReadyAction,
                        ReadyAction = Daldevel.IronVnc.Action.RequestArdClipboard(),
                        WriteCompletion = completion,
                        CancellationToken = requestToken,
                        EmptyWriteError = new SessionError(
                            SessionErrorKind.ClipboardFailed,
                            "ARD clipboard request produced no wire message."),
                    }))
            {
                throw new SessionException(new SessionError(
                    SessionErrorKind.WriteFailed,
                    "The session action queue is unavailable."));
            }
        }
        catch (Exception exception)
        {
            // Every failure here, including the SessionException thrown just above, is raised
            // through ErrorOccurred before being rethrown. Any other exception is wrapped in a
            // SessionException built from the mapped error.
            var error = VncErrorMapper.FromException(exception, false, _transportEstablished);
            ErrorOccurred?.Invoke(this, error);
            if (exception is SessionException)
            {
                throw;
            }

            throw new SessionException(error);
        }

        // Completes when the writer has written the bytes. Faults come from the action or writer
        // loop, and cancellation comes from the registration or the loops.
        await completion.Task.ConfigureAwait(false);
    }

    /// <summary>
    /// Asks the server to advertise its held carriers. Ignored while
    /// disconnected.
    /// </summary>
    public void PeekClipboard()
    {
        // The builder is static, so it captures nothing.
        EnqueueAction("clipboard peek", static () => Daldevel.IronVnc.Action.SendClipboardPeek());
    }

    /// <summary>
    /// Announces carriers; no values travel until the server requests them.
    /// The counterpart of the raised <see cref="ClipboardFormatsAvailable"/>.
    /// Ignored when not connected.
    /// </summary>
    public void NotifyClipboardFormats(IReadOnlyList<VncClipboardFormat> formats)
    {
        // Only announces formats; the data goes out when the server's Request reaches
        // ClipboardDataRequested and the app answers through SendClipboardData.
        EnqueueAction("clipboard notify", () => Daldevel.IronVnc.Action.SendClipboardNotify(ToFfiFormatSet(formats)));
    }

    /// <summary>
    /// Publishes typed carriers as one Provide whose formats are exactly the
    /// supplied payloads. Ignored when not connected.
    /// </summary>
    public void SendClipboardData(IReadOnlyDictionary<VncClipboardFormat, byte[]> payloads)
    {
        // Each dictionary entry becomes one format in a single Provide. Two enum values that both
        // map to Text, such as an unknown one, land on the same format.
        EnqueueAction("clipboard data", () =>
        {
            var provide = ClipboardProvide.New();
            foreach (var (format, data) in payloads)
            {
                provide.SetFormatData(ToFfiFormat(format), data);
            }

            return Daldevel.IronVnc.Action.SendClipboardProvide(provide);
        });
    }

    private void HandleClipboardEvent(Daldevel.IronVnc.SessionEvent sessionEvent)
    {
        // A missing payload throws a SessionException. On the server loop that ends the session as
        // FailedToConnect.
        var clipboard = FfiRequired(sessionEvent.TakeClipboard(), "clipboard payload");
        // Legacy cut text goes to ClipboardReceived exactly as IronVnc decoded it, with no NUL or
        // newline handling.
        if (clipboard.Kind == ClipboardKind.Plain)
        {
            ClipboardReceived?.Invoke(this, clipboard.Text);
            return;
        }

        switch (FfiRequiredValue(clipboard.ExtendedKind, "extended clipboard kind"))
        {
            case ExtendedClipboardKind.FormatsAnnounced:
                // CollectFormats runs only when someone is subscribed.
                if (ClipboardFormatsAvailable != null)
                {
                    ClipboardFormatsAvailable(this, CollectFormats(clipboard));
                }

                break;

            case ExtendedClipboardKind.DataReceived:
                HandleClipboardProvide(clipboard);
                break;

            case ExtendedClipboardKind.RequestReceived:
                HandleClipboardRequest(clipboard);
                break;

            case ExtendedClipboardKind.PeekReceived:
                ClipboardFormatsPeeked?.Invoke(this, EventArgs.Empty);
                break;

            case ExtendedClipboardKind.Capabilities:
                // The server's capabilities refresh the negotiation state and
                // discard any staged text.
                _pendingExtendedText = null;
                // The "== true" comparisons turn a null answer into false, so an incomplete
                // capabilities message disables the extended route rather than enabling it.
                _extendedTextAvailable = clipboard.HasExtendedFormat(ClipboardFormat.Text) == true;
                _extendedProvideAvailable = clipboard.HasExtendedAction(ClipboardAction.Provide) == true;
                _extendedNotifyAvailable = clipboard.HasExtendedAction(ClipboardAction.Notify) == true;
                _extendedRequestAvailable = clipboard.HasExtendedAction(ClipboardAction.Request) == true;
                // No advertised size for Text becomes 0, which rules out Provide for unsolicited
                // text.
                _extendedTextMaxSize = clipboard.GetExtendedFormatMaxSize(ClipboardFormat.Text) ?? 0;
                break;
        }
    }

    // A server's Request: satisfy a staged Notify⇒Request with the held Text,
    // then surface the remaining formats (the embedding application answers
    // them with SendClipboardData).
    private void HandleClipboardRequest(Daldevel.IronVnc.Clipboard clipboard)
    {
        var requested = CollectFormats(clipboard);

        // Only a staged Notify is answered here, and only when the Request lists Text. A Request
        // for Text with nothing staged leaves Text in the list for the app to answer.
        var pendingText = TakePendingText(ref _pendingExtendedText, requested.Contains(VncClipboardFormat.Text));
        if (pendingText != null)
        {
            // Text is removed before the remaining formats are raised, so the app is not asked for
            // something already being answered.
            requested.Remove(VncClipboardFormat.Text);
            try
            {
                // The answer is tracked like any other clipboard write: a refused queue is
                // reported at once, and a later write failure through ReportClipboardWriteAsync.
                if (!TryQueueClipboardTextAction(
                    new UserAction
                    {
                        ActionType = UserActionType.ReadyAction,
                        ReadyAction = BuildTextProvide(pendingText),
                    },
                    "extended clipboard text"))
                {
                    RaiseError(
                        SessionErrorKind.ClipboardFailed,
                        isFatal: false,
                        "The VNC connection is not accepting clipboard writes.");
                }
            }
            catch (Exception exception)
            {
                RaiseError(
                    SessionErrorKind.ClipboardFailed,
                    isFatal: false,
                    $"Failed to answer clipboard text request: {exception.Message}",
                    exception);
            }
        }

        // Raised only for formats still unanswered, so a Request for Text alone that was served
        // from the staged payload raises nothing.
        if (requested.Count > 0)
        {
            ClipboardDataRequested?.Invoke(this, requested);
        }
    }

    // The received Provide's data per carrier: every carrier event, plus
    // ClipboardReceived for the decoded Text.
    private void HandleClipboardProvide(Daldevel.IronVnc.Clipboard clipboard)
    {
        // With no subscribers the Provide is never decoded, which saves the decompression and
        // copies.
        if (ClipboardReceived == null && ClipboardDataReceived == null)
        {
            return;
        }

        // The decoded Provide is disposed when the loop ends. Each payload is copied into a
        // managed array first, so handlers keep valid data.
        using var provide = clipboard.DecodeExtendedProvide();
        foreach (var format in AllFormats)
        {
            var ffiFormat = ToFfiFormat(format);
            if (!provide.HasFormat(ffiFormat))
            {
                continue;
            }

            var data = new byte[provide.DataLen(ffiFormat)];
            provide.CopyData(ffiFormat, data);
            ClipboardDataReceived?.Invoke(this, (format, data));

            // The raw Text bytes go to ClipboardDataReceived first, then the decoded string to
            // ClipboardReceived.
            if (format == VncClipboardFormat.Text && ClipboardReceived != null)
            {
                ClipboardReceived(this, DecodeClipboardText(data));
            }
        }
    }

    // The received text: UTF-8 payload, at most one trailing NUL removed,
    // newlines normalized to LF.
    private static string DecodeClipboardText(byte[] payload)
    {
        // Example: bytes "hi", CR, LF, NUL decode to "hi\n". For "a" followed by two NULs only the
        // last NUL is removed, so the string keeps one "\0". Unlike the encoder, Encoding.UTF8
        // replaces invalid bytes instead of throwing.
        var length = payload.Length;
        if (length > 0 && payload[length - 1] == 0)
        {
            length--;
        }

        return Encoding.UTF8.GetString(payload, 0, length).ReplaceLineEndings("\n");
    }

    // The known carrier formats the clipboard message lists, in catalog order.
    private static List<VncClipboardFormat> CollectFormats(Daldevel.IronVnc.Clipboard clipboard)
    {
        var formats = new List<VncClipboardFormat>();
        foreach (var format in AllFormats)
        {
            // "== true" treats an unknown answer as absent. The result follows AllFormats order,
            // not the order in the message.
            if (clipboard.HasExtendedFormat(ToFfiFormat(format)) == true)
            {
                formats.Add(format);
            }
        }

        return formats;
    }

    // Folds carriers into a format set in caller order.
    private static ClipboardFormatSet ToFfiFormatSet(IReadOnlyList<VncClipboardFormat> formats)
    {
        var set = ClipboardFormatSet.New();
        foreach (var format in formats)
        {
            set.Add(ToFfiFormat(format));
        }

        return set;
    }

    // Maps a carrier to its wire constant; anything unknown maps to Text.
    private static ClipboardFormat ToFfiFormat(VncClipboardFormat format)
    {
        // Unknown enum values fall back to Text rather than throwing, so a bad value never aborts
        // a whole Provide or request.
        return format switch
        {
            VncClipboardFormat.Text => ClipboardFormat.Text,
            VncClipboardFormat.Rtf => ClipboardFormat.Rtf,
            VncClipboardFormat.Html => ClipboardFormat.Html,
            VncClipboardFormat.Bitmap => ClipboardFormat.Bitmap,
            _ => ClipboardFormat.Text,
        };
    }

    public string? ServerName
    {
        // Read under _sessionLock because CleanupAsync disposes and nulls the session under the
        // same lock. Null before connecting and after cleanup.
        get { lock (_sessionLock) { return _session?.ServerName; } }
    }
    public SessionState State
    {
        get => _state;
        // Raises StateChanged only on a real change, synchronously on whatever thread set it: a
        // caller, the handshake or one of the loops.
        private set
        {
            if (_state != value)
            {
                _state = value;
                StateChanged?.Invoke(this, value);
            }
        }
    }

    /// <summary>
    /// Whether the connected server is Apple Remote Desktop.
    /// False while disconnected and for every non-ARD server.
    /// </summary>
    public bool IsArd => _isArd;

    /// <summary>
    /// Whether the connected server advertises server-side desktop resizing.
    /// The embedding application must not initiate resize attempts for a
    /// server that returns false.
    /// </summary>
    public bool ServerSupportsResize => _serverSupportsResize;

    /// <summary>
    /// Whether manual UltraVNC display switching is currently available.
    /// </summary>
    public bool UltraSwitchDesktopAvailable
    {
        get { lock (_sessionLock) { return CanSwitchUltraDesktop; } }
    }

    /// <summary>
    /// Not locked on its own; UltraSwitchDesktopAvailable and SwitchUltraDesktopAsync read it
    /// inside _sessionLock so _session cannot be nulled during the check.
    /// </summary>
    private bool CanSwitchUltraDesktop =>
        State == SessionState.Connected
        && _session is not null
        && _negotiatedSecurityType is { } securityType
        && IsUltraVncServer(securityType);

    public event EventHandler<SessionState>? StateChanged;
    public event EventHandler<SessionError>? ErrorOccurred;

    /// <summary>
    /// Raises ErrorOccurred synchronously on the calling thread, which may be one of the loops.
    /// </summary>
    private void RaiseError(
        SessionErrorKind kind,
        bool isFatal,
        string detail,
        Exception? exception = null)
    {
        ErrorOccurred?.Invoke(this, new SessionError(kind, detail, isFatal, exception));
    }

    /// <summary>
    /// Turns a missing value that IronVnc must supply at this call site into
    /// a <see cref="SessionException"/>.
    /// </summary>
    private static T FfiRequired<T>(T? value, string what) where T : class
    {
        // Used where IronVnc returns null for something the current event or state must carry. The
        // ProtocolError ends the session when thrown on a loop.
        return value ?? throw new SessionException(new SessionError(
            SessionErrorKind.ProtocolError,
            $"IronVnc reported no {what}."));
    }

    // Value-type twin of FfiRequired, for the nullable values IronVnc returns.
    private static T FfiRequiredValue<T>(T? value, string what) where T : struct
    {
        return value ?? throw new SessionException(new SessionError(
            SessionErrorKind.ProtocolError,
            $"IronVnc reported no {what}."));
    }

    /// <summary>
    /// Fires once per desktop resize. Width/Height are the new desktop size in
    /// pixels — the renderer has already been resized before the event fires.
    /// </summary>
    public event EventHandler<(int Width, int Height)>? DisplaySizeChanged;

    /// <summary>Fires after each coalesced frame has been rendered.</summary>
    public event EventHandler? FrameUpdated;

    /// <summary>
    /// Fires when the server reports its displays, with the ids
    /// <see cref="SelectArdDisplay"/> takes.
    /// </summary>
    public event EventHandler<IReadOnlyList<DisplayInfo>>? DisplaysAvailable;
    /// <summary>
    /// Carries the remote pointer position, cast from IronVnc's values to int.
    /// </summary>
    public event EventHandler<ValueTuple<int, int>>? RemoteCursorMoved;
    public event EventHandler<RemoteCursor>? RemoteCursorChanged;
    public event EventHandler? RemoteCursorHidden;
    public event EventHandler<string>? ClipboardReceived;

    /// <summary>
    /// Every input and feature method writes here, from any thread. RunUserActionsAsync reads it,
    /// and the writer's finally and CleanupAsync drain it to cancel tracked completions.
    /// </summary>
    private readonly Channel<UserAction> _userActionChannel = Channel.CreateUnbounded<UserAction>();
    /// <summary>
    /// Carries finished wire bytes from the server and action loops to RunWriterAsync, which is the
    /// only reader.
    /// </summary>
    private readonly Channel<WriteRequest> _writeChannel = Channel.CreateUnbounded<WriteRequest>(new UnboundedChannelOptions
    {
        SingleReader = true, // Used only by the writer
    });
    /// <summary>
    /// Lets only one write touch _framed at a time: each write in the writer loop and the shutdown
    /// message in TrySendShutdownAsync.
    /// </summary>
    private readonly SemaphoreSlim _writeGate = new(1, 1);
    /// <summary>
    /// Guards the session against its concurrent users: frame processing, action processing,
    /// frame-length search, disposal and property reads.
    /// </summary>
    private readonly object _sessionLock = new();
    /// <summary>
    /// Reused buffer for region copies. It only grows, to the largest region rendered so far, and
    /// lives as long as this object.
    /// </summary>
    private byte[] _bgraScratch = Array.Empty<byte>();

    // Wall-clock anchor for the stage-coalescing pacer.
    private readonly Stopwatch _stageWatch = Stopwatch.StartNew();

    /// <summary>
    /// Both arguments are required. Settings are read at connect time, and a few
    /// (ResolutionQuality) are also written back later.
    /// </summary>
    public VncSession(IRenderer renderer, VncSessionSettings settings)
    {
        _renderer = renderer ?? throw new ArgumentNullException(nameof(renderer));
        _settings = settings ?? throw new ArgumentNullException(nameof(settings));
    }

    /// <summary>
    /// Connects to the configured VNC server with the configured authentication method.
    /// </summary>
    public async Task ConnectAsync(CancellationToken cancellationToken = default)
    {
        // A disposed session refuses to connect, and only a Disconnected session may connect; a
        // FailedToConnect state first needs DisconnectAsync.
        ObjectDisposedException.ThrowIf(_disposed, this);
        if (State != SessionState.Disconnected)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.InvalidState,
                $"Cannot connect while in {State} state.",
                isFatal: true));
        }

        // A loop that ended the previous session left its transport and session for cleanup. They
        // are released here before a new transport is created.
        if (_cleanupPending)
        {
            await CleanupAsync().ConfigureAwait(false);
        }

        // Checked before any network activity, alongside the iDRAC and variant checks below, so
        // invalid combinations fail fast without opening a connection.
        if (_settings.TransportFactory is not null
            && _settings.PreferredEncoding == VncEncoding.ArdAvc)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.InvalidState,
                "ARD AVC cannot be used with a custom transport: its video runs"
                + " over a separate UDP flow to the server, which a tunnelled"
                + " connection cannot carry.",
                isFatal: true));
        }

        ValidateIDracSettings();
        ValidateVariantSettings();

        // Captured for a potential ARD handshake before the connection starts.
        var ardSettings = ArdHandshakeSettings.Capture(_settings);

        var authentication = new VncAuthentication(_settings);
        // Linked to the caller's token and published in the field so DisconnectAsync can cancel
        // this attempt through CancelConnectAsync.
        using var connectCancellation = CancellationTokenSource.CreateLinkedTokenSource(cancellationToken);
        _connectCancellationTokenSource = connectCancellation;
        var handshakeComplete = false;
        try
        {
            State = SessionState.Connecting;
            // The task is stored before it is awaited so CancelConnectAsync can wait for the
            // handshake to finish unwinding.
            var handshake = ConnectCoreAsync(authentication, ardSettings, connectCancellation.Token);
            _connectTask = handshake;
            await handshake.ConfigureAwait(false);
            handshakeComplete = true;

            // A disconnect during the handshake owns the state transition.
            if (ReferenceEquals(_connectCancellationTokenSource, connectCancellation)
                && State == SessionState.Connecting)
            {
                State = SessionState.Connected;
            }
        }
        catch (Exception ex)
        {
            // The error is mapped before the ownership test so the same error can be raised and
            // wrapped below.
            var error = VncErrorMapper.FromException(ex, isFatal: true, _transportEstablished);

            // An owner-requested disconnect already publishes Disconnecting and later
            // Disconnected.
            if (ReferenceEquals(_connectCancellationTokenSource, connectCancellation))
            {
                // ConnectCoreAsync already cleans up after its own failures. This cleanup covers
                // only a failure after the handshake returned, when the loops are already running.
                if (handshakeComplete)
                {
                    await CleanupAsync().ConfigureAwait(false);
                }

                // A disconnect that took over during cleanup has moved State on, so
                // FailedToConnect is set only from Connecting or Connected.
                if (State is SessionState.Connecting or SessionState.Connected)
                {
                    State = SessionState.FailedToConnect;
                }

                // Checked again because the cleanup above was awaited, and a concurrent disconnect
                // may have taken over during it.
                if (ReferenceEquals(_connectCancellationTokenSource, connectCancellation))
                {
                    ErrorOccurred?.Invoke(this, error);
                }
            }

            // Cancellation by the caller is rethrown carrying the caller's token. Cancellation
            // from a disconnect falls through and is rethrown as is.
            if (ex is OperationCanceledException && cancellationToken.IsCancellationRequested)
            {
                throw new OperationCanceledException("The connection attempt was cancelled.", ex, cancellationToken);
            }

            if (ex is OperationCanceledException or SessionException)
            {
                throw;
            }

            throw new SessionException(error);
        }
        finally
        {
            // Clears the fields only while they still point at this attempt, so a newer attempt's
            // source and task are not wiped.
            if (ReferenceEquals(_connectCancellationTokenSource, connectCancellation))
            {
                _connectTask = null;
                _connectCancellationTokenSource = null;
            }
        }
    }

    private async Task ConnectCoreAsync(
        VncAuthentication authentication,
        ArdHandshakeSettings ardSettings,
        CancellationToken cancellationToken)
    {
        try
        {
            cancellationToken.ThrowIfCancellationRequested();
            // Without a custom factory the default is a plain TCP transport to the configured
            // address and port.
            _transport = _settings.TransportFactory?.Invoke() ?? new TcpSessionTransport(_settings.ServerAddress, _settings.Port);

            if (_transport is UltraVncRepeaterTransport repeaterTransport)
            {
                // The host compares case-insensitively and the port must match exactly. Any
                // mismatch fails before the transport connects.
                if (!string.Equals(
                        _settings.ServerAddress,
                        repeaterTransport.TargetHost,
                        StringComparison.OrdinalIgnoreCase)
                    || _settings.Port != repeaterTransport.TargetPort)
                {
                    throw new SessionException(new SessionError(
                        SessionErrorKind.InvalidState,
                        "The repeater destination must match VncSessionSettings.ServerAddress and Port so TLS validates the intended VNC server.",
                        isFatal: true));
                }
            }

            // Closing the transport on cancellation is what unblocks a read or write that is stuck
            // in the handshake. The registration ends with this method.
            using var abortRegistration = cancellationToken.Register(
                state => ((ISessionTransport)state!).Close(),
                _transport);
            var stream = await _transport.ConnectAsync(cancellationToken).ConfigureAwait(false);
            _transportEstablished = true;
            _framed = new Framed<Stream>(stream);

            // Built before the first read so iDRAC console messages mixed into the handshake can
            // be filtered from the start.
            CreateIDracFilter();

            var picker = authentication.CreatePicker();
            // The server-key approval hook is supplied at construction.
            var approvesServerKeys = _settings.ServerRsaKeyValidationCallback is not null;
            var selector = string.IsNullOrEmpty(_settings.DsmPluginPath)
                ? SecuritySelector.NewIronSecuritySelector(approvesServerKeys, picker)
                : SecuritySelector.NewIronSecuritySelectorWithDsmPlugin(approvesServerKeys, picker);

            // Sent only when blob text is configured, with the configured id.
            PreconnectionBlobV2? preconnectionBlob = string.IsNullOrEmpty(_settings.PreConnectionBlob)
                ? null
                : PreconnectionBlobV2.New(_settings.PreConnectionBlobId, _settings.PreConnectionBlob);

            var clientInitConfig = CreateClientInit(_settings, ardSettings);
            using var connector = ClientConnector.NewWithClientInitOptions(selector, preconnectionBlob, clientInitConfig);

            using var writeBuf = WriteBuf.New();
            if (_transport is UltraVncRepeaterTransport repeater)
            {
                // With a preconnection blob, its message precedes the
                // repeater prelude completion.
                if (preconnectionBlob is not null)
                {
                    // With a repeater and a blob, the connector's first output (the blob) is
                    // written before the repeater prelude is completed.
                    connector.StepNoInput(writeBuf);
                    await _framed.Write(writeBuf.Filled()).ConfigureAwait(false);
                }

                await repeater.CompletePreludeAsync(cancellationToken).ConfigureAwait(false);
            }

            // Stays false until EnforceDsmRequirement sees a negotiated security type; after that
            // the check is skipped.
            var dsmRequirementChecked = false;
            while (true)
            {
                cancellationToken.ThrowIfCancellationRequested();

                var connectorState = connector.State;
                // Credentials are supplied without reading or writing, then the loop re-reads the
                // connector state.
                if (connectorState.EnumType == ClientConnectorStateEnum.CredentialsRequired)
                {
                    await authentication.ProvideCredentialsAsync(connector, cancellationToken).ConfigureAwait(false);
                    continue;
                }

                // Runs before every connector read, so iDRAC frames are consumed and answered
                // before the connector sees the stream.
                await DrainIDracMessagesAsync().ConfigureAwait(false);

                // One buffer is reused for every step and emptied first, so each write carries
                // only that step's output.
                writeBuf.Clear();

                // A frame hint means the connector needs server bytes of that shape. No hint means
                // it can act on its own, approve a key, or produce output.
                var frameInfo = connector.NextFrameInfo();
                if (frameInfo is not null)
                {
                    var lengthBasedResponse = await _framed.ReadNextFrame(frameInfo).ConfigureAwait(false);
                    connector.Step(lengthBasedResponse, writeBuf);
                }
                else
                {
                    // A pending server RSA key goes to the application's
                    // approval callback before the connector continues.
                    if (connector.PendingServerRsaKey is { } pendingKey)
                    {
                        await ApproveServerRsaKeyAsync(connector, pendingKey, cancellationToken)
                            .ConfigureAwait(false);
                        // Loops back to re-read the connector state, since approval produced no
                        // output.
                        continue;
                    }

                    connector.StepNoInput(writeBuf);
                }
                // Runs after every step, so a security selection that the authentication settings
                // forbid stops the handshake as soon as it appears.
                authentication.ValidateInitialSelection(connector);
                if (!dsmRequirementChecked)
                {
                    dsmRequirementChecked = EnforceDsmRequirement(connector);
                }

                cancellationToken.ThrowIfCancellationRequested();
                // Flushes this step's output, which may be empty, before the state is read.
                await _framed.Write(writeBuf.Filled()).ConfigureAwait(false);

                connectorState = connector.State;
                if (connectorState.EnumType == ClientConnectorStateEnum.Connected)
                {
                    // The connected payload is disposed when this block exits, after the session
                    // has been built from it.
                    using var connectedResult = FfiRequired(connectorState.Connected, "connected-state payload");
                    await InitializeSessionAsync(connectedResult, ardSettings, cancellationToken).ConfigureAwait(false);
                    break;
                }
                else if (connectorState.EnumType == ClientConnectorStateEnum.TransportUpgradeRequired)
                {
                    // The loop keeps going on the upgraded stream, since _framed now points at it.
                    await PerformTransportUpgradeAsync(connector, cancellationToken).ConfigureAwait(false);
                }
                else if (connectorState.EnumType == ClientConnectorStateEnum.Failed)
                {
                    throw new SessionException(new SessionError(
                        SessionErrorKind.AuthenticationFailed,
                        "Authentication failed or the connection was rejected by the server.",
                        isFatal: true));
                }
            }

            cancellationToken.ThrowIfCancellationRequested();
        }
        catch (Exception ex)
        {
            // Whatever failed, a cancelled token turns the result into OperationCanceledException
            // after cleanup, so a disconnect during the handshake never surfaces as an
            // authentication or transport error.
            if (cancellationToken.IsCancellationRequested)
            {
                await CleanupAsync().ConfigureAwait(false);
                throw new OperationCanceledException("The connection attempt was cancelled.", ex, cancellationToken);
            }

            // A security-selection refusal recorded by the authentication object takes precedence
            // over the exception's own mapping.
            var error = authentication.SelectionError
                ?? VncErrorMapper.FromException(ex, isFatal: true, _transportEstablished);
            await CleanupAsync().ConfigureAwait(false);
            // A SessionException is rethrown unchanged only when no selection error replaced it.
            // Everything else is wrapped in the chosen error.
            if (ex is SessionException && authentication.SelectionError is null)
            {
                throw;
            }

            throw new SessionException(error);
        }
    }

    private async Task PerformTransportUpgradeAsync(
        ClientConnector connector,
        CancellationToken cancellationToken)
    {
        // The connector must report a security type while it asks for an upgrade; without one, no
        // upgrader can be chosen.
        var securityType = (VncSecurityType)(connector.SecurityType
            ?? throw new SessionException(new SessionError(
                SessionErrorKind.HandshakeFailed,
                "Transport upgrade was requested but the connector reported no security type.",
                isFatal: true))).Value;

        // The inner stream is taken together with any bytes the framer already read. Those bytes
        // belong to the old transport and could not be replayed through the upgraded one.
        var (innerStream, unread) = _framed!.GetInner();

        // No buffered bytes may cross the upgrade boundary.
        if (unread.Count != 0)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.ProtocolError,
                $"Cannot upgrade transport: {unread.Count} unread byte(s) are buffered before the upgrade boundary.",
                isFatal: true));
        }

        var upgrader = SelectUpgrader(securityType);
        if (upgrader is null)
        {
            // A DSM security type with no plugin path gets its own message pointing at the
            // setting; every other unmatched type gets the generic one.
            if (securityType == VncSecurityType.DsmPlugin && string.IsNullOrEmpty(_settings.DsmPluginPath))
            {
                throw new SessionException(new SessionError(
                    SessionErrorKind.InvalidState,
                    $"The server requires a UltraVNC DSM encryption plugin (security type {(byte)securityType}), " +
                    "but no plugin is configured. Set VncSessionSettings.DsmPluginPath to the DSM plugin DLL " +
                    "(e.g. SecureVNCPlugin64.dsm).",
                    isFatal: true));
            }

            throw new SessionException(new SessionError(
                SessionErrorKind.TransportUpgradeFailed,
                $"No transport upgrader is registered for security type {securityType} ({(byte)securityType}).",
                isFatal: true));
        }

        var context = new VncTransportUpgradeContext(securityType, _settings.ServerAddress);
        if (securityType == VncSecurityType.RsaAes)
        {
            // RSA-AES needs the connector's RA2 cipher passed along to the upgrader.
            context.Ra2Cipher = connector.GetRa2Cipher()
                ?? throw new SessionException(new SessionError(
                    SessionErrorKind.ProtocolError,
                    "RSA-AES transport upgrade was requested but the connector produced no RA2 cipher.",
                    isFatal: true));
        }

        var upgradedStream = await upgrader.UpgradeAsync(innerStream, context, cancellationToken).ConfigureAwait(false);

        _framed = new Framed<Stream>(upgradedStream);
        _upgradedStream = upgradedStream;

        // The connector is told only after the new framer is in place, so its next step already
        // reads and writes through the upgraded stream.
        connector.MarkTransportAsUpgraded();
    }

    /// <summary>
    /// Hands a captured server RSA key to the embedding application's approval
    /// callback and gives the connector its decision. Without a callback, or on
    /// denial, the connection is aborted before any credential exchange.
    /// </summary>
    private async Task ApproveServerRsaKeyAsync(
        ClientConnector connector,
        ServerRsaKey pendingKey,
        CancellationToken cancellationToken)
    {
        // The modulus and exponent are cloned so the callback keeps arrays that outlive the
        // connector's key object.
        var key = new VncServerRsaKey(pendingKey.Modulus().Clone(), pendingKey.PublicExponent().Clone());
        var callback = _settings.ServerRsaKeyValidationCallback;
        // Without a callback, approved stays false and the key is rejected; the callback is never
        // awaited in that case.
        var approved = callback is not null
            && await VncAuthentication.AwaitCallbackAsync(callback(key, cancellationToken), cancellationToken)
                .ConfigureAwait(false);
        // Cancellation during the callback wins over its answer, so a disconnect is never reported
        // as a rejected key.
        cancellationToken.ThrowIfCancellationRequested();
        if (!approved)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.ServerKeyRejected,
                "The server's RSA public key was not trusted; the connection was aborted.",
                isFatal: true));
        }

        connector.ApproveServerKey();
    }

    /// <summary>
    /// When a DSM encryption plugin is configured and
    /// <see cref="VncSessionSettings.RequireDsmPlugin"/> is set, the connection
    /// proceeds under DSM or fails. Returns whether the security type is final.
    /// </summary>
    private bool EnforceDsmRequirement(ClientConnector connector)
    {
        // Returns true (no more checks) unless both a plugin path and RequireDsmPlugin are set.
        if (string.IsNullOrEmpty(_settings.DsmPluginPath) || !_settings.RequireDsmPlugin)
        {
            return true;
        }

        var securityType = connector.SecurityType;
        // No security type yet: false asks the handshake loop to check again after the next step.
        if (securityType is null)
        {
            return false;
        }

        var negotiated = (VncSecurityType)securityType.Value;
        if (negotiated != VncSecurityType.DsmPlugin)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.TransportUpgradeFailed,
                $"A DSM encryption plugin is configured but the server negotiated {negotiated} " +
                "instead of a DSM plugin type — refusing to connect unencrypted. Set " +
                "VncSessionSettings.RequireDsmPlugin = false to allow connecting without DSM.",
                isFatal: true));
        }

        return true;
    }

    /// <summary>
    /// Upgraders the app registers are tried first, in registration order. Then the built-in TLS
    /// and RA2 upgraders, and the DSM upgrader only when a plugin path is configured. New built-in
    /// instances are created on every call.
    /// </summary>
    private IVncTransportUpgrader? SelectUpgrader(VncSecurityType securityType)
    {
        foreach (var registered in _settings.TransportUpgraders)
        {
            if (registered.CanUpgrade(securityType))
            {
                return registered;
            }
        }

        var tlsUpgrader = new TlsTransportUpgrader(_settings.CertificateValidationCallback);
        if (tlsUpgrader.CanUpgrade(securityType))
        {
            return tlsUpgrader;
        }

        var ra2Upgrader = new Ra2TransportUpgrader();
        if (ra2Upgrader.CanUpgrade(securityType))
        {
            return ra2Upgrader;
        }

        if (!string.IsNullOrEmpty(_settings.DsmPluginPath))
        {
            var dsmUpgrader = new DsmTransportUpgrader(_settings.DsmPluginPath, _settings.Password);
            if (dsmUpgrader.CanUpgrade(securityType))
            {
                return dsmUpgrader;
            }
        }

        return null;
    }

    /// <summary>
    /// Returns early while a disconnect is already running, or when already disconnected with
    /// nothing left to clean. A loop-ended session with _cleanupPending still gets cleaned up.
    /// </summary>
    public async Task DisconnectAsync()
    {
        if (State == SessionState.Disconnecting
            || (State == SessionState.Disconnected && !_cleanupPending))
        {
            return;
        }

        try
        {
            try
            {
                // Disconnecting is published first. ConnectAsync sees that its state moved on and
                // does not overwrite it with FailedToConnect or Connected.
                State = SessionState.Disconnecting;
            }
            finally
            {
                // Aborting the transport is what releases a blocked handshake;
                // cleanup must wait for that boundary.
                await CancelConnectAsync().ConfigureAwait(false);
            }
        }
        finally
        {
            try
            {
                // Runs even if cancelling the handshake failed. The outer finally then publishes
                // Disconnected whether or not cleanup threw.
                await CleanupAsync().ConfigureAwait(false);
            }
            finally
            {
                State = SessionState.Disconnected;
            }
        }
    }

    private async Task CancelConnectAsync()
    {
        // The task is read before cancelling, because ConnectAsync's finally clears the field once
        // the attempt ends.
        var connectTask = _connectTask;

        try
        {
            _connectCancellationTokenSource?.Cancel();
        }
        catch (ObjectDisposedException)
        {
            // The connect attempt already finished and disposed its source.
        }
        finally
        {
            if (connectTask is not null)
            {
                // Awaiting the task makes sure the handshake has released the transport before
                // CleanupAsync touches it. Its expected exceptions are swallowed here, and any
                // other exception propagates out of DisconnectAsync.
                try
                {
                    await connectTask.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                    // Cancellation is the expected outcome here.
                }
                catch (SessionException)
                {
                    // Already published by the connect lifecycle.
                }
            }
        }
    }

    /// <summary>
    /// Sends a VNC named key event to the server.
    /// </summary>
    /// <param name="namedKey">The named key enum value</param>
    /// <param name="location">The key location (Left or Right) for modifiers - only used for modifier keys</param>
    /// <param name="isDown">True for key-down, false for key-up</param>
    public void SendNamedKeyEvent(Daldevel.IronVnc.NamedKey namedKey, Daldevel.IronVnc.KeyLocation location, bool isDown)
    {
        // Input methods share one pattern: silently dropped unless Connected, key or action built
        // on the caller's thread, TryWrite result ignored, and build failures raised as a
        // non-fatal TransportFailure.
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            var key = KeyCreator.FromNamedKey(namedKey, location);
            var action = new UserAction
            {
                ActionType = UserActionType.Key,
                KeyData = (isDown, key),
            };
            _userActionChannel.Writer.TryWrite(action);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                $"Failed to send named key event ({namedKey}): {ex.Message}",
                exception: ex);
        }
    }

    public void SendKeyEvent(uint keysym, bool isDown)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            var key = KeyCreator.FromKeysym(keysym);
            var action = new UserAction
            {
                ActionType = UserActionType.Key,
                KeyData = (isDown, key),
            };
            _userActionChannel.Writer.TryWrite(action);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                $"Failed to send key event (keysym=0x{keysym:X}): {ex.Message}",
                exception: ex);
        }
    }

    public void SendMouseMove(int x, int y)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            // Coordinates go as doubles and become ushort in the action loop, so callers should
            // pass 0..65535.
            var action = new UserAction
            {
                ActionType = UserActionType.PointerMoved,
                PointerMovedData = ((double)x, (double)y),
            };
            _userActionChannel.Writer.TryWrite(action);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to send mouse move: " + ex.Message,
                exception: ex);
        }
    }

    public void SendMouseButton(int button, bool isDown)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            // 0 is left, 1 middle and 2 right; any other number falls back to left rather than
            // being rejected.
            var mouseButton = button switch
            {
                0 => Daldevel.IronVnc.MouseButton.Left,
                1 => Daldevel.IronVnc.MouseButton.Middle,
                2 => Daldevel.IronVnc.MouseButton.Right,
                _ => Daldevel.IronVnc.MouseButton.Left
            };

            var action = new UserAction
            {
                ActionType = UserActionType.MouseButton,
                MouseButtonData = (isDown, mouseButton),
            };
            _userActionChannel.Writer.TryWrite(action);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to send mouse button: " + ex.Message,
                exception: ex);
        }
    }

    /// <summary>
    /// Sends a vertical mouse-wheel movement. Positive <paramref name="delta"/> scrolls up.
    /// </summary>
    public void SendMouseWheel(int delta)
    {
        // The int overload is vertical only; its delta goes to deltaY with a zero horizontal
        // component.
        SendMouseWheel(0d, delta);
    }

    /// <summary>
    /// Sends a mouse-wheel movement on either axis.
    /// </summary>
    /// <param name="deltaX">Horizontal movement (positive is right).</param>
    /// <param name="deltaY">Vertical movement (positive is up).</param>
    public void SendMouseWheel(double deltaX, double deltaY)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        // A move with no motion on either axis is dropped before it is queued.
        if (deltaX == 0d && deltaY == 0d)
        {
            return;
        }

        try
        {
            var action = new UserAction
            {
                ActionType = UserActionType.MouseWheel,
                MouseWheelData = (deltaX, deltaY),
            };
            _userActionChannel.Writer.TryWrite(action);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to send mouse wheel: " + ex.Message,
                exception: ex);
        }
    }

    public void SendClipboardText(string text)
    {
        // Empty or null text is dropped silently, like input while disconnected.
        if (State != SessionState.Connected || string.IsNullOrEmpty(text))
        {
            return;
        }

        try
        {
            // The route is decided under _sessionLock so it sees one snapshot of
            // the negotiation state. Each send clears any previously staged text.
            var failure = default(string?);
            lock (_sessionLock)
            {
                // Cleared under the lock so a Request answering an earlier Notify can never send
                // stale text after a new copy.
                _pendingExtendedText = null;

                UserAction? action;
                switch (SelectClipboardTextRoute(
                    text, _isArd, _extendedTextAvailable, _extendedProvideAvailable,
                    _extendedNotifyAvailable, _extendedRequestAvailable, _extendedTextMaxSize))
                {
                    case ClipboardTextRoute.Legacy:
                        action = new UserAction
                        {
                            ActionType = UserActionType.SendClipboardText,
                            ClipboardText = text,
                        };
                        break;

                    case ClipboardTextRoute.Provide:
                        action = new UserAction
                        {
                            ActionType = UserActionType.ReadyAction,
                            ReadyAction = BuildTextProvide(EncodeExtendedText(text)),
                        };
                        break;

                    case ClipboardTextRoute.Notify:
                        action = new UserAction
                        {
                            ActionType = UserActionType.ReadyAction,
                            ReadyAction = BuildTextNotify(),
                        };
                        // Staged only after the Notify action is built. If queueing fails below,
                        // the staged bytes are cleared again.
                        _pendingExtendedText = EncodeExtendedText(text);
                        break;

                    default:
                        action = null;
                        // The message tells a server that never negotiated extended Text apart
                        // from one whose size or actions are too limited.
                        failure = !_extendedTextAvailable
                            ? "The server has not negotiated extended clipboard Text, so this Unicode text cannot be pasted."
                            : "The server's extended clipboard cannot receive this Unicode text with its advertised size and action limits.";
                        break;
                }

                if (action is { } queuedAction && !TryQueueClipboardTextAction(queuedAction, "clipboard text"))
                {
                    failure = "The VNC connection is not accepting clipboard writes.";
                    _pendingExtendedText = null;
                }
            }

            // Raised after the lock is released, so handlers that call back into the session
            // cannot deadlock on _sessionLock.
            if (failure is { } message)
            {
                RaiseError(SessionErrorKind.ClipboardFailed, isFatal: false, message);
            }
        }
        catch (Exception ex)
        {
            // Also catches the strict encoder's exception for text with an unpaired surrogate.
            RaiseError(SessionErrorKind.ClipboardFailed, isFatal: false,
                "Failed to send clipboard text: " + ex.Message, ex);
        }
    }

    public void SendArdScrollWheel(
        short deltaX,
        short deltaY,
        int pointDeltaX,
        int pointDeltaY,
        uint scrollPhase,
        uint momentumPhase,
        uint scrollCount,
        uint flags)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            // All eight values are queued, but the action loop forwards only the two short deltas,
            // the point deltas (cast to uint), the two phases, the count and the flags, filling
            // the other wire fields with zeros.
            var action = new UserAction
            {
                ActionType = UserActionType.ArdScrollWheel,
                ArdScrollWheelData = new ArdScrollWheelData(
                    deltaX,
                    deltaY,
                    pointDeltaX,
                    pointDeltaY,
                    scrollPhase,
                    momentumPhase,
                    scrollCount,
                    flags),
            };
            _userActionChannel.Writer.TryWrite(action);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to send scroll wheel: " + ex.Message,
                exception: ex);
        }
    }

    /// <summary>
    /// Sends Ctrl+Alt+Delete (left Control, left Alt/Option, then Delete).
    /// </summary>
    public void SendCtrlAltDelete()
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            // All three keys are created before anything is queued, so a failed conversion sends
            // nothing.
            var leftCtrl = KeyCreator.FromNamedKey(Daldevel.IronVnc.NamedKey.Control, Daldevel.IronVnc.KeyLocation.Left);
            var leftAlt = KeyCreator.FromNamedKey(Daldevel.IronVnc.NamedKey.Alt, Daldevel.IronVnc.KeyLocation.Left);
            var del = KeyCreator.FromNamedKey(Daldevel.IronVnc.NamedKey.Delete, Daldevel.IronVnc.KeyLocation.Standard);

            var pressCtrl = new UserAction { ActionType = UserActionType.Key, KeyData = (true, leftCtrl) };
            var pressAlt = new UserAction { ActionType = UserActionType.Key, KeyData = (true, leftAlt) };
            var pressDel = new UserAction { ActionType = UserActionType.Key, KeyData = (true, del) };
            var releaseDel = new UserAction { ActionType = UserActionType.Key, KeyData = (false, del) };
            var releaseAlt = new UserAction { ActionType = UserActionType.Key, KeyData = (false, leftAlt) };
            var releaseCtrl = new UserAction { ActionType = UserActionType.Key, KeyData = (false, leftCtrl) };

            // Six separate queue writes in press-then-reverse-release order. Other input queued by
            // other threads in between can interleave with them.
            _userActionChannel.Writer.TryWrite(pressCtrl);
            _userActionChannel.Writer.TryWrite(pressAlt);
            _userActionChannel.Writer.TryWrite(pressDel);
            _userActionChannel.Writer.TryWrite(releaseDel);
            _userActionChannel.Writer.TryWrite(releaseAlt);
            _userActionChannel.Writer.TryWrite(releaseCtrl);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to send Ctrl+Alt+Delete: " + ex.Message, exception: ex);
        }
    }

    /// <summary>Sends Alt+F4 (left Alt, then F4).</summary>
    public void SendAltF4()
    {
        SendChord(
            (Daldevel.IronVnc.NamedKey.Alt, Daldevel.IronVnc.KeyLocation.Left),
            (Daldevel.IronVnc.NamedKey.F4, Daldevel.IronVnc.KeyLocation.Standard));
    }

    /// <summary>
    /// Sends Ctrl+Escape (left Control, then Escape) — the Windows Start menu
    /// chord, which a host OS usually owns before it reaches the client.
    /// </summary>
    public void SendCtrlEscape()
    {
        SendChord(
            (Daldevel.IronVnc.NamedKey.Control, Daldevel.IronVnc.KeyLocation.Left),
            (Daldevel.IronVnc.NamedKey.Escape, Daldevel.IronVnc.KeyLocation.Standard));
    }

    /// <summary>
    /// Sends a chord of named keys: every key pressed in order, then released in
    /// reverse order.
    /// </summary>
    private void SendChord(params (Daldevel.IronVnc.NamedKey Key, Daldevel.IronVnc.KeyLocation Location)[] keys)
    {
        // Every key is converted before any is queued, so a conversion failure never leaves a key
        // pressed on the server.
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            var ffiKeys = new Daldevel.IronVnc.Key[keys.Length];
            for (var i = 0; i < keys.Length; i++)
            {
                ffiKeys[i] = KeyCreator.FromNamedKey(keys[i].Key, keys[i].Location);
            }

            for (var i = 0; i < ffiKeys.Length; i++)
            {
                _userActionChannel.Writer.TryWrite(
                    new UserAction { ActionType = UserActionType.Key, KeyData = (true, ffiKeys[i]) });
            }

            // Released in reverse order. For Alt+F4 the server sees Alt down, F4 down, F4 up, Alt
            // up.
            for (var i = ffiKeys.Length - 1; i >= 0; i--)
            {
                _userActionChannel.Writer.TryWrite(
                    new UserAction { ActionType = UserActionType.Key, KeyData = (false, ffiKeys[i]) });
            }
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to send key chord: " + ex.Message, exception: ex);
        }
    }

    public void Dispose()
    {
        if (_disposed)
        {
            return;
        }

        // Blocks the calling thread until the disconnect and cleanup complete. _disposed is set
        // only afterwards.
        DisconnectAsync().Wait();
        _disposed = true;
        GC.SuppressFinalize(this);
    }

    // ── Handshake and session setup ──────────────────────────────────────────

    private static bool IsUltraVncServer(VncSecurityType securityType)
    {
        // Ultra, MsLogonIII and raw security bytes 113 to 115 all count as UltraVNC. Chat, file
        // transfer and desktop switching depend on this test.
        return securityType == VncSecurityType.Ultra
            || (byte)securityType is >= 113 and <= 115
            || securityType == VncSecurityType.MsLogonIII;
    }

    internal static ClientInitConfig CreateClientInit(VncSessionSettings settings, ArdHandshakeSettings ardSettings)
    {
        // Only the shared flag and, when one is configured, the ARD session target go into
        // ClientInit.
        var config = ClientInitConfig.New();
        config.Shared = settings.SharedDesktop;
        if (ardSettings.SessionTarget is { } target)
        {
            config.SetArdSessionTarget(ToArdSelectionTarget(target));
        }

        return config;
    }

    internal static ArdSessionSelectionTarget ToArdSelectionTarget(ArdSessionTarget target)
    {
        // Unknown target values throw rather than defaulting.
        return target switch
        {
            ArdSessionTarget.AskToShare => ArdSessionSelectionTarget.AskToShare,
            ArdSessionTarget.VirtualDisplay => ArdSessionSelectionTarget.VirtualDisplay,
            ArdSessionTarget.Console => ArdSessionSelectionTarget.Console,
            _ => throw new ArgumentOutOfRangeException(nameof(target), target, "Unknown ARD session target."),
        };
    }

    internal static Daldevel.IronVnc.ArdPasteboardMode ToIronVncPasteboardMode(ArdPasteboardMode mode)
    {
        return mode switch
        {
            ArdPasteboardMode.Sync => Daldevel.IronVnc.ArdPasteboardMode.Sync,
            ArdPasteboardMode.Manual => Daldevel.IronVnc.ArdPasteboardMode.Manual,
            _ => throw new ArgumentOutOfRangeException(nameof(mode), mode, "Unknown ARD pasteboard mode."),
        };
    }

    internal static void RequireArdSessionEncryption(bool requested, bool upgraded)
    {
        // Only the case where encryption was requested but no upgrade happened fails. Unrequested
        // encryption that happened anyway is accepted.
        if (requested && !upgraded)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.EncryptionFailed,
                "ARD session encryption was requested but the server does not support it.",
                isFatal: true));
        }
    }

    private static EncodingId ToEncodingId(VncEncoding encoding)
    {
        // Values not listed here, including Raw, map to the raw encoding id. Auto never reaches
        // this method.
        return encoding switch
        {
            VncEncoding.ArdAvc => EncodingId.ArdAvc(),
            VncEncoding.ArdMvs => EncodingId.ArdMvs(),
            VncEncoding.ArdMvsThousands => EncodingId.ZlibThousands(),
            VncEncoding.ArdMvs16Gray => EncodingId.Zlib16gray(),
            VncEncoding.ArdMvsHalftone => EncodingId.ZlibHalftone(),
            VncEncoding.Zlib => EncodingId.Zlib(),
            VncEncoding.Hextile => EncodingId.Hextile(),
            VncEncoding.Tight => EncodingId.Tight(),
            VncEncoding.TightPng => EncodingId.TightPng(),
            VncEncoding.Zrle => EncodingId.Zrle(),
            VncEncoding.Rre => EncodingId.Rre(),
            VncEncoding.CoRre => EncodingId.CoRre(),
            _ => EncodingId.RawEncoding(),
        };
    }

    private void ApplyEncodings(SessionBuilder builder, ProtocolVersion protocolVersion)
    {
        var selection = EncodingSelection.New();
        // Auto adds no explicit encoding, leaving the selection's own defaults.
        if (_settings.PreferredEncoding != VncEncoding.Auto)
        {
            selection.AddEncoding(ToEncodingId(_settings.PreferredEncoding));
        }

        selection.Vmware = _settings.Variant == VncServerVariant.Vmrc;
        selection.Qemu = _settings.Variant == VncServerVariant.Qemu;
        // Cursor updates are only switched off here; when requested, the selection's default is
        // left untouched.
        if (!_settings.RequestCursorUpdates)
        {
            selection.Cursor = false;
        }

        if (_settings.PreferredEncoding == VncEncoding.ArdAvc)
        {
            selection.ArdAvc = true;
        }

        if (_settings.JpegQuality is { } jpegQuality)
        {
            // Out-of-range quality or compression throws during session setup, which fails the
            // connection through ConnectCoreAsync's error mapping.
            if (jpegQuality is < 0 or > 9)
            {
                throw new ArgumentOutOfRangeException("JpegQuality", jpegQuality, "JPEG quality must be within 0..9.");
            }

            selection.JpegQuality = (byte)jpegQuality;
        }

        if (_settings.CompressionLevel is { } compressionLevel)
        {
            if (compressionLevel is < 0 or > 9)
            {
                throw new ArgumentOutOfRangeException("CompressionLevel", compressionLevel, "Compression level must be within 0..9.");
            }

            selection.CompressionLevel = (byte)compressionLevel;
        }

        // The protocol version goes along with the selection, so the advertised encodings can
        // depend on it.
        builder.WithEncodingSelection(selection, protocolVersion);
    }

    private static uint ToUltraDisplayFlags(UltraVncDisplayMode mode)
    {
        // Unlisted modes fall back to the Display flag.
        return mode switch
        {
            UltraVncDisplayMode.VirtualDisplay => SessionBuilder.UltraDisplayModeVirtual(),
            UltraVncDisplayMode.Extend => SessionBuilder.UltraDisplayModeExtend(),
            UltraVncDisplayMode.ExtendOnly => SessionBuilder.UltraDisplayModeExtendOnly(),
            _ => SessionBuilder.UltraDisplayModeDisplay(),
        };
    }

    private void ApplySourcePixelFormat(SessionBuilder builder)
    {
        // HighColor selects one fixed 16-bit layout; every other depth selects the 32-bit layout.
        if (_settings.ColorDepth == VncColorDepth.HighColor)
        {
            builder.WithSourcePixelFormat(16, 16, false, true, 31, 63, 31, 11, 5, 0);
            return;
        }

        builder.WithSourcePixelFormat(32, 24, false, true, 255, 255, 255, 16, 8, 0);
    }

    private async Task InitializeSessionAsync(
        ClientConnectorStateConnected connected,
        ArdHandshakeSettings ardSettings,
        CancellationToken cancellationToken)
    {
        // Runs during the handshake, before the loops start, so nothing else touches _framed or
        // the builder here.
        var serverInit = connected.ServerInit;
        var builder = SessionBuilder.New(serverInit);
        var protocolVersion = connected.Version;
        builder.WithPreset(Preset.NewRfbext());
        builder.WithPreset(Preset.NewRfc6143());
        ApplyEncodings(builder, protocolVersion);
        // The desktop size requested from the server is the renderer's current size, cast to
        // ushort, with the configured UltraVNC display flags.
        builder.WithDesktopSize((ushort)_renderer.Width, (ushort)_renderer.Height, ToUltraDisplayFlags(_settings.UltraVncDisplayMode));
        // ARD is recognised only by the negotiated protocol version, and the flag set here picks
        // the clipboard route and the resize capability.
        _isArd = protocolVersion.VersionConst == ProtocolVersionConst.Rfb3889;

        if (_isArd)
        {
            var authenticatedData = connected.AuthenticatedData
                ?? throw new SessionException(new SessionError(
                    SessionErrorKind.HandshakeFailed,
                    "ARD server negotiated but no authenticated session key was produced.",
                    isFatal: true));
            // The ARD sub-handshake runs on the same framed stream and may replace _framed with an
            // encrypted one before the session is built.
            var ardResult = await ConnectArdAsync(serverInit, authenticatedData, ardSettings, cancellationToken);
            builder.WithPreset(Preset.NewArdNegotiated(ardResult));
            // The builder is told to skip its initial framebuffer update request on ARD.
            builder.SkipInitialFramebufferUpdate();
            if (_settings.PreferredEncoding == VncEncoding.ArdAvc)
            {
                // Refused on every other platform before the AVC preset is added, and the
                // PlatformNotSupportedException fails the connection.
                if (!OperatingSystem.IsMacOS())
                {
                    throw new PlatformNotSupportedException(
                        "ARD AVC decoding requires the macOS VideoToolbox HEVC decoder; no decoder is available on this platform. Use VncEncoding.Auto or an ARD MVS encoding instead.");
                }

                builder.WithPreset(Preset.NewArdAvc(null));
                _settings.Log?.Invoke("ARD AVC: requested. Expect the server to send AVC settings, then an answer to our offer, before the video flow opens.");
            }
        }

        // Capabilities are recomputed for each connection. The file-transfer session always starts
        // closed.
        _chatAvailable = false;
        _fileTransferAvailable = false;
        var tightFileTransferRequested = false;
        _fileTransferSessionOpen = false;
        var securityType = (VncSecurityType)connected.Security.Value;
        // UltraVNC servers get chat and file transfer unconditionally. TightVNC gets file transfer
        // only if its preset can be built, and it is dropped again below if the built session
        // disagrees.
        if (IsUltraVncServer(securityType))
        {
            builder.WithPreset(Preset.NewUltra());
            _chatAvailable = true;
            _fileTransferAvailable = true;
        }
        else if (securityType == VncSecurityType.Tight)
        {
            try
            {
                builder.WithPreset(Preset.NewTight(serverInit, null));
                _fileTransferAvailable = true;
                tightFileTransferRequested = true;
            }
            catch (IronVncException exception)
            {
                _settings.Log?.Invoke("TightVNC extensions unavailable: " + exception.Message);
            }
        }

        // The variant preset comes before the iDRAC preset, which also turns chat on.
        // File-transfer providers are created before the pixel format closes the builder setup.
        ApplyVariantPreset(builder);
        ApplyIDracPreset(builder);
        InitializeFileTransfer();
        ApplySourcePixelFormat(builder);

        var buildResult = builder.Build();
        // The first poll handle returned by Build is used to drain events that are pending before
        // any frame arrives.
        var mustPoll = FfiRequired(buildResult.TakeMustPoll(), "initial polling state");
        _session = FfiRequired(buildResult.TakeSession(), "built session");
        _negotiatedSecurityType = securityType;
        _session.ResolutionQuality = ToIronVncQuality(_settings.ResolutionQuality);
        // TightVNC file transfer was only tentative: the built session reports whether the server
        // advertised any usable file-transfer messages.
        if (tightFileTransferRequested && !_session.FileTransferAvailable)
        {
            _fileTransferAvailable = false;
            _settings.Log?.Invoke("File transfer is unavailable: this TightVNC server advertises no supported file-transfer messages.");
        }

        // The handshake's iDRAC filter state passes into the session before the first poll, so
        // later iDRAC traffic is handled by the session itself.
        HandOverIDracFilter(_session);
        using var writeBuf = WriteBuf.New();
        // Polled without _sessionLock because no loop exists yet. The output is written even if
        // the poll reports termination, and then the failure is thrown.
        var pollResult = PollSessionEvents(mustPoll, writeBuf);
        await _framed!.Write(writeBuf.Filled());
        if (pollResult.Terminated)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.SessionTerminated,
                "Session terminated during initialization.",
                isFatal: true));
        }

        _readyToProcess = pollResult.ReadyToProcess;
        // Only after the first PollEnd value is stored do the loops start, since the server loop
        // needs it for frame-length detection.
        StartActiveSessions();
    }

    private void HandleArdAvcEvent(ArdAvcEvent avcEvent)
    {
        // The event is disposed after dispatch; the session-prepare payload is taken from it first
        // and disposed by StartArdAvcVideo.
        using (avcEvent)
        {
            switch (avcEvent.EnumType)
            {
                case ArdAvcEventEnum.SessionPrepare:
                    StartArdAvcVideo(FfiRequired(avcEvent.TakeSessionPrepare(), "ARD AVC session-prepare payload"));
                    break;

                case ArdAvcEventEnum.SessionReady:
                    _settings.Log?.Invoke("ARD AVC: the server reports the media session ready.");
                    break;

                case ArdAvcEventEnum.SessionClosed:
                    _settings.Log?.Invoke("ARD AVC: server closed the session; stopping the video flow.");
                    _ardAvcVideo?.Dispose();
                    _ardAvcVideo = null;
                    break;

                case ArdAvcEventEnum.VideoRtcpResponse:
                    // Read once into a local so the RTCP goes to the flow that existed at this
                    // moment, even if another event replaces it.
                    var video = _ardAvcVideo;
                    if (video is not null)
                    {
                        var rtcp = TakeVecBytes(FfiRequired(avcEvent.TakeVideoRtcpResponse(), "ARD AVC video RTCP response"));
                        // Not awaited; the poll must not block on network I/O while it holds
                        // _sessionLock.
                        _ = video.SendRtcpAsync(rtcp);
                    }
                    else
                    {
                        _settings.Log?.Invoke("ARD AVC: video RTCP produced with no video flow open; dropped.");
                    }

                    break;
            }
        }
    }

    private void StartArdAvcVideo(ArdAvcSessionPrepare open)
    {
        using (open)
        {
            // Any earlier flow is disposed first, so a second session-prepare replaces the flow
            // instead of running two.
            _ardAvcVideo?.Dispose();
            _ardAvcVideo = null;

            var sendMasterKey = new byte[ArdAvcMasterKeyLength];
            var receiveMasterKey = new byte[ArdAvcMasterKeyLength];
            open.CopyVideoSendMasterKey(sendMasterKey);
            open.CopyVideoRecvMasterKey(receiveMasterKey);

            try
            {
                // Video actions come back into the normal action queue through
                // SubmitArdAvcVideoAction, and the two error callbacks raise non-fatal and fatal
                // RenderingFailed errors.
                var video = new ArdAvcVideoTransport(
                    _settings.ServerAddress,
                    open.VideoPort,
                    sendMasterKey,
                    receiveMasterKey,
                    SubmitArdAvcVideoAction,
                    message => RaiseError(SessionErrorKind.RenderingFailed, isFatal: false, message),
                    message => RaiseError(SessionErrorKind.RenderingFailed, isFatal: true, message),
                    _settings.Log);
                video.Start();
                // Stored only after Start succeeds. A failed start leaves the field null, so RTCP
                // responses are logged and dropped.
                _ardAvcVideo = video;
                _settings.Log?.Invoke(
                    $"ARD AVC: video flow open on {_settings.ServerAddress}:{open.VideoPort} "
                    + $"(audio port {open.AudioPort} left unopened — audio is not implemented).");
            }
            catch (Exception ex)
            {
                RaiseError(SessionErrorKind.RenderingFailed, isFatal: true,
                    "Failed to start the ARD AVC video stream, leaving no video path: " + ex.Message, ex);
            }
        }
    }

    private bool SubmitArdAvcVideoAction(Daldevel.IronVnc.Action videoAction)
    {
        // False while not Connected or when the queue refuses, so the video transport can tell its
        // action was dropped.
        if (State != SessionState.Connected)
        {
            return false;
        }

        return _userActionChannel.Writer.TryWrite(new UserAction
        {
            ActionType = UserActionType.ReadyAction,
            ReadyAction = videoAction,
        });
    }

    private static byte[] TakeVecBytes(VecU8 vec)
    {
        using (vec)
        {
            // Copies the native vector into a managed array, then disposes the vector.
            var bytes = new byte[(int)vec.GetSize()];
            vec.Fill(bytes);
            return bytes;
        }
    }

    private async Task<ArdConnectionResult> ConnectArdAsync(
        ServerInit serverInit,
        AuthenticatedData authData,
        ArdHandshakeSettings ardSettings,
        CancellationToken cancellationToken)
    {
        var ardServerInit = ArdServerInit.New(serverInit);
        var options = ArdConnectorOptions.New(authData);
        if (ardSettings.SessionTarget is { } target)
        {
            options.SetSessionTarget(ToArdSelectionTarget(target));
        }

        // The pasteboard mode, encryption request and resolution quality come from the settings
        // snapshot taken when ConnectAsync started, not from the live settings.
        options.PasteboardMode = ToIronVncPasteboardMode(ardSettings.PasteboardMode);
        options.SessionEncryption = ardSettings.SessionEncryption;
        options.ResolutionQuality = ToIronVncQuality(ardSettings.ResolutionQuality);
        var connector = ArdConnector.New(ardServerInit, options);

        using var buf = WriteBuf.New();
        var encryptionUpgraded = false;
        while (true)
        {
            cancellationToken.ThrowIfCancellationRequested();
            buf.Clear();

            var frameInfo = connector.NextFrameInfo();
            if (frameInfo is not null)
            {
                var frame = await _framed!.ReadNextFrame(frameInfo);
                // Same step pattern as the main handshake: read a frame when one is expected,
                // otherwise step without input, then flush the output.
                connector.Step(frame, buf);
            }
            else
            {
                connector.StepNoInput(buf);
            }

            await _framed!.Write(buf.Filled());

            var state = connector.State;
            if (state == ArdConnectorState.Failed)
            {
                // Failed breaks out to the HandshakeFailed exception thrown after the loop.
                break;
            }

            if (state == ArdConnectorState.EncryptionUpgradeRequired)
            {
                var codec = connector.TakeEncryptionCodec()
                    ?? throw new SessionException(new SessionError(
                        SessionErrorKind.EncryptionFailed,
                        "ARD requested a transport upgrade but produced no encryption codec.",
                        isFatal: true));
                // As with the other upgrades, bytes the framer already buffered would be plaintext
                // on the wrong side of the encryption boundary.
                var (innerStream, unread) = _framed.GetInner();
                if (unread.Count != 0)
                {
                    throw new SessionException(new SessionError(
                        SessionErrorKind.ProtocolError,
                        $"Cannot enable ARD session encryption: {unread.Count} unread byte(s) are buffered "
                        + "before the encryption boundary.",
                        isFatal: true));
                }

                var encryptedStream = new ArdEncryptedStream(innerStream, codec);
                _framed = new Framed<Stream>(encryptedStream);
                _upgradedStream = encryptedStream;
                // The connector is told after the encrypted framer is installed, and the loop
                // continues without reading the state again.
                connector.MarkTransportAsUpgraded();
                encryptionUpgraded = true;
                continue;
            }

            if (state == ArdConnectorState.Connected)
            {
                // On Connected, encryption that was requested but not performed fails the
                // connection instead of returning a result.
                RequireArdSessionEncryption(ardSettings.SessionEncryption, encryptionUpgraded);
                return FfiRequired(connector.ConnectionResult, "ARD connection result");
            }
        }

        throw new SessionException(new SessionError(
            SessionErrorKind.HandshakeFailed,
            "ARD connection setup was rejected by the server.",
            isFatal: true));
    }

    // ── Session event processing ─────────────────────────────────────────────

    private PollResult PollSessionEvents(MustPoll mustPoll, WriteBuf writeBuf)
    {
        // Drains every pending event, stages a paced frame, then ends the poll. Loops call this
        // under _sessionLock; InitializeSessionAsync calls it before any loop exists.
        while (true)
        {
            // Each event is disposed at the end of its iteration; payloads taken with Take* calls
            // are disposed by their handlers.
            using var sessionEvent = _session!.PopEvent(mustPoll);
            if (sessionEvent is null)
            {
                break;
            }

            switch (FfiRequiredValue(sessionEvent.EnumType, "session event kind"))
            {
                case SessionEventEnum.FramebufferUpdated:
                    var updated = FfiRequired(sessionEvent.FramebufferUpdated, "framebuffer-updated region");
                    // Updates are only added to the damage union here; pixels are copied later by
                    // StageCoalescedFrame.
                    AccumulateDirtyRegion(updated.Left, updated.Top, updated.Width, updated.Height);
                    break;

                case SessionEventEnum.FramebufferSetResizing:
                    // ARD never reports resize support, whatever the server sends.
                    _serverSupportsResize = !_isArd && FfiRequiredValue(sessionEvent.FramebufferSetResizing, "resize capability");
                    break;

                case SessionEventEnum.FramebufferResized:
                    var resized = FfiRequired(sessionEvent.FramebufferResized, "framebuffer-resized size");
                    var width = (int)resized.Width;
                    var height = (int)resized.Height;
                    _renderer.Resize(width, height);
                    // Pending damage is dropped because it was measured against the old size.
                    // Subscribers then hear of the new size, which the renderer already has.
                    _coalDirty = false;
                    DisplaySizeChanged?.Invoke(this, (width, height));
                    break;

                case SessionEventEnum.Callback:
                    // A callback may write protocol output into the same buffer, which the caller
                    // flushes after the poll.
                    FfiRequired(sessionEvent.TakeCallback(), "session callback").Call(_session, writeBuf);
                    break;

                case SessionEventEnum.NewDisplaysAvailable:
                    HandleNewDisplaysAvailable();
                    break;

                case SessionEventEnum.PointerMoved:
                    if (RemoteCursorMoved != null)
                    {
                        var pointer = FfiRequired(sessionEvent.PointerMoved, "pointer position");
                        RemoteCursorMoved(this, ((int)pointer.X, (int)pointer.Y));
                    }

                    break;

                case SessionEventEnum.PointerIconUpdated:
                case SessionEventEnum.PointerDefault:
                    // Both an icon update and a reset to the default re-read the session's current
                    // pointer icon.
                    EmitPointerIcon();
                    break;

                case SessionEventEnum.PointerHidden:
                    RemoteCursorHidden?.Invoke(this, EventArgs.Empty);
                    break;

                case SessionEventEnum.Clipboard:
                    HandleClipboardEvent(sessionEvent);
                    break;

                case SessionEventEnum.Chat:
                    HandleChatEvent(FfiRequired(sessionEvent.TakeChat(), "chat payload"));
                    break;

                case SessionEventEnum.FileTransfer:
                    HandleFileTransferEvent(FfiRequired(sessionEvent.TakeFileTransfer(), "file-transfer payload"));
                    break;

                case SessionEventEnum.Extension:
                    // Extension events are tried in a fixed order; one that matches none of the
                    // five kinds is ignored.
                    if (sessionEvent.IsArdAvcEvent() == MatchResult.Matched)
                    {
                        HandleArdAvcEvent(FfiRequired(sessionEvent.TakeArdAvcEvent(), "ARD AVC event"));
                    }
                    else if (sessionEvent.IsArdEvent() == MatchResult.Matched)
                    {
                        HandleArdEvent(FfiRequired(sessionEvent.TakeArdEvent(), "ARD event"));
                    }
                    else if (sessionEvent.IsVmrcEvent() == MatchResult.Matched)
                    {
                        using var vmrcEvent = FfiRequired(sessionEvent.TakeVmrcEvent(), "VMware event");
                        if (HandleVmrcEvent(vmrcEvent))
                        {
                            // A Vmrc session end is reported as termination without calling
                            // PollEnd; callers then stop without storing a new _readyToProcess.
                            return new PollResult { Terminated = true };
                        }
                    }
                    else if (sessionEvent.IsQemuEvent() == MatchResult.Matched)
                    {
                        using var qemuEvent = FfiRequired(sessionEvent.TakeQemuEvent(), "QEMU event");
                        HandleQemuEvent(qemuEvent);
                    }
                    else if (sessionEvent.IsIdracEvent() == MatchResult.Matched)
                    {
                        using var idracEvent = FfiRequired(sessionEvent.TakeIdracEvent(), "iDRAC event");
                        HandleIDracEvent(idracEvent);
                    }

                    break;

                case SessionEventEnum.Terminated:
                    return new PollResult { Terminated = true };
            }
        }

        // Pacing example: with _lastStageMs = 100, a poll at 105 skips staging and keeps the union
        // growing, and a poll at 108 or later stages it. A skipped frame is staged only by a later
        // poll, because no timer flushes it.
        if (_coalDirty)
        {
            var now = _stageWatch.ElapsedMilliseconds;
            if (now - _lastStageMs >= MinStageIntervalMs)
            {
                StageCoalescedFrame();
                _lastStageMs = now;
            }
        }

        // PollEnd produces the processing state for the next frame or action.
        return new PollResult { ReadyToProcess = _session.PollEnd(mustPoll) };
    }

    public void SetResolutionQuality(VncResolutionQuality quality)
    {
        // Written to the settings as well, so the next connection starts with this quality; the
        // live session is updated under the lock when one exists.
        _settings.ResolutionQuality = quality;
        lock (_sessionLock)
        {
            if (_session is not null)
            {
                _session.ResolutionQuality = ToIronVncQuality(quality);
            }
        }
    }

    /// <summary>
    /// The builder runs on the caller's thread. Its exceptions, such as an invalid argument
    /// rejected by IronVnc, are reported as non-fatal TransportFailure errors and nothing is
    /// queued.
    /// </summary>
    private void EnqueueAction(string description, Func<Daldevel.IronVnc.Action> build)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            _userActionChannel.Writer.TryWrite(new UserAction
            {
                ActionType = UserActionType.ReadyAction,
                ReadyAction = build(),
            });
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                $"Failed to send {description}: {ex.Message}", ex);
        }
    }

    public void SendTouchWheel(double deltaPixelX, double deltaPixelY, TouchPhase phase)
    {
        // Pixel deltas are narrowed to float.
        EnqueueAction("touch wheel", () => Daldevel.IronVnc.Action.TouchWheel((float)deltaPixelX, (float)deltaPixelY, phase));
    }

    private void EnqueueArdAction(string description, Func<Daldevel.IronVnc.Action> build)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        // Non-ARD servers get a log line instead of a silent drop, like chat and iDRAC requests.
        if (!_isArd)
        {
            _settings.Log?.Invoke($"Ignored {description}: the server is not ARD.");
            return;
        }

        EnqueueAction(description, build);
    }

    public void SetArdServerScaling(double scalingFactor)
    {
        EnqueueArdAction("ARD server scaling", () => Daldevel.IronVnc.Action.SetArdServerScaling(scalingFactor));
    }

    public void SendArdMagnify(double scaleFactor)
    {
        EnqueueArdAction("ARD magnify gesture", () => Daldevel.IronVnc.Action.ArdMagnify(scaleFactor));
    }

    public void SendArdRotation(double rotation)
    {
        EnqueueArdAction("ARD rotation gesture", () => Daldevel.IronVnc.Action.ArdRotation(rotation));
    }

    public void SendArdPageSwipe(
        uint motion,
        uint swipeMask,
        float progress,
        float positionX,
        float positionY,
        float velocityX,
        float velocityY,
        float velocityZ,
        uint flagBits,
        uint flavor)
    {
        EnqueueArdAction("ARD page-swipe gesture", () => Daldevel.IronVnc.Action.ArdPageSwipe(
            motion, swipeMask, progress, positionX, positionY, velocityX, velocityY, velocityZ, flagBits, flavor));
    }

    public void SendArdLookup()
    {
        EnqueueArdAction("ARD lookup gesture", Daldevel.IronVnc.Action.ArdLookup);
    }

    public void SetArdSessionVisibility(bool show, string text)
    {
        // A null text is sent as an empty string.
        EnqueueArdAction("ARD session visibility", () => Daldevel.IronVnc.Action.SetArdSessionVisibility(show, text ?? string.Empty));
    }

    public void LockArdScreen(string text)
    {
        EnqueueArdAction("ARD screen lock", () => Daldevel.IronVnc.Action.LockArdScreen(text ?? string.Empty));
    }

    public void UnlockArdScreen()
    {
        EnqueueArdAction("ARD screen unlock", Daldevel.IronVnc.Action.UnlockArdScreen);
    }

    /// <summary>
    /// Display ids come from DisplaysAvailable; the id is not checked against that list.
    /// </summary>
    public void SelectArdDisplay(uint displayId)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            _userActionChannel.Writer.TryWrite(new UserAction
            {
                ActionType = UserActionType.SetArdDisplay,
                SetArdDisplayData = displayId,
            });
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to select display: " + ex.Message, ex);
        }
    }

    public void RequestDesktopSize(int width, int height)
    {
        if (State != SessionState.Connected)
        {
            return;
        }

        // Clamped to the 16-bit wire range: a width of 70000 becomes 65535 and 0 becomes 1.
        var clampedWidth = Math.Clamp(width, 1, 65535);
        var clampedHeight = Math.Clamp(height, 1, 65535);
        try
        {
            _userActionChannel.Writer.TryWrite(new UserAction
            {
                ActionType = UserActionType.SetDesktopSize,
                SetDesktopSizeData = (clampedWidth, clampedHeight),
            });
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                "Failed to request desktop size: " + ex.Message, ex);
        }
    }

    public Task SwitchUltraDesktopAsync()
    {
        // The whole check-and-queue runs under _sessionLock so the session cannot be torn down in
        // between. Refusals throw synchronously instead of returning a faulted task.
        lock (_sessionLock)
        {
            if (State != SessionState.Connected)
            {
                throw new SessionException(new SessionError(
                    SessionErrorKind.TransportFailure,
                    "Cannot switch UltraVNC desktop while disconnected."));
            }

            if (!CanSwitchUltraDesktop)
            {
                throw new SessionException(new SessionError(
                    SessionErrorKind.TransportFailure,
                    "The connected server does not support UltraVNC desktop switching."));
            }

            if (_writerUnavailable)
            {
                throw new SessionException(new SessionError(
                    SessionErrorKind.WriteFailed,
                    "The VNC connection is no longer accepting writes.",
                    isFatal: true));
            }

            var completion = new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously);
            if (!_userActionChannel.Writer.TryWrite(new UserAction
                {
                    ActionType = UserActionType.ReadyAction,
                    ReadyAction = Daldevel.IronVnc.Action.UltraSwitchDesktop(),
                    WriteCompletion = completion,
                    CancellationToken = _sessionLifetimeToken,
                    EmptyWriteError = new SessionError(
                        SessionErrorKind.TransportFailure,
                        "IronVNC produced no UltraVNC desktop switch request."),
                }))
            {
                throw new SessionException(new SessionError(
                    SessionErrorKind.TransportFailure,
                    "Could not queue the UltraVNC desktop switch request."));
            }

            // Completes once the writer has written the request, and is cancelled or faulted by
            // the loops otherwise.
            return completion.Task;
        }
    }

    private static Daldevel.IronVnc.ResolutionQuality ToIronVncQuality(VncResolutionQuality quality)
    {
        // Every value other than Low maps to Balanced.
        return quality != VncResolutionQuality.Low
            ? Daldevel.IronVnc.ResolutionQuality.Balanced
            : Daldevel.IronVnc.ResolutionQuality.Fast;
    }

    /// <summary>
    /// Reads the display list from the session. The poll holds _sessionLock when this runs on a
    /// loop.
    /// </summary>
    private void HandleNewDisplaysAvailable()
    {
        if (_session is null)
        {
            return;
        }

        var displays = SnapshotDisplays(_session);
        // The first display listed is taken as primary, and a resize to its size is queued
        // automatically before subscribers are told.
        if (displays.Count > 0)
        {
            var primary = displays[0];
            _userActionChannel.Writer.TryWrite(new UserAction
            {
                ActionType = UserActionType.SetDesktopSize,
                SetDesktopSizeData = (primary.Width, primary.Height),
            });
        }

        DisplaysAvailable?.Invoke(this, displays);
    }

    private static List<DisplayInfo> SnapshotDisplays(Daldevel.IronVnc.Session session)
    {
        var result = new List<DisplayInfo>();
        var displays = session.Displays;
        // The iterator is walked to its end and converted to managed records, so subscribers never
        // hold IronVnc objects.
        while (displays.Next() is { } display)
        {
            result.Add(new DisplayInfo(display.Id, (int)display.Width, (int)display.Height, display.ScaleFactor));
        }

        return result;
    }

    private void EmitPointerIcon()
    {
        // Skips the icon read and copy when nobody listens.
        if (RemoteCursorChanged == null || _session is null)
        {
            return;
        }

        try
        {
            using var icon = _session.PointerIcon;
            // An invalid or empty icon raises nothing, so the app keeps its previous cursor.
            if (!icon.IsValid())
            {
                return;
            }

            var width = icon.Width;
            var height = icon.Height;
            if (width <= 0 || height <= 0)
            {
                return;
            }

            // The buffer is sized by the icon's own byte length and filled as RGBA.
            var pixels = new byte[(int)icon.PixelsByteLen];
            icon.FillPixelsRgba(pixels);
            RemoteCursorChanged(this, new RemoteCursor(width, height, (int)icon.HotspotX, (int)icon.HotspotY, pixels));
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.RenderingFailed, isFatal: false,
                "Failed to read pointer icon: " + ex.Message, ex);
        }
    }

    /// <summary>
    /// Example: damage (left 10, top 10, 100×50) then (200, 0, 20×20) gives left 10, top 0, right
    /// 220, bottom 60, so one 210×60 region is copied. Empty rectangles are ignored and never mark
    /// the frame dirty.
    /// </summary>
    private void AccumulateDirtyRegion(int left, int top, int width, int height)
    {
        if (width <= 0 || height <= 0)
        {
            return;
        }

        var right = left + width;
        var bottom = top + height;
        if (!_coalDirty)
        {
            _coalLeft = left;
            _coalTop = top;
            _coalRight = right;
            _coalBottom = bottom;
            _coalDirty = true;
            return;
        }

        if (left < _coalLeft)
        {
            _coalLeft = left;
        }

        if (top < _coalTop)
        {
            _coalTop = top;
        }

        if (right > _coalRight)
        {
            _coalRight = right;
        }

        if (bottom > _coalBottom)
        {
            _coalBottom = bottom;
        }
    }

    private void StageCoalescedFrame()
    {
        // One BeginFrame/EndFrame pair covers the whole union, and FrameUpdated fires after
        // EndFrame even if the region copy failed and reported an error.
        _renderer.BeginFrame();
        RenderRegionRect(_coalLeft, _coalTop, _coalRight - _coalLeft, _coalBottom - _coalTop);
        _renderer.EndFrame();
        _coalDirty = false;
        FrameUpdated?.Invoke(this, EventArgs.Empty);
    }

    private void RenderRegionRect(int left, int top, int width, int height)
    {
        try
        {
            if (width <= 0 || height <= 0)
            {
                return;
            }

            var right = left + width;
            var bottom = top + height;
            // A region reaching past the renderer grows it to cover the region, and
            // DisplaySizeChanged reports the grown size.
            if (right > _renderer.Width || bottom > _renderer.Height)
            {
                var newWidth = Math.Max(_renderer.Width, right);
                var newHeight = Math.Max(_renderer.Height, bottom);
                _renderer.Resize(newWidth, newHeight);
                DisplaySizeChanged?.Invoke(this, (newWidth, newHeight));
            }

            var pixelFormat = _renderer.PreferredPixelFormat;
            // Only the two 4-byte formats can be filled from the BGRA copy; any other format
            // raises a non-fatal RenderingFailed error.
            if (pixelFormat != PririLix.Core.PixelFormat.Bgra32 && pixelFormat != PririLix.Core.PixelFormat.Rgba32)
            {
                throw new NotSupportedException(
                    $"Renderer requested unsupported pixel format {pixelFormat}. "
                    + "Only BGRA32 and RGBA32 are currently honored by VncSession.");
            }

            // Four bytes per pixel: a 100×50 region needs 20000 bytes.
            var byteCount = width * height * 4;
            if (_bgraScratch.Length < byteCount)
            {
                _bgraScratch = new byte[byteCount];
            }

            // The session always copies BGRA into the scratch buffer; RGBA is derived below.
            _session!.CopySubImageBgra((nuint)left, (nuint)top, (nuint)width, (nuint)height, _bgraScratch);
            ReadOnlySpan<byte> pixels = _bgraScratch.AsSpan(0, byteCount);

            // Swaps bytes 0 and 2 of every pixel in place, turning B,G,R,A into R,G,B,A.
            if (pixelFormat == PririLix.Core.PixelFormat.Rgba32)
            {
                var swizzle = _bgraScratch.AsSpan(0, byteCount);
                for (var i = 0; i < byteCount; i += 4)
                {
                    (swizzle[i], swizzle[i + 2]) = (swizzle[i + 2], swizzle[i]);
                }
            }

            _renderer.RenderRegion(pixels, left, top, width, height, pixelFormat);
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.RenderingFailed, isFatal: false,
                "Failed to render frame: " + ex.Message, ex);
        }
    }

    // ── Background loops ─────────────────────────────────────────────────────

    private void StartActiveSessions()
    {
        // A fresh cancellation source for each connection; its token is also published as
        // _sessionLifetimeToken for tracked requests.
        _cancellationTokenSource = new CancellationTokenSource();
        _writerUnavailable = false;
        var token = _cancellationTokenSource.Token;
        _sessionLifetimeToken = token;
        // The writer starts first so it can take output as soon as the other loops produce it. The
        // same token cancels all three.
        _writerTask = Task.Run(() => RunWriterAsync(token), token);
        _serverTask = Task.Run(() => RunServerAsync(token), token);
        _userTask = Task.Run(() => RunUserActionsAsync(token), token);
    }

    private Daldevel.IronVnc.OptionalUsize FindSessionFrameLength(byte[] src)
    {
        // Called by the server loop's ReadFrame. The lock keeps frame-length detection from
        // overlapping action processing on the same session.
        lock (_sessionLock)
        {
            return _session!.FindFrameLength(src, _readyToProcess);
        }
    }

    private async Task RunWriterAsync(CancellationToken token)
    {
        // The request in progress is remembered so any exit path can settle its completion.
        WriteRequest? current = null;
        try
        {
            await foreach (var request in _writeChannel.Reader.ReadAllAsync(token).ConfigureAwait(false))
            {
                current = request;
                // Cancelled requests are dropped. Tracked requests are also dropped once not
                // Connected, while untracked bytes, such as server replies, are still written.
                if (request.CancellationToken.IsCancellationRequested
                    || (request.Completion != null && State != SessionState.Connected))
                {
                    request.Completion?.TrySetCanceled();
                    current = null;
                    continue;
                }

                // Empty data is rejected, since the writer never writes zero bytes.
                if (request.Data.Length == 0)
                {
                    request.Completion?.TrySetException(new SessionException(new SessionError(
                        SessionErrorKind.ProtocolError,
                        "A tracked write has no data.")));
                    current = null;
                    continue;
                }

                await _writeGate.WaitAsync(token).ConfigureAwait(false);
                try
                {
                    // Checked again after waiting for the gate, because the shutdown message may
                    // have held it while the session moved on.
                    if (request.CancellationToken.IsCancellationRequested
                        || (request.Completion != null && State != SessionState.Connected))
                    {
                        request.Completion?.TrySetCanceled();
                        current = null;
                        continue;
                    }

                    await _framed!.Write(request.Data).ConfigureAwait(false);
                    // The completion is signalled only after the bytes reach the framed stream.
                    request.Completion?.TrySetResult();
                }
                finally
                {
                    _writeGate.Release();
                }

                current = null;
            }
        }
        catch (OperationCanceledException)
        {
            current?.Completion?.TrySetCanceled();
        }
        catch (Exception) when (token.IsCancellationRequested)
        {
            current?.Completion?.TrySetCanceled();
        }
        catch (Exception ex)
        {
            // A write failure ends the session: later tracked requests fail fast, the error is
            // raised, cleanup is owed, and State becomes FailedToConnect.
            _writerUnavailable = true;
            var error = VncErrorMapper.FromException(ex, true, _transportEstablished, "Writer task");
            current?.Completion?.TrySetException(new SessionException(error));
            ErrorOccurred?.Invoke(this, error);
            _cleanupPending = true;
            State = SessionState.FailedToConnect;
        }
        finally
        {
            // However the loop ends, every queued write and every queued user action has its
            // completion cancelled, so no awaiting caller hangs.
            _writerUnavailable = true;
            current?.Completion?.TrySetCanceled();
            while (_writeChannel.Reader.TryRead(out var pendingWrite))
            {
                pendingWrite.Completion?.TrySetCanceled();
            }

            while (_userActionChannel.Reader.TryRead(out var pendingAction))
            {
                pendingAction.WriteCompletion?.TrySetCanceled();
            }
        }
    }

    private async Task RunServerAsync(CancellationToken token)
    {
        using var writeBuf = WriteBuf.New();
        while (!token.IsCancellationRequested)
        {
            try
            {
                // ReadFrame asks FindSessionFrameLength how long the next frame is, and returns
                // null when it needs more data or the stream has ended.
                var frame = await _framed!.ReadFrame(FindSessionFrameLength);
                if (frame is null)
                {
                    // End of stream is a normal close: cleanup is owed and State becomes
                    // Disconnected, without an error.
                    if (_framed.EndOfStreamReached)
                    {
                        _cleanupPending = true;
                        State = SessionState.Disconnected;
                        return;
                    }

                    continue;
                }

                bool terminated;
                byte[] response;
                lock (_sessionLock)
                {
                    // Processing, polling and copying the reply all happen under one lock, so an
                    // action cannot interleave with a frame's processing.
                    writeBuf.Clear();
                    var mustPoll = _session!.ProcessFrame(frame, writeBuf, _readyToProcess);
                    var pollResult = PollSessionEvents(mustPoll, writeBuf);
                    if (pollResult.Terminated)
                    {
                        terminated = true;
                    }
                    else
                    {
                        terminated = false;
                        _readyToProcess = pollResult.ReadyToProcess;
                    }

                    // The bytes are copied because writeBuf is reused on the next frame while the
                    // writer may still be holding this reply.
                    response = DrainWriteBuf(writeBuf);
                }

                if (terminated)
                {
                    _cleanupPending = true;
                    State = SessionState.Disconnected;
                    return;
                }

                // Replies are untracked and tied to the loop's token.
                EnqueueWrite(response, null, token);
            }
            catch (Exception ex) when (!token.IsCancellationRequested)
            {
                ErrorOccurred?.Invoke(this, VncErrorMapper.FromException(ex, true, _transportEstablished, "Server task"));
                _cleanupPending = true;
                State = SessionState.FailedToConnect;
                return;
            }
        }
    }

    private async Task RunUserActionsAsync(CancellationToken token)
    {
        using var writeBuf = WriteBuf.New();
        while (!token.IsCancellationRequested)
        {
            // Declared outside the try so the catch blocks can settle the completion of the action
            // being processed.
            UserAction action = default;
            try
            {
                action = await _userActionChannel.Reader.ReadAsync(token);
                // Checked in order: an already cancelled action, a tracked one during disconnect,
                // a tracked one after the writer stopped (faulted rather than cancelled), and a
                // tracked one in any other non-Connected state.
                if (action.CancellationToken.IsCancellationRequested
                    || (action.WriteCompletion != null && State is SessionState.Disconnecting or SessionState.Disconnected))
                {
                    action.WriteCompletion?.TrySetCanceled();
                    continue;
                }

                if (action.WriteCompletion != null && _writerUnavailable)
                {
                    action.WriteCompletion.TrySetException(new SessionException(new SessionError(
                        SessionErrorKind.WriteFailed,
                        "The VNC connection is no longer accepting writes.",
                        isFatal: true)));
                    continue;
                }

                if (action.WriteCompletion != null && State != SessionState.Connected)
                {
                    action.WriteCompletion.TrySetCanceled();
                    continue;
                }

                // Pointer and desktop-size values are narrowed to ushort, wheel deltas to float.
                // Prebuilt actions pass through unchanged, and an unknown type yields null and is
                // skipped.
                Daldevel.IronVnc.Action? ffiAction = action.ActionType switch
                {
                    UserActionType.PointerMoved => Daldevel.IronVnc.Action.PointerMoved(
                        (ushort)action.PointerMovedData!.Value.Item1,
                        (ushort)action.PointerMovedData.Value.Item2),
                    UserActionType.MouseButton => Daldevel.IronVnc.Action.MouseButton(
                        action.MouseButtonData!.Value.Item1,
                        action.MouseButtonData.Value.Item2),
                    UserActionType.Key => Daldevel.IronVnc.Action.Key(
                        action.KeyData!.Value.Item1,
                        action.KeyData.Value.Item2),
                    UserActionType.SetDesktopSize => Daldevel.IronVnc.Action.SetDesktopSize(
                        (ushort)action.SetDesktopSizeData!.Value.Item1,
                        (ushort)action.SetDesktopSizeData.Value.Item2,
                        0u),
                    UserActionType.MouseWheel => Daldevel.IronVnc.Action.MouseWheel(
                        (float)action.MouseWheelData!.Value.Item1,
                        (float)action.MouseWheelData.Value.Item2),
                    UserActionType.SendClipboardText => Daldevel.IronVnc.Action.SendClipboardText(action.ClipboardText),
                    UserActionType.ArdScrollWheel => Daldevel.IronVnc.Action.ArdScrollWheel(
                        action.ArdScrollWheelData!.Value.DeltaX,
                        action.ArdScrollWheelData.Value.DeltaY,
                        0,
                        0u,
                        0u,
                        0u,
                        (uint)action.ArdScrollWheelData.Value.PointDeltaX,
                        (uint)action.ArdScrollWheelData.Value.PointDeltaY,
                        0u,
                        action.ArdScrollWheelData.Value.ScrollPhase,
                        action.ArdScrollWheelData.Value.MomentumPhase,
                        action.ArdScrollWheelData.Value.ScrollCount,
                        action.ArdScrollWheelData.Value.Flags),
                    UserActionType.ReadyAction => action.ReadyAction,
                    UserActionType.SetArdDisplay => Daldevel.IronVnc.Action.SetArdDisplay(action.SetArdDisplayData!.Value),
                    _ => null,
                };

                if (ffiAction is not null)
                {
                    bool terminated;
                    byte[] output;
                    lock (_sessionLock)
                    {
                        writeBuf.Clear();
                        // The action is fed to the session with the current processing state, and
                        // the events it triggers are polled in the same locked block.
                        var mustPoll = _session!.ProcessAction(ffiAction, writeBuf, _readyToProcess);
                        var pollResult = PollSessionEvents(mustPoll, writeBuf);
                        if (pollResult.Terminated)
                        {
                            terminated = true;
                        }
                        else
                        {
                            terminated = false;
                            _readyToProcess = pollResult.ReadyToProcess;
                        }

                        output = DrainWriteBuf(writeBuf);
                    }

                    if (terminated)
                    {
                        // On termination the tracked caller is told the request was never sent,
                        // and the loop ends without writing the output.
                        action.WriteCompletion?.TrySetException(new SessionException(new SessionError(
                            SessionErrorKind.SessionTerminated,
                            "The session ended before the request was sent.",
                            isFatal: true)));
                        return;
                    }

                    // A tracked request keeps its own token, so caller cancellation still applies
                    // in the writer. Other actions use the loop's token.
                    EnqueueWrite(
                        output,
                        action.WriteCompletion,
                        action.CancellationToken.CanBeCanceled ? action.CancellationToken : token,
                        action.EmptyWriteError);
                }
            }
            catch (OperationCanceledException)
            {
                action.WriteCompletion?.TrySetCanceled();
                return;
            }
            catch (Exception) when (token.IsCancellationRequested)
            {
                action.WriteCompletion?.TrySetCanceled();
                return;
            }
            catch (Exception ex)
            {
                // Failures here are non-fatal; the loop goes on with the next action after
                // reporting.
                var error = VncErrorMapper.FromException(ex, false, _transportEstablished, "User task");
                action.WriteCompletion?.TrySetException(new SessionException(error));
                ErrorOccurred?.Invoke(this, error);
            }
        }
    }

    private static byte[] DrainWriteBuf(WriteBuf buf)
    {
        // Clone copies the filled bytes so the buffer can be cleared and reused.
        return buf.Filled().Clone();
    }

    private void EnqueueWrite(
        byte[] data,
        TaskCompletionSource? completion = null,
        CancellationToken cancellationToken = default,
        SessionError? emptyWriteError = null)
    {
        // Untracked writes pass every state check and are dropped only on a cancelled token or
        // empty data. Tracked writes also fail or cancel when the writer is gone or the session is
        // not Connected.
        if (cancellationToken.IsCancellationRequested
            || (completion != null && State is SessionState.Disconnecting or SessionState.Disconnected))
        {
            completion?.TrySetCanceled();
            return;
        }

        if (completion != null && (_writerUnavailable || (_writerTask?.IsCompleted ?? false)))
        {
            completion.TrySetException(new SessionException(new SessionError(
                SessionErrorKind.WriteFailed,
                "The VNC connection is no longer accepting writes.",
                isFatal: true)));
            return;
        }

        if (completion != null && State != SessionState.Connected)
        {
            completion.TrySetCanceled();
            return;
        }

        // Empty output is normal for untracked work and dropped quietly. A tracked action receives
        // its own empty-output error, or a generic ProtocolError when it set none.
        if (data.Length == 0)
        {
            completion?.TrySetException(new SessionException(emptyWriteError ?? new SessionError(
                SessionErrorKind.ProtocolError,
                "Tracked action has no empty-output error.")));
            return;
        }

        if (!_writeChannel.Writer.TryWrite(new WriteRequest(data, completion, cancellationToken)))
        {
            completion?.TrySetException(new SessionException(new SessionError(
                SessionErrorKind.WriteFailed,
                "The VNC connection is no longer accepting writes.",
                isFatal: true)));
        }
    }

    private async Task TrySendShutdownAsync()
    {
        // Nothing to say goodbye on without a session, a framed stream and a connected transport.
        if (_session is null || _framed is null || !_transportEstablished)
        {
            return;
        }

        try
        {
            byte[] farewell;
            // The shutdown bytes are built under the lock, where the null check is repeated, since
            // a loop could still be processing.
            lock (_sessionLock)
            {
                if (_session is null)
                {
                    return;
                }

                using var buf = WriteBuf.New();
                _session.Shutdown(buf);
                farewell = DrainWriteBuf(buf);
            }

            if (farewell.Length == 0)
            {
                return;
            }

            // Tries the gate without waiting. If the writer holds it, the farewell is skipped and
            // logged instead of blocking cleanup.
            if (!await _writeGate.WaitAsync(0).ConfigureAwait(false))
            {
                _settings.Log?.Invoke("Could not send the session shutdown message: transport writer is busy.");
                return;
            }

            try
            {
                await _framed.Write(farewell).ConfigureAwait(false);
            }
            finally
            {
                _writeGate.Release();
            }
        }
        catch (Exception ex)
        {
            _settings.Log?.Invoke("Could not send the session shutdown message: " + ex.Message);
        }
    }

    private async Task CleanupAsync()
    {
        // The farewell goes first, while the transport is still open. Closing the transport then
        // unblocks the server loop's read.
        await TrySendShutdownAsync().ConfigureAwait(false);
        _transport?.Close();
        // Cancelling the loops' token ends the writer's and action loop's channel reads. Each loop
        // is then awaited with every exception swallowed.
        _cancellationTokenSource?.Cancel();

        if (_serverTask is not null)
        {
            try
            {
                await _serverTask.ConfigureAwait(false);
            }
            catch
            {
            }
        }

        if (_userTask is not null)
        {
            try
            {
                await _userTask.ConfigureAwait(false);
            }
            catch
            {
            }
        }

        if (_writerTask is not null)
        {
            try
            {
                await _writerTask.ConfigureAwait(false);
            }
            catch
            {
            }
        }

        // Disposed only after all three loops have finished with its token.
        _cancellationTokenSource?.Dispose();
        _cancellationTokenSource = null;
        _ardAvcVideo?.Dispose();
        _ardAvcVideo = null;

        // Drained again after the loops end, to cancel any tracked request queued by a caller
        // during shutdown.
        while (_userActionChannel.Reader.TryRead(out var pendingAction))
        {
            pendingAction.WriteCompletion?.TrySetCanceled();
        }

        while (_writeChannel.Reader.TryRead(out var pendingWrite))
        {
            pendingWrite.Completion?.TrySetCanceled();
        }

        // Disposed under the lock so ServerName, SetResolutionQuality and SwitchUltraDesktopAsync
        // never see a disposed session.
        lock (_sessionLock)
        {
            _session?.Dispose();
            _session = null;
        }

        DisposeIDracFilter();
        _framed = null;
        try
        {
            // Failures while disposing the upgraded stream are swallowed so the transport is still
            // disposed.
            _upgradedStream?.Dispose();
        }
        catch
        {
        }

        _upgradedStream = null;
        _transport?.Dispose();
        _transport = null;
        _transportEstablished = false;
        // Capabilities are cleared last, so nothing from this connection carries into the next
        // one.
        ResetNegotiatedCapabilities();
        _cleanupPending = false;
    }

    // ── File transfer ────────────────────────────────────────────────────────

    public event EventHandler? FileTransferSessionOpened;
    public event EventHandler? FileTransferUnavailable;
    public event EventHandler? FileTransferSessionEnded;
    public event EventHandler<VncFileTransferStart>? FileTransferStarted;
    public event EventHandler<VncFileTransferProgress>? FileTransferProgress;
    public event EventHandler? FileTransferCompleted;
    public event EventHandler<SessionError>? FileTransferFailed;
    public event EventHandler<IReadOnlyList<VncRemoteDrive>>? RemoteDrivesListed;
    public event EventHandler<VncRemoteDirectoryListing>? RemoteDirectoryListed;
    public event EventHandler<VncFileTransferCommandResult>? FileTransferCommandCompleted;

    /// <summary>
    /// Needs both a server that supports it and a download directory that produced a provider when
    /// the session was built.
    /// </summary>
    public bool FileTransferSupported => _fileTransferAvailable && _fileSystemProvider is not null;

    public void OpenFileTransferSession()
    {
        // The providers exist only if FileTransferDownloadDirectory was set when the session was
        // built.
        if (_fileSystemProvider is null || _zipArchiver is null)
        {
            RaiseError(SessionErrorKind.FileTransferFailed, isFatal: false,
                "File transfer needs FileTransferDownloadDirectory to be set before connecting.");
            return;
        }

        // Opening is the one file-transfer action allowed before a session is open. The builder
        // reads the provider fields immediately, on this thread.
        EnqueueFileTransferAction(
            "file transfer session open",
            () => Daldevel.IronVnc.Action.FileTransferSessionOpen(_fileSystemProvider, _zipArchiver),
            requiresOpenSession: false);
    }

    public void CloseFileTransferSession()
    {
        EnqueueFileTransferAction("file transfer session end", Daldevel.IronVnc.Action.FileTransferSessionEnd);
    }

    public void RequestRemoteDrives()
    {
        EnqueueFileTransferAction("remote drive list", Daldevel.IronVnc.Action.RequestDrives);
    }

    public void RequestRemoteDirectory(string path)
    {
        EnqueueFileTransferAction("remote directory listing", () => Daldevel.IronVnc.Action.RequestDirectoryContent(path));
    }

    public void DownloadFile(string path, ulong size, bool compress = false)
    {
        EnqueueFileTransferAction("file download", () => Daldevel.IronVnc.Action.FileDownload(path, size, compress));
    }

    public void DownloadDirectory(string path, bool compress = false)
    {
        EnqueueFileTransferAction("directory download", () => Daldevel.IronVnc.Action.DirectoryDownload(path, compress));
    }

    public void UploadFile(string localPath, string remotePath, bool compress = false)
    {
        // Uploads need the archiver built at connect time; without it the error is raised here and
        // nothing is queued.
        if (_zipArchiver is null)
        {
            RaiseError(SessionErrorKind.FileTransferFailed, isFatal: false,
                "File transfer needs FileTransferDownloadDirectory to be set before connecting.");
            return;
        }

        EnqueueFileTransferAction("file upload", () => Daldevel.IronVnc.Action.FileUpload(localPath, remotePath, compress, _zipArchiver));
    }

    public void AbortFileTransfer()
    {
        EnqueueFileTransferAction("file transfer abort", Daldevel.IronVnc.Action.FileTransferAbort);
    }

    public void CreateRemoteDirectory(string path)
    {
        EnqueueFileTransferAction("create remote directory", () => Daldevel.IronVnc.Action.CreateRemoteDirectory(path));
    }

    public void DeleteRemoteFile(string path)
    {
        EnqueueFileTransferAction("delete remote file", () => Daldevel.IronVnc.Action.DeleteRemoteFile(path));
    }

    public void RenameRemoteItem(string path, string newPath)
    {
        EnqueueFileTransferAction("rename remote item", () => Daldevel.IronVnc.Action.RenameRemoteItem(path, newPath));
    }

    private void InitializeFileTransfer()
    {
        // Recreated for every connection; a failure to create them logs and leaves file transfer
        // unsupported instead of failing the connection.
        _fileSystemProvider = null;
        _zipArchiver = null;
        if (string.IsNullOrEmpty(_settings.FileTransferDownloadDirectory))
        {
            return;
        }

        try
        {
            _fileSystemProvider = FileSystemProvider.NewWithDownloadDirectory(_settings.FileTransferDownloadDirectory);
            _zipArchiver = ZipArchiver.New();
        }
        catch (Exception ex)
        {
            _settings.Log?.Invoke("File transfer is unavailable: " + ex.Message);
            _fileSystemProvider = null;
            _zipArchiver = null;
        }
    }

    private void EnqueueFileTransferAction(string description, Func<Daldevel.IronVnc.Action> build, bool requiresOpenSession = true)
    {
        // Silent when disconnected; logged when the server lacks file transfer or no file-transfer
        // session is open.
        if (State != SessionState.Connected)
        {
            return;
        }

        if (!_fileTransferAvailable)
        {
            _settings.Log?.Invoke($"Ignored {description}: this server does not support file transfer.");
            return;
        }

        if (requiresOpenSession && !_fileTransferSessionOpen)
        {
            _settings.Log?.Invoke($"Ignored {description}: no file-transfer session is open.");
            return;
        }

        EnqueueAction(description, build);
    }

    private void HandleFileTransferEvent(FileTransferEvent fileTransferEvent)
    {
        using (fileTransferEvent)
        {
            // Each event updates the transfer state before its .NET event is raised, so handlers
            // that call back see the new state.
            switch (FfiRequiredValue(fileTransferEvent.EnumType, "file-transfer event kind"))
            {
                case FileTransferEventEnum.SessionOpened:
                    _fileTransferSessionOpen = true;
                    FileTransferSessionOpened?.Invoke(this, EventArgs.Empty);
                    break;

                case FileTransferEventEnum.Unavailable:
                    // An Unavailable report turns file transfer off for the rest of the
                    // connection.
                    _fileTransferAvailable = false;
                    _fileTransferSessionOpen = false;
                    FileTransferUnavailable?.Invoke(this, EventArgs.Empty);
                    break;

                case FileTransferEventEnum.SessionEnded:
                    _fileTransferSessionOpen = false;
                    FileTransferSessionEnded?.Invoke(this, EventArgs.Empty);
                    break;

                case FileTransferEventEnum.Started:
                    // A new transfer resets the byte count; the direction chosen here decides
                    // whether chunk events pull more data.
                    _fileTransferIsUpload = fileTransferEvent.StartedDirection == FileTransferDirection.Upload;
                    _fileTransferTotalBytes = (long)FfiRequiredValue(fileTransferEvent.StartedSize, "transfer size");
                    _fileTransferBytesDone = 0;
                    FileTransferStarted?.Invoke(this, new VncFileTransferStart(
                        fileTransferEvent.StartedFileName,
                        _fileTransferTotalBytes,
                        _fileTransferIsUpload ? VncFileTransferDirection.Upload : VncFileTransferDirection.Download));
                    break;

                case FileTransferEventEnum.Chunk:
                    // During an upload each Chunk event queues the next chunk, so the server's
                    // pace drives the upload. A download only reports progress.
                    _fileTransferBytesDone += (long)FfiRequiredValue(fileTransferEvent.ChunkSize, "chunk size");
                    FileTransferProgress?.Invoke(this, new VncFileTransferProgress(_fileTransferBytesDone, _fileTransferTotalBytes));
                    if (_fileTransferIsUpload)
                    {
                        EnqueueAction("file transfer next chunk", Daldevel.IronVnc.Action.FileTransferSendNextChunk);
                    }

                    break;

                case FileTransferEventEnum.Progress:
                    _fileTransferBytesDone += (long)FfiRequiredValue(fileTransferEvent.DeltaSize, "delta size");
                    FileTransferProgress?.Invoke(this, new VncFileTransferProgress(_fileTransferBytesDone, _fileTransferTotalBytes));
                    break;

                case FileTransferEventEnum.Completed:
                    _fileTransferIsUpload = false;
                    FileTransferCompleted?.Invoke(this, EventArgs.Empty);
                    break;

                case FileTransferEventEnum.Failed:
                    _fileTransferIsUpload = false;
                    FileTransferFailed?.Invoke(this, new SessionError(
                        VncErrorMapper.ToKind(FfiRequiredValue(fileTransferEvent.FailureKind, "failure kind")),
                        fileTransferEvent.FailureMessage));
                    break;

                case FileTransferEventEnum.Content:
                    HandleFileTransferContent(FfiRequired(fileTransferEvent.TakeContent(), "file-transfer content"));
                    break;

                case FileTransferEventEnum.CommandResponse:
                    HandleFileTransferCommandResponse(FfiRequired(fileTransferEvent.TakeCommandResponse(), "command response"));
                    break;
            }
        }
    }

    private void HandleFileTransferContent(FileTransferContent content)
    {
        using (content)
        {
            switch (FfiRequiredValue(content.EnumType, "file-transfer content kind"))
            {
                case FileTransferContentEnum.DirectoryListing:
                {
                    var directoryPath = content.DirectoryPath;
                    using var entries = FfiRequired(content.TakeDirectoryEntries(), "directory entries");
                    // The remaining count is only a capacity hint for the list.
                    var items = new List<VncRemoteItem>((int)entries.Remaining);
                    while (entries.Next() is { } entry)
                    {
                        items.Add(new VncRemoteItem(
                            entry.Name,
                            entry.IsDirectory,
                            entry.Size,
                            entry.WriteTimeUnixSeconds is { } seconds && seconds != 0
                                ? DateTimeOffset.FromUnixTimeSeconds(seconds)
                                : null));
                    }

                    RemoteDirectoryListed?.Invoke(this, new VncRemoteDirectoryListing(directoryPath, items));
                    break;
                }

                case FileTransferContentEnum.Drives:
                {
                    using var drives = FfiRequired(content.TakeDrives(), "drive list");
                    var result = new List<VncRemoteDrive>((int)drives.Remaining);
                    while (drives.Next() is { } drive)
                    {
                        // Unknown drive kinds are reported as Fixed.
                        var kind = drive.Kind switch
                        {
                            DriveKind.Removable => VncDriveKind.Removable,
                            DriveKind.CdRom => VncDriveKind.CdRom,
                            DriveKind.Remote => VncDriveKind.Remote,
                            _ => VncDriveKind.Fixed,
                        };
                        result.Add(new VncRemoteDrive(drive.Letter, kind));
                    }

                    RemoteDrivesListed?.Invoke(this, result);
                    break;
                }

                case FileTransferContentEnum.Error:
                    FileTransferFailed?.Invoke(this, new SessionError(
                        VncErrorMapper.ToKind(FfiRequiredValue(content.ErrorKind, "content error kind")),
                        content.ErrorMessage));
                    break;
            }
        }
    }

    private void HandleFileTransferCommandResponse(FileTransferCommandResponse response)
    {
        // The handler is read once so the null check and the call use the same delegate.
        var handler = FileTransferCommandCompleted;
        if (handler is null)
        {
            return;
        }

        // Unknown command kinds are reported as CreateDirectory.
        var command = response.Command switch
        {
            FileTransferCommandKind.DeleteFile => VncFileTransferCommand.DeleteFile,
            FileTransferCommandKind.RenameItem => VncFileTransferCommand.RenameItem,
            _ => VncFileTransferCommand.CreateDirectory,
        };
        handler(this, new VncFileTransferCommandResult(command, response.Item, response.Succeeded));
    }

    // ── Dell iDRAC ───────────────────────────────────────────────────────────

    public bool IsIDrac => _idracAvailable;

    public event EventHandler? IDracSessionInUse;
    public event EventHandler<IDracSharingRequest>? IDracSharingRequested;
    public event EventHandler<IDracSharingApproval>? IDracSharingRequestAnswered;
    public event EventHandler<IDracClient>? IDracClientJoined;
    public event EventHandler<uint>? IDracClientExited;
    public event EventHandler<IDracClientList>? IDracClientListReceived;
    public event EventHandler<IDracPowerOperation>? IDracHostPowerStateChanged;

    public void RequestIDracSharedSession()
    {
        EnqueueIDracAction("iDRAC sharing request", Daldevel.IronVnc.Action.IdracSharingRequest);
    }

    public void AnswerIDracSharingRequest(uint clientId, IDracSharingApproval approval)
    {
        // Only the three concrete answers are accepted; Prompt and undefined values throw before
        // anything is queued.
        if (approval is not (IDracSharingApproval.FullAccess or IDracSharingApproval.ReadOnlyAccess or IDracSharingApproval.DenyAccess))
        {
            throw new ArgumentOutOfRangeException(nameof(approval), approval, "Answer with FullAccess, ReadOnlyAccess or DenyAccess.");
        }

        EnqueueIDracAction(
            $"iDRAC sharing approval {approval}",
            () => Daldevel.IronVnc.Action.IdracSharingApproval(ToIronVncAccessMode(approval), clientId));
    }

    private void HandleIDracEvent(IDracEvent idracEvent)
    {
        switch (idracEvent.EnumType)
        {
            case IDracEventEnum.SessionInUse:
                IDracSessionInUse?.Invoke(this, EventArgs.Empty);
                break;

            case IDracEventEnum.SharingRequest:
                IDracSharingRequested?.Invoke(this, new IDracSharingRequest(
                    FfiRequiredValue(idracEvent.ClientId, "iDRAC sharing requester id"),
                    idracEvent.ClientName));
                break;

            case IDracEventEnum.SharingApproval:
                // Any mode other than full or read-only is reported as DenyAccess.
                IDracSharingRequestAnswered?.Invoke(this, idracEvent.ApprovedMode switch
                {
                    IDracAccessMode.FullAccess => IDracSharingApproval.FullAccess,
                    IDracAccessMode.ReadOnlyAccess => IDracSharingApproval.ReadOnlyAccess,
                    _ => IDracSharingApproval.DenyAccess,
                });
                break;

            case IDracEventEnum.ClientJoined:
                IDracClientJoined?.Invoke(this, new IDracClient(
                    FfiRequiredValue(idracEvent.ClientId, "iDRAC client id"),
                    idracEvent.ClientName,
                    idracEvent.IpAddress));
                break;

            case IDracEventEnum.ClientExited:
                IDracClientExited?.Invoke(this, FfiRequiredValue(idracEvent.ClientId, "iDRAC client id"));
                break;

            case IDracEventEnum.ClientList:
            {
                var selfClientId = FfiRequiredValue(idracEvent.SelfClientId, "iDRAC own client id");
                var clients = new List<IDracClient>();
                // The client iterator is walked to its end, and each entry becomes a managed
                // IDracClient.
                var ffiClients = FfiRequired(idracEvent.TakeClients(), "iDRAC client list");
                while (ffiClients.Next() is { } client)
                {
                    clients.Add(new IDracClient(client.ClientId, client.UserName, client.IpAddress));
                }

                IDracClientListReceived?.Invoke(this, new IDracClientList(selfClientId, clients));
                break;
            }

            case IDracEventEnum.PowerState:
                // A power-state event without a value raises nothing.
                if (idracEvent.PowerState is not { } powerState)
                {
                    break;
                }

                // Unlisted power options are reported as PowerOn.
                IDracHostPowerStateChanged?.Invoke(this, powerState switch
                {
                    IDracPowerOption.GracefulShutdown => IDracPowerOperation.GracefulShutdown,
                    IDracPowerOption.PowerOff => IDracPowerOperation.PowerOff,
                    IDracPowerOption.WarmBoot => IDracPowerOperation.WarmBoot,
                    IDracPowerOption.ColdBoot => IDracPowerOperation.ColdBoot,
                    _ => IDracPowerOperation.PowerOn,
                });
                break;

            case IDracEventEnum.LedStatus:
                // Bit 0x4 fills the first lock flag, 0x2 the second and 0x1 the third, the same
                // positions the Vmrc and QEMU handlers fill with Caps, Num and Scroll Lock.
                // Example: 5 sets the first and third.
                var ledStatus = FfiRequiredValue(idracEvent.LedStatus, "iDRAC LED state");
                RemoteKeyboardLedsChanged?.Invoke(
                    this,
                    new VncKeyboardLeds((ledStatus & 4) != 0, (ledStatus & 2) != 0, (ledStatus & 1) != 0));
                break;
        }
    }

    public void SendIDracPowerOperation(IDracPowerOperation operation)
    {
        EnqueueIDracAction(
            $"iDRAC power operation {operation}",
            () => Daldevel.IronVnc.Action.IdracPowerOperation(ToIronVncPowerOption(operation)));
    }

    public void SendIDracBootOperation(IDracBootDevice device)
    {
        EnqueueIDracAction(
            $"iDRAC boot operation {device}",
            () => Daldevel.IronVnc.Action.IdracBootOperation(ToIronVncBootOption(device)));
    }

    public void SendIDracVFlashBoot(string partitionId)
    {
        // Null and empty ids throw on the caller's thread before the connection check.
        ArgumentException.ThrowIfNullOrEmpty(partitionId);
        EnqueueIDracAction("iDRAC vFlash boot", () => Daldevel.IronVnc.Action.IdracVflashBoot(partitionId));
    }

    public void SetIDracStatisticsUpdates(bool enabled)
    {
        EnqueueIDracAction("iDRAC statistics updates", () => Daldevel.IronVnc.Action.IdracUpdateStatistics(enabled));
    }

    private void EnqueueIDracAction(string description, Func<Daldevel.IronVnc.Action> build)
    {
        // Silent when disconnected; logged when the session did not get the iDRAC preset.
        if (State != SessionState.Connected)
        {
            return;
        }

        if (!_idracAvailable)
        {
            _settings.Log?.Invoke($"Ignored {description}: the server is not a Dell iDRAC.");
            return;
        }

        EnqueueAction(description, build);
    }

    private static IDracPowerOption ToIronVncPowerOption(IDracPowerOperation operation)
    {
        // Unknown values throw; on the EnqueueAction path that becomes a non-fatal
        // TransportFailure error.
        return operation switch
        {
            IDracPowerOperation.GracefulShutdown => IDracPowerOption.GracefulShutdown,
            IDracPowerOperation.PowerOff => IDracPowerOption.PowerOff,
            IDracPowerOperation.WarmBoot => IDracPowerOption.WarmBoot,
            IDracPowerOperation.ColdBoot => IDracPowerOption.ColdBoot,
            IDracPowerOperation.PowerOn => IDracPowerOption.PowerOn,
            _ => throw new ArgumentOutOfRangeException(nameof(operation), operation, "Unknown iDRAC power operation."),
        };
    }

    private static IDracBootOption ToIronVncBootOption(IDracBootDevice device)
    {
        // The cast relies on the two enums having the same numeric values; undefined values are
        // rejected first.
        if (!Enum.IsDefined(device))
        {
            throw new ArgumentOutOfRangeException(nameof(device), device, "Unknown iDRAC boot device.");
        }

        return (IDracBootOption)device;
    }

    private void ValidateIDracSettings()
    {
        var key = _settings.IDracVirtualConsoleKey;
        // No key means no iDRAC support, and nothing to check.
        if (key is null)
        {
            return;
        }

        if (key.Length != IDracVirtualConsoleKeyLength)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.InvalidState,
                $"A Dell iDRAC virtual-console session key must be exactly {IDracVirtualConsoleKeyLength} "
                + $"bytes; got {key.Length}.",
                isFatal: true));
        }
    }

    private void CreateIDracFilter()
    {
        var key = _settings.IDracVirtualConsoleKey;
        if (key is null)
        {
            return;
        }

        // Prompt builds a filter that leaves sharing requests to the app; any other setting
        // answers them with that fixed access mode.
        _idracFilter = _settings.IDracSharingApproval == IDracSharingApproval.Prompt
            ? IdracFilter.NewWithManualSharingApproval(key, _settings.IDracRequestSharedSession)
            : IdracFilter.New(key, _settings.IDracRequestSharedSession, ToIronVncAccessMode(_settings.IDracSharingApproval));
        _idracWriteBuf = WriteBuf.New();
        _settings.Log?.Invoke("iDRAC: filtering the console messages multiplexed into the handshake.");
    }

    private async Task DrainIDracMessagesAsync()
    {
        if (_idracFilter is null)
        {
            return;
        }

        while (true)
        {
            // Returns as soon as buffered bytes exist that do not start with the iDRAC message
            // type, leaving them for the connector. With nothing buffered it reads, to find out
            // which kind arrives next.
            if (!BufferStartsWithIDracFrame(out var anyBuffered) && anyBuffered)
            {
                return;
            }

            var frame = await _framed!.ReadFrame(FindIDracFrameLength);
            if (frame is null)
            {
                // A null frame without end of stream means the finder matched nothing yet, so the
                // loop re-peeks the buffer; at end of stream it returns and the connector hits the
                // closed stream itself.
                if (!_framed.EndOfStreamReached)
                {
                    continue;
                }

                return;
            }

            _idracWriteBuf!.Clear();
            _idracFilter.Filter(frame, _idracWriteBuf);
            var reply = _idracWriteBuf.Filled();
            // Replies the filter produces, such as sharing answers, are written straight away
            // during the handshake.
            if (reply.Length > 0)
            {
                await _framed.Write(reply);
            }
        }
    }

    private bool BufferStartsWithIDracFrame(out bool anyBuffered)
    {
        var buffered = _framed!.Peek();
        anyBuffered = buffered.Length > 0;
        // Peek does not consume, so the bytes stay for whichever reader takes them next.
        return anyBuffered && buffered[0] == IdracFilter.MessageType();
    }

    private Daldevel.IronVnc.OptionalUsize FindIDracFrameLength(byte[] buffered)
    {
        var filter = _idracFilter
            ?? throw new InvalidOperationException("The iDRAC filter was handed over before the handshake finished.");
        // A buffer starting with anything else is handed over as empty, so the filter can never
        // claim a non-iDRAC frame as its own.
        if (buffered.Length == 0 || buffered[0] != IdracFilter.MessageType())
        {
            return filter.FindFrameLength(Array.Empty<byte>());
        }

        return filter.FindFrameLength(buffered);
    }

    private void ApplyIDracPreset(SessionBuilder builder)
    {
        var key = _settings.IDracVirtualConsoleKey;
        if (key is null)
        {
            return;
        }

        // Mirrors CreateIDracFilter, so the built session handles iDRAC traffic under the same
        // approval policy. Chat is enabled for any session with an iDRAC key.
        builder.WithPreset(_settings.IDracSharingApproval == IDracSharingApproval.Prompt
            ? Preset.NewIdracWithManualSharingApproval(key, _settings.IDracRequestSharedSession)
            : Preset.NewIdrac(key, _settings.IDracRequestSharedSession, ToIronVncAccessMode(_settings.IDracSharingApproval)));
        _idracAvailable = true;
        _chatAvailable = true;
    }

    private void HandOverIDracFilter(Daldevel.IronVnc.Session session)
    {
        var filter = _idracFilter;
        if (filter is null)
        {
            return;
        }

        try
        {
            // The filter is disposed and the fields cleared even if ApplyTo throws, so the
            // handshake resources never outlive this call.
            filter.ApplyTo(session);
        }
        finally
        {
            _idracFilter = null;
            filter.Dispose();
            _idracWriteBuf?.Dispose();
            _idracWriteBuf = null;
        }
    }

    private void DisposeIDracFilter()
    {
        _idracFilter?.Dispose();
        _idracFilter = null;
        _idracWriteBuf?.Dispose();
        _idracWriteBuf = null;
    }

    private static IDracAccessMode ToIronVncAccessMode(IDracSharingApproval approval)
    {
        // Prompt is not an access mode and throws; the callers check for Prompt before calling
        // this.
        return approval switch
        {
            IDracSharingApproval.FullAccess => IDracAccessMode.FullAccess,
            IDracSharingApproval.ReadOnlyAccess => IDracAccessMode.ReadOnlyAccess,
            IDracSharingApproval.DenyAccess => IDracAccessMode.DenyAccess,
            _ => throw new ArgumentOutOfRangeException(nameof(approval), approval, "Not an access mode."),
        };
    }

    // ── VM-server variants (VMware / QEMU) ──────────────────────────────────

    /// <summary>True when the handshake negotiated the VMware variant.</summary>
    public bool IsVmrc => _isVmrc;

    /// <summary>True when the handshake negotiated the QEMU variant.</summary>
    public bool IsQemu => _isQemu;

    /// <summary>
    /// True when the server has declared it renders more than one display
    /// (VMware only; false means "not reported", not "single-monitor").
    /// </summary>
    public bool VmrcMultiMonitorAvailable => _vmrcMultiMonitorAvailable;

    /// <summary>
    /// True when the QEMU server accepted an extended-key event and
    /// <see cref="SendKeyEvent(uint,ushort,bool)"/> will send scan codes.
    /// </summary>
    public bool QemuExtendedKeysAvailable => _qemuExtendedKeysAvailable;

    /// <summary>
    /// Raised when the server announces it now accepts QEMU extended-key
    /// events — the adapter sends none before that.
    /// </summary>
    public event EventHandler? QemuExtendedKeysAvailableChanged;

    /// <summary>
    /// Raised when the remote lock-key state is learned from a VMware, QEMU or
    /// iDRAC server.
    /// </summary>
    public event EventHandler<VncKeyboardLeds>? RemoteKeyboardLedsChanged;

    /// <summary>
    /// Raised when the QEMU server announces a pointer motion mode change.
    /// </summary>
    public event EventHandler<VncPointerMotionMode>? PointerMotionModeChanged;

    /// <summary>
    /// Sends one key event, preferring QEMU's extended-key event when the server
    /// accepts it — it distinguishes keys that share a keysym (left/right Shift,
    /// numpad, ...). Falls back to the keysym event on every other server, or
    /// when no scan code is known for the key.
    /// </summary>
    public void SendKeyEvent(uint keysym, ushort pcScanCode, bool isDown)
    {
        // Falls back to the keysym-only overload unless the QEMU variant is active, the server
        // announced extended keys, and a scan code is given; 0 means no scan code.
        if (!_isQemu || !_qemuExtendedKeysAvailable || pcScanCode == 0)
        {
            SendKeyEvent(keysym, isDown);
            return;
        }

        if (State != SessionState.Connected)
        {
            return;
        }

        try
        {
            // The PC scan code is converted to QEMU's keycode on the caller's thread, and a
            // conversion failure is reported like any other key error.
            var qemuKeycode = Keyboard.PcScanCode.ToQemuKeycode(pcScanCode);
            _userActionChannel.Writer.TryWrite(new UserAction
            {
                ActionType = UserActionType.ReadyAction,
                ReadyAction = Daldevel.IronVnc.Action.QemuExtendedKey(isDown, keysym, qemuKeycode),
            });
        }
        catch (Exception ex)
        {
            RaiseError(SessionErrorKind.TransportFailure, isFatal: false,
                $"Failed to send extended key event (keysym=0x{keysym:X}, scancode=0x{pcScanCode:X}): {ex.Message}",
                exception: ex);
        }
    }

    // ── Server variant setup ─────────────────────────────────────────────────

    private void ValidateVariantSettings()
    {
        // Auto is always allowed. An explicit variant is refused alongside an iDRAC key or ARD AVC
        // before any connection is opened.
        if (_settings.Variant == VncServerVariant.Auto)
        {
            return;
        }

        if (_settings.IDracVirtualConsoleKey is not null)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.InvalidState,
                $"Variant {_settings.Variant} cannot be combined with a Dell iDRAC"
                + " virtual-console key: an iDRAC is its own kind of server.",
                isFatal: true));
        }

        if (_settings.PreferredEncoding == VncEncoding.ArdAvc)
        {
            throw new SessionException(new SessionError(
                SessionErrorKind.InvalidState,
                $"Variant {_settings.Variant} cannot be combined with ARD AVC:"
                + " that encoding exists only on Apple Remote Desktop.",
                isFatal: true));
        }
    }

    // Applies the chosen variant preset; Auto applies none.
    private void ApplyVariantPreset(SessionBuilder builder)
    {
        // Auto, or any other value, adds no preset and leaves both variant flags as they are.
        switch (_settings.Variant)
        {
            case VncServerVariant.Vmrc:
                builder.WithPreset(Preset.NewVmrc());
                _isVmrc = true;
                _settings.Log?.Invoke("VMware: preset applied; VMware pseudo-encodings advertised.");
                break;

            case VncServerVariant.Qemu:
                builder.WithPreset(Preset.NewQemu());
                _isQemu = true;
                _settings.Log?.Invoke("QEMU: preset applied; QEMU pseudo-encodings advertised.");
                break;
        }
    }

    /// <summary>
    /// Applies a VMware event to the adapter's state. Returns true when the
    /// server reported the session's end and the caller must terminate.
    /// </summary>
    private bool HandleVmrcEvent(Daldevel.IronVnc.VmrcEvent vmrcEvent)
    {
        switch (vmrcEvent.EnumType)
        {
            case VmrcEventEnum.KeyPressLedsState:
                RemoteKeyboardLedsChanged?.Invoke(
                    this,
                    new VncKeyboardLeds(
                        vmrcEvent.CapsLock == true,
                        vmrcEvent.NumLock == true,
                        vmrcEvent.ScrollLock == true));
                break;

            case VmrcEventEnum.MonitorListChanged:
                // Set only to true; ResetNegotiatedCapabilities clears it at the next connection
                // boundary.
                _vmrcMultiMonitorAvailable = true;
                _settings.Log?.Invoke("VMware: the server reports multiple monitors (not surfaced beyond this flag).");
                break;

            case VmrcEventEnum.SessionEnded:
                _settings.Log?.Invoke("VMware: the server closed the session.");
                // True makes PollSessionEvents report termination, which ends the loop that
                // polled.
                return true;

            case VmrcEventEnum.AudioFormatUnsupported:
            case VmrcEventEnum.AudioData:
                if (!_vmrcAudioLogged)
                {
                    // Only the first audio event of a connection is logged; later ones are dropped
                    // quietly.
                    _vmrcAudioLogged = true;
                    _settings.Log?.Invoke("VMware: the server is streaming audio, which this client does not play.");
                }

                break;
        }

        return false;
    }

    private void HandleQemuEvent(Daldevel.IronVnc.QemuEvent qemuEvent)
    {
        switch (qemuEvent.EnumType)
        {
            case QemuEventEnum.LedStateChange:
                RemoteKeyboardLedsChanged?.Invoke(
                    this,
                    new VncKeyboardLeds(
                        qemuEvent.CapsLock == true,
                        qemuEvent.NumLock == true,
                        qemuEvent.ScrollLock == true));
                break;

            case QemuEventEnum.PointerMotionModeChanged:
                // ServerDecides maps to Absolute; every other motion mode maps to Relative.
                PointerMotionModeChanged?.Invoke(
                    this,
                    qemuEvent.PointerMotionMode == QemuPointerMotionMode.ServerDecides
                        ? VncPointerMotionMode.Absolute
                        : VncPointerMotionMode.Relative);
                break;

            case QemuEventEnum.ExtendedKeysAvailable:
                // The flag flips before the event fires, so handlers already see SendKeyEvent
                // using scan codes.
                _qemuExtendedKeysAvailable = true;
                _settings.Log?.Invoke("QEMU: the server accepts extended key events; scan codes will be sent.");
                QemuExtendedKeysAvailableChanged?.Invoke(this, EventArgs.Empty);
                break;

            case QemuEventEnum.Audio:
            case QemuEventEnum.AudioSettingChanged:
            case QemuEventEnum.AudioSessionFatal:
                if (!_qemuAudioLogged)
                {
                    _qemuAudioLogged = true;
                    _settings.Log?.Invoke("QEMU: the server is streaming audio, which this client does not play.");
                }

                break;
        }
    }

    /// <summary>
    /// Clears every negotiated capability at the connection boundary, so a
    /// previous connection's capability can never leak into a new connection
    /// on the same session object.
    /// </summary>
    private void ResetNegotiatedCapabilities()
    {
        // Called at the end of CleanupAsync. IsArd, IsVmrc, IsQemu and the support properties all
        // read false until the next handshake sets them.
        ResetClipboardNegotiation();
        _isArd = false;
        _isVmrc = false;
        _isQemu = false;
        _vmrcMultiMonitorAvailable = false;
        _qemuExtendedKeysAvailable = false;
        _vmrcAudioLogged = false;
        _qemuAudioLogged = false;
        _negotiatedSecurityType = null;
        _serverSupportsResize = false;
        _chatAvailable = false;
        _fileTransferAvailable = false;
        _idracAvailable = false;
    }

    /// <summary>
    /// The ARD handshake choices captured from the settings when a connection
    /// attempt starts.
    /// </summary>
    internal readonly record struct ArdHandshakeSettings(
        ArdSessionTarget? SessionTarget,
        ArdPasteboardMode PasteboardMode,
        bool SessionEncryption,
        VncResolutionQuality ResolutionQuality)
    {
        /// <summary>
        /// Taken once at the start of ConnectAsync, so edits to the settings during the handshake
        /// do not change the ARD choices already in use.
        /// </summary>
        internal static ArdHandshakeSettings Capture(VncSessionSettings settings)
        {
            return new ArdHandshakeSettings(
                settings.ArdSessionTarget,
                settings.ArdPasteboardMode,
                settings.ArdSessionEncryption,
                settings.ResolutionQuality);
        }
    }
}
