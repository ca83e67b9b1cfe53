using System.Threading.Channels;
using PririLix.ILo.Protocol;
using PririLix.ILo.Protocol.Handshake;

namespace PririLix.ILo.Transport;

/// <summary>
/// One console channel: its transport, the login handshake, the receive loop and a queue that
/// sends messages in the order they were handed in.
/// </summary>
internal sealed class ILoChannel : IAsyncDisposable
{
    /// <summary>Login flag: join the console shared and view-only.</summary>
    private const byte SharedLogin = 0x01;

    private readonly IILoTransport transport;
    private readonly Action<string>? log;
    private readonly Channel<byte[]> outbound = Channel.CreateUnbounded<byte[]>(new UnboundedChannelOptions { SingleReader = true });
    private readonly CancellationTokenSource writerCts = new();
    private Task? writerTask;

    public ILoChannel(IILoTransport transport, Action<string>? log)
    {
        this.transport = transport;
        this.log = log;
    }

    /// <summary>
    /// Opens the transport and logs in. With <see cref="ILoGeneration.Auto"/> a v1 login is sent
    /// first and, when no answer comes within <paramref name="probeTimeout"/>, a v2 login follows.
    /// A busy console is joined shared when <paramref name="consoleBusyCallback"/> agrees.
    /// </summary>
    public async Task<HandshakeResult> ConnectAsync(
        ILoGeneration generation,
        TimeSpan probeTimeout,
        Func<CancellationToken, Task<bool>>? consoleBusyCallback,
        CancellationToken cancellationToken)
    {
        await transport.ConnectAsync(cancellationToken).ConfigureAwait(false);
        var result = await LoginAsync(generation, probeTimeout, 0, cancellationToken).ConfigureAwait(false);
        if (result.Busy && consoleBusyCallback is not null && await consoleBusyCallback(cancellationToken).ConfigureAwait(false))
        {
            result = await LoginAsync(result.Generation, probeTimeout, SharedLogin, cancellationToken).ConfigureAwait(false);
        }

        if (result.Success)
        {
            writerTask = RunWriterAsync(writerCts.Token);
        }

        return result;
    }

    /// <summary>Queues a message; it is dropped once the channel is disposed.</summary>
    public void Send(byte[] message) => outbound.Writer.TryWrite(message);

    /// <summary>
    /// Hands each received message to <paramref name="onMessage"/> until the peer closes the
    /// channel or the token is cancelled (true), or the transport or a handler fails (false).
    /// </summary>
    public async Task<bool> RunAsync(Func<ReadOnlyMemory<byte>, Task> onMessage, CancellationToken cancellationToken)
    {
        try
        {
            while (await transport.ReceiveAsync(cancellationToken).ConfigureAwait(false) is { } message)
            {
                await onMessage(message).ConfigureAwait(false);
            }

            return true;
        }
        catch (Exception ex)
        {
            if (cancellationToken.IsCancellationRequested)
            {
                return true;
            }

            log?.Invoke($"console channel failed: {ex.Message}");
            return false;
        }
    }

    private async Task<HandshakeResult> LoginAsync(ILoGeneration generation, TimeSpan probeTimeout, byte flags, CancellationToken cancellationToken)
    {
        await SendLoginAsync(generation == ILoGeneration.V2 ? ILoGeneration.V2 : ILoGeneration.V1, flags, cancellationToken).ConfigureAwait(false);
        var reply = transport.ReceiveAsync(cancellationToken).AsTask();
        if (generation == ILoGeneration.Auto
            && await Task.WhenAny(reply, Task.Delay(probeTimeout, cancellationToken)).ConfigureAwait(false) != reply)
        {
            // A v2 server waits 30 seconds before it answers a v1 login; the v2 login skips that.
            cancellationToken.ThrowIfCancellationRequested();
            await SendLoginAsync(ILoGeneration.V2, flags, cancellationToken).ConfigureAwait(false);
        }

        var message = await reply.ConfigureAwait(false);
        if (message is not { Length: > 0 })
        {
            throw new IOException("the console closed the channel during the login");
        }

        return new HandshakeResult(message[0]);
    }

    private async Task SendLoginAsync(ILoGeneration generation, byte flags, CancellationToken cancellationToken)
        => await transport.SendAsync(IrcMessages.Build(IrcMessages.Commands.Login, [(byte)generation, flags]), cancellationToken).ConfigureAwait(false);

    private async Task RunWriterAsync(CancellationToken cancellationToken)
    {
        try
        {
            await foreach (var message in outbound.Reader.ReadAllAsync(cancellationToken).ConfigureAwait(false))
            {
                await transport.SendAsync(message, cancellationToken).ConfigureAwait(false);
            }
        }
        catch (Exception ex)
        {
            // A broken transport also ends the receive loop, which ends the session.
            if (!cancellationToken.IsCancellationRequested)
            {
                log?.Invoke($"console send failed: {ex.Message}");
            }
        }
    }

    public async ValueTask DisposeAsync()
    {
        outbound.Writer.TryComplete();
        writerCts.Cancel();
        if (writerTask is not null)
        {
            await writerTask.ConfigureAwait(false);
        }

        await transport.DisposeAsync().ConfigureAwait(false);
        writerCts.Dispose();
    }
}
