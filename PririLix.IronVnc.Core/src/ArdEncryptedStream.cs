using System.IO;
using Daldevel.IronVnc;

namespace PririLix.IronVnc.Core;

/// <summary>
/// A <see cref="Stream"/> that encrypts writes and (re)assembles encrypted frames from the
/// underlying stream, decrypting each complete frame. Frame lengths are determined by
/// <see cref="ArdSessionEncryptionCodec"/>'s own <c>FindFrameLength</c> probe. All codec state
/// access is serialized; writes are serialized with each other.
/// </summary>
internal sealed class ArdEncryptedStream : Stream
{
    /// <summary>
    /// The largest plaintext payload a single encrypted frame carries. Writes are chunked to this
    /// size.
    /// </summary>
    private const int MaxPlaintextPerFrame = 32 * 1024;

    /// <summary>
    /// The initial number of buffered ciphertext bytes handed to the frame-length probe; the probe
    /// grows while more bytes are already buffered than were probed.
    /// </summary>
    private const int InitialProbeSize = 16;

    private readonly Stream _inner;
    private readonly ArdSessionEncryptionCodec _codec;
    private readonly object _codecLock = new();
    private readonly SemaphoreSlim _writeGate = new(1, 1);

    private readonly WriteBuf _encryptBuf = WriteBuf.New();
    private readonly WriteBuf _decryptBuf = WriteBuf.New();

    /// <summary>
    /// Invariant: _frameBuffer[0.._frameBuffered) is unconsumed ciphertext that always starts at a
    /// frame boundary.
    /// </summary>
    private byte[] _frameBuffer = [];
    private int _frameBuffered;
    /// <summary>
    /// The current decrypted frame; bytes [_plaintextOffset, _plaintextOffset +
    /// _plaintextAvailable) have not yet been handed to a reader.
    /// </summary>
    private byte[] _plaintext = [];
    private int _plaintextOffset;
    private int _plaintextAvailable;

    private bool _disposed;

    public ArdEncryptedStream(Stream inner, ArdSessionEncryptionCodec codec)
    {
        this._inner = inner ?? throw new ArgumentNullException(nameof(inner));
        this._codec = codec ?? throw new ArgumentNullException(nameof(codec));
    }

    public override bool CanRead => true;

    public override bool CanWrite => true;

    public override bool CanSeek => false;

    public override long Length => throw new NotSupportedException();

    public override long Position
    {
        get => throw new NotSupportedException();
        set => throw new NotSupportedException();
    }

    public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
    {
        // An empty buffer returns 0 without touching the inner stream, although 0 otherwise means
        // end of stream.
        if (buffer.IsEmpty)
            return 0;

        while (this._plaintextAvailable == 0)
        {
            if (!await this.FillPlaintextAsync(cancellationToken).ConfigureAwait(false))
                return 0;
        }

        // For example, with 10 plaintext bytes left and a 4-byte buffer, 4 are copied and 6 stay
        // for the next read.
        var toCopy = Math.Min(buffer.Length, this._plaintextAvailable);
        this._plaintext.AsMemory(this._plaintextOffset, toCopy).CopyTo(buffer);
        this._plaintextOffset += toCopy;
        this._plaintextAvailable -= toCopy;
        return toCopy;
    }

    public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
    {
        // Concurrent writers would otherwise interleave frames' sequence numbers out of order,
        // which the peer rejects as a corrupted frame.
        await this._writeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
        var offset = 0;
        while (offset < buffer.Length)
        {
            // For example, a 70,000-byte write goes out as three frames of 32,768, 32,768 and
            // 4,464 plaintext bytes.
            var chunk = Math.Min(buffer.Length - offset, MaxPlaintextPerFrame);
            // Copy the sub-range of the caller's buffer into a fresh array for the codec.
            var plaintext = buffer.Slice(offset, chunk).ToArray();
            byte[] encrypted;
            lock (this._codecLock)
            {
                this._encryptBuf.Clear();
                this._codec.Encrypt(plaintext, this._encryptBuf);
                // Clone before the lock is released: `_encryptBuf` is reused by the next Encrypt
                // call, which would otherwise clobber a still-referenced Filled() view.
                encrypted = this._encryptBuf.Filled().Clone();
            }

            // Written outside the codec lock so reads can keep decrypting during a slow write; the
            // write gate alone keeps frames in order.
            await this._inner.WriteAsync(encrypted, cancellationToken).ConfigureAwait(false);
            offset += chunk;
        }
        }
        finally
        {
            this._writeGate.Release();
        }
    }

    /// <summary>
    /// Reads whole encrypted frames from the underlying stream until at least one complete frame
    /// has been decrypted to non-empty plaintext; <see langword="false"/> on a clean
    /// end-of-stream (no buffered partial frame).
    /// </summary>
    private async ValueTask<bool> FillPlaintextAsync(CancellationToken cancellationToken)
    {
        // Loop past any frame that decrypts to zero plaintext bytes, so ReadAsync never sees an
        // empty result it would spin on.
        byte[] decrypted;
        do
        {
            var frameLength = await this.ReadFrameLengthAsync(cancellationToken).ConfigureAwait(false);
            // Zero means the stream ended cleanly between frames.
            if (frameLength == 0)
                return false;

            while (this._frameBuffered < frameLength)
            {
                if (!await this.ReadMoreAsync(cancellationToken).ConfigureAwait(false))
                    throw new EndOfStreamException(
                        $"ARD encrypted stream ended {frameLength - this._frameBuffered} byte(s) short of a complete frame.");
            }

            // Copy out before touching any shared scratch buffer - `_decryptBuf`/Decrypt and the
            // compaction below reuse memory.
            var frameCiphertext = new byte[frameLength];
            Array.Copy(this._frameBuffer, 0, frameCiphertext, 0, frameLength);
            // Shifts any bytes of following frames to index 0 before decrypting, keeping the
            // buffer invariant even if Decrypt throws.
            this.ConsumeFrameBytes(frameLength);

            lock (this._codecLock)
            {
                this._decryptBuf.Clear();
                this._codec.Decrypt(frameCiphertext, this._decryptBuf);
                decrypted = this._decryptBuf.Filled().Clone();
            }
        } while (decrypted.Length == 0);

        this._plaintext = decrypted;
        this._plaintextOffset = 0;
        this._plaintextAvailable = decrypted.Length;
        return true;
    }

    /// <summary>
    /// Returns the buffered ciphertext's next complete-frame length, reading more only when the
    /// codec's probe reports it needs additional ciphertext. Returns 0 only on a clean idle
    /// boundary (nothing buffered); throws if the stream ends mid-frame.
    /// </summary>
    private async ValueTask<int> ReadFrameLengthAsync(CancellationToken cancellationToken)
    {
        var probeSize = InitialProbeSize;
        while (true)
        {
            if (this._frameBuffered > 0)
            {
                // The probe never covers more than is buffered.
                var probeLength = Math.Min(this._frameBuffered, probeSize);
                var probe = new byte[probeLength];
                Array.Copy(this._frameBuffer, 0, probe, 0, probeLength);

                bool found;
                int frameLength;
                lock (this._codecLock)
                {
                    var result = this._codec.FindFrameLength(probe);
                    found = result.IsSome();
                    // checked turns a length above int.MaxValue into an OverflowException instead
                    // of a wrapped negative size.
                    frameLength = found ? checked((int)result.Unwrap()) : 0;
                }

                if (found)
                    return frameLength;

                // The probe returned nothing for these bytes: if it only covered part of what is
                // buffered, grow it and retry without a read; otherwise read more.
                if (probeLength < this._frameBuffered)
                {
                    // For example, with 40 bytes buffered the probe grows 16, 32, 40; only after a
                    // miss at 40 is more read.
                    probeSize = Math.Min(this._frameBuffered, probeSize * 2);
                    continue;
                }
            }

            // Reached when nothing is buffered yet or the probe already covered every buffered
            // byte.
            if (!await this.ReadMoreAsync(cancellationToken).ConfigureAwait(false))
                break;
        }

        // End of stream with nothing buffered is a clean stop; any leftover bytes are a truncated
        // frame.
        if (this._frameBuffered == 0)
            return 0;
        throw new EndOfStreamException(
            $"ARD encrypted stream ended with {this._frameBuffered} byte(s) of an incomplete frame header.");
    }

    /// <summary>Reads more ciphertext from the underlying stream; <see langword="false"/> on EOF.</summary>
    private async ValueTask<bool> ReadMoreAsync(CancellationToken cancellationToken)
    {
        const int ReadChunk = 16 * 1024;
        // Keeps at least 16 KiB free, at least doubling capacity. For example, 10,000 of 16,384
        // bytes used leaves 6,384 free, so it grows to max(26,384, 32,768) = 32,768.
        if (this._frameBuffer.Length - this._frameBuffered < ReadChunk)
            Array.Resize(ref this._frameBuffer, Math.Max(this._frameBuffered + ReadChunk, this._frameBuffer.Length * 2));

        var count = await this._inner.ReadAsync(
            this._frameBuffer.AsMemory(this._frameBuffered, this._frameBuffer.Length - this._frameBuffered),
            cancellationToken).ConfigureAwait(false);
        if (count == 0)
            return false;
        this._frameBuffered += count;
        return true;
    }

    /// <summary>Removes the leading <paramref name="count"/> buffered ciphertext bytes (a consumed frame).</summary>
    private void ConsumeFrameBytes(int count)
    {
        var remaining = this._frameBuffered - count;
        if (remaining > 0)
            Array.Copy(this._frameBuffer, count, this._frameBuffer, 0, remaining);
        this._frameBuffered = remaining;
    }

    /// <summary>
    /// The synchronous Read and Write block the calling thread until the async work finishes.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count) =>
        this.ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

    public override void Write(byte[] buffer, int offset, int count) =>
        this.WriteAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

    public override void Flush() => this._inner.Flush();

    public override Task FlushAsync(CancellationToken cancellationToken) => this._inner.FlushAsync(cancellationToken);

    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

    public override void SetLength(long value) => throw new NotSupportedException();

    protected override void Dispose(bool disposing)
    {
        if (this._disposed)
            return;
        this._disposed = true;

        if (disposing)
        {
            this._encryptBuf.Dispose();
            this._decryptBuf.Dispose();
            this._writeGate.Dispose();
            // This stream owns the inner stream and closes it with itself.
            this._inner.Dispose();
        }

        base.Dispose(disposing);
    }
}
