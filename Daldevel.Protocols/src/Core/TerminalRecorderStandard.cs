/*
 * Writes recordings in a binary chunk format. Each chunk is a ChunkHeader, holding the
 * milliseconds since the previous chunk, the chunk type and the payload length, followed by the
 * payload. Setup emits a size-change chunk first and then a terminal-setup chunk of tag/value
 * pairs.
 */
using System.Runtime.InteropServices;
using static Daldevel.Protocols.Core.Record;

namespace Daldevel.Protocols.Core;

internal class TerminalRecorderStandard : TerminalRecorder
{
    public TerminalRecorderStandard(string filePath, Upper upper) : base(filePath, upper)
    {
        // Sets the base tick so the first chunk's timer counts from construction.
        this.lastTick = Environment.TickCount64;
    }

    public override void RecordChunk(Record.ChunkType chunkType, ReadOnlySpan<byte> data)
    {
        if (data.Length <= 0)
        {
            return;
        }
        long tick = Environment.TickCount64;
        Record.ChunkHeader header = new()
        {
            timer = (uint)(tick - this.lastTick),
            type = (ushort)chunkType,
            size = (ushort)data.Length
        };
        this.lastTick = tick;

        // The header's raw in-memory bytes are written, so the file layout follows the struct
        // layout and the machine's byte order.
        ReadOnlySpan<byte> headerBytes = MemoryMarshal.AsBytes(new ReadOnlySpan<ChunkHeader>(header));
        WorkBuffer dataBuffer = this.recordBuffers.Get();
        dataBuffer.Append(headerBytes);
        dataBuffer.Append(data);
        this.recordQueue.Enqueue(dataBuffer);
    }

    public override void RecordSizeChange(int width, int height)
    {
        // The payload is 4 bytes: width, then height, each as a 16-bit value.
        ushort[] wh = { (ushort)width, (ushort)height };
        ReadOnlySpan<byte> data = MemoryMarshal.AsBytes<ushort>(wh);
        RecordChunk(ChunkType.SIZE_CHANGE, data);
    }

    public override void RecordSetup(Terminal terminal)
    {
        CellCount cellCount = terminal.Buffer.CellCount;
        RecordSizeChange(cellCount.W, cellCount.H);

        // Each Add writes 6 bytes, so the nine settings make a 54-byte payload.
        WorkBuffer chunk = new(100);
        Add(chunk, Tag.TERMINAL_LINE_COUNT_MAX, terminal.LineCountMax);
        Add(chunk, Tag.IS_APPLICATION_KEYPAD_DISABLED, terminal.IsApplicationKeypadDisabled ? 1 : 0);
        Add(chunk, Tag.IS_BACKSPACE_NOT_DESTRUCTIVE, terminal.IsBackspaceNotDestructive ? 1 : 0);
        Add(chunk, Tag.IS_NEWLINE_ON_RETURN, terminal.IsNewLineOnReturn ? 1 : 0);
        Add(chunk, Tag.IS_RETURN_ON_NEWLINE, terminal.IsReturnOnNewLine ? 1 : 0);
        Add(chunk, Tag.PRINT_SUBSTITUTE_CHAR, terminal.IsSubstituteCharacterPrinted ? 1 : 0);
        Add(chunk, Tag.IS_CURSOR_KEY_ANSI, terminal.IsCursorKeyAnsi ? 1 : 0);
        Add(chunk, Tag.IS_KEYPAD_NORMAL, terminal.IsKeypadNormal ? 1 : 0);
        Add(chunk, Tag.IS_AUTO_WRAP, terminal.IsAutoWrap ? 1 : 0);

        RecordChunk(ChunkType.TERMINAL_SETUP, chunk.Span);
    }

    private static void Add(WorkBuffer buffer, Tag tag, int value)
    {
        ReadOnlySpan<byte> tagData = MemoryMarshal.AsBytes(new ReadOnlySpan<Tag>(tag));
        // Only the first two bytes of the Tag value's in-memory form are kept; the 4-byte int
        // value follows them.
        buffer.Append(tagData.Slice(0, 2));

        ReadOnlySpan<byte> valueData = MemoryMarshal.AsBytes(new ReadOnlySpan<int>(value));
        buffer.Append(valueData);
    }
    private long lastTick;
}
