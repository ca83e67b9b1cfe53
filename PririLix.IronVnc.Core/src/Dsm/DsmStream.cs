/*
 * Stream that places a DsmPlugin between its caller and an inner stream. Each write is encrypted
 * with Transform and passed on. Each read pulls wire bytes from the inner stream, decrypts them
 * through PrepareRestore, SupplyWire and Restore, and serves the plaintext from a buffer. Plugin
 * calls run under cipherLock, and writes are serialised by an async gate held across both the
 * transform and the inner write. Only plugins that decrypt one wire byte to one plaintext byte are
 * accepted. Disposing this stream also disposes the inner stream and the plugin.
 */
namespace PririLix.IronVnc.Core.Dsm;

internal sealed class DsmStream : Stream
{
    private readonly Stream inner;
    private readonly DsmPlugin plugin;
    /// <summary>
    /// Guards every plugin call, since reads and writes share one native object and its cipher
    /// state.
    /// </summary>
    private readonly object cipherLock = new();
    /// <summary>
    /// A lock cannot be held across an await, so this semaphore keeps each transform together with
    /// its inner write and preserves their order.
    /// </summary>
    private readonly SemaphoreSlim writeGate = new(1, 1);

    // Wire bytes are decrypted as soon as they are read, in order, and the resulting
    // plaintext is handed out to readers from this buffer.
    private int plaintextOffset;
    /// <summary>
    /// plaintextOffset and plaintextAvailable mark the unread slice. FillPlaintextAsync runs only
    /// when that slice is empty, so it may overwrite the buffer from index 0.
    /// </summary>
    private int plaintextAvailable;
    private bool disposed;
    /// <summary>
    /// Grows to the largest read request seen and never shrinks.
    /// </summary>
    private byte[] wireScratch = new byte[16 * 1024];
    private byte[] plaintext = Array.Empty<byte>();

    public DsmStream(Stream inner, DsmPlugin plugin)
    {
        this.inner = inner ?? throw new ArgumentNullException(nameof(inner));
        this.plugin = plugin ?? throw new ArgumentNullException(nameof(plugin));
    }

    public override bool CanRead => true;
    public override bool CanWrite => true;
    public override bool CanSeek => false;
    public override long Length => throw new NotSupportedException();
    public override long Position { get => throw new NotSupportedException(); set => throw new NotSupportedException(); }

    /// <summary>
    /// Empty buffers return 0 without touching the wire. Each fill reads at most buffer.Length wire
    /// bytes and decrypts them 1:1, so a fill never yields more plaintext than the caller asked
    /// for. Example: a 4096-byte request met by a 1000-byte wire read returns 1000 bytes.
    /// </summary>
    public override async ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
    {
        if (buffer.IsEmpty)
            return 0;

        // A false result means the inner stream returned 0, which is passed on as end of stream.
        while (plaintextAvailable == 0)
            if (!await FillPlaintextAsync(buffer.Length, cancellationToken).ConfigureAwait(false))
                return 0;   // wire stream closed, caller-side signifies EOF
        int count = Math.Min(buffer.Length, plaintextAvailable);
        plaintext.AsMemory(plaintextOffset, count).CopyTo(buffer);
        plaintextOffset += count;
        plaintextAvailable -= count;
        return count;
    }

    public override async ValueTask WriteAsync(ReadOnlyMemory<byte> buffer, CancellationToken cancellationToken = default)
    {
        // Empty writes bypass both the gate and the plugin.
        if (buffer.IsEmpty)
            return;

        await writeGate.WaitAsync(cancellationToken).ConfigureAwait(false);
        try
        {
            // TransformBuffer advances the plugin's cipher state, so it must run in the exact
            // order the peer consumes the bytes — i.e. strictly serialised.
            byte[] ciphertext;
            lock (cipherLock)
                ciphertext = plugin.Transform(buffer.Span);

            // A transform that yields no bytes writes nothing to the inner stream.
            if (ciphertext.Length > 0)
                await inner.WriteAsync(ciphertext, cancellationToken).ConfigureAwait(false);
        }
        finally
        {
            writeGate.Release();
        }
    }

    /// Reads up to maxWanted wire bytes off the remote stream and decrypts them through the
    /// plugin (holding cipherLock, with PrepareRestore/SupplyWire/Restore always paired) into
    /// the plaintext buffer.  Returns false when the remote stream has closed.
    private async ValueTask<bool> FillPlaintextAsync(int maxWanted, CancellationToken cancellationToken)
    {
        // Reads at most the caller's request size, with a minimum of 1, and grows the scratch
        // buffer when the request exceeds it.
        int scratch = Math.Max(1, maxWanted);
        if (wireScratch.Length < scratch)
            wireScratch = new byte[scratch];

        int wireRead = await inner.ReadAsync(wireScratch.AsMemory(0, scratch), cancellationToken).ConfigureAwait(false);
        if (wireRead == 0)
            return false;   // remote closed, signalling EOF

        int restored;
        lock (cipherLock)
        {
            // Asks how many wire bytes produce wireRead plaintext bytes; any answer other than
            // wireRead means the plugin does not map bytes one to one, so it is rejected.
            int wantPlaintext = plugin.PrepareRestore(wireRead);
            if (wantPlaintext != wireRead)
                throw new NotSupportedException(
                    $"This DSM plugin is not a 1:1 stream transform (it requested {wantPlaintext} wire byte(s) to produce {wireRead} plaintext byte(s)); block/packet DSM plugins are not supported by the PririLix VNC client.");

            // The three restore calls stay inside one lock, so no write's Transform can run
            // between them.
            plugin.SupplyWire(wireScratch.AsSpan(0, wireRead));
            if (plaintext.Length < wireRead)
                plaintext = new byte[wireRead];
            restored = plugin.Restore(plaintext.AsSpan(0, wireRead));
        }

        plaintextOffset = 0;
        plaintextAvailable = restored;
        // A read that decrypts to zero bytes triggers another wire read, so true is returned only
        // when plaintext is available.
        return restored != 0 || await FillPlaintextAsync(maxWanted, cancellationToken).ConfigureAwait(false);
    }

    /// <summary>
    /// The synchronous members block on the async paths.
    /// </summary>
    public override int Read(byte[] buffer, int offset, int count)
        => ReadAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

    public override void Write(byte[] buffer, int offset, int count)
        => WriteAsync(buffer.AsMemory(offset, count)).AsTask().GetAwaiter().GetResult();

    public override void Flush() => inner.Flush();
    public override Task FlushAsync(CancellationToken cancellationToken) => inner.FlushAsync(cancellationToken);
    public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();
    public override void SetLength(long value) => throw new NotSupportedException();

    /// <summary>
    /// Cleanup runs once; this stream owns both the inner stream and the plugin.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (!disposed && disposing)
        {
            disposed = true;
            inner.Dispose();
            plugin.Dispose();
            writeGate.Dispose();
        }

        base.Dispose(disposing);
    }
}
