/*
 * Plays media for a control by driving a Decoder and presenting its frames in one of two ways,
 * chosen once during initialization. One way is a MetalSharedSurface whose surface visual is fed
 * pixel buffers and pumped by a compositor-driven loop. The other is a BitmapMediaRenderer that
 * receives RendererCommand messages and a producer/consumer bitmap pair. Decoder setting changes
 * and frame pumping are queued through EnqueueAction, while published properties, State changes
 * and renderer messages are applied on the UI thread. InitializeCoreAsync must run first, since
 * OpenSourceAsync and PrepareCoreAsync fail without the decoder it creates, and several checks
 * rely on the declared order of PlayerState values.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Media;
using Avalonia.Rendering.Composition;
using Avalonia.Threading;
// The bitmap renderer's message, under the name this backend gives it.
using RendererCommand = DrawPayload2;

internal class MediaPlayerBackend : MediaBackend<BitmapMediaRenderer>
{
    /// <summary>
    /// A null value marks the platform as unsupported, and InitializeCoreAsync then refuses to
    /// start; the name also appears in the URI scheme error raised by OpenSourceAsync.
    /// </summary>
    private static readonly string? s_platformName = OperatingSystem.IsMacOS() ? "macOS" : OperatingSystem.IsIOS() ? "iOS" : null;

    MediaSource? _source;
    TimeSpan _position;
    bool _isLooping;
    bool _hasVideo;
    TimeSpan? _duration;
    readonly double? _frameRate;
    bool _isMuted;
    double _volume = 1d;
    /// <summary>
    /// Backs IsSeekable: PrepareCoreAsync fills it from the decoder's preparation result, and
    /// ResetAsync sets it back to false.
    /// </summary>
    bool _canPause = true;
    double _speed = 1d;
    CmTime? _cmDuration;
    Size? _naturalSize;
    Decoder? _decoder;
    MetalSharedSurface? _presenter;
    CompositionSurfaceVisual? _visual;
    bool _usePresenter;
    bool _isCompositionLoopRunning;
    Compositor? _compositor;
    /// <summary>
    /// Holds 0 or 1 and is changed only through Interlocked calls, so that at most one frame pump
    /// is queued or running at a time.
    /// </summary>
    int _renderPending;

    /// <summary>
    /// The base class is constructed with its dedicated-thread model, and actions passed to
    /// EnqueueAction run under that model.
    /// </summary>
    internal MediaPlayerBackend() : base(ThreadModel.DedicatedThread)
    {
    }

    /// <inheritdoc />
    public override event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;

    /// <inheritdoc />
    protected override BitmapMediaRenderer CreateRenderer(Action attached, Action detached)
        => new BitmapMediaRenderer(attached, detached, RenderFrame);

    /// <inheritdoc />
    protected override BitmapMediaRenderer CreateExplicitRenderer()
        => new BitmapMediaRenderer(RenderFrame);

    /// <inheritdoc />
    public override MediaSource? Source => _source;

    private void SetSource(MediaSource? source)
        => SetField(ref _source, source, PropertyArgs.SourceArgs);

    /// <inheritdoc />
    public override TimeSpan Position => _position;

    /// <inheritdoc />
    public override TimeSpan? Duration => _duration;

    /// <inheritdoc />
    public override bool IsSeekable => _canPause;

    /// <inheritdoc />
    public override bool IsBuffering => false;

    /// <inheritdoc />
    public override double? BufferProgress => null;

    /// <inheritdoc />
    public bool IsLive => false;

    /// <inheritdoc />
    public double? FrameRate => _frameRate;

    /// <inheritdoc />
    public override bool HasVideo => _hasVideo;

    /// <inheritdoc />
    public double Speed
    {
        get => _speed;
        set
        {
            // The value is always stored and returned by the getter, even when the checks below
            // stop it from reaching the decoder.
            _speed = value;
            if (_isLooping)
                return;

            var state = State;
            // Relies on the order of PlayerState: only states from Initialized up to, but not
            // including, Loading forward the rate.
            if (state < PlayerState.Initialized || state >= PlayerState.Loading)
                return;

            EnqueueAction(() => _decoder?.SetRate(value));
        }
    }

    /// <inheritdoc />
    public override bool IsMuted
    {
        get => _isMuted;
        set
        {
            // Setting the same value again neither queues a decoder call nor raises a change
            // notification, unlike Volume, which does both on every set.
            if (_isMuted == value)
                return;
            _isMuted = value;
            EnqueueAction(() => _decoder?.SetMuted(value));
            RaisePropertyChanged(PropertyArgs.IsMutedArgs);
        }
    }

    /// <inheritdoc />
    public override double Volume
    {
        get => _volume;
        set
        {
            _volume = value;
            EnqueueAction(() => _decoder?.SetVolume(value));
            RaisePropertyChanged(PropertyArgs.VolumeArgs);
        }
    }

    /// <inheritdoc />
    public override bool IsLoopingEnabled
    {
        get => _isLooping;
        set
        {
            // Outside the Initialized-to-Loading range, or with no decoder, the set is dropped and
            // _isLooping keeps its old value, which OpenSourceAsync later passes to Open.
            var state = State;
            if (state < PlayerState.Initialized || state >= PlayerState.Loading)
                return;
            if (_decoder == null)
                return;

            _isLooping = value;
            EnqueueAction(() => _decoder?.SetLooping(value));
        }
    }

    internal new NullMediaStatistics HasExplicitRenderer => new NullMediaStatistics();

    /// <inheritdoc />
    public override MediaStatistics? Statistics => null;

    /// <summary>
    /// Pumps one decoder frame on the backend queue and is called by the composition loop and the
    /// CompositionRequested handler. A HasDuration result stores the position and sets the Render
    /// flag so HandlePendingFlags publishes it. A frame written while not playing posts
    /// StepIfPaused so the bitmap renderer shows it.
    /// </summary>
    private void RenderFrame()
    {
        // Exchange returns the previous value, so a result of 1 means a pump is already queued or
        // running and this call is merged into it.
        if (Interlocked.Exchange(ref _renderPending, 1) == 1)
            return;

        EnqueueAction(() =>
        {
            try
            {
                if (_decoder == null)
                    return;

                var result = _decoder.PumpFrame();
                if (result.HasDuration)
                {
                    SetPosition(result.Position);
                    AddPendingFlags(PendingFlags.Render);
                }

                if (result.WroteFrame && !result.IsPlaying)
                    PostToUIThread(StepIfPaused);
            }
            catch (Exception ex)
            {
                RaiseError(ex.Message, ex, null);
            }
            finally
            {
                // Runs in finally so the flag is cleared even when the decoder is null or
                // PumpFrame throws; otherwise every later RenderFrame call would return early.
                Interlocked.Exchange(ref _renderPending, 0);
            }
        });
    }

    /// <inheritdoc />
    protected override void HandlePendingFlags(PendingFlags flags)
    {
        // Stopped and Closed are skipped because those paths publish a zero position themselves,
        // and a late frame result must not overwrite it.
        if (flags.HasFlag(PendingFlags.Render))
        {
            if (State is PlayerState.Stopped or PlayerState.Closed)
                return;

            SetField(ref _position, GetPosition(), PropertyArgs.PositionArgs);
        }
    }

    /// <summary>
    /// Seeks only while a media is ready, playing or paused; the decoder runs the seek and the new
    /// position is published at once.
    /// </summary>
    protected override Task SeekCoreAsync(TimeSpan position)
    {
        if (_decoder == null || State is not (PlayerState.Ready or PlayerState.Playing or PlayerState.Paused))
            return Task.CompletedTask;

        // The seek is issued synchronously, and the task returned below is already complete. The
        // Render flag then makes HandlePendingFlags publish the new Position.
        _decoder.Seek(CmTime.FromTimeSpan(position));
        SetPosition(position);
        AddPendingFlags(PendingFlags.Render);
        return Task.CompletedTask;
    }

    /// <inheritdoc />
    protected override async Task InitializeCoreAsync()
    {
        if (s_platformName == null)
        {
            RaiseError("s_platformName is null. The backend has been initialized from an unsupported platform.", null, null);
            return;
        }

        // Checked before the range test below so that repeated initialization gets its own
        // message; the range test then rejects every later state, which also relies on PlayerState
        // order.
        if (State is PlayerState.Initializing or PlayerState.Initialized)
        {
            RaiseError("Backend is already initializing or initialized.", null, null);
            return;
        }

        if (State >= PlayerState.Initializing)
        {
            RaiseError($"Backend is in an invalid state {State} to call InitializeAsync with.", null, null);
            return;
        }

        await SetStateAsync(PlayerState.Initializing);

        try
        {
            InitRenderer();
            _decoder = new Decoder(EnqueueAction);
            // End of playback queues CloseAsync on the backend queue instead of running it inside
            // the decoder's callback.
            _decoder.PlaybackFinished += () => EnqueueAsync(CloseAsync);
            // With the shared surface, the request pumps a frame at once; with the bitmap
            // renderer, a Wake message is posted to the UI thread instead.
            _decoder.CompositionRequested += () =>
            {
                if (_usePresenter)
                {
                    RenderFrame();
                    return;
                }

                PostToUIThread(() => SendRendererMessage(new RendererCommand(HandlerCommand.Wake, null, default)));
            };

            // The base. qualifier reads the base class's HasExplicitRenderer rather than the
            // member of the same name declared in this class. If there is no target visual or no
            // compositor is found, _presenter stays null and the bitmap path is used.
            if (!base.HasExplicitRenderer && TargetVisual != null)
            {
                await InvokeActionOnUIThreadAsync(() =>
                {
                    var elementVisual = ElementComposition.GetElementVisual(TargetVisual!);
                    _compositor = elementVisual?.Compositor;
                });

                if (_compositor != null)
                    _presenter = await Dispatcher.UIThread.InvokeAsync(() => MetalSharedSurface.CreateAsync(_compositor!));
            }

            // Decided only here, and cleared only by UnInitializeCoreAsync, so the presentation
            // path cannot change while a media is open.
            _usePresenter = _presenter != null;
            if (_usePresenter)
                _decoder.SetFrameCallback((_, _) => { });

            await SetStateAsync(PlayerState.Initialized);
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <summary>
    /// Reached when playback finishes. Skipped while loading or tearing down, since those paths
    /// manage the visual and State themselves. It ends in Closed, which PlayCoreAsync and
    /// ReleaseCoreAsync both accept.
    /// </summary>
    private async Task CloseAsync()
    {
        if (State is PlayerState.Loading or PlayerState.Uninitializing or PlayerState.Closing)
            return;

        SetPosition(TimeSpan.Zero);
        await InvokeActionOnUIThreadAsync(() =>
        {
            if (_usePresenter)
            {
                _presenter?.Suspend();
                _visual = null;
            }
            else
            {
                SendRendererMessage(new RendererCommand(HandlerCommand.Clear, null, default));
            }

            SetField(ref _position, TimeSpan.Zero, PropertyArgs.PositionArgs);
            State = PlayerState.Closed;
        });
    }

    /// <summary>
    /// Runs on the UI thread, so State is read again here because it may have changed since the
    /// post; a Step message is sent only on the bitmap path.
    /// </summary>
    private void StepIfPaused()
    {
        if (State == PlayerState.Paused && !_usePresenter)
            SendRendererMessage(new RendererCommand(HandlerCommand.Step, null, default));
    }

    /// <summary>
    /// Detaches the decoder's outputs and clears cached media data before the UI-thread part resets
    /// the published properties. Both callers pass true.
    /// </summary>
    private async Task ResetAsync(bool clearVisual = true)
    {
        _decoder?.SetFrameCallback(null);
        _decoder?.SetBitmapTarget(null, null);
        _naturalSize = null;
        _cmDuration = null;
        SetPosition(TimeSpan.Zero);

        await InvokeActionOnUIThreadAsync(() =>
        {
            SetField(ref _hasVideo, false, PropertyArgs.HasVideoArgs);
            SetField(ref _duration, null, PropertyArgs.DurationArgs);
            SetField(ref _canPause, false, PropertyArgs.IsSeekableArgs);
            SetField(ref _position, TimeSpan.Zero, PropertyArgs.PositionArgs);

            if (clearVisual)
            {
                if (_usePresenter)
                {
                    _presenter?.Suspend();
                    _visual = null;
                    // Returning here skips the Clear message below, which only the bitmap renderer
                    // uses.
                    return;
                }

                SendRendererMessage(new RendererCommand(HandlerCommand.Clear, null, default));
            }
        });
    }

    /// <inheritdoc />
    protected override async Task PrepareCoreAsync()
    {
        // Accepts Preparing or Stopped only; State is moved to Prepared and Volume is raised again
        // before the decoder's result is awaited.
        if (State is not (PlayerState.Preparing or PlayerState.Stopped))
        {
            RaiseError("Cannot prepare in current state.", null, null);
            return;
        }

        if (_decoder == null)
        {
            RaiseError("Decoder is not initialized.", null, null);
            return;
        }

        await InvokeActionOnUIThreadAsync(() =>
        {
            State = PlayerState.Prepared;
            RaisePropertyChanged(PropertyArgs.VolumeArgs);
        });

        try
        {
            using var timeout = new CancellationTokenSource(TimeSpan.FromSeconds(30));
            var prepareTask = _decoder.GetPreparationTask();
            // Task.Delay(-1, token) ends only when the 30-second token fires, so WhenAny returns
            // the delay task on timeout and the preparation result is not read.
            if (await Task.WhenAny(prepareTask, Task.Delay(-1, timeout.Token)) != prepareTask)
            {
                RaiseError("Media preparation timed out.", null, null);
                return;
            }

            var info = await prepareTask;
            _naturalSize = info.VideoSize;
            _cmDuration = info.Duration;
            // Example: a duration whose Seconds is 90 becomes a Duration of 00:01:30; media
            // without a duration publishes null.
            TimeSpan? duration = info.Duration.HasValue
                ? TimeSpan.FromSeconds(info.Duration.Value.Seconds)
                : null;

            await InvokeActionOnUIThreadAsync(() =>
            {
                SetField(ref _hasVideo, info.HasVideo, PropertyArgs.HasVideoArgs);
                SetField(ref _canPause, info.IsSeekable, PropertyArgs.IsSeekableArgs);
                SetField(ref _duration, duration, PropertyArgs.DurationArgs);
            });

            // Runs while State is still Prepared, so on the bitmap path UpdateVisualAsync sends
            // Pause, and not Resume, before the state becomes Ready.
            await UpdateVisualAsync();
            await SetStateAsync(PlayerState.Ready);

            // Only the default LoadedBehavior value starts playback right after preparation.
            if (LoadedBehavior == default(MediaPlayerLoadedBehavior))
                await PlayCoreAsync();
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <inheritdoc />
    protected override async Task UnInitializeCoreAsync()
    {
        if (State is PlayerState.Uninitializing or PlayerState.Closing)
        {
            RaiseError("Backend is already uninitializing or uninitialized.", null, null);
            return;
        }

        await SetStateAsync(PlayerState.Uninitializing);

        try
        {
            // Decoder outputs are detached before the source and the decoder are disposed, so no
            // frame is delivered to a cleared visual.
            await ResetAsync(true);
            _source?.Dispose();
            await InvokeActionOnUIThreadAsync(() => SetSource(null));

            _decoder?.Dispose();
            _decoder = null;
            // Clearing the flag ends the chain of composition callbacks at the next
            // OnCompositionUpdate.
            StopCompositionLoop();

            if (_presenter != null)
            {
                // The fields are cleared before the asynchronous dispose, so code that runs
                // meanwhile finds no presenter.
                var presenter = _presenter;
                _presenter = null;
                _visual = null;
                await Dispatcher.UIThread.InvokeAsync(async () => await presenter.DisposeAsync());
            }

            _usePresenter = false;
            await SetStateAsync(PlayerState.Closing);
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <inheritdoc />
    protected override async Task OpenSourceAsync(MediaSource source)
    {
        if (source == null)
        {
            RaiseError("Source cannot be null.", null, null);
            return;
        }

        // Sources are matched by type first, so a source of any other type is rejected before
        // State is checked.
        if (source is not (UriSource or StorageFileSource))
        {
            RaiseError("Backend only supports UriSource or StorageFileSource media sources at the moment.", null, null);
            return;
        }

        var state = State;
        if (state < PlayerState.Initialized || state >= PlayerState.Loading)
        {
            RaiseError("The backend is in an invalid state to set a media source.", null, null);
            return;
        }

        if (_decoder == null)
        {
            RaiseError("Decoder is not initialized.", null, null);
            return;
        }

        // Playback is stopped before the reset, so the old media is not playing while the decoder
        // is reopened.
        if (State is PlayerState.Playing or PlayerState.Paused)
            await StopCoreAsync();

        try
        {
            // Clears the previous media's size and duration, which PrepareCoreAsync fills again
            // for the new one.
            await ResetAsync(true);

            Uri? uri = null;
            if (source is StorageFileSource fileSource)
                uri = fileSource.Source.Path;
            else if (source is UriSource uriSource)
                uri = uriSource.Source;

            if (uri == null)
            {
                RaiseError("Source provided an empty Uri.", null, null);
                return;
            }

            // StartsWith also accepts longer scheme names, so "https" passes the "http" test.
            if (!uri.Scheme.StartsWith("file") && !uri.Scheme.StartsWith("http"))
            {
                RaiseError($"Only file:// and http(s):// Uri schemes are supported in {s_platformName}.", null, null);
                return;
            }

            // Volume, mute and looping values stored while no source was open are applied here on
            // open.
            _decoder.Open(uri, _volume, _isMuted, _isLooping);
            // Source is published only after Open returns without throwing; on failure the old
            // source stays published.
            await InvokeActionOnUIThreadAsync(() => SetSource(source));
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <inheritdoc />
    protected override void OnVisualAttached()
    {
        // Both steps run on the UI thread, and the visual is rebuilt after the base class has
        // handled the attach.
        Dispatcher.UIThread.Post(() =>
        {
            base.OnVisualAttached();
            RecreateVisual();
        });
    }

    /// <summary>
    /// Does nothing until a media has been prepared, since the visual is sized from _naturalSize.
    /// Otherwise it disposes the renderer's content and queues UpdateVisualAsync to rebuild it.
    /// </summary>
    private void RecreateVisual()
    {
        if (!_naturalSize.HasValue)
            return;

        if (TargetVisual == null)
        {
            RaiseError("Backend needs a target visual for video presentation.", null, null);
            return;
        }

        SendRendererMessage(new RendererCommand(HandlerCommand.Dispose, null, default));
        EnqueueFireAndForget(UpdateVisualAsync);
    }

    /// <summary>
    /// Creates a new surface visual at the media's natural size on every call and sets it as the
    /// target's child visual, replacing any earlier one.
    /// </summary>
    private void AttachSurfaceVisual()
    {
        if (_presenter == null || _compositor == null || TargetVisual == null || !_naturalSize.HasValue)
            return;

        _visual = _presenter.CreateSurfaceVisual(_compositor, _naturalSize.Value);
        ElementComposition.SetElementChildVisual(TargetVisual, _visual);
    }

    /// <summary>
    /// Connects decoder output to the chosen presenter, then raises NaturalSizeChanged on the UI
    /// thread and brings the presenter in line with State: playing resumes it, anything else pauses
    /// the bitmap renderer and steps one frame if paused.
    /// </summary>
    private async Task UpdateVisualAsync()
    {
        if (!_naturalSize.HasValue)
            return;

        if (_usePresenter && _presenter != null && TargetVisual != null)
        {
            await InvokeActionOnUIThreadAsync(AttachSurfaceVisual);

            // Copied into a local so each posted frame uses the size at the time the callback was
            // installed.
            var mediaSize = _naturalSize.Value;
            _decoder?.SetFrameCallback((pixelBuffer, timestamp) =>
            {
                Dispatcher.UIThread.Post(async () =>
                {
                    try
                    {
                        await _presenter!.UpdateFrameAsync(pixelBuffer, mediaSize);
                    }
                    catch
                    {
                        // The pixel buffer is disposed here only when UpdateFrameAsync throws.
                        pixelBuffer.Dispose();
                    }
                });
            });
        }
        else
        {
            if (!base.HasExplicitRenderer)
            {
                await InvokeActionOnUIThreadAsync(() =>
                {
                    InitRenderer();
                    AttachCustomVisual();
                });
            }

            var update = new VisualUpdate(_naturalSize.Value);
            _decoder?.SetBitmapTarget(update.Producer, _naturalSize.Value);
            // Example: a natural size of 1920x1080 gives the rectangle (0, 0, 1920, 1080).
            await SendMessageAsync(new RendererCommand(HandlerCommand.Update, update.Consumer, new Rect(_naturalSize.Value)));
        }

        await InvokeActionOnUIThreadAsync(() =>
        {
            NaturalSizeChanged?.Invoke(this, new NaturalSizeChangedEventArgs(_naturalSize.Value));

            if (State == PlayerState.Playing)
            {
                if (_usePresenter)
                {
                    StartCompositionLoop();
                    return;
                }

                SendRendererMessage(new RendererCommand(HandlerCommand.Resume, null, default));
                return;
            }

            if (!_usePresenter)
            {
                SendRendererMessage(new RendererCommand(HandlerCommand.Pause, null, default));
                if (State == PlayerState.Paused)
                    SendRendererMessage(new RendererCommand(HandlerCommand.Step, null, default));
            }
        });
    }

    /// <summary>
    /// The flag stops a second callback chain from starting; OnCompositionUpdate requests the next
    /// update each time it runs, for as long as the flag stays set.
    /// </summary>
    private void StartCompositionLoop()
    {
        if (_isCompositionLoopRunning || _compositor == null)
            return;

        _isCompositionLoopRunning = true;
        _compositor.RequestCompositionUpdate(OnCompositionUpdate);
    }

    private void StopCompositionLoop()
    {
        _isCompositionLoopRunning = false;
    }

    private void OnCompositionUpdate()
    {
        if (!_isCompositionLoopRunning || _compositor == null)
            return;

        RenderFrame();
        _compositor.RequestCompositionUpdate(OnCompositionUpdate);
    }

    /// <inheritdoc />
    protected override async Task PlayCoreAsync()
    {
        // Before initialization, or while already playing, the call returns silently without
        // raising an error.
        var state = State;
        if (state <= PlayerState.Initialized || state == PlayerState.Playing)
            return;

        if (state is not (PlayerState.Ready or PlayerState.Paused or PlayerState.Stopped or PlayerState.Closed))
        {
            RaiseError($"Cannot play in current state {State}", null, null);
            return;
        }

        try
        {
            // The decoder is started before the UI-side presenter is resumed and State becomes
            // Playing.
            _decoder?.Play();
            await InvokeActionOnUIThreadAsync(() =>
            {
                if (_usePresenter)
                {
                    _presenter?.Resume();
                    // A new surface visual is attached on each play, because the stop and close
                    // paths suspend the presenter and drop _visual.
                    AttachSurfaceVisual();
                    StartCompositionLoop();
                }
                else
                {
                    SendRendererMessage(new RendererCommand(HandlerCommand.Resume, null, default));
                }

                State = PlayerState.Playing;
            });
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <inheritdoc />
    protected override async Task PauseCoreAsync()
    {
        var state = State;
        // Pausing before initialization, or when already paused, stopped or closed, is ignored
        // without error; only Playing can be paused.
        if (state <= PlayerState.Initialized || state is PlayerState.Paused or PlayerState.Stopped or PlayerState.Closed)
            return;

        if (state != PlayerState.Playing)
        {
            RaiseError($"Cannot pause in current state {State}", null, null);
            return;
        }

        try
        {
            _decoder?.Pause();
            await InvokeActionOnUIThreadAsync(() =>
            {
                if (_usePresenter)
                    StopCompositionLoop();
                else
                    SendRendererMessage(new RendererCommand(HandlerCommand.Pause, null, default));

                State = PlayerState.Paused;
            });
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <inheritdoc />
    protected override async Task StopCoreAsync()
    {
        var state = State;
        // Only Playing or Paused can be stopped. Earlier states and states that are already
        // stopped or closed return silently.
        if (state <= PlayerState.Initialized || state is PlayerState.Stopped or PlayerState.Closed)
            return;

        if (state is not (PlayerState.Playing or PlayerState.Paused))
        {
            RaiseError($"Cannot stop in current state {State}", null, null);
            return;
        }

        try
        {
            _decoder?.Stop();
            // The stored position is set to zero first, and the published Position is set to zero
            // on the UI thread below.
            SetPosition(TimeSpan.Zero);
            await InvokeActionOnUIThreadAsync(() =>
            {
                SetField(ref _position, TimeSpan.Zero, PropertyArgs.PositionArgs);
                if (_usePresenter)
                {
                    StopCompositionLoop();
                    _presenter?.Suspend();
                }
                else
                {
                    SendRendererMessage(new RendererCommand(HandlerCommand.Clear, null, default));
                }

                State = PlayerState.Stopped;
            });
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }

    /// <inheritdoc />
    protected override async Task ReleaseCoreAsync()
    {
        if (State is not (PlayerState.Playing or PlayerState.Paused or PlayerState.Stopped or PlayerState.Closed or PlayerState.Releasing))
        {
            RaiseError($"Cannot release in current state {State}", null, null);
            return;
        }

        // Read before State moves to Loading.
        var shouldStop = State is PlayerState.Playing or PlayerState.Paused;
        // While State is Loading, Speed and IsLoopingEnabled ignore sets, OpenSourceAsync raises
        // an error and CloseAsync returns.
        await SetStateAsync(PlayerState.Loading);

        try
        {
            if (shouldStop)
                await StopCoreAsync();

            // Returning to Initialized lets OpenSourceAsync accept a new source.
            await SetStateAsync(PlayerState.Initialized);
        }
        catch (Exception ex)
        {
            RaiseError(ex.Message, ex, null);
        }
    }
}
