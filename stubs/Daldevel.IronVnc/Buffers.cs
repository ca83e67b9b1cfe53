// Stand-in for Daldevel.IronVnc (not served by NuGet): the byte buffers and the framed stream reader
// that the RFB client state machines read from and write into.
namespace Daldevel.IronVnc;

/// <summary>A read-only view of bytes handed out by the library.</summary>
public readonly struct ByteSlice
{
    private readonly byte[] _bytes;

    internal ByteSlice(byte[] bytes) => _bytes = bytes ?? Array.Empty<byte>();

    public int Length => _bytes.Length;

    /// <summary>Copies the bytes into a new array the caller owns.</summary>
    public byte[] Clone() => (byte[])_bytes.Clone();

    public static implicit operator byte[](ByteSlice slice) => slice._bytes;
}

/// <summary>A growable output buffer the state machines append wire bytes to.</summary>
public sealed class WriteBuf : IDisposable
{
    private readonly MemoryStream _stream = new();

    private WriteBuf()
    {
    }

    public static WriteBuf New() => new();

    public void Clear() => _stream.SetLength(0);

    public ByteSlice Filled() => new(_stream.ToArray());

    internal void Write(ReadOnlySpan<byte> bytes) => _stream.Write(bytes);

    internal void U8(int value) => _stream.WriteByte((byte)value);

    internal void U16(int value)
    {
        U8(value >> 8);
        U8(value);
    }

    internal void U32(uint value)
    {
        U16((int)(value >> 16));
        U16((int)value);
    }

    public void Dispose()
    {
    }
}

/// <summary>An owned byte vector returned by the library.</summary>
public sealed class VecU8 : IDisposable
{
    private readonly byte[] _bytes;

    internal VecU8(byte[] bytes) => _bytes = bytes;

    public nuint GetSize() => (nuint)_bytes.Length;

    public void Fill(byte[] target) => _bytes.CopyTo(target, 0);

    public void Dispose()
    {
    }
}

/// <summary>An optional length: empty while more bytes are needed to know it.</summary>
public readonly struct OptionalUsize
{
    private readonly nuint? _value;

    private OptionalUsize(nuint? value) => _value = value;

    internal static OptionalUsize None => default;

    internal static OptionalUsize Some(long value) => new((nuint)value);

    public bool IsSome() => _value.HasValue;

    public nuint Unwrap() => _value ?? throw new InvalidOperationException("The length is not known yet.");
}

/// <summary>Tells a reader how long the next frame a state machine expects is.</summary>
public sealed class FrameInfo
{
    internal FrameInfo(Func<byte[], OptionalUsize> findLength) => FindLength = findLength;

    internal Func<byte[], OptionalUsize> FindLength { get; }

    internal static FrameInfo Fixed(int length) => new(_ => OptionalUsize.Some(length));
}

/// <summary>
/// Reads whole frames from a stream: bytes are buffered until a length finder can size the next
/// frame and all of it has arrived. Writes go straight through.
/// </summary>
public sealed class Framed<S> where S : Stream
{
    private readonly S _stream;
    private byte[] _buffer = new byte[64 * 1024];
    private int _count;

    public Framed(S stream) => _stream = stream ?? throw new ArgumentNullException(nameof(stream));

    /// <summary>Set once the stream has ended; later reads return no frame.</summary>
    public bool EndOfStreamReached { get; private set; }

    /// <summary>The bytes read from the stream and not yet handed out as a frame.</summary>
    public byte[] Peek() => _buffer.AsSpan(0, _count).ToArray();

    /// <summary>Releases the stream together with the bytes already buffered from it.</summary>
    public (S Stream, ArraySegment<byte> Unread) GetInner() => (_stream, new ArraySegment<byte>(_buffer, 0, _count));

    public async Task Write(byte[] data)
    {
        if (data is null || data.Length == 0)
        {
            return;
        }

        await _stream.WriteAsync(data).ConfigureAwait(false);
        await _stream.FlushAsync().ConfigureAwait(false);
    }

    /// <summary>Reads the next frame a handshake step expects; the stream ending first is an error.</summary>
    public async Task<byte[]> ReadNextFrame(FrameInfo frameInfo)
    {
        return await ReadFrame(frameInfo.FindLength).ConfigureAwait(false)
            ?? throw new IronVncException(IronVncErrorKind.ConnectionClosed, "The server closed the connection.");
    }

    /// <summary>
    /// Reads until <paramref name="findLength"/> sizes a frame that has fully arrived and returns it;
    /// returns null once the stream has ended.
    /// </summary>
    public async Task<byte[]> ReadFrame(Func<byte[], OptionalUsize> findLength)
    {
        // The finder sees the buffered bytes again after each read that ends short, or once they
        // have doubled, so a large frame arriving in many reads is not rescanned each time.
        var probed = 0;
        var shortRead = true;
        long known = -1;
        while (true)
        {
            if (known < 0 && _count > 0 && (shortRead || _count >= probed * 2))
            {
                probed = _count;
                var length = findLength(_buffer.AsSpan(0, _count).ToArray());
                if (length.IsSome())
                {
                    known = (long)length.Unwrap();
                }
            }

            if (known >= 0 && _count >= known)
            {
                var frame = _buffer.AsSpan(0, (int)known).ToArray();
                _count -= (int)known;
                Buffer.BlockCopy(_buffer, (int)known, _buffer, 0, _count);
                return frame;
            }

            if (EndOfStreamReached)
            {
                return null;
            }

            var wanted = known >= 0 ? (int)known : _count + 4096;
            if (_buffer.Length < wanted || _buffer.Length - _count < 4096)
            {
                Array.Resize(ref _buffer, Math.Max(wanted, _buffer.Length * 2));
            }

            var free = _buffer.Length - _count;
            var read = await _stream.ReadAsync(_buffer.AsMemory(_count, free)).ConfigureAwait(false);
            if (read == 0)
            {
                EndOfStreamReached = true;
                shortRead = true;
                continue;
            }

            _count += read;
            shortRead = read < free;
        }
    }
}
