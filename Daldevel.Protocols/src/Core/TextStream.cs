/*
 * Wraps a stream and rewrites line endings in both directions: each CR, LF or CR LF pair becomes
 * the configured LF or CR LF sequence. Only the Memory-based ReadAsync and WriteAsync do this
 * work; the synchronous read/write, Seek and SetLength throw. Each direction keeps a flag
 * recording that the last byte seen was CR, so an LF that follows it, even in the next call, is
 * dropped instead of producing a second line end.
 */
namespace Daldevel.Protocols.Core;

internal class TextStream : Stream
{
    public override bool CanRead => stream.CanRead;
    public override bool CanSeek => false;
    public override bool CanWrite => stream.CanWrite;
    public override long Length => stream.Length;
    public override long Position { get => stream.Position; set => throw new NotImplementedException(); }

    public TextStream(Stream stream, LineEndType type)
    {
        this.stream = stream;
        this.lineEnd = type == LineEndType.LF ? new byte[1] { (byte)'\n' } : new byte[2] { (byte)'\r', (byte)'\n' };
    }

    public override void Flush()
    {
        this.stream.Flush();
    }

    public override int Read(byte[] buffer, int offset, int count)
    {
        throw new NotImplementedException();
    }

    public override async ValueTask<int> ReadAsync(Memory<byte> output, CancellationToken cancellationToken = new())
    {
        // Bytes the previous call did not consume stay in readBuffer (see the Delete below) and
        // are converted before the newly read ones.
        this.readBuffer.SetCapacity(output.Length);
        Memory<byte> availableMemory = this.readBuffer.AvailableMemory();

        int count = await this.stream.ReadAsync(availableMemory, cancellationToken).ConfigureAwait(false);
        this.readBuffer.AvailableCommit(count);

        Memory<byte> input = this.readBuffer.Memory;
        int i = 0;
        int j = 0;

        // Stops once output is full: in LF mode with an output of length 4 and input a, b, CR, LF,
        // c, d, this writes a, b, LF, c, drops the LF after the CR, and leaves d for the next
        // call.
        for (; j < input.Length && i < output.Length; ++j)
        {
            byte b = input.Span[j];

            if (b == (byte)'\n')
            {
                if (!this.readFoundR && !AppendLineEnd())
                {
                    break;
                }

                this.readFoundR = false;
            }
            else if (b == (byte)'\r')
            {
                // When the line end does not fit in the space left, the loop stops on the CR,
                // which stays buffered, and readFoundR keeps its old value.
                if (!AppendLineEnd())
                {
                    break;
                }

                this.readFoundR = true;
            }
            else
            {
                output.Span[i++] = b;
                this.readFoundR = false;
            }
        }

        this.readBuffer.Delete(0, j);

        if (i == 0 && j > 0)
        {
            // Only a dropped LF was consumed; read again so 0 still means end of stream.
            return await this.ReadAsync(output, cancellationToken).ConfigureAwait(false);
        }

        return i;

        bool AppendLineEnd()
        {
            if (i + this.lineEnd.Length > output.Length)
            {
                return false;
            }
            this.lineEnd.CopyTo(output.Span[i..]);
            i += this.lineEnd.Length;
            return true;
        }
    }

    public override long Seek(long offset, SeekOrigin origin)
    {
        throw new NotImplementedException();
    }

    public override void SetLength(long value)
    {
        throw new NotImplementedException();
    }

    public override void Write(byte[] buffer, int offset, int count)
    {
        throw new NotImplementedException();
    }

    public override async ValueTask WriteAsync(ReadOnlyMemory<byte> data, CancellationToken cancellationToken = new())
    {
        // writeBuffer is reused, so it is cleared first and each call sends only its own converted
        // bytes.
        this.writeBuffer.Clear();

        for (int j = 0; j < data.Length; ++j)
        {
            byte b = data.Span[j];

            if (b == (byte)'\n')
            {
                // An LF right after a CR was already turned into a line end by that CR.
                if (!this.writeFoundR)
                {
                    this.writeBuffer.Append(this.lineEnd);
                }

                this.writeFoundR = false;
            }
            else if (b == (byte)'\r')
            {
                this.writeBuffer.Append(this.lineEnd);
                this.writeFoundR = true;
            }
            else
            {
                this.writeBuffer.AppendByte(b);
                this.writeFoundR = false;
            }
        }

        await this.stream.WriteAsync(this.writeBuffer, cancellationToken).ConfigureAwait(false);
    }

    private readonly byte[] lineEnd;
    private readonly WorkBuffer readBuffer = new();
    private bool readFoundR;

    private readonly Stream stream;

    private readonly WorkBuffer writeBuffer = new();
    private bool writeFoundR;
}
