/*
 * Writes recordings in the asciicast version 2 format. A JSON header line carries the terminal
 * size, and then one JSON array per line follows for each output chunk or resize, stamped with the
 * time since construction. Output bytes are escaped by JSON string rules before the line is queued
 * for the base class's write loop.
 */
namespace Daldevel.Protocols.Core;

internal class TerminalRecorderAsciinema : TerminalRecorder
{
    public TerminalRecorderAsciinema(string filePath, Upper upper) : base(filePath, upper)
    {
        this.startTick = Environment.TickCount64;
    }

    public override void RecordChunk(Record.ChunkType chunkType, ReadOnlySpan<byte> data)
    {
        // Empty chunks produce no event.
        if (data.Length <= 0)
        {
            return;
        }

        AppendEvent('o', data, true);
    }

    public override void RecordSetup(Terminal terminal)
    {
        CellCount cellCount = terminal.Buffer.CellCount;
        string str = $"{{\"version\": 2, \"width\": {cellCount.W}, \"height\": {cellCount.H}}}\n";
        byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
        WorkBuffer buffer = this.recordBuffers.Get();
        buffer.Append(data);
        this.recordQueue.Enqueue(buffer);
    }

    public override void RecordSizeChange(int width, int height)
    {
        // Resize text holds only digits and 'x', so it is written without escaping, for example
        // [3.200, "r", "120x40"].
        string str = $"{width}x{height}";
        byte[] data = System.Text.Encoding.UTF8.GetBytes(str);
        AppendEvent('r', data, false);
    }

    private void AppendEvent(char type, ReadOnlySpan<byte> data, bool needsEscape)
    {
        // TickCount64 counts milliseconds, so millis takes the whole seconds and nanos the
        // remaining milliseconds: 12345 ms gives "12.345" and 5 ms gives "0.005".
        long timeElapsed = Environment.TickCount64 - this.startTick;
        long millis = timeElapsed / 1000;
        long nanos = timeElapsed % 1000;

        WorkBuffer chunk = this.recordBuffers.Get();
        chunk.AppendUtf8($"[{millis}.{nanos:D3}, \"{type}\", \"");

        if (needsEscape)
        {
            // saver marks the start of the run not yet copied; offset scans forward to the next
            // byte that JSON requires escaped, which is a control byte, a quote or a backslash.
            int saver = 0;
            int offset = 0;
            byte ch = 0xFF;

            while (true)
            {
                // Bytes from 0x80 up pass through, so multi-byte UTF-8 sequences are copied
                // unchanged.
                while (offset < data.Length)
                {
                    ch = data[offset];
                    if (ch <= 31 || ch == 34 || ch == 92) // RFC 8259 7.
                    {
                        break;
                    }
                    offset++;
                }

                if (offset > saver)
                {
                    chunk.Append(data.Slice(saver, offset - saver));
                }

                // Past this point the scan stopped early, so ch holds the byte that needs the
                // replacement chosen below.
                if (offset >= data.Length)
                {
                    break;
                }

                ReadOnlySpan<byte> replacement = ch switch
                {
                    0 => "\\u0000"u8,
                    1 => "\\u0001"u8,
                    2 => "\\u0002"u8,
                    3 => "\\u0003"u8,
                    4 => "\\u0004"u8,
                    5 => "\\u0005"u8,
                    6 => "\\u0006"u8,
                    7 => "\\u0007"u8,
                    8 => "\\b"u8,
                    9 => "\\t"u8,
                    10 => "\\n"u8,
                    11 => "\\u000b"u8,
                    12 => "\\f"u8,
                    13 => "\\r"u8,
                    14 => "\\u000e"u8,
                    15 => "\\u000f"u8,
                    16 => "\\u0010"u8,
                    17 => "\\u0011"u8,
                    18 => "\\u0012"u8,
                    19 => "\\u0013"u8,
                    20 => "\\u0014"u8,
                    21 => "\\u0015"u8,
                    22 => "\\u0016"u8,
                    23 => "\\u0017"u8,
                    24 => "\\u0018"u8,
                    25 => "\\u0019"u8,
                    26 => "\\u001a"u8,
                    27 => "\\u001b"u8,
                    28 => "\\u001c"u8,
                    29 => "\\u001d"u8,
                    30 => "\\u001e"u8,
                    31 => "\\u001f"u8,
                    34 => "\\\""u8,
                    92 => "\\\\"u8,
                    _ => ""u8
                };

                chunk.Append(replacement);

                // Skips the escaped byte and starts the next run right after it.
                ++offset;
                saver = offset;
            }
        }
        else
        {
            chunk.Append(data);
        }

        chunk.Append("\"]\n"u8);

        this.recordQueue.Enqueue(chunk);
    }

    private long startTick;
}
