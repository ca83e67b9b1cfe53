/*
 * Connects a media session, opened through a supplied async factory, to the player's state machine
 * and renderer. InitializeCoreAsync builds a frame chain and attaches the visual. OpenSourceAsync
 * retires the previous slot, swaps in a fresh frame chain and installs a new SessionSlot bound to
 * the open operation's token. PrepareCoreAsync opens the session, wires its frame sink and state
 * subscription, pushes volume and mute, and applies its first state. Commands and session
 * notifications all end in ApplyUpdateAsync, which validates and orders updates before
 * PublishState raises property changes and renderer commands on the UI thread. IsCurrent (slot
 * identity plus token) discards work belonging to a replaced or cancelled slot.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Avalonia.Media;

// Adapts an ICustomMediaBackendSession to the media backend.
// Owns frame-chain wiring, session lifecycle and session state events.
internal sealed class CustomMediaBackend : MediaBackend<MediaOperation>
{
    /// <summary>
    /// Weakly keyed by source instance, so PrepareSource can reject a second use without keeping
    /// sources alive; emptied in UnInitializeCoreAsync.
    /// </summary>
    private readonly ConditionalWeakTable<MediaSource, Object> usedSources = [];
    private readonly Func<MediaSource, CancellationToken, ValueTask<ICustomMediaBackendSession>> openSession;
    /// <summary>
    /// Guards only backendState; volume, mute and looping fields are read and written without it.
    /// </summary>
    private readonly Object stateLock = new();

    private MediaSource? currentSource;
    /// <summary>
    /// Last published session snapshot, default until the first PublishState; read through
    /// GetState.
    /// </summary>
    private CustomMediaBackendState backendState;
    /// <summary>
    /// Kept in the range 0 to 1 by the Volume setter, and pushed to each new session during
    /// PrepareCoreAsync.
    /// </summary>
    private Double volume = 1;
    private Boolean isMuted;
    private Boolean isLooping;
    /// <summary>
    /// Replaced on every OpenSourceAsync; the old producer is disposed only after the renderer has
    /// the new consumer.
    /// </summary>
    private FrameChain? frameChain;
    /// <summary>
    /// The live generation, read with Volatile and swapped with Interlocked; null after
    /// ReleaseSlotAsync until the next open installs a slot.
    /// </summary>
    private SessionSlot? currentSlot;

    /// <summary>
    /// One generation per opened source; the token is the open operation's token, so cancelling
    /// that operation makes every check against this slot fail.
    /// </summary>
    private sealed class SessionSlot(CancellationToken token)
    {
        private Int64 sequence;

        public CancellationToken Token { get { return token; } }

        /// <summary>
        /// Null until AttachSessionAsync succeeds; a non-null value lets PrepareCoreAsync skip
        /// reopening and only reapply state.
        /// </summary>
        public ICustomMediaBackendSession? session;
        public CustomMediaBackendFrameSinkFactory? frameSinkFactory;

        // Removes the session's state handler; cleared before the session is disposed.
        public IDisposable? subscription;

        // Session callbacks arrive off the UI thread; each update gets a sequence number.
        public SessionStateUpdate NextUpdate(CustomMediaBackendState state)
        {
            // Numbers are assigned when the update is built, not when the session changed; the
            // first call returns 1, the next 2, and so on.
            return new(Interlocked.Increment(ref sequence), state);
        }

        // Sequence of the last update applied; older updates are ignored.
        public Int64 lastUpdateSequence;
        /// <summary>
        /// 1 while a wake request for this slot is queued on the UI thread, otherwise 0.
        /// </summary>
        public Int32 busy;
    }

    private readonly record struct SessionStateUpdate(Int64 Sequence, CustomMediaBackendState State);

    public CustomMediaBackend(Func<MediaSource, CancellationToken, ValueTask<ICustomMediaBackendSession>> openAsync)
        : base(ThreadModel.DedicatedThread)
    {
        openSession = openAsync ?? throw new ArgumentNullException(nameof(openAsync));
    }

    public override event EventHandler<NaturalSizeChangedEventArgs>? NaturalSizeChanged;

    public override MediaSource? Source { get { return currentSource; } }

    public override TimeSpan Position
    {
        get { return GetState().Position; }
        set
        {
            SessionSlot? slot = Volatile.Read(ref currentSlot);
            // The request is silently dropped unless the media is seekable, a session is attached
            // and the player is Ready, Playing or Paused; the slot is captured now, so a later
            // source switch makes the queued seek a no-op.
            if (!GetState().IsSeekable || slot?.session is null || State is not (PlayerState.Ready or PlayerState.Playing or PlayerState.Paused)) return;

            EnqueueFireAndForget(() => RunCommandAsync(
                slot,
                (SessionSlot current, CancellationToken token) => current.session!.SeekAsync(value, token),
                "seek"));
        }
    }

    public override TimeSpan? Duration { get { return GetState().Duration; } }

    public override Boolean IsSeekable { get { return GetState().IsSeekable; } }
    public override Boolean IsBuffering { get { return GetState().IsBuffering; } }
    public override Double? BufferProgress { get { return GetState().BufferProgress; } }
    public override Boolean HasVideo { get { return GetState().NaturalSize.HasValue; } }
    public override MediaStatistics Statistics { get { return GetState().Statistics; } }

    public override Double Volume
    {
        get { return volume; }
        set
        {
            // For example 1.5 becomes 1 and -0.2 becomes 0; an unchanged clamped value returns
            // before any change notification or session command.
            value = Math.Clamp(value, 0, 1);
            if (volume == value) return;

            // The field changes even without a session; RunSessionCommand then drops the command,
            // and PrepareCoreAsync applies the stored value later.
            SetField(ref volume, value, PropertyArgs.VolumeArgs);
            RunSessionCommand((ICustomMediaBackendSession session, CancellationToken token)
                => session.SetVolumeAsync(value, token),
                "set the volume");
        }
    }

    public override Boolean IsMuted
    {
        get { return isMuted; }
        set
        {
            if (isMuted == value) return;
            SetField(ref isMuted, value, PropertyArgs.IsMutedArgs);
            RunSessionCommand((ICustomMediaBackendSession session, CancellationToken token)
                => session.SetMutedAsync(value, token),
                "set the muted state");
        }
    }

    /// <summary>
    /// Never sent to the session; ApplyUpdateAsync reads it when the session reports completion.
    /// </summary>
    public override Boolean IsLoopingEnabled { get { return isLooping; } set { SetField(ref isLooping, value, PropertyArgs.IsLoopingEnabledArgs); } }

    protected override MediaOperation CreateRenderer(Action invalidate, Action release) { return new(invalidate, release); }
    protected override MediaOperation CreateExplicitRenderer() { return new(); }

    protected override void PrepareSource(MediaSource source)
    {
        // TryAdd returns false when the instance was already added, so the same source object can
        // be opened only once until uninitialization.
        if (!usedSources.TryAdd(source, new object())) throw new InvalidOperationException("A media source instance cannot be reused.");
    }

    /// <summary>
    /// Preparing and Prepared are also releasable states here, in addition to those the base
    /// allows.
    /// </summary>
    protected override Boolean CanRelease(PlayerState state) { return state is PlayerState.Preparing or PlayerState.Prepared || base.CanRelease(state); }

    protected override async Task InitializeCoreAsync()
    {
        await SetStateAsync(PlayerState.Initializing);
        await RunOperationAsync(
            async () =>
            {
                // Created before AttachVisual runs, because AttachVisual does nothing while the
                // chain is null.
                frameChain = new();
                await InvokeActionOnUIThreadAsync(AttachVisual);
                await SetStateAsync(PlayerState.Initialized);
            },
            "The custom media backend could not initialize.");
    }

    protected override async Task OpenSourceAsync(MediaSource source, CancellationToken operationToken)
    {
        // A cancelled open takes ownership of the source and disposes it, leaving the current slot
        // and source untouched.
        if (operationToken.IsCancellationRequested) { source.Dispose(); return; }

        // Clearing the old slot first makes its pending callbacks and commands fail IsCurrent.
        await ReleaseSlotAsync();

        FrameChain? previous = frameChain;
        FrameChain frames = frameChain = new();
        await InvokeActionOnUIThreadAsync(Apply);

        void Apply()
        {
            SendRendererMessage(new DrawPayload(HandlerCommand.Clear, null));

            // Publish the new chain before any frame can arrive.
            SendRendererMessage(new DrawPayload(HandlerCommand.Update, frames.Consumer));
            // Resets the snapshot so properties report their defaults, without sending a playback
            // command or changing State.
            PublishState(default, false);

            // The previous source is disposed here unless the same instance is being set again.
            if (currentSource != source) currentSource?.Dispose();
            SetField(ref currentSource, source, PropertyArgs.SourceArgs);
        }

        previous?.Producer.Dispose();
        // Installed only after the UI has switched chains, so the new session cannot produce
        // frames into the old chain.
        Volatile.Write(ref currentSlot, new SessionSlot(operationToken));
        await SetStateAsync(PlayerState.Preparing);
    }

    protected override async Task PrepareCoreAsync()
    {
        SessionSlot? slot = Volatile.Read(ref currentSlot);
        var source = currentSource;
        // No slot is passed, so this failure is always published.
        if (slot is null || source is null) { await FailAsync("The custom media backend source is not available."); return; }
        if (!IsCurrent(slot)) return;
        var token = slot.Token;

        await RunOperationAsync(
            async () =>
            {
                ICustomMediaBackendSession? session = slot.session;
                if (session is null)
                {
                    // Prepared is set before awaiting the opener, so a release during opening can
                    // proceed.
                    await SetStateAsync(PlayerState.Prepared);

                    session = await openSession(source, token);
                    if (session is null) throw new InvalidOperationException("The custom media backend opener returned null.");

                    // The source was replaced while the session was opening.
                    if (!IsCurrent(slot))
                    {
                        // The session belongs to a stale slot, so it is disposed here instead of
                        // being attached.
                        await InvokeSafelyAsync(session.DisposeAsync, "Session disposal failed.");
                        return;
                    }

                    await AttachSessionAsync(slot, session);

                    // Initial options are applied before the first state is published.
                    await session.SetVolumeAsync(volume, token);

                    // Each await may let the source be replaced, so currency is rechecked before
                    // touching the session again.
                    if (!IsCurrent(slot)) return;
                    await session.SetMutedAsync(isMuted, token);

                    if (!IsCurrent(slot)) return;
                }

                // Publishes the session's current state, which may already move State away from
                // Prepared.
                await ApplyUpdateAsync(slot, slot.NextUpdate(session.State));
                if (!IsCurrent(slot) || State == PlayerState.Releasing) return;
                // Only Prepared or Stopped advance to Ready; a state the session just published,
                // such as Playing, is kept.
                if (State is PlayerState.Prepared or PlayerState.Stopped) await SetStateAsync(PlayerState.Ready);

                // Autoplay happens only when LoadedBehavior holds its enum default and the player
                // reached Ready.
                if (LoadedBehavior == default(MediaPlayerLoadedBehavior) && State == PlayerState.Ready) await PlayCoreAsync();
            },
            "The custom media backend could not prepare the source.",
            slot);
    }

    protected override Task PlayCoreAsync()
    {
        // acceptCompletion lets a completion reported right after starting be published, even
        // though State is not yet Playing.
        return RunCommandAsync(
            Volatile.Read(ref currentSlot),
            (SessionSlot slot, CancellationToken token) => slot.session!.StartAsync(slot.frameSinkFactory!, token),
            "start playback",
            true);
    }

    protected override Task PauseCoreAsync()
    {
        return RunCommandAsync(
            Volatile.Read(ref currentSlot),
            (SessionSlot slot, CancellationToken token) => slot.session!.PauseAsync(token),
            "pause playback");
    }

    protected override Task StopCoreAsync()
    {
        return RunCommandAsync(
            Volatile.Read(ref currentSlot),
            (SessionSlot slot, CancellationToken token) => slot.session!.StopAsync(token),
            "stop playback");
    }

    protected override async Task ReleaseCoreAsync()
    {
        // Unlike UnInitializeCoreAsync, the frame chain stays and the renderer is cleared rather
        // than disposed, ending in Initialized.
        await SetStateAsync(PlayerState.Loading);
        await ReleaseSlotAsync();
        await InvokeActionOnUIThreadAsync(() =>
        {
            SendRendererMessage(new DrawPayload(HandlerCommand.Clear, null));
            PublishState(default, false);
        });
        await SetStateAsync(PlayerState.Initialized);
    }

    protected override async Task UnInitializeCoreAsync()
    {
        await SetStateAsync(PlayerState.Uninitializing);
        await ReleaseSlotAsync();
        await InvokeActionOnUIThreadAsync(() =>
        {
            // Dispose rather than Clear, because the renderer will not be reused after
            // uninitialization.
            SendRendererMessage(new DrawPayload(HandlerCommand.Dispose, null));
            PublishState(default, false);
            currentSource?.Dispose();
            SetField(ref currentSource, null, PropertyArgs.SourceArgs);
        });
        // Emptying the table lets previously used source instances be accepted again.
        usedSources.Clear();
        frameChain?.Producer.Dispose();
        frameChain = null;
        await SetStateAsync(PlayerState.Closing);
    }

    protected override void OnVisualAttached()
    {
        PostToUIThread(AttachVisual);
    }

    private void AttachVisual()
    {
        // Skipped when no chain exists or teardown has begun, so a late attach request cannot
        // revive the renderer.
        if (frameChain is null || State is PlayerState.Uninitializing or PlayerState.Closing) return;

        if (Renderer2 is null) InitRenderer();
        AttachCustomVisual();
        SendRendererMessage(new DrawPayload(HandlerCommand.Update, frameChain.Consumer));

        // Replays the command for the last known playback state so a newly attached visual shows
        // the same mode.
        var command = MapPlaybackState(GetState().PlaybackState).Command;
        SendRendererMessage(new DrawPayload(command, null));
    }

    private async Task AttachSessionAsync(SessionSlot slot, ICustomMediaBackendSession session)
    {
        var pool = frameChain?.Producer;
        if (pool is null) throw new InvalidOperationException("The frame chain is not initialized.");

        // Every buffer the allocator hands out can request a UI wake for this slot; ScheduleWake
        // coalesces these requests.
        void wakeUi() { ScheduleWake(slot); }

        var sink = new CustomMediaBackendFrameSinkFactory(
            new CustomMediaBackendFrameBufferChain(
                new FrameBufferAllocator(pool, wakeUi).CreateFrameBuffer));

        // Assigned before subscribing, so a notification raised during subscription already sees
        // the session and its sink.
        slot.session = session;
        slot.frameSinkFactory = sink;
        try
        {
            slot.subscription = SubscribeToSession(slot, session);
        }
        catch (Exception exception)
        {
            // Rolls the slot back to having no session, then rethrows the original exception with
            // its stack trace preserved.
            slot.session = null;
            slot.frameSinkFactory = null;
            await InvokeSafelyAsync(session.DisposeAsync, "Session disposal failed.");
            ExceptionDispatchInfo.Capture(exception).Throw();
        }
    }

    private IDisposable SubscribeToSession(SessionSlot slot, ICustomMediaBackendSession session)
    {
        // Each notification re-reads the session's newest state.
        void stateChanged(CustomMediaBackendState state)
        {
            // The state argument is ignored; the session's State is read and sequenced when the
            // queued work runs, so an older notification processed later still applies the newest
            // state.
            EnqueueFireAndForget(() => RunOperationAsync(
                () => IsCurrent(slot) ? ApplyUpdateAsync(slot, slot.NextUpdate(session.State)) : Task.CompletedTask,
                "The custom media backend reported invalid state.",
                slot));
        }

        session.StateChanged += stateChanged;
        // Disposing the returned object detaches exactly this handler.
        return DelegateDisposable.CreateDisposable(() => session.StateChanged -= stateChanged);
    }

    private async Task ReleaseSlotAsync()
    {
        // Exchange makes release idempotent: a second caller gets null and returns.
        if (Interlocked.Exchange(ref currentSlot, null) is not { } slot) return;
        // The handler is detached before disposal so notifications raised while disposing are not
        // queued; cleanup errors are reported but never stop disposal.
        InvokeSafely(() => slot.subscription?.Dispose(), "Session event cleanup failed.");

        if (slot.session is { } session)
        {
            await InvokeSafelyAsync(session.DisposeAsync, "Session disposal failed.");
        }
    }

    private void RunSessionCommand(Func<ICustomMediaBackendSession, CancellationToken, ValueTask> command, String operation)
    {
        SessionSlot? slot = Volatile.Read(ref currentSlot);
        // Without an attached session the command is dropped; the caller has already stored the
        // value.
        if (slot?.session is null) return;

        EnqueueFireAndForget(() => RunCommandAsync(
            slot,
            (SessionSlot current, CancellationToken token) => command(current.session!, token),
            operation));
    }

    private async Task ApplyUpdateAsync(SessionSlot slot, SessionStateUpdate update, Boolean acceptCompletion = false)
    {
        // Stale slots, a release in progress, and sequences already applied are dropped; with
        // lastUpdateSequence 5, an update numbered 4 or 5 is ignored.
        if (!IsCurrent(slot) || State == PlayerState.Releasing || update.Sequence <= slot.lastUpdateSequence) return;
        var state = update.State;
        if (!Enum.IsDefined(state.PlaybackState)) throw new ArgumentOutOfRangeException("PlaybackState");
        if (state.Position < TimeSpan.Zero) throw new ArgumentOutOfRangeException("Position");
        if (state.BufferProgress is { } progress && (!Double.IsFinite(progress) || progress is < 0 or > 1))
            throw new ArgumentOutOfRangeException("BufferProgress");
        // An Error state needs an exception and an exception needs an Error state; either half
        // alone is rejected.
        if ((state.PlaybackState == CustomMediaBackendPlaybackState.Error) != (state.Error is not null))
            throw new InvalidOperationException("Error state and exception must be reported together.");

        if (state.PlaybackState == CustomMediaBackendPlaybackState.PlaybackCompleted)
        {
            // A completion arriving while not Playing, such as after a pause, is marked as
            // consumed but never published.
            if (State != PlayerState.Playing && !acceptCompletion)
            {
                slot.lastUpdateSequence = update.Sequence;
                return;
            }

            // Looping seekable media restarts instead of publishing the end.
            if (isLooping && state.IsSeekable)
            {
                slot.lastUpdateSequence = update.Sequence;
                await RestartLoopAsync(slot);
                return;
            }
        }

        // Property events and renderer commands must run on the UI thread.
        await InvokeActionOnUIThreadAsync(() => PublishState(state, true));

        // Recorded only if the slot survived the UI round trip.
        if (IsCurrent(slot)) slot.lastUpdateSequence = update.Sequence;
    }

    private async Task RestartLoopAsync(SessionSlot slot)
    {
        var token = slot.Token;
        await RunOperationAsync(
            async () =>
            {
                // Restarting means seeking to the start and then starting again with the same
                // frame sink.
                await slot.session!.SeekAsync(TimeSpan.Zero, token);

                if (!IsCurrent(slot)) return;
                await slot.session!.StartAsync(slot.frameSinkFactory!, token);

                if (!IsCurrent(slot)) return;

                var state = slot.session!.State;
                // A session still reporting completion after restarting would loop forever, so it
                // is treated as a failure and the player moves to Releasing.
                if (state.PlaybackState == CustomMediaBackendPlaybackState.PlaybackCompleted) throw new InvalidOperationException("The session did not publish its restarted state.");
                await ApplyUpdateAsync(slot, slot.NextUpdate(state));
            },
            "The custom media backend could not restart looping playback.",
            slot);
    }

    private async Task RunCommandAsync(SessionSlot? slot, Func<SessionSlot, CancellationToken, ValueTask> command, String operation, Boolean acceptCompletion = false)
    {
        // Silently does nothing for a stale slot or one lacking a session or sink.
        if (slot?.session is null || slot.frameSinkFactory is null || !IsCurrent(slot)) return;
        var token = slot.Token;

        await RunOperationAsync(
            async () =>
            {
                await command(slot, token);
                if (!IsCurrent(slot)) return;
                // The session's state is read back after every command, so the player reflects the
                // command's result without waiting for a notification.
                await ApplyUpdateAsync(slot, slot.NextUpdate(slot.session!.State), acceptCompletion);
            },
            "The custom media backend could not " + operation + ".",
            slot);
    }

    private void PublishState(CustomMediaBackendState state, Boolean publishPlayback)
    {
        CustomMediaBackendState previous;
        // The snapshot is swapped under the lock; events are raised outside it.
        lock (stateLock) { previous = backendState; backendState = state; }

        if (previous.Position != state.Position) RaisePropertyChanged(PropertyArgs.PositionArgs);
        if (previous.Duration != state.Duration) RaisePropertyChanged(PropertyArgs.DurationArgs);
        if (previous.IsSeekable != state.IsSeekable) RaisePropertyChanged(PropertyArgs.IsSeekableArgs);
        if (previous.IsBuffering != state.IsBuffering) RaisePropertyChanged(PropertyArgs.IsBufferingArgs);
        if (previous.BufferProgress != state.BufferProgress) RaisePropertyChanged(PropertyArgs.BufferProgressArgs);
        if (!Object.Equals(previous.Statistics, state.Statistics)) RaisePropertyChanged(PropertyArgs.StatisticsArgs);
        if (previous.NaturalSize.HasValue != state.NaturalSize.HasValue) RaisePropertyChanged(PropertyArgs.HasVideoArgs);
        // Raised for any size change, including a change between two non-null sizes that leaves
        // HasVideo unchanged.
        if (previous.NaturalSize != state.NaturalSize) NaturalSizeChanged?.Invoke(this, new(state.NaturalSize));

        // Steady state publishes no redundant command.
        if (!publishPlayback || previous.PlaybackState == state.PlaybackState) return;

        // For example, Paused maps to player state Paused with renderer command Pause.
        var (first, wire) = MapPlaybackState(state.PlaybackState);
        SendRendererMessage(new DrawPayload(wire, null));
        State = first;

        // Error maps to Releasing and raises the session's exception message, or a fallback
        // message when no exception is present.
        if (first == PlayerState.Releasing) RaiseError(state.Error?.Message ?? "The custom media backend reported an error.", state.Error, null);
    }

    /// <summary>
    /// Reads the snapshot under the same lock that PublishState uses for its swap.
    /// </summary>
    private CustomMediaBackendState GetState() { lock (stateLock) return backendState; }

    private static (PlayerState First, HandlerCommand Command) MapPlaybackState(CustomMediaBackendPlaybackState playbackState)
    {
        switch (playbackState)
        {
            case CustomMediaBackendPlaybackState.Ready:
                return (PlayerState.Ready, HandlerCommand.Clear);
            case CustomMediaBackendPlaybackState.Playing:
                return (PlayerState.Playing, HandlerCommand.Resume);
            case CustomMediaBackendPlaybackState.Paused:
                return (PlayerState.Paused, HandlerCommand.Pause);
            case CustomMediaBackendPlaybackState.Stopped:
                return (PlayerState.Stopped, HandlerCommand.Clear);
            case CustomMediaBackendPlaybackState.PlaybackCompleted:
                return (PlayerState.Closed, HandlerCommand.Clear);
            case CustomMediaBackendPlaybackState.Error:
                return (PlayerState.Releasing, HandlerCommand.Clear);
            default:
                throw new ArgumentOutOfRangeException(nameof(playbackState));
        }
    }

    // At most one wake request per slot is queued on the UI thread.
    private void ScheduleWake(SessionSlot slot)
    {
        // Exchange sets busy to 1 and returns the old value; if it was already 1, a wake is
        // pending and this request is dropped.
        if (!IsCurrent(slot) || Interlocked.Exchange(ref slot.busy, 1) != 0) return;

        PostToUIThread(Release);
        void Release()
        {
            try
            {
                // busy is reset in finally even if sending throws, so later frames can still
                // schedule wakes.
                if (IsCurrent(slot)) SendRendererMessage(new DrawPayload(HandlerCommand.Wake, null));
            }
            finally { Interlocked.Exchange(ref slot.busy, 0); }
        }
    }

    /// <summary>
    /// Both conditions matter: the slot can be cancelled while still installed, or replaced while
    /// its token is still live.
    /// </summary>
    private Boolean IsCurrent(SessionSlot slot) { return !slot.Token.IsCancellationRequested && slot == Volatile.Read(ref currentSlot); }

    private async Task FailAsync(String message, Exception? exception = null, SessionSlot? slot = null)
    {
        // The currency check and the state change run together on the UI thread, so a stale slot's
        // failure is swallowed without touching State.
        var failed = await InvokeFuncOnUIThreadAsync(() =>
        {
            if (slot is not null && !IsCurrent(slot)) return false;
            SendRendererMessage(new DrawPayload(HandlerCommand.Clear, null));
            State = PlayerState.Releasing;
            return true;
        });

        // The error is raised only when the failure was applied.
        if (failed) RaiseError(message, exception, null);
    }

    /// <summary>
    /// Any exception thrown by the action becomes a player failure instead of propagating to the
    /// caller.
    /// </summary>
    private async Task RunOperationAsync(Func<Task> action, String message, SessionSlot? slot = null)
    {
        try
        {
            await action();
        }
        catch (Exception exception)
        {
            await FailAsync(message, exception, slot);
        }
    }

    /// <summary>
    /// For cleanup steps, an error is reported but not rethrown, so the remaining teardown still
    /// runs.
    /// </summary>
    private void InvokeSafely(Action action, String message)
    {
        try { action(); }
        catch (Exception ex) { RaiseError(message, ex, null); }
    }

    private async Task InvokeSafelyAsync(Func<ValueTask> action, String message)
    {
        try { await action(); }
        catch (Exception ex) { RaiseError(message, ex, null); }
    }
}
