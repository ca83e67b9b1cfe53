/*
 * Runs the receive loop for an Avocent video channel: it reads framed messages, routes each by
 * family and type, and between reads sends heartbeats and video acknowledgements when they fall
 * due. Video data that arrives before a decoder is attached is queued, then replayed in order by
 * AttachConsumer before live frames reach the decoder. The first video connect status is kept for
 * AwaitVideoConnectStatusAsync whether it arrives before or during the wait, and later ones go to
 * the opaque frame callback. Start must run once before LoopTask is read, and a loop failure is
 * kept as the terminal error and passed to any status waiter.
 */
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Apcp;
using PririLix.Avocent.Protocol.Avsp;
using PririLix.Avocent.Video;

namespace PririLix.Avocent.Connection;

internal sealed class AvocentVideoReader
{
    /// <summary>
    /// Upper bound on video messages buffered before a consumer attaches; the 257th throws
    /// VideoQueueOverflow, which ends the loop.
    /// </summary>
    private const int MaxQueuedDvcFrames = 256;

    private readonly AvocentFramedChannel channel;
    private readonly AvocentConnectionOptions options;
    private readonly VideoAcknowledgeState acknowledgeState;
    /// <summary>
    /// Cancelled by Cancel and linked with the caller's token in Start, so either one stops the
    /// loop.
    /// </summary>
    private readonly CancellationTokenSource ownCancellation = new();
    private readonly Queue<byte[]> pendingDvcFrames = [];
    private readonly object sync = new();
    /// <summary>
    /// Serialises decoder use between the attach replay and the reader loop, so frames reach the
    /// decoder in arrival order. Taken before sync, never while sync is held.
    /// </summary>
    private readonly object decodeSync = new();
    private CancellationTokenSource? linkedCancellation;
    /// <summary>
    /// Set only while AwaitVideoConnectStatusAsync is waiting; the loop takes and clears it when a
    /// status arrives or when the loop fails.
    /// </summary>
    private TaskCompletionSource<AvspVideoConnectStatus>? connectStatusWaiter;
    /// <summary>
    /// A status that arrived with nobody waiting, kept for the next wait and handed out once.
    /// </summary>
    private AvspVideoConnectStatus? pendingConnectStatus;
    /// <summary>
    /// Set once a status has reached a caller; later statuses are then forwarded as opaque frames
    /// instead of being stored.
    /// </summary>
    private bool connectStatusClaimed;
    private AvocentVideoDecoder? decoder;
    private Action<AvspVideoMessage>? videoPacketReceived;
    private Action<AvocentVideoDecoder>? frameReady;
    /// <summary>
    /// Guarded by sync; decides whether an incoming video message is queued or decoded.
    /// </summary>
    private bool consumerAttached;
    /// <summary>
    /// The exception that ended the loop, rethrown to any status wait that starts afterwards.
    /// </summary>
    private Exception? terminal;
    private Task? loopTask;

    internal AvocentVideoReader(AvocentFramedChannel channel, AvocentConnectionOptions options)
    {
        this.channel = channel;
        this.options = options;
        this.acknowledgeState = new VideoAcknowledgeState(options.VideoAcknowledgeInterval);
    }

    internal AvocentFramedChannel Channel => channel;

    internal Task LoopTask => this.loopTask ?? throw new InvalidOperationException(
        "the Avocent video reader has not been started");

    internal void Start(CancellationToken cancellationToken)
    {
        if (this.loopTask is not null)
            throw new InvalidOperationException("the Avocent video reader has already been started");

        this.linkedCancellation = CancellationTokenSource.CreateLinkedTokenSource(
            this.ownCancellation.Token,
            cancellationToken);
        this.loopTask = this.RunLoopAsync(this.linkedCancellation.Token);
    }

    internal void Cancel()
    {
        this.ownCancellation.Cancel();
    }

    internal void Dispose()
    {
        this.linkedCancellation?.Dispose();
        this.ownCancellation.Dispose();
    }

    internal async Task<AvspVideoConnectStatus> AwaitVideoConnectStatusAsync(
        TimeSpan timeout,
        CancellationToken cancellationToken)
    {
        // Continuations run asynchronously, so the loop thread that completes this waiter does not
        // go on to run the rest of this method inline.
        var waiter = new TaskCompletionSource<AvspVideoConnectStatus>(
            TaskCreationOptions.RunContinuationsAsynchronously);
        lock (this.sync)
        {
            // A stored status is checked before the terminal error, so a status that arrived
            // before the loop failed is still returned.
            if (this.pendingConnectStatus is { } pendingStatus)
            {
                this.pendingConnectStatus = null;
                this.connectStatusClaimed = true;
                return pendingStatus;
            }

            if (this.connectStatusWaiter is not null)
                throw new InvalidOperationException(
                    "an Avocent video connect status wait is already pending");

            // Rethrows the loop's failure with its original stack trace instead of waiting on a
            // loop that has stopped.
            if (this.terminal is not null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(this.terminal).Throw();
            this.connectStatusWaiter = waiter;
        }

        // The delay runs on the configured time provider, so the timeout follows that clock rather
        // than wall time.
        var delayTask = Task.Delay(timeout, this.options.TimeProvider, cancellationToken);
        var completed = await Task.WhenAny(waiter.Task, delayTask).ConfigureAwait(false);
        if (ReferenceEquals(completed, waiter.Task))
        {
            var status = await waiter.Task.ConfigureAwait(false);
            lock (this.sync)
            {
                this.connectStatusClaimed = true;
            }

            return status;
        }

        lock (this.sync)
        {
            this.connectStatusWaiter = null;
        }

        this.channel.Close();
        // When the caller cancelled, the delay task is cancelled and awaiting it throws the
        // cancellation exception in place of the timeout error; in both cases the channel has
        // already been closed.
        if (cancellationToken.IsCancellationRequested)
            await delayTask.ConfigureAwait(false);
        throw new AvocentProtocolException(
            AvocentProtocolError.ResponseTimeout,
            $"expected Avsp message 0x{(ushort)AvspMessageType.VideoConnectStatus:X4} exceeded {timeout}");
    }

    internal void AttachConsumer(
        AvocentVideoDecoder decoder,
        Action<AvspVideoMessage>? onPacket,
        Action<AvocentVideoDecoder>? onFrameReady)
    {
        // Holding decodeSync across the swap and the replay makes a live frame, which the loop
        // sees as attached once sync is released, wait until every queued frame has been decoded.
        lock (this.decodeSync)
        {
            byte[][] pending;
            lock (this.sync)
            {
                if (this.consumerAttached)
                    throw new InvalidOperationException("an Avocent video consumer is already attached");

                this.decoder = decoder;
                this.videoPacketReceived = onPacket;
                this.frameReady = onFrameReady;
                this.consumerAttached = true;
                // Copied and cleared under sync so the loop cannot enqueue into the buffer being
                // replayed.
                pending = [.. this.pendingDvcFrames];
                this.pendingDvcFrames.Clear();
            }

            foreach (var message in pending)
                ProcessAttachedFrame(message, decoder, onPacket, onFrameReady);
        }
    }

    private static void ProcessAttachedFrame(
        byte[] message,
        AvocentVideoDecoder decoder,
        Action<AvspVideoMessage>? onPacket,
        Action<AvocentVideoDecoder>? onFrameReady)
    {
        // The packet callback gets the parsed message and the decoder gets the raw bytes; the
        // frame callback runs only when ProcessMessage returns true.
        var packet = AvspVideoCodec.Parse(message);
        onPacket?.Invoke(packet);
        if (decoder.ProcessMessage(message) && onFrameReady is not null)
            onFrameReady(decoder);
    }

    private async Task RunLoopAsync(CancellationToken cancellationToken)
    {
        try
        {
            while (true)
            {
                // The loop leaves only by an exception, cancellation included, which the catch
                // below records.
                var message = await this.ReadWithTimersAsync(cancellationToken).ConfigureAwait(false);
                var frame = AvocentFrameCodec.ReadRequired(message);
                // Heartbeat responses are traced and parsed but not passed on.
                if (frame.Family == AvocentProtocolFamily.Apcp
                    && frame.MessageType == (ushort)ApcpMessageType.HeartbeatResponse)
                {
                    AvocentWireTrace.Trace("video", "in", message);
                    ApcpHeartbeatCodec.ParseResponse(message);
                    continue;
                }

                // Video data counts toward acknowledgements and goes to the queue or the decoder.
                if (frame.Family == AvocentProtocolFamily.Avsp
                    && AvocentConnector.IsVideoType(frame.MessageType))
                {
                    AvocentWireTrace.Trace("video", "in", message);
                    this.DispatchVideoMessage(message);
                    continue;
                }

                if (frame.Family == AvocentProtocolFamily.Avsp
                    && frame.MessageType == (ushort)AvspMessageType.VideoPlaybackStopped)
                {
                    AvocentWireTrace.Trace("video", "in", message);
                    var status = AvspControlCodec.ParseVideoStopped(message);
                    this.options.VideoStoppedStatusCallback?.Invoke(status);
                    continue;
                }

                if (frame.Family == AvocentProtocolFamily.Avsp
                    && frame.MessageType == (ushort)AvspMessageType.VideoConnectStatus)
                {
                    AvocentWireTrace.Trace("video", "in", message);
                    this.DispatchVideoConnectStatus(message);
                    continue;
                }

                // Any other frame goes to the opaque callback, or is dropped when none is set.
                this.options.OpaqueFrameCallback?.Invoke(
                    new AvocentOpaqueFrame(frame.Family, frame.MessageType, message));
            }
        }
        catch (Exception exception)
        {
            TaskCompletionSource<AvspVideoConnectStatus>? waiter;
            lock (this.sync)
            {
                // Recorded under sync so that a wait starting after this point rethrows instead of
                // blocking until it times out.
                this.terminal = exception;
                waiter = this.connectStatusWaiter;
                this.connectStatusWaiter = null;
            }

            waiter?.TrySetException(exception);
            // Rethrowing makes LoopTask fault with the same exception.
            throw;
        }
    }

    private void DispatchVideoConnectStatus(byte[] message)
    {
        var status = AvspControlCodec.ParseVideoConnectStatus(message);
        TaskCompletionSource<AvspVideoConnectStatus>? waiter;
        var stored = false;
        lock (this.sync)
        {
            waiter = this.connectStatusWaiter;
            this.connectStatusWaiter = null;
            // Example: a status that arrives before any wait is stored; a second one arriving
            // before that wait runs is forwarded as opaque, because one is already pending.
            if (waiter is null && !this.connectStatusClaimed && this.pendingConnectStatus is null)
            {
                this.pendingConnectStatus = status;
                stored = true;
            }
        }

        if (stored)
            return;

        if (waiter is not null)
        {
            waiter.TrySetResult(status);
            return;
        }

        this.options.OpaqueFrameCallback?.Invoke(new AvocentOpaqueFrame(
            AvocentProtocolFamily.Avsp,
            (ushort)AvspMessageType.VideoConnectStatus,
            message));
    }

    private void DispatchVideoMessage(byte[] message)
    {
        // Every video message is counted for acknowledgement, whether it is queued or decoded.
        this.acknowledgeState.AddPacket(this.options.TimeProvider.GetUtcNow());
        Action<AvspVideoMessage>? onPacket;
        Action<AvocentVideoDecoder>? onFrameReady;
        AvocentVideoDecoder? currentDecoder;
        lock (this.sync)
        {
            if (!this.consumerAttached)
            {
                // A throw here ends the loop through its catch, which also fails any status
                // waiter.
                if (this.pendingDvcFrames.Count >= MaxQueuedDvcFrames)
                    throw new AvocentProtocolException(
                        AvocentProtocolError.VideoQueueOverflow,
                        $"more than {MaxQueuedDvcFrames} DVC video frames arrived before a " +
                        "consumer attached");

                this.pendingDvcFrames.Enqueue(message);
                return;
            }

            onPacket = this.videoPacketReceived;
            onFrameReady = this.frameReady;
            currentDecoder = this.decoder;
        }

        lock (this.decodeSync)
        {
            // The decoder is non-null here because it is assigned together with consumerAttached;
            // this lock is taken only after sync has been released.
            ProcessAttachedFrame(message, currentDecoder!, onPacket, onFrameReady);
        }
    }

    private async Task<byte[]> ReadWithTimersAsync(CancellationToken cancellationToken)
    {
        // One read is started and kept across timer wake-ups, so waking for a timer does not
        // abandon a read in progress.
        var readTask = this.channel.ReadFrameAsync(cancellationToken).AsTask();
        while (true)
        {
            var now = this.options.TimeProvider.GetUtcNow();
            await this.ServiceDueTimersAsync(now, cancellationToken).ConfigureAwait(false);
            // Timers are serviced before a finished read is returned, so a due heartbeat or
            // acknowledgement is still sent when frames arrive back to back.
            if (readTask.IsCompleted)
                return await readTask.ConfigureAwait(false);

            // Sleeps until the earlier of the two deadlines; for example, a heartbeat due in 5 s
            // and an acknowledgement due in 2 s give a 2 s delay, and a deadline already past
            // gives zero.
            var nextTimer = this.channel.NextHeartbeat;
            if (this.acknowledgeState.NextAcknowledge is { } acknowledge && acknowledge < nextTimer)
                nextTimer = acknowledge;
            var delay = nextTimer <= now
                ? TimeSpan.Zero
                : nextTimer - now;
            var delayTask = Task.Delay(delay, this.options.TimeProvider, cancellationToken);
            var completed = await Task.WhenAny(readTask, delayTask).ConfigureAwait(false);
            // If the delay won, awaiting it surfaces cancellation; otherwise the loop services
            // timers once more and returns the read.
            if (!ReferenceEquals(completed, readTask))
                await delayTask.ConfigureAwait(false);
        }
    }

    private async Task ServiceDueTimersAsync(
        DateTimeOffset now,
        CancellationToken cancellationToken)
    {
        if (this.channel.NextHeartbeat <= now)
        {
            await this.channel.WriteAsync(
                ApcpHeartbeatCodec.BuildRequest(),
                cancellationToken).ConfigureAwait(false);
            // The next heartbeat is scheduled from now, not from the missed deadline, so a late
            // pass sends one heartbeat rather than a burst.
            this.channel.NextHeartbeat = now + this.channel.HeartbeatInterval;
        }

        if (this.acknowledgeState.ShouldAcknowledge(now))
        {
            // Taking the count resets it and clears the deadline, so the next packet starts a
            // fresh interval.
            var count = this.acknowledgeState.TakePending();
            await this.channel.WriteAsync(
                AvspControlCodec.BuildVideoAcknowledge(count),
                cancellationToken).ConfigureAwait(false);
        }
    }

    /// <summary>
    /// Batches acknowledgements: the first packet after a flush starts the interval, and the tenth
    /// makes the acknowledgement due at once. Example with a 100 ms interval: a packet at t=0 sets
    /// the deadline to t=100; if ten packets have arrived by t=40, the deadline moves to t=40 and a
    /// count of 10 is sent at the next timer pass.
    /// </summary>
    private sealed class VideoAcknowledgeState
    {
        private readonly TimeSpan interval;
        private int pending;

        internal VideoAcknowledgeState(TimeSpan interval)
        {
            this.interval = interval;
        }

        internal DateTimeOffset? NextAcknowledge { get; private set; }

        internal void AddPacket(DateTimeOffset now)
        {
            if (this.pending == 0)
                this.NextAcknowledge = now + this.interval;

            this.pending++;
            if (this.pending >= 10)
                this.NextAcknowledge = now;
        }

        internal bool ShouldAcknowledge(DateTimeOffset now)
        {
            // A null deadline compares as false, and it is null only when nothing is pending.
            return this.pending > 0 && this.NextAcknowledge <= now;
        }

        internal byte TakePending()
        {
            // The checked cast throws OverflowException if more than 255 packets are pending.
            var count = checked((byte)pending);
            this.pending = 0;
            this.NextAcknowledge = null;
            return count;
        }
    }
}
