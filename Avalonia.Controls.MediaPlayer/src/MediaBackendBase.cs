/*
 * Runs a media player's operations one at a time through a single-reader channel and keeps the
 * player's state, properties, errors and rendering in step with the UI thread. Each public
 * operation queues a work item whose guard checks State when the item runs, not when it is
 * requested, so it sees the state left by earlier items. The queue is consumed either by a
 * thread-pool task or by a loop on a dedicated thread with its own Avalonia dispatcher;
 * InitializeAsync, SetSourceAsync or UnInitializeAsync start that consumer, and items queued
 * before then wait in the channel. Values read across threads use volatile or interlocked access,
 * and pending flags from any thread are merged into one UI-thread callback. Video reaches the
 * screen through an explicit renderer or through a composition custom visual placed under the
 * attached target visual.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;
using System.Runtime.ExceptionServices;
using System.Threading;
using System.Threading.Channels;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Rendering.Composition;
using Avalonia.Threading;

internal abstract partial class MediaBackend<T> : IVisualHost,
                                                 IRenderSource,
                                                 INotifyPropertyChanged
    where T : MediaRenderer
{
    /// <summary>
    /// Inline consumes the queue with Task.Run on the thread pool; DedicatedThread runs the
    /// consumer on a background thread that pumps its own dispatcher.
    /// </summary>
    protected enum ThreadModel
    {
        Inline = 0,
        DedicatedThread = 1
    }

    /// <summary>
    /// Bits are ORed into pendingFlags and handed to HandlePendingFlags together, so several
    /// signals raised before a drain cost one UI-thread callback.
    /// </summary>
    [Flags]
    protected enum PendingFlags
    {
        None = 0,
        Render = 1 << 0,
        Second = 1 << 1,
        Third = 1 << 2
    }

    /// <summary>
    /// Completion is null for fire-and-forget items. Otherwise it gets true when the work ran,
    /// false when the item was dropped unrun, or the work's exception.
    /// </summary>
    private readonly struct QueuedWork
    {
        public readonly Func<Task> Work;
        public readonly TaskCompletionSource<bool>? Completion;

        public QueuedWork(
            Func<Task> work,
            TaskCompletionSource<bool>? completion)
        {
            Work = work;
            Completion = completion;
        }
    }

    /// <summary>
    /// Shared instances, so raising a notification allocates no new event args.
    /// </summary>
    protected static class PropertyArgs
    {
        public static readonly PropertyChangedEventArgs PositionArgs = new("Position");
        public static readonly PropertyChangedEventArgs DurationArgs = new("Duration");
        public static readonly PropertyChangedEventArgs IsBufferingArgs = new("IsBuffering");
        public static readonly PropertyChangedEventArgs IsSeekableArgs = new("IsSeekable");
        public static readonly PropertyChangedEventArgs BufferProgressArgs = new("BufferProgress");
        public static readonly PropertyChangedEventArgs StatisticsArgs = new("Statistics");
        public static readonly PropertyChangedEventArgs HasVideoArgs = new("HasVideo");
        public static readonly PropertyChangedEventArgs VolumeArgs = new("Volume");
        public static readonly PropertyChangedEventArgs IsMutedArgs = new("IsMuted");
        public static readonly PropertyChangedEventArgs IsLoopingEnabledArgs = new("IsLoopingEnabled");
        public static readonly PropertyChangedEventArgs SourceArgs = new("Source");
    }

    private static class DispatcherFrameFactory
    {
        /// <summary>
        /// UnsafeAccessor binds this extern to the DispatcherFrame constructor with this signature,
        /// whatever its accessibility. Passing true lets the frame end when its dispatcher is asked
        /// to shut down, which is how StopDispatcher ends the backend thread's PushFrame.
        /// </summary>
        [UnsafeAccessor(UnsafeAccessorKind.Constructor)]
        internal static extern DispatcherFrame CreateFrame(Dispatcher dispatcher, bool exitWhenRequested);
    }

    /// <summary>
    /// Starting value of cachedDouble, so GetCachedDouble returns null until a value is stored.
    /// </summary>
    private const long NoValue = long.MaxValue;

    /// <summary>
    /// SingleReader is set because one consumer loop takes the items. TryWrite keeps succeeding
    /// until the writer is completed, by UnInitializeAsync or FailPendingWork.
    /// </summary>
    private readonly Channel<QueuedWork> pendingQueue =
        Channel.CreateUnbounded<QueuedWork>(
            new UnboundedChannelOptions
            {
                SingleReader = true
            });
    /// <summary>
    /// Cancelling this token ends the consumer's wait; items still queued then complete with false.
    /// </summary>
    private readonly CancellationTokenSource shutdownSource = new();
    private bool explicitRenderer;
    private Visual? targetVisual;
    private CompositionCustomVisual? customVisual;
    /// <summary>
    /// Cancellation for the most recent source open. BeginOperation swaps it, DetachOperationSource
    /// clears it; both cancel the one they replace.
    /// </summary>
    private CancellationTokenSource? operationSource;
    private readonly ThreadModel threadModel;
    private Dispatcher? backendDispatcher;
    /// <summary>
    /// Bitmask of PendingFlags. drainScheduled is 1 while a drain post to the UI thread is
    /// outstanding.
    /// </summary>
    private int pendingFlags;
    private int drainScheduled;
    /// <summary>
    /// Stored as ticks in a long so a volatile read or write moves the whole TimeSpan at once.
    /// </summary>
    private long positionTicks;
    private int atomicFlag;
    private long cachedDouble = NoValue;
    private Task? consumerTask;
    private Thread? dispatcherThread;
    private PlayerState state;
    private T? renderer;
    private MediaPlayerLoadedBehavior loadedBehavior;
    private RendererVisualHandler<T>? customHandler;

    /// <summary>
    /// Without an explicit model the queue runs on the thread pool.
    /// </summary>
    protected MediaBackend()
        : this(ThreadModel.Inline)
    {
    }

    protected MediaBackend(ThreadModel threadModel)
    {
        this.threadModel = threadModel;
    }

    public abstract MediaStatistics Statistics { get; }

    /// <summary>
    /// Read by OnAttach, InitRenderer, AttachCustomVisual and SendRendererMessage, so it has to be
    /// set before those run.
    /// </summary>
    public bool HasExplicitRenderer
    {
        get => explicitRenderer;
        set { explicitRenderer = value; }
    }

    protected void SetPosition(TimeSpan position)
    {
        Volatile.Write(ref positionTicks, position.Ticks);
    }

    protected TimeSpan GetPosition()
    {
        return new TimeSpan(Volatile.Read(in positionTicks));
    }

    protected void SetAtomicFlag(bool value)
    {
        // Kept as 0 or 1 in an int field.
        Volatile.Write(ref atomicFlag, value ? 1 : 0);
    }

    protected bool GetAtomicFlag()
    {
        return Volatile.Read(in atomicFlag) != 0;
    }

    /// <summary>
    /// The nullable double is kept as its 64-bit pattern, so one atomic exchange keeps value and
    /// presence together. long.MaxValue marks null. That pattern is a NaN, so it is assumed no real
    /// value uses it.
    /// </summary>
    protected void SetCachedDouble(double? value)
    {
        Interlocked.Exchange(
            ref cachedDouble,
            value.HasValue ? BitConverter.DoubleToInt64Bits(value.Value) : NoValue);
    }

    protected double? GetCachedDouble()
    {
        // Interlocked.Read keeps the 64-bit load atomic even where plain long reads are not.
        long bits = Interlocked.Read(in cachedDouble);

        return bits == NoValue
            ? null
            : BitConverter.Int64BitsToDouble(bits);
    }

    /// <summary>
    /// Merges flags with a compare-and-swap loop that retries when another thread changed the mask
    /// between the read and the swap. Only the caller that saw the mask at 0 posts a drain.
    /// Example: Render is added to an empty mask and a drain is posted; Second then arrives, sees 1
    /// and does not post, and the drain receives 3.
    /// </summary>
    protected void AddPendingFlags(PendingFlags flags)
    {
        int observed;
        int combined;

        do
        {
            observed = Volatile.Read(in pendingFlags);
            combined = observed | (int)flags;
        }
        while (Interlocked.CompareExchange(ref pendingFlags, combined, observed) != observed);

        // The drainScheduled check keeps a second post from being queued while one is already
        // waiting.
        if (observed == 0 &&
            Volatile.Read(in drainScheduled) == 0)
        {
            Volatile.Write(ref drainScheduled, 1);
            Dispatcher.UIThread.Post(DrainPendingFlags, DispatcherPriority.Render);
        }
    }

    /// <summary>
    /// drainScheduled is cleared before the mask is taken, so flags added after this point post a
    /// new drain instead of being missed.
    /// </summary>
    internal void DrainPendingFlags()
    {
        Volatile.Write(ref drainScheduled, 0);
        PendingFlags flags = (PendingFlags)Interlocked.Exchange(
            ref pendingFlags,
            (int)PendingFlags.None);

        // A drain that finds nothing, because an earlier drain already took the bits, returns
        // without calling the hook.
        if (flags == PendingFlags.None)
        {
            return;
        }

        HandlePendingFlags(flags);
    }

    /// <summary>
    /// Reached on the UI thread at Render priority through AddPendingFlags's post. The default
    /// ignores all flags.
    /// </summary>
    protected virtual void HandlePendingFlags(PendingFlags flags)
    {
    }

    /// <summary>
    /// Repeat calls return at once because consumerTask is set before the thread starts. In
    /// dedicated mode the caller blocks until the new thread reports its dispatcher.
    /// </summary>
    private void EnsureDispatcherStarted()
    {
        if (consumerTask != null || dispatcherThread != null)
        {
            return;
        }

        if (threadModel == ThreadModel.DedicatedThread)
        {
            // Reads the UI dispatcher on the calling thread before the backend thread creates one
            // of its own.
            _ = Dispatcher.UIThread;
            var ready = new TaskCompletionSource<Dispatcher>(
                TaskCreationOptions.RunContinuationsAsynchronously);
            var consumerCompleted = new TaskCompletionSource(
                TaskCreationOptions.RunContinuationsAsynchronously);
            // consumerTask follows the loop on the backend thread, so UnInitializeAsync can wait
            // for it to finish.
            consumerTask = consumerCompleted.Task;
            dispatcherThread = CreateBackendThread(
                () => RunDispatcherThread(ready, consumerCompleted));
            dispatcherThread.Start();
            try
            {
                // Rethrows a failure from the thread's setup; the catch then waits up to five
                // seconds for the thread to exit first.
                backendDispatcher = ready.Task.GetAwaiter().GetResult();
            }
            catch
            {
                dispatcherThread.Join(TimeSpan.FromSeconds(5));
                throw;
            }
        }
        else
        {
            // The consumer keeps no thread affinity; awaits inside work items resume wherever they
            // complete.
            consumerTask = Task.Run(ConsumeQueueAsync);
        }
    }

    private Thread CreateBackendThread(ThreadStart start)
    {
        // Background, so the thread does not keep the process alive at exit.
        return new Thread(start)
        {
            Name = $"MediaBackend-{GetType().Name}-{GetHashCode()}",
            IsBackground = true
        };
    }

    private void RunDispatcherThread(
        TaskCompletionSource<Dispatcher> ready,
        TaskCompletionSource consumerCompleted)
    {
        try
        {
            // CurrentDispatcher creates a dispatcher bound to this new thread.
            Dispatcher current = Dispatcher.CurrentDispatcher;
            DispatcherFrame frame = DispatcherFrameFactory.CreateFrame(current, true);

            // Posted at Send priority, so the consumer is the first thing run once the frame is
            // pushed; ConfigureAwait(true) keeps its continuations on this thread.
            current.Post(
                async () =>
                {
                    try
                    {
                        await ConsumeQueueAsync().ConfigureAwait(true);
                        consumerCompleted.TrySetResult();
                    }
                    catch (Exception exception)
                    {
                        consumerCompleted.TrySetException(exception);
                        FailPendingWork(exception);
                    }
                },
                DispatcherPriority.Send);
            // Signalled before PushFrame, which blocks this thread pumping messages until shutdown
            // ends the frame.
            ready.TrySetResult(current);
            current.PushFrame(frame);

            // If the frame ended while the consumer was still running, its task is completed with
            // an error, so UnInitializeAsync's wait throws instead of hanging.
            if (!consumerCompleted.Task.IsCompleted)
            {
                consumerCompleted.TrySetException(
                    new InvalidOperationException(
                        "The backend dispatcher stopped before its consumer."));
            }
        }
        catch (Exception exception)
        {
            // Any setup failure reaches the blocked caller through ready and rejects everything
            // queued.
            ready.TrySetException(exception);
            consumerCompleted.TrySetException(exception);
            FailPendingWork(exception);
        }
    }

    /// <summary>
    /// Runs items strictly one after another: each is awaited before the next is read.
    /// WaitToReadAsync returns false once the writer is completed and the channel is empty, which
    /// ends the loop.
    /// </summary>
    private async Task ConsumeQueueAsync()
    {
        ChannelReader<QueuedWork> reader = pendingQueue.Reader;
        QueuedWork work;

        try
        {
            do
            {
                while (reader.TryRead(out work))
                {
                    await ProcessWorkItemAsync(work);
                }
            }
            while (await reader.WaitToReadAsync(shutdownSource.Token));
        }
        catch (OperationCanceledException)
        {
        }

        // Items left after cancellation never run; their callers see false.
        while (reader.TryRead(out work))
        {
            work.Completion?.TrySetResult(false);
        }
    }

    /// <summary>
    /// A thrown exception completes only this item's task and the loop goes on. Items without a
    /// completion have nowhere to report one.
    /// </summary>
    private async Task ProcessWorkItemAsync(QueuedWork message)
    {
        try
        {
            await message.Work();
            message.Completion?.TrySetResult(true);
        }
        catch (Exception exception)
        {
            message.Completion?.TrySetException(exception);
        }
    }

    private void FailPendingWork(Exception exception)
    {
        // Completing the writer with the exception makes later EnqueueAsync calls return false at
        // once, and the loop drains what is already queued.
        pendingQueue.Writer.TryComplete(exception);

        while (pendingQueue.Reader.TryRead(out QueuedWork work))
        {
            work.Completion?.TrySetException(exception);
        }

        Log(LogEventLevel.Error, "Backend actor dispatcher failed.", exception);
    }

    /// <summary>
    /// The task gives true when the work ran, false when the queue was closed or the item was
    /// dropped, or the work's exception. RunContinuationsAsynchronously stops awaiting callers from
    /// resuming inline on the consumer and stalling the queue.
    /// </summary>
    protected Task EnqueueAsync(Func<Task> work)
    {
        var completion = new TaskCompletionSource<bool>(
            TaskCreationOptions.RunContinuationsAsynchronously);
        var queuedWork = new QueuedWork(work, completion);

        if (!pendingQueue.Writer.TryWrite(queuedWork))
        {
            completion.TrySetResult(false);
        }

        return completion.Task;
    }

    /// <summary>
    /// If the writer is completed the item is dropped without notice.
    /// </summary>
    protected void EnqueueFireAndForget(Func<Task> action)
    {
        var queuedWork = new QueuedWork(action, null);
        pendingQueue.Writer.TryWrite(queuedWork);
    }

    /// <summary>
    /// Same as RunGuardedAsync with no cleanup step.
    /// </summary>
    protected Task RunWhenAllowedAsync(
        Func<Task> work,
        Func<PlayerState, bool> guard,
        [CallerMemberName] string? operation = null)
        => RunGuardedAsync(
            work,
            guard,
            cleanup: null);

    /// <summary>
    /// Work rejected by the guard still completes with true, because the wrapper returns normally.
    /// Cleanup runs in finally after rejection, success or failure, but not when the item is never
    /// run.
    /// </summary>
    private Task RunGuardedAsync(
        Func<Task> work,
        Func<PlayerState, bool> guard,
        Action? cleanup)
    {
        Func<PlayerState, bool> capturedGuard = guard;
        Func<Task> capturedWork = work;
        Action? capturedCleanup = cleanup;

        return EnqueueAsync(async () =>
        {
            try
            {
                if (!capturedGuard(State))
                {
                    return;
                }

                await capturedWork();
            }
            finally
            {
                capturedCleanup?.Invoke();
            }
        });
    }

    /// <summary>
    /// The setter throws unless called on the UI thread; backend code goes through SetStateAsync.
    /// Assigning the current value does nothing.
    /// </summary>
    public PlayerState State
    {
        get => state;
        protected set
        {
            Dispatcher.UIThread.VerifyAccess();

            if (state == value)
            {
                return;
            }

            PlayerState oldState = state;
            state = value;

            // Entering Releasing raises no StateChanged2; leaving it does, with Releasing as the
            // old state.
            if (state != PlayerState.Releasing)
            {
                RaiseStateChanged(oldState, value);
            }
        }
    }

    public event EventHandler<PlayerStateChangedArgs>? StateChanged2;

    public event PropertyChangedEventHandler? PropertyChanged;

    public event EventHandler<MediaPlayerErrorEventArgs>? ErrorOccurred2;

    protected void Log(
        LogEventLevel level,
        string message,
        Exception? exception = null,
        IReadOnlyDictionary<string, string>? properties = null)
    {
        MediaPlayerLogDispatcher.Log(level, GetType(), message, exception, properties);
    }

    /// <summary>
    /// Throws in explicit-renderer mode. The child visual of any previous target is removed before
    /// the new target is kept and OnVisualAttached runs.
    /// </summary>
    public void OnAttach(Visual visual)
    {
        if (HasExplicitRenderer)
        {
            throw new InvalidOperationException("Cannot set target visual when media renderer is explicitly set.");
        }

        if (targetVisual != null)
        {
            ElementComposition.SetElementChildVisual(targetVisual, null);
        }

        targetVisual = visual;
        OnVisualAttached();
        Log(LogEventLevel.Debug, $"Target visual set to {visual.GetType().Name}.");
    }

    private void RaiseStateChanged(PlayerState oldState, PlayerState newState)
    {
        Log(LogEventLevel.Information, $"State changed from {oldState} to {newState}.");

        // Raised on whatever thread set State, which the setter limits to the UI thread.
        StateChanged2?.Invoke(this, new PlayerStateChangedArgs(oldState, newState));
    }

    protected void RaisePropertyChanged(PropertyChangedEventArgs args)
    {
        PropertyChanged?.Invoke(this, args);
    }

    /// <summary>
    /// Equal values raise nothing. The notification is raised on the calling thread, with no
    /// marshalling.
    /// </summary>
    protected void SetField<TValue>(
        ref TValue field,
        TValue value,
        PropertyChangedEventArgs args)
    {
        if (EqualityComparer<TValue>.Default.Equals(field, value))
        {
            return;
        }

        field = value;
        RaisePropertyChanged(args);
    }

    /// <summary>
    /// Logs on the calling thread. The event runs inline when already on the UI thread and is
    /// posted there otherwise, so handlers only run on the UI thread.
    /// </summary>
    protected void RaiseError(
        string errorMessage,
        Exception? exception = null,
        IReadOnlyDictionary<string, string>? properties = null)
    {
        Log(LogEventLevel.Error, errorMessage, exception, properties);

        if (Dispatcher.UIThread.CheckAccess())
        {
            ErrorOccurred2?.Invoke(this, new MediaPlayerErrorEventArgs(errorMessage));
            return;
        }

        Dispatcher.UIThread.Post(() =>
        {
            ErrorOccurred2?.Invoke(
                this,
                new MediaPlayerErrorEventArgs(errorMessage));
        });
    }

    protected void PostToUIThread(Action action)
    {
        Dispatcher.UIThread.Post(action);
    }

    /// <summary>
    /// Await to resume after the action has run on the UI thread.
    /// </summary>
    protected async Task InvokeActionOnUIThreadAsync(Action action)
    {
        await Dispatcher.UIThread.InvokeAsync(action);
    }

    protected async Task<TValue> InvokeFuncOnUIThreadAsync<TValue>(Func<TValue> func)
    {
        return await Dispatcher.UIThread.InvokeAsync(func);
    }

    protected async Task SetStateAsync(PlayerState newState)
    {
        // Marshals the State assignment, whose setter requires the UI thread.
        await Dispatcher.UIThread.InvokeAsync(() => State = newState);
    }

    protected async Task SendMessageAsync(object message)
    {
        await Dispatcher.UIThread.InvokeAsync(() => SendRendererMessage(message));
    }

    protected void RaisePropertyChangedOnUIThread(PropertyChangedEventArgs args)
    {
        // Posts without waiting, so the caller continues before handlers run.
        Dispatcher.UIThread.Post(() => RaisePropertyChanged(args));
    }

    /// <summary>
    /// The comparison, the write and the notification all run in one UI-thread callback, so other
    /// UI work cannot interleave between check and write. Equal values raise nothing.
    /// </summary>
    protected async Task SetPropertyAsync<TValue>(
        Func<TValue> getter,
        Action<TValue> setter,
        TValue value,
        PropertyChangedEventArgs args)
    {
        await Dispatcher.UIThread.InvokeAsync(() =>
        {
            if (EqualityComparer<TValue>.Default.Equals(getter(), value))
            {
                return;
            }

            setter(value);
            RaisePropertyChanged(args);
        });
    }

    /// <summary>
    /// The returned task is discarded, so neither completion nor an exception reaches the caller.
    /// </summary>
    protected void EnqueueAction(Action action)
    {
        Action capturedAction = action;

        EnqueueAsync(() =>
        {
            capturedAction();
            return Task.CompletedTask;
        });
    }

    protected Visual? TargetVisual => targetVisual;

    public T? Renderer2
    {
        get => renderer;
        protected set => renderer = value;
    }

    /// <summary>
    /// The interface exposes the renderer under its base MediaRenderer type.
    /// </summary>
    MediaRenderer? IRenderSource.Renderer => Renderer2;

    public MediaPlayerLoadedBehavior LoadedBehavior
    {
        get => loadedBehavior;
        set => loadedBehavior = value;
    }

    protected virtual void OnVisualAttached()
    {
    }

    /// <summary>
    /// Accepted only in Untouched or Initialized; in any other state the task still completes with
    /// true without running the hook.
    /// </summary>
    public Task InitializeAsync()
    {
        EnsureDispatcherStarted();
        Log(LogEventLevel.Debug, $"Initialize requested.");

        return RunWhenAllowedAsync(
            InitializeCoreAsync,
            static state => state is
                PlayerState.Untouched or
                PlayerState.Initialized);
    }

    /// <summary>
    /// PrepareSource runs at once on the caller's thread; the open itself waits its turn in the
    /// queue. The guard relies on PlayerState's numeric order: any state from SourceSelected up to,
    /// but not including, Error.
    /// </summary>
    public Task SetSourceAsync(MediaSource source)
    {
        EnsureDispatcherStarted();
        PrepareSource(source);
        (CancellationToken operationToken, CancellationTokenSource? cancellation) = BeginOperation();
        Log(LogEventLevel.Debug, $"SetSource requested with {source.GetType().Name}.");

        Func<Task> setSource = () => OpenSourceAsync(source, operationToken);
        Func<PlayerState, bool> acceptsSourceRequest = state =>
            state is >= PlayerState.SourceSelected and
                     < PlayerState.Error;
        // The cleanup disposes the source this call replaced, not its own, which stays in
        // operationSource until a later operation swaps or detaches it.
        Action? releaseSourceRequest = cancellation is null
            ? null
            : cancellation.Dispose;
        return RunGuardedAsync(
            setSource,
            acceptsSourceRequest,
            releaseSourceRequest);
    }

    /// <summary>
    /// Example: a first open holds source A. A second call installs B, cancels A, and returns A,
    /// which is disposed only after the second open's item runs. The queue is serial, so the first
    /// open has finished with A's token by then.
    /// </summary>
    private (CancellationToken Token, CancellationTokenSource? Cancellation) BeginOperation()
    {
        var cancellation = new CancellationTokenSource();
        CancellationToken operationToken = cancellation.Token;
        CancellationTokenSource? previous = Interlocked.Exchange(
            ref operationSource,
            cancellation);
        CancelSource(previous);
        return (operationToken, previous);
    }

    /// <summary>
    /// Used by release and uninitialize to cancel an open at request time, before their own queued
    /// item runs; disposal is left to the caller's cleanup.
    /// </summary>
    private CancellationTokenSource? DetachOperationSource()
    {
        CancellationTokenSource? request = Interlocked.Exchange(
            ref operationSource,
            null);
        CancelSource(request);
        return request;
    }

    /// <summary>
    /// An exception from Cancel, such as one from a registered callback, is reported through
    /// RaiseError rather than thrown to the requester.
    /// </summary>
    private void CancelSource(CancellationTokenSource? request)
    {
        if (request is null)
        {
            return;
        }

        try
        {
            request.Cancel();
        }
        catch (Exception exception)
        {
            RaiseError("Media source cancellation failed.", exception);
        }
    }

    /// <summary>
    /// Does not start the consumer; until something does, the item waits in the channel.
    /// </summary>
    public Task PrepareAsync()
    {
        Log(LogEventLevel.Debug, $"Prepare requested.");

        return RunWhenAllowedAsync(
            PrepareCoreAsync,
            static state => state is
                PlayerState.Preparing or
                PlayerState.Stopped);
    }

    /// <summary>
    /// Accepted from Ready, Paused, Stopped or Completed.
    /// </summary>
    public Task PlayAsync()
    {
        Log(LogEventLevel.Debug, $"Play requested.");

        return RunWhenAllowedAsync(
            PlayCoreAsync,
            static state => state is
                PlayerState.Ready or
                PlayerState.Paused or
                PlayerState.Stopped or
                PlayerState.Completed);
    }

    public Task PauseAsync()
    {
        Log(LogEventLevel.Debug, $"Pause requested.");

        return RunWhenAllowedAsync(
            PauseCoreAsync,
            static state => state == PlayerState.Playing);
    }

    public Task StopAsync()
    {
        Log(LogEventLevel.Debug, $"Stop requested.");

        // Accepted only while Playing or Paused.
        return RunWhenAllowedAsync(
            StopCoreAsync,
            static state => state is
                PlayerState.Playing or
                PlayerState.Paused);
    }

    /// <summary>
    /// Cancels a running open at once, so a long open ahead in the queue can end early. The
    /// detached source is disposed after the release item has run.
    /// </summary>
    public Task ReleaseAsync()
    {
        CancellationTokenSource? sourceRequest = DetachOperationSource();
        Log(LogEventLevel.Debug, $"Release requested.");

        Func<Task> release = ReleaseCoreAsync;
        Func<PlayerState, bool> acceptsRelease = CanRelease;
        Action? releaseSourceRequest = sourceRequest is null
            ? null
            : sourceRequest.Dispose;

        return RunGuardedAsync(
            release,
            acceptsRelease,
            releaseSourceRequest);
    }

    /// <summary>
    /// Starts the consumer if needed so the final item can run, queues the teardown, then completes
    /// the writer so nothing queued after it is accepted and the loop ends after draining. A second
    /// call finds the writer completed, so its item completes with false.
    /// </summary>
    public async Task UnInitializeAsync()
    {
        EnsureDispatcherStarted();
        CancellationTokenSource? sourceRequest = DetachOperationSource();
        Log(LogEventLevel.Debug, $"UnInitialize requested.");

        Task unInitialize = EnqueueAsync(async () =>
        {
            try
            {
                await UnInitializeCoreAsync();
            }
            finally
            {
                sourceRequest?.Dispose();
            }
        });

        pendingQueue.Writer.TryComplete();
        Exception? completionError = null;

        // The teardown's own error is held until the consumer and dispatcher have been shut down.
        try
        {
            await unInitialize.ConfigureAwait(false);
        }
        catch (Exception exception)
        {
            completionError = exception;
        }

        try
        {
            if (consumerTask != null)
            {
                // An error from the consumer is thrown from here, after the finally, and the held
                // teardown error is then not rethrown.
                await consumerTask.ConfigureAwait(false);
            }
        }
        finally
        {
            if (threadModel == ThreadModel.DedicatedThread)
            {
                StopDispatcher();
            }
        }

        if (completionError is not null)
        {
            // Rethrows with the original stack trace.
            ExceptionDispatchInfo.Capture(completionError).Throw();
        }
    }

    /// <summary>
    /// Does nothing when no dispatcher was started. Calling it on the backend thread would have
    /// that thread wait to join itself, so this is refused.
    /// </summary>
    private void StopDispatcher()
    {
        Dispatcher? dispatcher = backendDispatcher;
        if (dispatcher is null)
        {
            return;
        }

        if (ReferenceEquals(Thread.CurrentThread, dispatcherThread))
        {
            throw new InvalidOperationException(
                "A backend dispatcher cannot stop itself.");
        }

        dispatcher.BeginInvokeShutdown(DispatcherPriority.Send);

        if (dispatcherThread is not null &&
            !dispatcherThread.Join(TimeSpan.FromSeconds(5)))
        {
            // On timeout backendDispatcher is left set.
            throw new TimeoutException(
                "The backend dispatcher did not stop within five seconds.");
        }

        backendDispatcher = null;
    }

    /// <summary>
    /// Default hooks do nothing and complete at once; the shown subclasses' overrides do the work.
    /// </summary>
    protected virtual Task InitializeCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual void PrepareSource(MediaSource source)
    {
    }

    protected virtual Task OpenSourceAsync(MediaSource source)
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Forwards to the token-less overload, so a subclass overriding either one is reached by
    /// SetSourceAsync.
    /// </summary>
    protected virtual Task OpenSourceAsync(
        MediaSource source,
        CancellationToken cancellationToken)
    {
        return OpenSourceAsync(source);
    }

    protected virtual Task PrepareCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual Task PlayCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual Task PauseCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual Task StopCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual Task ReleaseCoreAsync()
    {
        return Task.CompletedTask;
    }

    protected virtual Task UnInitializeCoreAsync()
    {
        return Task.CompletedTask;
    }

    /// <summary>
    /// Uses PlayerState's numeric order: Ready through Completed inclusive, plus Releasing.
    /// </summary>
    protected virtual bool CanRelease(PlayerState state)
    {
        return state is >= PlayerState.Ready and <= PlayerState.Completed or
                        PlayerState.Releasing;
    }

    /// <summary>
    /// Non-explicit renderers receive the two callbacks that update the render binding.
    /// </summary>
    protected void InitRenderer()
    {
        Renderer2 = HasExplicitRenderer
            ? CreateExplicitRenderer()
            : CreateRenderer(OnRendererReady, OnRendererDetached);
    }

    /// <summary>
    /// Only for a non-explicit renderer with a target visual whose composition visual exists;
    /// otherwise returns without change. An existing custom visual is removed before a new handler
    /// and visual replace it.
    /// </summary>
    protected void AttachCustomVisual()
    {
        if (HasExplicitRenderer || Renderer2 == null || targetVisual == null)
        {
            return;
        }

        Compositor? compositor = ElementComposition.GetElementVisual(targetVisual)?.Compositor;

        if (compositor is null)
        {
            return;
        }

        if (customVisual != null)
        {
            ElementComposition.SetElementChildVisual(targetVisual, null);
        }

        CustomHandler = new RenderBinding<T>(Renderer2, this);
        customVisual = compositor.CreateCustomVisual(CustomHandler);
        ElementComposition.SetElementChildVisual(targetVisual, customVisual);
    }

    /// <summary>
    /// Renderers are created lazily only in explicit mode. This uses CreateExplicitRenderer, as
    /// InitRenderer does in this mode.
    /// </summary>
    public void InitRendererIfNeeded()
    {
        // Only fills the renderer when none exists; non-explicit renderers come from InitRenderer
        // alone.
        if (Renderer2 == null && HasExplicitRenderer)
        {
            Renderer2 = CreateExplicitRenderer();
        }
    }

    /// <summary>
    /// Explicit renderers get the message directly on the calling thread; otherwise it goes through
    /// the custom visual to its handler, and is dropped when no visual exists.
    /// </summary>
    protected void SendRendererMessage(object message)
    {
        if (HasExplicitRenderer)
        {
            Renderer2?.OnMessage(message);
            return;
        }

        customVisual?.SendHandlerMessage(message);
    }

    /// <summary>
    /// Called back by the renderer. It asks only a RenderBinding handler to invalidate or to update
    /// on the next frame, and other handler types are left as they are.
    /// </summary>
    private void OnRendererReady()
    {
        if (CustomHandler is RenderBinding<T> binding)
        {
            binding.RequestInvalidate();
        }
    }

    /// <summary>
    /// Passed to CreateRenderer as its suspend callback; it asks a RenderBinding handler for an
    /// animation-frame update.
    /// </summary>
    private void OnRendererDetached()
    {
        if (CustomHandler is RenderBinding<T> binding)
        {
            binding.RequestAnimationFrameUpdate();
        }
    }

    /// <summary>
    /// The renderer receives resume and suspend callbacks, which InitRenderer wires to
    /// OnRendererReady and OnRendererDetached.
    /// </summary>
    protected abstract T CreateRenderer(Action resume, Action suspend);

    protected abstract T CreateExplicitRenderer();

    protected RendererVisualHandler<T>? CustomHandler
    {
        get => customHandler;
        set => customHandler = value;
    }

    /// <summary>
    /// Composition handler type that also exposes the renderer it draws.
    /// </summary>
    internal abstract class RendererVisualHandler<TRenderer> : CompositionCustomVisualHandler
        where TRenderer : MediaRenderer
    {
        public abstract TRenderer Renderer { get; }
    }
}
