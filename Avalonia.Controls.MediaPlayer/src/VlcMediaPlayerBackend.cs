/*
 * Drives a pooled libVlc media player and feeds its decoded frames into an Avalonia composition
 * visual. A static constructor builds one shared library instance from platform-specific arguments
 * and sends native log messages through a formatter into the media player logger.
 * InitializeCoreAsync takes a native player from a shared pool or creates one, pins the video
 * callbacks and subscribes to player events; UnInitializeCoreAsync and Dispose detach them and put
 * the player back in the pool. Opening a source bumps a generation counter so that event work
 * queued for earlier media is dropped. The format callback sizes a VideoContext and FrameSink, the
 * lock and unlock callbacks write frames into that sink on the decoder thread, and
 * TargetVisualChanged connects the sink to the custom visual on the UI thread.
 */
using System;
using System.Buffers;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading;
using System.Threading.Tasks;

using Avalonia;
using Avalonia.Controls;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Rendering.Composition;
using Avalonia.Threading;
using Avalonia.Utilities;
using Avalonia.Vulkan;

/// <summary>
/// VLC backend.
/// </summary>
internal partial class VlcMediaPlayerBackend : MediaBackend<PlayerOperation>, IDisposable
{
    /// <summary>
    /// Size in bytes of the buffer one native log message is formatted into; longer output is cut
    /// and marked with "...".
    /// </summary>
    private const int MaxQueuedNativeLogs = 8192;

    /// <summary>
    /// One library instance shared by every backend, built in the static constructor;
    /// InitializeCoreAsync reports an error when it is null.
    /// </summary>
    private static readonly MediaLibrary? _libVlc;
    /// <summary>
    /// Kept after startup because AttachMedia also adds these same arguments to each media as
    /// options.
    /// </summary>
    private static readonly string[] _libVlcArgs;
    /// <summary>
    /// The log delegate sits in a static field, so it stays referenced for as long as the native
    /// log callback can call it.
    /// </summary>
    private static readonly IDispatchCallback RenderEventHandler;
    /// <summary>
    /// Native players shared across all backends; InitializeCoreAsync takes from it, and
    /// UnInitializeCoreAsync and Dispose return players to it.
    /// </summary>
    private static readonly ConcurrentBag<MediaListView> _mediaPlayerPool = new();

    /// <summary>
    /// How many frames DisplayCallback forwards while not playing after each position change.
    /// </summary>
    private readonly int _maxQueuedFrames = 10;
    /// <summary>
    /// Refilled to _maxQueuedFrames by OnPositionChanged and counted down by DisplayCallback.
    /// </summary>
    private int _queuedFrameCount;
    private int _loopCount;
    private MediaListView? _vlcMediaPlayer;
    private Media2? _currentMedia;
    /// <summary>
    /// Incremented on every source open; queued event work captures it and does nothing if it has
    /// changed by the time it runs.
    /// </summary>
    private int _backendGeneration;
    /// <summary>
    /// Created lazily by VideoFormatCallback and disposed whenever the source changes or the
    /// backend shuts down.
    /// </summary>
    private FrameSink? _target;
    /// <summary>
    /// Whether the custom visual has already received the Update message that carries the current
    /// sink's consumer; cleared whenever a new sink is made.
    /// </summary>
    private bool _surfaceHandlerCreated;
    /// <summary>
    /// Held from LockCallback to UnlockCallback, which disposes it before publishing the frame.
    /// </summary>
    private ILockedFramebuffer? _lockedFrameBuffer;
    private IDisposable? _writeContext;
    /// <summary>
    /// Written by the format callback on a native thread and read on the UI and decoder threads, so
    /// it is volatile.
    /// </summary>
    private volatile VideoContext? _surface;
    private CompositionCustomVisual? _customVisual;
    /// <summary>
    /// Exists only for file-scheme media; PrepareCoreAsync waits on it and OnParsedChanged
    /// completes it.
    /// </summary>
    private TaskCompletionSource? _mediaParseCompletionSource;
    private volatile bool _mediaParsed;
    private ProgressTracker? _progressTracker;
    /// <summary>
    /// Display size set by the format callback; TargetVisualChanged compares it with
    /// _lastDesiredSize to decide whether the visual needs a new Update message.
    /// </summary>
    private Size? _desiredSize;
    private Size? _lastDesiredSize;

    private IResolveCallback? _lockCallback;
    private IVisitCallback? _unlockCallback;
    private ICallbackPair? _displayCallback;
    private IQueryPairCallback? _formatCallback;
    private ICallbackPtr? _cleanupCallback;
    /// <summary>
    /// Normal handles that keep the callback delegates reachable while native code holds their
    /// function pointers; freed only after the callbacks are unregistered.
    /// </summary>
    private GCHandle _lockCallbackHandle;
    private GCHandle _unlockCallbackHandle;
    private GCHandle _displayCallbackHandle;
    private GCHandle _formatCallbackHandle;
    private GCHandle _cleanupCallbackHandle;

    protected override PlayerOperation CreateRenderer(Action first, Action second)
    {
        return new PlayerOperation(first, second);
    }

    protected override PlayerOperation CreateExplicitRenderer()
    {
        return new PlayerOperation();
    }

    #region VLC Options Reading
    /// <summary>
    /// The three platform checks assign in turn, so each later match replaces the list. When none
    /// of them matches, the single initial entry is left in place. Example on Linux with
    /// LogVerbosity 2 and no extra arguments: no-video-title, no-sub-autodetect-file, aout=alsa,
    /// verbose=2.
    /// </summary>
    public static string[] GetVlcArguments()
    {
        List<string> result = [""];
        if (RuntimeInformation.IsOSPlatform(OSPlatform.Windows))
        {
            result = [
                "--no-video-title",
                "--no-sub-autodetect-file",
                "--aout=directsound"];
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.Linux))
        {
            result = [
                "--no-video-title",
                "--no-sub-autodetect-file",
                "--aout=alsa"];
        }

        if (RuntimeInformation.IsOSPlatform(OSPlatform.OSX))
        {
            result = [
                "--no-video-title",
                "--no-sub-autodetect-file"];
        }

        var vlcOptions = IMediaBackendProvider.Options?.VlcOptions;
        // Only a positive verbosity is passed through; zero, a negative value or missing options
        // give --quiet instead.
        if (vlcOptions is { LogVerbosity: > 0 and var logVerbosity })
            result.Add($"--verbose={logVerbosity}");
        else
            result.Add("--quiet");

        vlcOptions = IMediaBackendProvider.Options?.VlcOptions;
        if (vlcOptions?.AdditionalArgs is { Length: > 0 } additionalArgs)
            result.AddRange(additionalArgs);
        return result.ToArray();
    }
    #endregion

    #region Avalonia Static Media Options
    /// <summary>
    /// Runs once, before the type is first used: the native loader must be ready before the library
    /// instance is constructed, and the log callback is attached to that instance's handle.
    /// </summary>
    static unsafe VlcMediaPlayerBackend()
    {
        if (!VlcLoader.Initialized)
            VlcLoader.Initialize();

        _libVlcArgs = GetVlcArguments();
        _libVlc = new(_libVlcArgs);
        // The delegate is stored in a static field before its pointer is handed to native code.
        RenderEventHandler = new IDispatchCallback(LogNativeMessage);
        NativeLogBinder.SetLogCallback(_libVlc.Handle, RenderEventHandler, null);
    }

    /// <summary>
    /// Called from native threads for every libVlc log line; blank messages are dropped, and the
    /// rest are trimmed and logged under the "Vlc.Native" area with a level mapped by GetLogLevel.
    /// </summary>
    private static unsafe void LogNativeMessage(void* data, Phase2 level, NativeLogContext* context, byte* format, void* args)
    {
        string? message = ReadNativeMessage(format, (nint)args);
        if (string.IsNullOrWhiteSpace(message))
            return;

        MediaPlayerLogDispatcher.Log(GetLogLevel(level), "Vlc.Native", message.Trim(), null, null, null);
    }

    /// <summary>
    /// The first pointer is a printf-style format and the second its native argument list. A
    /// platform formatter renders them into a pooled buffer; when it reports zero or a negative
    /// length, the raw format text is returned instead.
    /// </summary>
    private static unsafe string? ReadNativeMessage(byte* message, nint format)
    {
        if (message == null)
            return null;

        // The pool may hand back a larger array, but the formatter is only told about the first
        // MaxQueuedNativeLogs bytes.
        byte[] buffer = ArrayPool<byte>.Shared.Rent(MaxQueuedNativeLogs);
        try
        {
            fixed (byte* renderedMessage = buffer)
            {
                int length = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                    ? NativeMethodsWindows.FormatIntoBuffer(renderedMessage, (nuint)MaxQueuedNativeLogs, message, format)
                    : NativeMethods.FormatIntoBuffer(renderedMessage, (nuint)MaxQueuedNativeLogs, message, format);
                if (length <= 0)
                    return Marshal.PtrToStringUTF8((nint)message);

                // The length returned can be larger than the buffer, so it is clamped to one byte
                // less than the buffer size. Example: a reported length of 9000 decodes 8191
                // bytes, and "..." is appended below.
                int copied = Math.Min(length, MaxQueuedNativeLogs - 1);
                // Windows output is read as ANSI text and other platforms' output as UTF-8.
                string? renderedText = RuntimeInformation.IsOSPlatform(OSPlatform.Windows)
                    ? Marshal.PtrToStringAnsi((nint)renderedMessage, copied)
                    : System.Text.Encoding.UTF8.GetString(new ReadOnlySpan<byte>(renderedMessage, copied));

                if (length >= MaxQueuedNativeLogs && !string.IsNullOrWhiteSpace(renderedText))
                    renderedText += "...";

                return renderedText;
            }
        }
        finally
        {
            // The array is cleared before it goes back to the shared pool, so no log text is left
            // in it.
            ArrayPool<byte>.Shared.Return(buffer, true);
        }
    }

    /// <summary>
    /// Maps the native level onto Avalonia log levels; any value not listed falls back to Debug.
    /// </summary>
    private static LogEventLevel GetLogLevel(Phase2 level)
    {
        return level switch
        {
            Phase2.None => LogEventLevel.Debug,
            Phase2.Begin => LogEventLevel.Information,
            Phase2.Middle => LogEventLevel.Warning,
            Phase2.End => LogEventLevel.Error,
            _ => LogEventLevel.Debug
        };
    }

    #endregion

    #region Avalonia Properties Implementation
    public override event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;

    MediaSource? _mediaSource;
    public override MediaSource? Source => _mediaSource;
    /// <summary>
    /// Goes through SetField, which raises the Source change with the shared argument object.
    /// </summary>
    private void SetMediaSource(MediaSource? value)
    {
        SetField(ref _mediaSource, value, PropertyArgs.SourceArgs);
    }
    #endregion Avalonia Properties Implementation

    #region PlatformMediaPlayer.Parameters Implementation
    TimeSpan _currentTime;
    public override TimeSpan Position => _currentTime;

    TimeSpan? _totalTime;
    public override TimeSpan? Duration => _totalTime;

    bool _canSeek;
    public override bool IsSeekable => _canSeek;

    volatile bool _loopingAllowed;
    public override bool IsLoopingEnabled
    {
        get => _loopingAllowed;
        // Setting the same value does nothing. Turning looping off also resets the loop counter to
        // zero.
        set
        {
            if (_loopingAllowed == value)
                return;

            _loopingAllowed = value;
            if (!value)
                Interlocked.Exchange(ref _loopCount, 0);

            RaisePropertyChanged(PropertyArgs.IsLoopingEnabledArgs);
        }
    }

    bool _hasMedia;
    public override bool HasVideo => _hasMedia;

    bool _canPause;
    public override bool IsBuffering => _canPause;

    double? _bufferingProgress;
    public override double? BufferProgress => _bufferingProgress;

    /// <summary>
    /// Stored as a fraction and sent to the native player as a whole percent: 0.75 becomes 75, and
    /// 0.999 truncates to 99.
    /// </summary>
    private double _volume = 1.0;

    public override double Volume
    {
        get => _volume;
        set
        {
            // The value is stored before any of the checks, so a volume set while muted or outside
            // the active state range is applied later by unmuting.
            _volume = value;
            if (_isMuted) return;

            // Native volume is only touched in states from Initialized up to, but not including,
            // Loading.
            if (State is < PlayerState.Initialized or >= PlayerState.Loading)
                return;

            if (_vlcMediaPlayer is { } vlcMediaPlayer)
                vlcMediaPlayer.Volume = (int)(_volume * 100);
            else
                RaiseError("Backend _vlcMediaPlayer is already null.", null, null);
        }
    }

    bool _isMuted = false;

    public override bool IsMuted
    {
        get => _isMuted;
        set
        {
            // Unlike Volume, a mute request outside the state range is dropped without storing it.
            if (State is < PlayerState.Initialized or >= PlayerState.Loading)
                return;

            if (_vlcMediaPlayer is { } vlcMediaPlayer)
            {
                _isMuted = value;
                // Muting sets native volume to 0 and leaves _volume as it was, so unmuting
                // restores the last volume set.
                if (_isMuted)
                    vlcMediaPlayer.Volume = 0;
                else
                    vlcMediaPlayer.Volume = (int)(_volume * 100);
            }
            else
            {
                RaiseError("Backend _vlcMediaPlayer is already null.", null, null);
            }
        }
    }

    internal MediaStatistics2? NativeSurface => null;
    #endregion

    #region PlatformMediaPlayer.PlatformMediaPlayer Implementation

    public override MediaStatistics? Statistics => null;

    /// <summary>
    /// Reports an error and returns early when the library is missing. Otherwise it moves to
    /// Initializing, prepares the player and its callbacks, and ends in Initialized even if a step
    /// threw, since exceptions are only reported.
    /// </summary>
    protected override async Task InitializeCoreAsync()
    {
        if (_libVlc == null)
        {
            RaiseError("VLC is not initialized.", null, null);
            return;
        }

        await SetStateAsync(PlayerState.Initializing);

        try
        {
            // A pooled player has had its callbacks and media cleared before it went into the
            // pool, so it is set up here exactly like a new one.
            if (!_mediaPlayerPool.TryTake(out _vlcMediaPlayer))
                _vlcMediaPlayer = _libVlc.CreateSession();

            unsafe
            {
                _lockCallback = new IResolveCallback(LockCallback);
                _unlockCallback = new IVisitCallback(UnlockCallback);
                _displayCallback = new ICallbackPair(DisplayCallback);
                _formatCallback = new IQueryPairCallback(VideoFormatCallback);
                _cleanupCallback = new ICallbackPtr(VideoCleanupCallback);
            }

            // Pinning comes before the callbacks are registered, so the delegates cannot be
            // collected while native code holds them.
            _lockCallbackHandle = GCHandle.Alloc(_lockCallback);
            _unlockCallbackHandle = GCHandle.Alloc(_unlockCallback);
            _displayCallbackHandle = GCHandle.Alloc(_displayCallback);
            _formatCallbackHandle = GCHandle.Alloc(_formatCallback);
            _cleanupCallbackHandle = GCHandle.Alloc(_cleanupCallback);

            _vlcMediaPlayer.StateChanged += OnStateChanged;
            _vlcMediaPlayer.PositionChanged += OnPositionChanged;
            _vlcMediaPlayer.StatisticsUpdated += OnStatisticsUpdated;
            _vlcMediaPlayer.TimeChanged += OnTimeChanged;
            _vlcMediaPlayer.SeekableChanged += OnSeekableChanged;
            _vlcMediaPlayer.LengthChanged += OnLengthChanged;
            _vlcMediaPlayer.Buffering += OnBuffering;

            // The opaque pointer is zero; the callbacks get their state from instance fields
            // rather than from it.
            _vlcMediaPlayer.SetVideoCallbacks(_lockCallback, _unlockCallback, _displayCallback, IntPtr.Zero);
            _vlcMediaPlayer.SetVideoFormatCallbacks(_formatCallback, _cleanupCallback);
        }
        catch (Exception e)
        {
            RaiseError(e.Message, null, null);
        }

        await SetStateAsync(PlayerState.Initialized);
    }

    /// <summary>
    /// Runs on a native thread; the reset is queued through the backend's work queue instead of
    /// being done here.
    /// </summary>
    private unsafe void VideoCleanupCallback(void* opaque)
    {
        EnqueueAsync(ResetSurface);
    }

    /// <summary>
    /// Clears position and HasVideo on the UI thread, but only when the native player has stopped
    /// or ended by the time the queued work runs.
    /// </summary>
    private async Task ResetSurface()
    {
        if (_vlcMediaPlayer?.State is MediaState.Stopped or MediaState.Ended)
        {
            await InvokeActionOnUIThreadAsync(() =>
            {
                SetField(ref _currentTime, TimeSpan.Zero, PropertyArgs.PositionArgs);
                SetField(ref _hasMedia, false, PropertyArgs.HasVideoArgs);
            });
        }
    }

    private void OnStatisticsUpdated(object? sender, EventArgs e)
    {
        // The generation is captured when the event fires and checked again when the queued work
        // runs, so statistics events from replaced media raise nothing.
        var capturedGeneration = Volatile.Read(ref _backendGeneration);
        EnqueueFireAndForget(() =>
        {
            if (capturedGeneration != Volatile.Read(ref _backendGeneration))
                return Task.CompletedTask;

            RaisePropertyChangedOnUIThread(PropertyArgs.StatisticsArgs);
            return Task.CompletedTask;
        });
    }

    /// <summary>
    /// Always deferred to the UI thread; the format callback and a successful parse call this from
    /// native threads.
    /// </summary>
    protected override void OnVisualAttached()
    {
        Dispatcher.UIThread.Post(TargetVisualChanged);
    }

    /// <summary>
    /// Does nothing until the format callback has set both a desired size and a surface. If the
    /// element's child visual differs from the cached one, a renderer is created when needed and
    /// the custom visual is attached again. When nothing relevant has changed, it only refreshes
    /// the surface. Otherwise it makes sure a visual exists, sends Update once per sink, and
    /// records the size it used.
    /// </summary>
    private void TargetVisualChanged()
    {
        var surface = _surface;
        if (!_desiredSize.HasValue || surface == null)
            return;

        if (TargetVisual is null)
        {
            RaiseError("Backend needs a target visual for video presentation.", null, null);
            return;
        }

        // Detects a visual replaced from outside, such as the control being reattached, by
        // comparing the element's current child with the cached one.
        bool targetVisualChanged = ElementComposition.GetElementChildVisual(TargetVisual) as CompositionCustomVisual != _customVisual;
        if (targetVisualChanged)
        {
            if (Renderer2 is null)
                InitRenderer();

            AttachCustomVisual();
            _customVisual = ElementComposition.GetElementChildVisual(TargetVisual) as CompositionCustomVisual;
        }

        // Fast path: the same visual, the same size and an already-announced sink only need a
        // surface refresh.
        if (!targetVisualChanged &&
            _lastDesiredSize == _desiredSize &&
            _customVisual is not null && _target is not null && _surfaceHandlerCreated)
        {
            UpdateSurface();
            return;
        }

        if (_customVisual is null)
        {
            // A compositor is required before a renderer and custom visual can be created.
            if (ElementComposition.GetElementVisual(TargetVisual)?.Compositor is null)
            {
                RaiseError("Compositor can't be null.", null, null);
                return;
            }
            InitRenderer();
            AttachCustomVisual();
            _customVisual = ElementComposition.GetElementChildVisual(TargetVisual) as CompositionCustomVisual;
        }

        // The consumer side of the sink is handed to the visual only once; the rectangle comes
        // from the desired display size.
        if (_target is not null && !_surfaceHandlerCreated)
        {
            _customVisual?.SendHandlerMessage(new VideoSurfaceData(HandlerCommand.Update, _target.Consumer, new Rect(_desiredSize.Value)));
            _surfaceHandlerCreated = true;
        }

        // Recorded so the next call can take the fast path when the size has not changed.
        _lastDesiredSize = _desiredSize;
        UpdateSurface();
    }

    /// <summary>
    /// Only Playing actually pauses. States up to Initialized, and Paused, Stopped and Closed, are
    /// silent no-ops, and any other state raises an error.
    /// </summary>
    protected override async Task PauseCoreAsync()
    {
        switch (State)
        {
            case PlayerState.Playing:
                try
                {
                    _vlcMediaPlayer!.Pause();
                    await InvokeActionOnUIThreadAsync(() =>
                    {
                        // Pausing the renderer and changing State happen together on the UI
                        // thread, so observers never see Paused while frames are still being
                        // presented.
                        SendRendererMessage(new VideoSurfaceData(HandlerCommand.Pause, null, default));
                        State = PlayerState.Paused;
                    });
                }
                catch (Exception e)
                {
                    RaiseError(e.Message, null, null);
                }
                break;
            case <= PlayerState.Initialized:
            case PlayerState.Paused:
            case PlayerState.Stopped:
            case PlayerState.Closed:
                break;
            default:
                RaiseError($"Cannot pause in current state {State}", null, null);
                break;
        }
    }

    /// <summary>
    /// Accepted from Preparing or Stopped. It moves to Prepared and re-announces Volume, waits for
    /// parsing when the media is a local file, then goes to Ready and starts playback if the loaded
    /// behavior is AutoPlay.
    /// </summary>
    protected override async Task PrepareCoreAsync()
    {
        switch (State)
        {
            case PlayerState.Preparing:
            case PlayerState.Stopped:
                await InvokeActionOnUIThreadAsync(() =>
                {
                    State = PlayerState.Prepared;
                    RaisePropertyChanged(PropertyArgs.VolumeArgs);
                });

                if (_mediaParseCompletionSource != null)
                {
                    // Completed by OnParsedChanged for both success and failure, so this wait ends
                    // either way.
                    await _mediaParseCompletionSource.Task;
                    // A failed, skipped or timed-out parse leaves the backend in Prepared, never
                    // reaching Ready.
                    if (!_mediaParsed)
                        return;
                }

                await SetStateAsync(PlayerState.Ready);

                if (LoadedBehavior == MediaPlayerLoadedBehavior.AutoPlay)
                    await PlayCoreAsync();
                break;
            default:
                RaiseError("Cannot prepare in current state.", null, null);
                break;
        }
    }

    /// <summary>
    /// Acts only in Playing, Paused or Closed; any other state returns without doing anything and
    /// without raising an error.
    /// </summary>
    protected override async Task StopCoreAsync()
    {
        switch (State)
        {
            case PlayerState.Playing:
            case PlayerState.Paused:
            case PlayerState.Closed:
                try
                {
                    // Stop is skipped when the native player already reports Stopped.
                    if (_vlcMediaPlayer != null && _vlcMediaPlayer.State != MediaState.Stopped)
                        _vlcMediaPlayer.Stop();

                    // The renderer's picture is cleared before State becomes Stopped.
                    await InvokeActionOnUIThreadAsync(() =>
                        SendRendererMessage(new VideoSurfaceData(HandlerCommand.Clear, null, default)));

                    await SetStateAsync(PlayerState.Stopped);
                }
                catch (Exception e)
                {
                    RaiseError(e.Message, null, null);
                }
                break;
        }
    }

    /// <summary>
    /// Accepted from the playing, paused, stopped, closed and releasing states. The backend passes
    /// through Loading on its way back to Initialized, and exceptions are reported. If the native
    /// player is missing, the method returns with the state left at Loading.
    /// </summary>
    protected override async Task ReleaseCoreAsync()
    {
        switch (State)
        {
            case PlayerState.Playing:
            case PlayerState.Paused:
            case PlayerState.Stopped:
            case PlayerState.Closed:
            case PlayerState.Releasing:
                await SetStateAsync(PlayerState.Loading);

                try
                {
                    if (_vlcMediaPlayer == null)
                    {
                        RaiseError("Backend _vlcMediaPlayer is null.", null, null);
                        return;
                    }

                    if (State is PlayerState.Playing or PlayerState.Paused)
                        await StopCoreAsync();

                    await SetStateAsync(PlayerState.Initialized);
                }
                catch (System.Exception e)
                {
                    RaiseError(e.Message, null, null);
                }
                break;
            default:
                RaiseError($"Cannot release in current state {State}", null, null);
                break;
        }
    }

    /// <summary>
    /// Checks the source type, the state and the player. It stops any active playback, invalidates
    /// queued work, and releases frame resources and the old media. It then builds new media for
    /// the source kind, attaches it, clears the renderer, and finally sets Preparing and Source
    /// together on the UI thread.
    /// </summary>
    protected override async Task OpenSourceAsync(MediaSource? inSource)
    {
        if (inSource == null)
        {
            RaiseError("Source cannot be null.", null, null);
            return;
        }

        if (!(inSource is UriSource or StreamSource or StorageFileSource))
        {
            RaiseError("VLC Backend only supports UriSource, StreamSource and StorageFileSource media sources at the moment.", null, null);
            return;
        }

        if (State is < PlayerState.Initialized or >= PlayerState.Loading)
        {
            RaiseError("The backend is in an invalid state to set a media source.", null, null);
            return;
        }

        if (_vlcMediaPlayer == null || _libVlc == null)
        {
            RaiseError("Backend _vlcMediaPlayer is null.", null, null);
            return;
        }

        // Active playback is stopped first and the state is set to Stopped, which is a state
        // PrepareCoreAsync accepts.
        if (State is PlayerState.Ready or PlayerState.Playing or PlayerState.Paused or PlayerState.Closed)
        {
            if (_vlcMediaPlayer.State is not (MediaState.NothingSpecial or MediaState.Stopped))
                _vlcMediaPlayer.Stop();

            await SetStateAsync(PlayerState.Stopped);
        }

        // Incremented before teardown, so handlers already queued for the old media see a
        // different generation and skip their work.
        Interlocked.Increment(ref _backendGeneration);

        // Frame resources are tied to the old media's format; clearing _surface and _target makes
        // the next format callback build new ones.
        _lockedFrameBuffer?.Dispose();
        _lockedFrameBuffer = null;
        _writeContext?.Dispose();
        _writeContext = null;
        _target?.Producer.Dispose();
        _target = null;
        _surfaceHandlerCreated = false;
        _surface = null;
        try
        {
            // Decommission the existing media
            Media2? newMedia = null;
            var oldMedia = _currentMedia;
            if (oldMedia != null)
            {
                // Handlers are removed before parsing stops and the media is disposed, so its late
                // events cannot reach OnParsedChanged, which acts on whatever completion source is
                // current.
                oldMedia.StateChanged -= OnMediaStateChanged;
                oldMedia.ParsedChanged -= OnParsedChanged;
                oldMedia.StopParse();
                oldMedia.Dispose();
                _currentMedia = null;
            }

            var media = inSource as UriSource;
            var streamMedia = inSource as StreamSource;
            var storageMedia = inSource as StorageFileSource;
            if (media is not null)
            {
                newMedia = _vlcMediaPlayer!.Owner.Load(media.Source.ToString());
            }
            else if (streamMedia is not null)
            {
                newMedia = _vlcMediaPlayer!.Owner.LoadStream(streamMedia.TargetStream);
            }
            else if (storageMedia is not null)
            {
                // StreamFirst loads from an opened read stream. Otherwise the file's absolute URI
                // is used, and a missing or blank path is reported as an error.
                if (storageMedia.Priority == StorageFileSourcePriority.StreamFirst)
                {
                    var owner = _vlcMediaPlayer!.Owner;
                    var srcstream = await storageMedia.Source.OpenReadAsync();
                    newMedia = owner.LoadStream(srcstream);
                }
                else
                {
                    string? path = storageMedia.Source.Path?.AbsoluteUri;
                    if (!string.IsNullOrWhiteSpace(path))
                    {
                        newMedia = _vlcMediaPlayer!.Owner.Load(path);
                    }
                    else
                    {
                        RaiseError("StorageFileSource URI is empty.", null, null);
                        return;
                    }
                }
            }
            else
            {
                RaiseError("Unsupported source type.", null, null);
                return;
            }

            // Turned into a reported error by the catch below.
            if (newMedia == null)
                throw new NullReferenceException(nameof(newMedia));

            AttachMedia(newMedia);

            // The old picture is cleared before the source is published and the state becomes
            // Preparing.
            await SendMessageAsync(new VideoSurfaceData(HandlerCommand.Clear, null, default));

            await InvokeActionOnUIThreadAsync(() =>
            {
                State = PlayerState.Preparing;
                SetMediaSource(inSource);
            });
        }
        catch (System.Exception e)
        {
            RaiseError(e.Message, null, null);
        }
    }

    private void AttachMedia(Media2 media)
    {
        // Parsing starts once the ParsedChanged handler and the completion source are in place, so
        // a parse that ends at once is not missed.
        string? location;
        // The arguments used to create the library are also applied to each media as per-media
        // options.
        if (_libVlcArgs is { Length: > 0 })
            media.AddOptions(_libVlcArgs);

        media.StateChanged += OnMediaStateChanged;
        media.ParsedChanged += OnParsedChanged;
        _vlcMediaPlayer!.Media = media;
        _currentMedia = media;
        location = media.Location;
        // Reset for each new media, so a parse result from the previous media cannot count for
        // this one.
        _mediaParsed = false;
        // Only file-scheme media gets a completion source, so PrepareCoreAsync waits for parsing
        // on local files only. Streams and network addresses proceed without waiting. Location
        // must parse as an absolute URI here, or the Uri constructor throws. The waiter resumes off
        // libvlc's event thread, as work queued after it may release the media that thread reports on.
        _mediaParseCompletionSource = location != null && new Uri(location).Scheme == "file" ? new TaskCompletionSource(TaskCreationOptions.RunContinuationsAsynchronously) : null;
        media.Parse(Permissions.Read, 0);
    }

    /// <summary>
    /// Does a smaller version of the stream branch of OpenSourceAsync: it bumps the generation,
    /// detaches and disposes the old media, and attaches new media loaded from the file's read
    /// stream. It neither releases frame resources nor changes State.
    /// </summary>
    private async Task OpenStorageFileAsync(StorageFileSource storageFileSource)
    {
        if (_vlcMediaPlayer == null)
            throw new InvalidOperationException("Backend _vlcMediaPlayer is null.");

        Interlocked.Increment(ref _backendGeneration);

        var oldMedia = _currentMedia;
        if (oldMedia != null)
        {
            oldMedia.StateChanged -= OnMediaStateChanged;
            oldMedia.ParsedChanged -= OnParsedChanged;
            oldMedia.StopParse();
            oldMedia.Dispose();
            _currentMedia = null;
        }

        var owner = _vlcMediaPlayer.Owner;
        var stream = await storageFileSource.Source.OpenReadAsync();
        var newMedia = owner.LoadStream(stream);
        AttachMedia(newMedia);
    }

    /// <summary>
    /// Rejects a second uninitialize. Otherwise it moves to Uninitializing, detaches events, stops
    /// playback and disposes the renderer, then clears native callbacks, drops the media, returns
    /// the player to the pool and frees the callback handles. It always ends in Closing.
    /// </summary>
    protected override async Task UnInitializeCoreAsync()
    {
        switch (State)
        {
            case PlayerState.Uninitializing:
            case PlayerState.Closing:
                RaiseError("Backend is already uninitializing or uninitialized.", null, null);
                break;
            default:
                await SetStateAsync(PlayerState.Uninitializing);

                if (_vlcMediaPlayer == null)
                {
                    await SetStateAsync(PlayerState.Closing);
                    return;
                }

                // Events are detached first, so the stop below does not queue any more work for
                // this backend.
                _vlcMediaPlayer.StateChanged -= OnStateChanged;
                _vlcMediaPlayer.PositionChanged -= OnPositionChanged;
                _vlcMediaPlayer.StatisticsUpdated -= OnStatisticsUpdated;
                _vlcMediaPlayer.TimeChanged -= OnTimeChanged;
                _vlcMediaPlayer.SeekableChanged -= OnSeekableChanged;
                _vlcMediaPlayer.LengthChanged -= OnLengthChanged;
                _vlcMediaPlayer.Buffering -= OnBuffering;

                await StopCoreAsync();

                // The renderer is told to dispose before the native player loses its callbacks.
                await SendMessageAsync(new VideoSurfaceData(HandlerCommand.Dispose, null, default));

                var currentPlayer = _vlcMediaPlayer;
                try
                {
                    currentPlayer.Stop();
                    // Callbacks are unregistered before their GCHandles are freed, so native code
                    // no longer holds pointers to delegates that are about to become collectible.
                    currentPlayer.SetVideoCallbacks(null, null, null, IntPtr.Zero);
                    currentPlayer.SetVideoFormatCallbacks(null, null);
                    _vlcMediaPlayer = null;
                    var oldMedia = _currentMedia;
                    _currentMedia = null;
                    currentPlayer.Media = null;
                    oldMedia?.StopParse();
                    oldMedia?.Dispose();

                    // The player goes back to the pool with no media and no callbacks, ready for
                    // the next InitializeCoreAsync.
                    _mediaPlayerPool.Add(currentPlayer);
                    if (_lockCallbackHandle.IsAllocated)
                        _lockCallbackHandle.Free();
                    if (_unlockCallbackHandle.IsAllocated)
                        _unlockCallbackHandle.Free();
                    if (_displayCallbackHandle.IsAllocated)
                        _displayCallbackHandle.Free();
                    if (_formatCallbackHandle.IsAllocated)
                        _formatCallbackHandle.Free();
                    if (_cleanupCallbackHandle.IsAllocated)
                        _cleanupCallbackHandle.Free();
                    _lockedFrameBuffer?.Dispose();
                    _lockedFrameBuffer = null;
                    _target?.Producer.Dispose();
                    _target = null;
                    _surface = null;
                }
                catch (System.Exception e)
                {
                    // On failure the player is dropped instead of pooled, and the state still
                    // moves to Closing.
                    _vlcMediaPlayer = null;
                    RaiseError(e.Message, null, null);
                }

                await SetStateAsync(PlayerState.Closing);
                break;
        }
    }

    private void OnStateChanged(object? sender, MediaEventArgs e)
    {
        // The state is read immediately on the event thread; the queued handler receives that
        // snapshot and the generation current at that moment.
        MediaState? state = _vlcMediaPlayer?.State;
        if (!state.HasValue)
            return;

        var capturedGeneration = Volatile.Read(ref _backendGeneration);
        EnqueueFireAndForget(() =>
        {
            return HandleParsedStatusChanged(state.Value, capturedGeneration);
        });
    }

    private void OnMediaStateChanged(object? sender, MediaEventArgs e)
    {
        // Only error outcomes are acted on, and they are reported on the UI thread.
        Dispatcher.UIThread.Post(() =>
        {
            if (e.Outcome == MediaState.Error)
                RaiseError("The media source raised an error event.", null, null);
        });
    }

    /// <summary>
    /// Level4 is treated as success only while a completion source exists: it marks the media
    /// parsed, schedules the visual attach and releases the waiter. Every other outcome raises an
    /// error, marks the media as not parsed and also releases the waiter, so PrepareCoreAsync never
    /// blocks forever.
    /// </summary>
    private void OnParsedChanged(object? sender, ParseEventArgs e)
    {
        switch (e.Details)
        {
            case Priority.Level1:
                RaiseError("Media was skipped while parsing.", null, null);
                break;
            case Priority.Level2:
                RaiseError("Media failed to parse.", null, null);
                break;
            case Priority.Level3:
                RaiseError("Media timed-out while parsing.", null, null);
                break;
            case Priority.Level4:
                if (_mediaParseCompletionSource != null)
                {
                    // Set before TrySetResult, so the resumed PrepareCoreAsync reads true.
                    _mediaParsed = true;
                    OnVisualAttached();
                    _mediaParseCompletionSource.TrySetResult();
                }
                return;
            default:
                RaiseError("Invalid media parse status.", null, null);
                break;
        }

        _mediaParsed = false;
        _mediaParseCompletionSource?.TrySetResult();
    }

    /// <summary>
    /// Turns flags raised from other threads into property changes. Render refreshes Position, and
    /// Second pushes the buffering values cached by OnBufferingProgress and OnBufferingCompleted.
    /// </summary>
    protected override void HandlePendingFlags(PendingFlags flags)
    {
        if (flags.HasFlag(PendingFlags.Render))
            SetField(ref _currentTime, GetPosition(), PropertyArgs.PositionArgs);

        if (flags.HasFlag(PendingFlags.Second))
        {
            SetField(ref _bufferingProgress, GetCachedDouble(), PropertyArgs.BufferProgressArgs);
            SetField(ref _canPause, GetAtomicFlag(), PropertyArgs.IsBufferingArgs);
        }
    }

    #endregion PlatformMediaPlayer.PlatformMediaPlayer Implementation

    #region VLC Callbacks

    /// <summary>
    /// Runs on the decoder thread for each frame. It snapshots the volatile surface and sink,
    /// begins a sink frame at the surface size, locks its bitmap and gives libVlc the pixel address
    /// as the single plane. Both the lock and the write context are kept for UnlockCallback. It
    /// returns null when no surface or sink exists yet, or when either step throws; in that case an
    /// already-begun frame is disposed.
    /// </summary>
    private unsafe void* LockCallback(void* opaque, void** planes)
    {
        var surface = _surface;
        var target = _target;
        if (surface is null || target is null)
            return null;

        IDisposable? lockContext = null;
        ILockedFramebuffer frameBuffer;

        try
        {
            lockContext = target.Producer.BeginFrame(surface.Size, out var bitmap);
            frameBuffer = bitmap.Lock();
            _lockedFrameBuffer = frameBuffer;
            _writeContext = lockContext;
            *planes = frameBuffer.Address.ToPointer();

            return *planes;
        }
        catch
        {
            lockContext?.Dispose();

            return null;
        }
    }

    private unsafe void UnlockCallback(void* opaque, void* picture, void** planes)
    {
        // The bitmap lock is released before the write context, and the frame is published only
        // after both are released.
        _lockedFrameBuffer?.Dispose();
        _lockedFrameBuffer = null;

        _writeContext?.Dispose();
        _writeContext = null;

        _target?.Producer.Publish();
    }

    /// <summary>
    /// While playing it does nothing. Otherwise it forwards the frames budgeted by
    /// OnPositionChanged, so a seek while paused still shows new pictures. Example: after a
    /// position change the budget is 10; each of the next ten frames shown while not playing posts
    /// Resume, and the tenth also posts Pause.
    /// </summary>
    private unsafe void DisplayCallback(void* opaque, void* picture)
    {
        if (State == PlayerState.Playing || _queuedFrameCount <= 0)
            return;

        Dispatcher.UIThread.Post(() => SendRendererMessage(new VideoSurfaceData(HandlerCommand.Resume, null, default)), DispatcherPriority.Default);

        --_queuedFrameCount;

        if (_queuedFrameCount == 0)
            Dispatcher.UIThread.Post(() => SendRendererMessage(new VideoSurfaceData(HandlerCommand.Pause, null, default)), DispatcherPriority.Default);
    }

    /// <summary>
    /// Called by libVlc when the output format is set. It takes the first track whose type is
    /// Direction.Forward as the video track and scales its width by the sample aspect ratio. The
    /// result is clamped to the size libVlc requested, and zero falls back to the requested value.
    /// Example: a 720×576 track with SAR 16/15 gives 768 wide, which is clamped to 720 when 720 was
    /// requested. It answers with BGRA and the surface's size and stride, and returns the buffer
    /// size.
    /// </summary>
    private unsafe uint VideoFormatCallback(void** opaque, byte* chromaPointer, uint* width, uint* height, uint* pitches, uint* lines)
    {
        if (_vlcMediaPlayer is null)
            return 0;

        var media = _currentMedia;
        uint nDisplayWidth = 0, nDisplayHeight = 0;
        uint requestedWidth = *width;
        uint requestedHeight = *height;
        VideoTrackInfo video;

        foreach (Track track in media?.GetTracks() ?? Array.Empty<Track>())
        {
            if (track.Type == Direction.Forward)
            {
                video = (VideoTrackInfo)track;
                nDisplayWidth = video.Width;
                nDisplayHeight = video.Height;
                // A zero denominator skips aspect scaling instead of dividing by zero.
                if (video.SarDen != 0)
                {
                    float fSar = (float)video.SarNum / (float)video.SarDen;
                    nDisplayWidth = (uint)(nDisplayWidth * fSar);
                }

                if (nDisplayWidth > requestedWidth)
                    nDisplayWidth = requestedWidth;
                if (nDisplayHeight > requestedHeight)
                    nDisplayHeight = requestedHeight;
                // These are unsigned, so the check only catches zero.
                if (nDisplayWidth <= 0)
                    nDisplayWidth = requestedWidth;
                if (nDisplayHeight <= 0)
                    nDisplayHeight = requestedHeight;

                var surface = _surface;
                if (surface is not null)
                {
                    // If the existing surface already targets this display size, it is reused and
                    // only a surface refresh is posted; no new context or sink is made.
                    if ((int)nDisplayWidth == surface.TargetSize.Width &&
                        (int)nDisplayHeight == surface.TargetSize.Height)
                    {
                        chromaPointer[0] = (byte)'B';
                        chromaPointer[1] = (byte)'G';
                        chromaPointer[2] = (byte)'R';
                        chromaPointer[3] = (byte)'A';

                        *width = (uint)surface.Size.Width;
                        *height = (uint)surface.Size.Height;
                        *pitches = (uint)surface.Stride;
                        *lines = (uint)surface.Size.Height;

                        PostToUIThread(UpdateSurface);
                        return (uint)surface.BufferSize;
                    }
                }

                // A new context is built from the requested and display sizes; only the first
                // matching track is used.
                _surface = new VideoContext((int)requestedWidth, (int)requestedHeight, (int)nDisplayWidth, (int)nDisplayHeight, DeviceTag.TagM);
                break;
            }
        }

        // Reached when no video track was found and no surface was left from before.
        if (_surface is null)
            throw new Exception("VlcCompositionBackend was not able to initialize the video display context.");

        // A sink is created only when none exists; a new sink must be announced to the visual
        // again, so the announced flag is cleared.
        if (_target is null)
        {
            _target = new FrameSink(_surface.Format);
            _surfaceHandlerCreated = false;
        }

        chromaPointer[0] = (byte)'B';
        chromaPointer[1] = (byte)'G';
        chromaPointer[2] = (byte)'R';
        chromaPointer[3] = (byte)'A';

        *width = (uint)_surface.Size.Width;
        *height = (uint)_surface.Size.Height;
        *pitches = (uint)_surface.Stride;
        *lines = (uint)_surface.Size.Height;

        // The display size, not the buffer size, becomes the rectangle TargetVisualChanged sends
        // to the visual.
        _desiredSize = new Size(nDisplayWidth, nDisplayHeight);
        SetField(ref _hasMedia, true, PropertyArgs.HasVideoArgs);
        OnVisualAttached();
        return (uint)_surface.BufferSize;
    }

    #endregion

    #region VLC Event Handlers

    /// <summary>
    /// Progress arrives as a percentage. A value that truncates to 0 starts a new tracker, and one
    /// that truncates to 100 or more completes it and drops it. Example: 99.6 truncates to 99, so
    /// the tracker stays open.
    /// </summary>
    private void OnBuffering(object? sender, ProgressEventArgs e)
    {
        float progress = e.Scale;
        var capturedGeneration = Volatile.Read(ref _backendGeneration);
        EnqueueFireAndForget(() =>
        {
            if (capturedGeneration != Volatile.Read(ref _backendGeneration))
                return Task.CompletedTask;

            if ((int)progress == 0)
            {
                _progressTracker?.Dispose();
                _progressTracker = new ProgressTracker(OnBufferingProgress, OnBufferingCompleted);
            }

            _progressTracker?.Report(progress);

            if ((int)progress >= 100)
            {
                _progressTracker?.Complete();
                _progressTracker?.Dispose();
                _progressTracker = null;
            }

            return Task.CompletedTask;
        });
    }

    private void OnBufferingProgress(double progress)
    {
        // Converts the percentage to a clamped fraction, so 42 becomes 0.42. The flag stays true
        // below 100, and the pending flag lets HandlePendingFlags publish both values.
        SetCachedDouble(Math.Clamp(progress / 100d, 0d, 1d));
        SetAtomicFlag(progress < 100d);
        AddPendingFlags(PendingFlags.Second);
    }

    private void OnBufferingCompleted()
    {
        // Clears the flag and the progress value, so BufferProgress becomes null after buffering
        // ends.
        SetAtomicFlag(false);
        SetCachedDouble(null);
        AddPendingFlags(PendingFlags.Second);
    }

    private void OnLengthChanged(object? sender, ValueEventArgs<TimeSpan> e)
    {
        TimeSpan value = e.Value;
        var capturedGeneration = Volatile.Read(ref _backendGeneration);
        EnqueueFireAndForget(() =>
        {
            if (capturedGeneration != Volatile.Read(ref _backendGeneration))
                return Task.CompletedTask;

            // The duration is published only while a native player is still attached.
            if (_vlcMediaPlayer is not null)
                PostToUIThread(() => SetField(ref _totalTime, (TimeSpan?)value, PropertyArgs.DurationArgs));

            return Task.CompletedTask;
        });
    }

    private void OnSeekableChanged(object? sender, ValueEventArgs<bool> e)
    {
        bool value = e.Value;
        var capturedGeneration = Volatile.Read(ref _backendGeneration);
        EnqueueFireAndForget(() =>
        {
            if (capturedGeneration != Volatile.Read(ref _backendGeneration))
                return Task.CompletedTask;

            PostToUIThread(() => SetField(ref _canSeek, value, PropertyArgs.IsSeekableArgs));

            return Task.CompletedTask;
        });
    }

    private void OnPositionChanged(object? sender, ValueEventArgs<float> e)
    {
        var capturedGeneration = Volatile.Read(ref _backendGeneration);
        EnqueueFireAndForget(() =>
        {
            if (capturedGeneration != Volatile.Read(ref _backendGeneration))
                return Task.CompletedTask;

            // Each position change, such as a seek, refills the number of frames DisplayCallback
            // may present while not playing.
            _queuedFrameCount = _maxQueuedFrames;

            return Task.CompletedTask;
        });
    }
    #endregion VLC Event Handlers

    #region Disposable Implementation

    private bool _disposed = false;
    /// <summary>
    /// Safe to call more than once because of the flag. It performs the same native teardown as
    /// UnInitializeCoreAsync without moving through any player states. Callbacks are cleared before
    /// their handles are freed, the player is pooled without media, and failures are logged instead
    /// of raised.
    /// </summary>
    public void Dispose()
    {
        if (_disposed)
            return;

        _disposed = true;

        try
        {
            if (_vlcMediaPlayer != null)
            {
                _vlcMediaPlayer.Stop();
                _vlcMediaPlayer.SetVideoCallbacks(null, null, null, IntPtr.Zero);
                _vlcMediaPlayer.SetVideoFormatCallbacks(null, null);
                var oldMedia = _currentMedia;
                _currentMedia = null;
                _vlcMediaPlayer.Media = null;
                oldMedia?.StopParse();
                oldMedia?.Dispose();

                _vlcMediaPlayer.StateChanged -= OnStateChanged;
                _vlcMediaPlayer.PositionChanged -= OnPositionChanged;
                _vlcMediaPlayer.StatisticsUpdated -= OnStatisticsUpdated;
                _vlcMediaPlayer.TimeChanged -= OnTimeChanged;
                _vlcMediaPlayer.SeekableChanged -= OnSeekableChanged;
                _vlcMediaPlayer.LengthChanged -= OnLengthChanged;
                _vlcMediaPlayer.Buffering -= OnBuffering;
                _mediaPlayerPool.Add(_vlcMediaPlayer);
                _vlcMediaPlayer = null;
            }

            if (_lockCallbackHandle.IsAllocated)
                _lockCallbackHandle.Free();
            if (_unlockCallbackHandle.IsAllocated)
                _unlockCallbackHandle.Free();
            if (_displayCallbackHandle.IsAllocated)
                _displayCallbackHandle.Free();
            if (_formatCallbackHandle.IsAllocated)
                _formatCallbackHandle.Free();
            if (_cleanupCallbackHandle.IsAllocated)
                _cleanupCallbackHandle.Free();
            _lockedFrameBuffer?.Dispose();
            _lockedFrameBuffer = null;
            _target?.Producer.Dispose();
            _target = null;
            _surface = null;
        }
        catch (System.Exception e)
        {
            MediaPlayerLogDispatcher.Log(LogEventLevel.Error, typeof(VlcMediaPlayerBackend), "Dispose failed.", e, null);
        }

        // Called even after a logged failure.
        GC.SuppressFinalize(this);
    }
    #endregion Disposable Implementation
}
