/*
 * Turns a byte stream into whole Avocent frames and writes framed messages back on it.
 * ReadFrameAsync gathers bytes in a buffer until the frame codec finds a complete frame, returns a
 * copy of it and shifts the leftover bytes to the front; the buffer starts at 16 KiB and doubles
 * up to 1 MiB. Writes are serialized by a semaphore and flushed one message at a time.
 * ReplaceStream swaps the stream only while nothing is buffered, Close closes the transport to
 * unblock pending I/O, and DisposeAsync releases everything once. The channel also holds the
 * heartbeat schedule and APCP values that other code sets and reads.
 */
using PririLix.Core;
using PririLix.Avocent.Protocol;
using PririLix.Avocent.Protocol.Apcp;
using PririLix.Avocent.Protocol.Avsp;

namespace PririLix.Avocent.Connection;

/// <summary>
/// Owns one bounded, cancellable frame channel over the byte transport stream.
/// </summary>
internal sealed class AvocentFramedChannel(
    ISessionTransport transport,
    Stream stream,
    string traceLabel = "unknown") : IAsyncDisposable
{
    internal const int ReadBufferLength = 16 * 1024;

    /// <summary>
    /// If a full 1 MiB buffer still holds no complete frame, reading stops with FrameTooLarge.
    /// </summary>
    private const int MaximumBufferLength = 1024 * 1024;

    private readonly ISessionTransport transport = transport;
    /// <summary>
    /// The stream the channel was built with; DisposeAsync compares against it so that only a
    /// replacement stream is disposed here directly.
    /// </summary>
    private readonly Stream transportStream = stream;
    private readonly string traceLabel = traceLabel;
    private readonly SemaphoreSlim writeLock = new SemaphoreSlim(1, 1);
    private Stream stream = stream;
    private byte[] buffer = new byte[ReadBufferLength];
    /// <summary>
    /// Bytes from 0 up to bufferedLength are received but not yet returned as a frame; everything
    /// after is free space for the next read.
    /// </summary>
    private int bufferedLength;
    private bool disposed;

    /// <summary>
    /// Capabilities negotiated for this appliance.
    /// </summary>
    internal ApcpCapabilities? Capabilities { get; set; }

    /// <summary>
    /// The APCP connection class the appliance reported.
    /// </summary>
    internal ApcpConnectionType ConnectionType { get; set; }

    /// <summary>
    /// Interval between heartbeat requests.
    /// </summary>
    internal TimeSpan HeartbeatInterval { get; set; } = TimeSpan.FromSeconds(15);

    /// <summary>
    /// Absolute deadline for the next heartbeat request.
    /// </summary>
    internal DateTimeOffset NextHeartbeat { get; set; } = DateTimeOffset.MaxValue;

    /// <summary>
    /// Reads exactly one Avocent frame. Partial bytes remain buffered across
    /// cancellation or truncated-transport failures.
    /// </summary>
    internal async ValueTask<byte[]> ReadFrameAsync(CancellationToken cancellationToken)
    {
        ObjectDisposedException.ThrowIf(this.disposed, this);

        while (true)
        {
            // The codec sees only buffered bytes; when they hold a whole frame, no stream read is
            // made.
            if (AvocentFrameCodec.TryRead(
                    this.buffer.AsSpan(0, this.bufferedLength),
                    out AvocentFrame frame,
                    out int consumed))
            {
                // The frame is copied out because the buffer is reused and shifted by the next
                // Consume.
                byte[] message = this.buffer
                    .AsSpan(0, frame.TotalLength)
                    .ToArray();
                this.Consume(consumed);
                if (AvocentWireTrace.Enabled)
                {
                    AvocentWireTrace.Trace(this.traceLabel, "in", message);
                }
                return message;
            }

            // The buffer grows only when it is completely full, so the read below always has room
            // for at least one byte.
            this.EnsureReadCapacity();
            int read = await this.stream.ReadAsync(
                this.buffer.AsMemory(this.bufferedLength),
                cancellationToken).ConfigureAwait(false);
            // A zero-byte read means end of stream; leftover bytes mean a frame was cut off, none
            // means the peer closed between frames.
            if (read == 0)
            {
                if (this.bufferedLength != 0)
                {
                    throw new AvocentProtocolException(
                        AvocentProtocolError.TruncatedFrame,
                        $"transport closed with {this.bufferedLength} bytes of a partial Avocent frame");
                }

                throw new AvocentProtocolException(
                    AvocentProtocolError.TransportClosed,
                    "transport closed while waiting for an Avocent frame");
            }

            this.bufferedLength += read;
        }
    }

    /// <summary>
    /// Writes one fully framed message. The semaphore serializes login, input
    /// and timer writes on the transport.
    /// </summary>
    internal async ValueTask WriteAsync(
        ReadOnlyMemory<byte> message,
        CancellationToken cancellationToken)
    {
        ObjectDisposedException.ThrowIf(this.disposed, this);

        // Waiting for the lock honours cancellation, so a stuck writer does not block other
        // callers forever.
        await this.writeLock.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            if (AvocentWireTrace.Enabled)
            {
                AvocentWireTrace.Trace(this.traceLabel, "out", message.Span);
            }
            await this.stream.WriteAsync(message, cancellationToken).ConfigureAwait(false);
            // Each message is flushed, so a heartbeat or input command is not held in a stream
            // buffer.
            await this.stream.FlushAsync(cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            this.writeLock.Release();
        }
    }

    /// <summary>
    /// Replaces the read/write stream after APCP TLS upgrade while retaining
    /// the same underlying transport and frame buffer.
    /// </summary>
    internal void ReplaceStream(Stream replacement)
    {
        ObjectDisposedException.ThrowIf(this.disposed, this);
        ArgumentNullException.ThrowIfNull(replacement);
        // Bytes already read from the old stream would be decoded as if they came from the new
        // one, so the swap is refused.
        if (this.bufferedLength != 0)
        {
            throw new InvalidOperationException("cannot upgrade a channel while framed bytes remain buffered");
        }
        this.stream = replacement;
    }

    internal void Close()
    {
        // Closes the transport without marking the channel disposed, so pending reads and writes
        // fail while DisposeAsync can still run later.
        this.transport.Close();
    }

    public ValueTask DisposeAsync()
    {
        if (this.disposed)
        {
            return ValueTask.CompletedTask;
        }

        this.disposed = true;
        this.transport.Close();
        // A replacement stream, such as the TLS stream, is disposed here; the original stream is
        // not disposed here directly.
        if (!ReferenceEquals(this.stream, this.transportStream))
        {
            this.stream.Dispose();
        }
        this.writeLock.Dispose();
        this.transport.Dispose();
        return ValueTask.CompletedTask;
    }

    private void Consume(int consumed)
    {
        // With 100 bytes buffered and 60 consumed, the 40 remaining bytes move from offset 60 to
        // offset 0.
        int remaining = this.bufferedLength - consumed;
        if (remaining > 0)
        {
            this.buffer.AsSpan(consumed, remaining).CopyTo(this.buffer);
        }

        this.bufferedLength = remaining;
    }

    private void EnsureReadCapacity()
    {
        if (this.bufferedLength < this.buffer.Length)
        {
            return;
        }

        if (this.buffer.Length >= MaximumBufferLength)
        {
            throw new AvocentProtocolException(
                AvocentProtocolError.FrameTooLarge,
                "Avocent frame exceeds the configured maximum frame length");
        }

        // Sizes go 16, 32, 64 KiB and so on up to 1024 KiB; Math.Min keeps the last step at the
        // cap.
        int newLength = Math.Min(checked(this.buffer.Length * 2), MaximumBufferLength);
        Array.Resize(ref this.buffer, newLength);
    }
}
