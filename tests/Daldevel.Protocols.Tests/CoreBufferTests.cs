using System.Text;
using Daldevel.Protocols.Core;

namespace Daldevel.Protocols.Tests;

/// <summary>
/// The core text and buffer helpers the sessions build on: command line splitting, the large
/// terminal array, the work buffer as a stream, text line ends and legacy code pages.
/// </summary>
public class CoreBufferTests
{
    [Fact]
    public void ArgumentEndingInBackslashIsSplitAtTheSpace()
    {
        Assert.Equal(new[] { @"C:\dir\", "-x" }, Helper.SplitCommandLine(@"C:\dir\ -x"));
    }

    [Fact]
    public void ReplaceWithShorterDataNearTheBlockEnd()
    {
        MutableLargeArray<char> array = new();
        array.Append(new string('a', 65000) + "z");
        array.Replace(0, 1000, "b");
        Assert.Equal(64002, array.Count);
        Assert.Equal('b', array[0]);
        Assert.Equal('z', array[64001]);
    }

    [Fact]
    public void WorkBufferReadsPastTheEndAndSeeksFromTheEnd()
    {
        WorkBuffer buffer = new();
        buffer.Append("abcdef"u8);

        buffer.Position = 10;
        Assert.Equal(0, buffer.Read(new byte[4], 0, 4));

        Assert.Equal(4, buffer.Seek(-2, SeekOrigin.End));
        byte[] tail = new byte[2];
        Assert.Equal(2, buffer.Read(tail, 0, 2));
        Assert.Equal("ef"u8.ToArray(), tail);
    }

    /// <summary>
    /// Hands out one queued chunk per read, as a socket does.
    /// </summary>
    private sealed class ChunkStream(params string[] chunks) : MemoryStream
    {
        private readonly Queue<string> queue = new(chunks);

        public override ValueTask<int> ReadAsync(Memory<byte> buffer, CancellationToken cancellationToken = default)
        {
            return ValueTask.FromResult(queue.TryDequeue(out string chunk) ? Encoding.ASCII.GetBytes(chunk, buffer.Span) : 0);
        }
    }

    [Fact]
    public async Task LineFeedAloneInItsReadIsNotEndOfStream()
    {
        TextStream stream = new(new ChunkStream("a\r", "\n", "b"), LineEndType.CRLF);
        byte[] output = new byte[16];
        Assert.Equal(3, await stream.ReadAsync(output));
        Assert.Equal(1, await stream.ReadAsync(output));
        Assert.Equal((byte)'b', output[0]);
    }

    [Fact]
    public void LowerCaseShiftJisNameDecodesTwoByteCharacters()
    {
        CodepageLegacy codepage = new("cp932");
        Assert.Equal('あ', codepage.ConvertIncoming(new byte[] { 0x82, 0xA0 }, out int size));
        Assert.Equal(2, size);
    }
}
