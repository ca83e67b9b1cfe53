/*
 * Writes an incremental update: the original bytes unchanged, then each pending object as an
 * indirect object, then a new cross-reference section listing only those objects. Write2 keeps a
 * running byte position so each object's offset is known as it is written, and uses CountingStream
 * to measure what PdfObjectWriter emits. Depending on UsesXrefStream, it ends with a classic table
 * plus trailer, or it hands off to WriteXrefStream, which adds itself as one more object.
 * GetNextObjectNumber supplies Size in both forms.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

using System.Runtime.CompilerServices;

/// <summary>
/// Serializes a document to PDF: the original bytes (untouched, or with new
/// indirect objects appended) followed by an incremental update revision.
/// </summary>
internal sealed class PdfWriter
{
    /// <summary>
    /// Offsets are counted from the first byte of original, so they are file offsets only when
    /// output receives nothing before this call.
    /// </summary>
    public static void Write2(ReadOnlyMemory<byte> original, CrossReferenceTable xref,
        IReadOnlyList<PendingObject> appendedObjects, Stream output)
    {
        output.Write(original.Span);
        long position = original.Length;
        // The original may not end with a newline; that is not a problem
        // for readers but make the boundary explicit anyway.
        if (position is 0 || (original.Span[^1] != '\n' && original.Span[^1] != '\r'))
        {
            output.WriteByte((byte) '\n');
            position++;
        }

        var offsets = new Dictionary<int, long>();
        foreach (PendingObject pending in appendedObjects)
        {
            // The recorded offset is where the "N G obj" header begins, which is where a
            // cross-reference entry must point. A repeated object number keeps the last offset.
            offsets[pending.ObjectNumber] = position;
            string header = $"{pending.ObjectNumber} {pending.GenerationNumber} obj\n";
            byte[] headerBytes = Encoding.ASCII.GetBytes(header);
            output.Write(headerBytes);
            position += headerBytes.Length;
            // A fresh counter per object measures only this object's serialized bytes, which keeps
            // position exact.
            var counting = new CountingStream(output);
            new PdfObjectWriter(counting, original).WriteValue(pending.Value, false);
            position += counting.BytesWritten;
            if (pending.Payload != null)
            {
                const string StreamLine = "\nstream\n";
                output.Write(System.Text.Encoding.ASCII.GetBytes(StreamLine));
                // These strings are ASCII, so the character count equals the byte count and Length
                // can be added to position directly.
                position += StreamLine.Length;
                output.Write(pending.Payload);
                position += pending.Payload.Length;
                const string EndStreamLine = "\nendstream\nendobj\n";
                output.Write(System.Text.Encoding.ASCII.GetBytes(EndStreamLine));
                position += EndStreamLine.Length;
            }
            else
            {
                const string EndObjectLine = "\nendobj\n";
                output.Write(System.Text.Encoding.ASCII.GetBytes(EndObjectLine));
                position += EndObjectLine.Length;
            }
        }

        // Everything after this point belongs to the cross-reference section, so its start is the
        // value startxref reports.
        long xrefOffset = position;
        if (xref.UsesXrefStream)
        {
            WriteXrefStream(original, xref, appendedObjects, offsets, xrefOffset, output);
            return;
        }

        // Classic XRef table containing only the new entries, with a /Prev
        // link to keep the previous revision's entries reachable.
        var sortedNumbers = new List<int>(offsets.Keys);
        // Sorting lets consecutive object numbers share one subsection header.
        sortedNumbers.Sort();

        var table = new StringBuilder();
        table.Append("xref\n");
        // Groups consecutive numbers into subsections. For example, 5, 6, 7 and 10 give the
        // headers "5 3" and "10 1", each followed by its entries.
        for (int i = 0; i < sortedNumbers.Count;)
        {
            int start = sortedNumbers[i];
            int end = i + 1;
            while (end < sortedNumbers.Count && sortedNumbers[end] == sortedNumbers[end - 1] + 1)
                end++;
            table.Append(start.ToString(CultureInfo.InvariantCulture)).Append(' ')
                .Append((end - i).ToString(CultureInfo.InvariantCulture)).Append('\n');
            for (int k = i; k < end; k++)
            {
                int objectNumber = sortedNumbers[k];
                long off = offsets[objectNumber];
                int gen = 0;
                // The generation comes from the first pending object with this number, found by a
                // linear scan.
                foreach (PendingObject p in appendedObjects)
                {
                    if (p.ObjectNumber == objectNumber)
                    {
                        gen = p.GenerationNumber;
                        break;
                    }
                }
                // Each entry is a 10-digit offset, a 5-digit generation, "n" and CRLF, 20 bytes in
                // all. For example, offset 1234 with generation 0 gives "0000001234 00000 n".
                table.Append(off.ToString("D10", CultureInfo.InvariantCulture)).Append(' ')
                    .Append(gen.ToString("D5", CultureInfo.InvariantCulture)).Append(" n");
                table.Append("\r\n");
            }
            i = end;
        }
        byte[] tableBytes = Encoding.ASCII.GetBytes(table.ToString());
        output.Write(tableBytes);
        position += tableBytes.Length;

        // Size must exceed every object number in the file, old and new.
        long size = GetNextObjectNumber(xref, appendedObjects);
        var newTrailer = new PdfDictionary { Pairs = new List<KeyValuePair<string, PdfObject>>() };
        newTrailer.Pairs.Add(new KeyValuePair<string, PdfObject>("Size", new PdfInteger { Value = size }));
        CopyTrailerEntry("Root");
        CopyTrailerEntry("Info");
        CopyTrailerEntry("ID");
        CopyTrailerEntry("Encrypt");
        newTrailer.Pairs.Add(new KeyValuePair<string, PdfObject>("Prev", new PdfInteger { Value = xref.FirstXrefOffset }));

        output.Write("trailer\n"u8);
        // 8 is the byte length of "trailer\n".
        position += 8;
        var counter = new CountingStream(output);
        new PdfObjectWriter(counter, original).WriteDictionary(newTrailer);
        position += counter.BytesWritten;

        // startxref points back at xrefOffset, where the "xref" keyword was written.
        string startxrefTail = "\nstartxref\n" + xrefOffset.ToString(CultureInfo.InvariantCulture)
            + "\n%%EOF\n";
        byte[] tail = Encoding.ASCII.GetBytes(startxrefTail);
        output.Write(tail);

        // Copies a key from the old trailer only when it is present, adding the same object
        // instance without resolving it.
        void CopyTrailerEntry(string key)
        {
            PdfObject? value = xref.Trailer.Get(key);
            if (value != null)
                newTrailer.Pairs.Add(new KeyValuePair<string, PdfObject>(key, value));
        }
    }

    /// <summary>
    /// Writes the cross-reference as a stream object numbered after every other object. Its own
    /// entry points at xrefOffset, where its "obj" header is written, so the stream also describes
    /// itself.
    /// </summary>
    private static void WriteXrefStream(ReadOnlyMemory<byte> original, CrossReferenceTable xref,
        IReadOnlyList<PendingObject> appendedObjects, Dictionary<int, long> offsets,
        long xrefOffset, Stream output)
    {
        int streamObjectNumber = (int) GetNextObjectNumber(xref, appendedObjects);
        // Size is one past the stream's own number, so the new object falls inside the declared
        // range.
        int size = streamObjectNumber + 1;
        // SortedDictionary yields keys in ascending order, which the run grouping below relies on.
        // A repeated pending number overwrites the earlier one.
        var entries = new SortedDictionary<int, (long Offset, int Generation)>();
        foreach (PendingObject pending in appendedObjects)
            entries[pending.ObjectNumber] = (offsets[pending.ObjectNumber], pending.GenerationNumber);
        entries[streamObjectNumber] = (xrefOffset, 0);

        var indexPairs = new List<PdfObject>();
        var rows = new MemoryStream();
        var sortedNumbers = new List<int>(entries.Keys);
        for (int i = 0; i < sortedNumbers.Count;)
        {
            int start = sortedNumbers[i];
            int end = i + 1;
            while (end < sortedNumbers.Count && sortedNumbers[end] == sortedNumbers[end - 1] + 1)
                end++;
            // Index holds one start/count pair per run of consecutive numbers, in the same order
            // as the rows.
            indexPairs.Add(new PdfInteger { Value = start });
            indexPairs.Add(new PdfInteger { Value = end - i });
            for (int k = i; k < end; k++)
            {
                var (offset, generation) = entries[sortedNumbers[k]];
                rows.WriteByte(1); // always a direct (uncompressed) entry
                // The offset is written as 8 big-endian bytes. For example, 0x1234 becomes 00 00
                // 00 00 00 00 12 34.
                for (int shift = 56; shift >= 0; shift -= 8)
                    rows.WriteByte((byte) (offset >> shift));
                // The generation takes 2 big-endian bytes, so each row is 1 + 8 + 2 = 11 bytes,
                // matching W [1 8 2].
                rows.WriteByte((byte) (generation >> 8));
                rows.WriteByte((byte) generation);
            }
            i = end;
        }

        var streamDict = new PdfDictionary { Pairs = new List<KeyValuePair<string, PdfObject>>() };
        streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>("Type", new PdfName { Value = "XRef" }));
        streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>("Size", new PdfInteger { Value = size }));
        streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>("W",
            new PdfArray { Items = [new PdfInteger { Value = 1 }, new PdfInteger { Value = 8 }, new PdfInteger { Value = 2 }] }));
        streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>("Index", new PdfArray { Items = indexPairs }));
        // The stream dictionary also serves as the trailer, so Root, Info, ID, Encrypt and Prev go
        // here and no separate trailer is written.
        foreach (string key in new[] { "Root", "Info", "ID", "Encrypt" })
        {
            PdfObject? value = xref.Trailer.Get(key);
            if (value != null)
                streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>(key, value));
        }
        streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>("Prev", new PdfInteger { Value = xref.FirstXrefOffset }));
        // No Filter is set, so Length is the raw byte count of the rows.
        streamDict.Pairs.Add(new KeyValuePair<string, PdfObject>("Length", new PdfInteger { Value = rows.Length }));

        output.Write(Encoding.ASCII.GetBytes($"{streamObjectNumber} 0 obj\n"));
        new PdfObjectWriter(output, original).WriteDictionary(streamDict);
        output.Write("\nstream\n"u8);
        rows.Position = 0;
        rows.CopyTo(output);
        output.Write("\nendstream\nendobj\n"u8);

        output.Write(Encoding.ASCII.GetBytes("startxref\n" + xrefOffset.ToString(CultureInfo.InvariantCulture)
            + "\n%%EOF\n"));
    }

    /// <summary>
    /// Returns the larger of the trailer's Size and one past the highest pending number; a missing
    /// or non-integer Size counts as 0. For example, Size 20 with pending objects 20 and 25 gives
    /// 26.
    /// </summary>
    private static long GetNextObjectNumber(CrossReferenceTable xref, IReadOnlyList<PendingObject> appendedObjects)
    {
        long size = 0;
        if (xref.Trailer.Get("Size") is PdfInteger existing)
            size = existing.Value;
        foreach (PendingObject pending in appendedObjects)
            if (pending.ObjectNumber + 1 > size)
                size = pending.ObjectNumber + 1;
        return size;
    }

    /// <summary>Stream that forwards writes and counts the bytes written through it.</summary>
    private sealed class CountingStream(Stream target) : Stream
    {
        /// <summary>
        /// Position reports this count. Reading, seeking and Length are unsupported.
        /// </summary>
        public long BytesWritten { get; private set; }


        public override bool CanRead => false;


        public override bool CanSeek => false;


        public override bool CanWrite => true;


        public override long Length => throw new NotSupportedException();


        public override long Position
        {
            get => BytesWritten;
            set => throw new NotSupportedException();
        }

        public override void Flush() => target.Flush();

        public override int Read(byte[] buffer, int offset, int count) => throw new NotSupportedException();

        public override long Seek(long offset, SeekOrigin origin) => throw new NotSupportedException();

        public override void SetLength(long value) => throw new NotSupportedException();

        public override void Write(byte[] buffer, int offset, int count)
        {
            // The count is added only after the target write returns, so a write that throws is
            // not counted.
            target.Write(buffer, offset, count);
            BytesWritten += count;
        }

        public override void Write(ReadOnlySpan<byte> buffer)
        {
            target.Write(buffer);
            BytesWritten += buffer.Length;
        }

        public override void WriteByte(byte value)
        {
            target.WriteByte(value);
            BytesWritten++;
        }
    }
}
