/*
 * Holds an authenticated Avocent session's primary framed channel, its video reader and the values
 * negotiated at login, and drives them after login. RunAsync starts RunCoreAsync once; it wires
 * the decoder and the two events into the video reader, runs the primary read loop beside the
 * reader's loop, and tears both down as soon as either one ends. The primary loop reads frames and
 * sends heartbeat requests whenever the channel's NextHeartbeat deadline passes. It handles
 * heartbeat replies, share requests, disconnect status, resolution changes and keyboard LEDs
 * itself, and passes any other frame to the opaque callback. DisposeAsync runs a single cleanup
 * task that cancels and closes everything first, then disposes both channels, the reader and the
 * cancellation source.
 */
using System.Runtime.ExceptionServices;
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Apcp;
using PririLix.Avocent.Protocol.Avsp;
using PririLix.Avocent.Video;

namespace PririLix.Avocent.Connection;

/// <summary>
/// Owns the live primary AVSP channel, heartbeat state, and video receive
/// side channel.
/// </summary>
internal sealed class AvocentEstablishedConnection : IAsyncDisposable
{
    private readonly AvocentConnectionOptions options;
    private readonly AvocentVideoReader videoReader;
    /// <summary>
    /// Cancelled by disposal and linked into the run token, so disposing stops the primary loop and
    /// any pending heartbeat delay.
    /// </summary>
    private readonly CancellationTokenSource disposeCancellation = new CancellationTokenSource();
    /// <summary>
    /// Guards runStarted, activeRun and disposeTask. DisposeCoreAsync sets disposed before its
    /// first await, so that flag is also written while this lock is held.
    /// </summary>
    private readonly object lifecycleSync = new object();
    /// <summary>
    /// The RunCoreAsync task, if RunAsync was called; disposal awaits it so cleanup runs only after
    /// both loops have stopped.
    /// </summary>
    private Task? activeRun;
    private Task? disposeTask;
    private bool disposed;
    private bool runStarted;

    internal AvocentEstablishedConnection(
        AvocentConnectionOptions options,
        AvocentFramedChannel primaryChannel,
        AvocentVideoReader videoReader,
        ApcpCapabilities capabilities,
        uint sessionId,
        uint clientRandom,
        uint applianceRandom,
        AvspMouseAccelerationResponse mouseAcceleration,
        AvspLoginVideoFlags videoFlags,
        AvspResolutionResponse resolution,
        AvocentDvcMode mode,
        AvocentVideoDecoder decoder)
    {
        this.options = options;
        this.PrimaryChannel = primaryChannel;
        this.videoReader = videoReader;
        this.Capabilities = capabilities;
        this.SessionId = sessionId;
        this.ClientRandom = clientRandom;
        this.ApplianceRandom = applianceRandom;
        this.MouseAcceleration = mouseAcceleration;
        this.VideoFlags = videoFlags;
        // Width, Height and Platform are copied once from the login resolution response.
        this.Width = resolution.Width;
        this.Height = resolution.Height;
        this.Platform = resolution.Platform;
        this.Mode = mode;
        this.Decoder = decoder;
    }

    internal AvocentFramedChannel PrimaryChannel { get; }

    /// <summary>
    /// The video side channel is owned by the reader, so closing or disposing it here also cuts off
    /// the reader's transport.
    /// </summary>
    internal AvocentFramedChannel VideoChannel => this.videoReader.Channel;

    internal ApcpCapabilities Capabilities { get; }

    internal uint SessionId { get; }

    internal uint ClientRandom { get; }

    internal uint ApplianceRandom { get; }

    internal AvspMouseAccelerationResponse MouseAcceleration { get; }

    internal AvspLoginVideoFlags VideoFlags { get; }

    internal ushort Width { get; }

    internal ushort Height { get; }

    internal AvspPlatformType Platform { get; }

    internal AvocentDvcMode Mode { get; }

    internal AvocentVideoDecoder Decoder { get; }

    /// <summary>
    /// Starts the owned video reader, framed event loop, and heartbeat timer
    /// loop. This can be called exactly once.
    /// </summary>
    internal Task RunAsync(CancellationToken cancellationToken = default)
    {
        // The disposed check, the runStarted flag and setting activeRun happen under one lock, so
        // a concurrent DisposeAsync either sees the run task or makes RunAsync throw.
        lock (this.lifecycleSync)
        {
            ObjectDisposedException.ThrowIf(this.disposed, this);
            // A second call throws AlreadyRunning even after the first run has finished; the
            // object cannot be restarted.
            if (this.runStarted)
            {
                throw new AvocentProtocolException(
                    AvocentProtocolError.AlreadyRunning,
                    "the established Avocent connection has already been run");
            }

            this.runStarted = true;
            this.activeRun = this.RunCoreAsync(cancellationToken);
            return this.activeRun;
        }
    }

    /// <summary>
    /// Sends an already framed AVSP command on the primary channel.
    /// </summary>
    internal ValueTask SendPrimaryAsync(
        ReadOnlyMemory<byte> message,
        CancellationToken cancellationToken)
        => this.PrimaryChannel.WriteAsync(message, cancellationToken);

    /// <summary>
    /// Raised through the lambda given to AttachConsumer, which reads the event on every packet, so
    /// handlers added after RunAsync still receive later packets.
    /// </summary>
    internal event Action<AvspVideoMessage>? VideoPacketReceived;

    internal event Action<AvocentVideoDecoder>? FrameReady;

    /// <summary>
    /// Stops both receive loops and releases the transport and cipher resources.
    /// </summary>
    public ValueTask DisposeAsync()
    {
        lock (this.lifecycleSync)
        {
            // Pool callers may call DisposeAsync twice. Keep a single cleanup
            // operation so cipher streams and both transports are disposed once.
            this.disposeTask ??= this.DisposeCoreAsync();
            // Every caller gets the same task, so a failure rethrown by cleanup is seen by each
            // caller.
            return new ValueTask(this.disposeTask);
        }
    }

    private async Task DisposeCoreAsync()
    {
        this.disposed = true;
        // Taken before cancelling: only a run that had already ended on its own may surface its
        // failure, because faults caused by this cancellation and closing are expected.
        bool runCompletedBeforeDisposal = this.activeRun?.IsCompleted == true;
        // Cancel and close before awaiting so blocked reads on both transports fail at once and
        // the awaits below cannot hang.
        this.disposeCancellation.Cancel();
        this.videoReader.Cancel();
        this.PrimaryChannel.Close();
        this.VideoChannel.Close();

        Exception? runFailure = null;
        try
        {
            if (this.activeRun is not null)
            {
                await this.activeRun.ConfigureAwait(false);
            }
            else
            {
                // Without a run there is no activeRun, so the reader's loop is awaited directly;
                // its cancellation and protocol errors, such as the closed transport, are expected
                // here. Other exceptions reach the catch below with runCompletedBeforeDisposal
                // false and are dropped.
                try
                {
                    await this.videoReader.LoopTask.ConfigureAwait(false);
                }
                catch (OperationCanceledException)
                {
                }
                catch (AvocentProtocolException)
                {
                }
            }
        }
        catch (Exception ex)
        {
            // Cancellation and protocol errors are never rethrown; another exception is kept only
            // if the run had ended before disposal started.
            if (runCompletedBeforeDisposal &&
                ex is not OperationCanceledException &&
                ex is not AvocentProtocolException)
            {
                runFailure = ex;
            }
        }
        finally
        {
            // Runs whether or not the awaited run failed, so both channels, the reader and the
            // cancellation source are always released.
            await this.VideoChannel.DisposeAsync().ConfigureAwait(false);
            await this.PrimaryChannel.DisposeAsync().ConfigureAwait(false);
            this.videoReader.Dispose();
            this.disposeCancellation.Dispose();
        }

        if (runFailure is not null)
        {
            // Rethrows after all resources are released, keeping the original stack trace.
            ExceptionDispatchInfo.Capture(runFailure).Throw();
        }
    }

    private async Task RunCoreAsync(CancellationToken cancellationToken)
    {
        using CancellationTokenSource linked =
            CancellationTokenSource.CreateLinkedTokenSource(
                cancellationToken,
                this.disposeCancellation.Token);
        // The forwarding lambdas are attached before the loops are awaited, so decoded packets and
        // frames reach the two events.
        this.videoReader.AttachConsumer(this.Decoder,
            message => this.VideoPacketReceived?.Invoke(message),
            decoder => this.FrameReady?.Invoke(decoder));
        Task primaryTask = this.RunPrimaryAsync(linked.Token);
        Task videoTask = this.videoReader.LoopTask;

        try
        {
            // WhenAny yields whichever loop ends first; awaiting that task rethrows its fault, so
            // the run ends as soon as either side stops.
            await (await Task.WhenAny(primaryTask, videoTask).ConfigureAwait(false))
                .ConfigureAwait(false);
        }
        finally
        {
            // Stops the loop that is still running: the token ends the primary read, the reader is
            // cancelled, and closing both transports breaks any blocked read.
            linked.Cancel();
            this.videoReader.Cancel();
            this.PrimaryChannel.Close();
            this.VideoChannel.Close();
            try
            {
                // Waits for both loops so no work is still touching the channels when the run
                // completes. Cancellation is swallowed only when this linked source asked for it.
                await Task.WhenAll(primaryTask, videoTask).ConfigureAwait(false);
            }
            catch (OperationCanceledException) when (linked.IsCancellationRequested)
            {
            }
        }
    }

    /// <summary>
    /// Loops until a read, handler or protocol check throws; each frame is matched against the
    /// cases below in order, and the first match handles it.
    /// </summary>
    private async Task RunPrimaryAsync(CancellationToken cancellationToken)
    {
        while (true)
        {
            byte[] message = await this.ReadWithTimersAsync(cancellationToken)
                .ConfigureAwait(false);
            AvocentFrame frame = AvocentFrameCodec.ReadRequired(message);

            if (frame.Family == AvocentProtocolFamily.Apcp &&
                frame.MessageType == ApcpHeartbeatCodec.ResponseType)
            {
                // The heartbeat reply is parsed but its result is discarded; the next heartbeat
                // deadline is set when a request is sent, not when the reply arrives.
                ApcpHeartbeatCodec.ParseResponse(message);
                continue;
            }

            if (frame.Family == AvocentProtocolFamily.Avsp &&
                (frame.MessageType is AvspMessageType.ShareRequest
                    or AvspMessageType.ShareResponse))
            {
                // Share requests are answered on the primary channel inside this loop, so no
                // further frame is read until the handler returns.
                await AvocentConnector.HandleShareRequestAsync(
                    this.options,
                    this.PrimaryChannel,
                    message,
                    cancellationToken).ConfigureAwait(false);
                continue;
            }
            if (frame.Family == AvocentProtocolFamily.Avsp &&
                frame.MessageType == AvspMessageType.DisconnectStatus)
            {
                this.options.DisconnectStatusCallback?.Invoke(
                    AvspControlCodec.ParseDisconnectStatus(message));
                continue;
            }
            if (frame.Family == AvocentProtocolFamily.Avsp &&
                frame.MessageType == AvspMessageType.ResolutionChange)
            {
                // Resolution change frames are parsed and then dropped; Width and Height keep
                // their login values.
                AvspControlCodec.ParseResolution(message); continue;
            }
            // Keyboard LED frames are checked only after the AVSP cases above have been ruled out.
            if (AvocentConnector.TryHandleKeyboardLed(
                    this.options, frame, message))
            {
                continue;
            }

            if (frame.Family == AvocentProtocolFamily.Avsp &&
                frame.MessageType == AvspMessageType.LoginRequest)
            {
                // A login request after authentication ends this loop with a protocol error, which
                // ends RunCoreAsync and stops the video side too.
                throw new AvocentProtocolException(
                    AvocentProtocolError.OutOfOrderMessage,
                    "received an AVSP login request after authentication");
            }

            // Frames no case handled go to the opaque frame callback; with no callback set they
            // are dropped.
            this.options.OpaqueFrameCallback?.Invoke(new AvocentOpaqueFrame(
                frame.Family,
                frame.MessageType,
                message));
        }
    }

    private async Task<byte[]> ReadWithTimersAsync(CancellationToken cancellationToken)
    {
        // One read is started and kept across timer iterations, so servicing a heartbeat never
        // abandons a partly read frame.
        Task<byte[]> readTask = this.PrimaryChannel.ReadFrameAsync(cancellationToken).AsTask();

        while (true)
        {
            DateTimeOffset now = this.options.TimeProvider.GetUtcNow();
            await this.ServiceDueTimersAsync(now, cancellationToken).ConfigureAwait(false);

            // Timers are serviced before a finished read is returned, so a heartbeat that falls
            // due is sent even while frames keep arriving.
            if (readTask.IsCompleted)
            {
                return await readTask.ConfigureAwait(false);
            }

            // Sleeps only until the next heartbeat; if NextHeartbeat is now plus 5 seconds, the
            // delay is 5 seconds, and a passed deadline gives a zero delay.
            TimeSpan delayDuration = this.PrimaryChannel.NextHeartbeat <= now
                ? TimeSpan.Zero
                : this.PrimaryChannel.NextHeartbeat - now;
            Task delayTask = Task.Delay(
                delayDuration,
                this.options.TimeProvider,
                cancellationToken);

            // If the delay won, awaiting it surfaces cancellation as an exception; otherwise the
            // loop runs again, sends any due heartbeat and returns the read.
            if (!ReferenceEquals(await Task.WhenAny(readTask, delayTask).ConfigureAwait(false), readTask))
            {
                await delayTask.ConfigureAwait(false);
            }
        }
    }

    private async Task ServiceDueTimersAsync(
        DateTimeOffset now,
        CancellationToken cancellationToken)
    {
        // Sends at most one heartbeat per call, and the next deadline counts from now rather than
        // the old deadline: with a 15 second interval serviced 2 seconds late, the next is due 15
        // seconds after the late send, so missed beats are not sent in a burst.
        if (this.PrimaryChannel.NextHeartbeat <= now)
        {
            await this.PrimaryChannel
                .WriteAsync(ApcpHeartbeatCodec.BuildRequest(), cancellationToken)
                .ConfigureAwait(false);
            this.PrimaryChannel.NextHeartbeat = now + this.PrimaryChannel.HeartbeatInterval;
        }
    }
}
