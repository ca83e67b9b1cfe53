/*
 * Rewrites a PDF so it holds only the indirect objects reachable from the trailer's /Root,
 * /Encrypt and, unless metadata is stripped, /Info, then appends a new xref table and trailer.
 * Compact runs WriteCompacted into a memory buffer and, on any exception, logs it and returns a
 * copy of the input. WriteCompacted first builds replacement dictionaries for the catalog and
 * selected pages, then walks references with an explicit stack, then writes the kept objects in
 * ascending number order through TrackingStream so their byte offsets are known for the xref.
 * Unchanged objects are copied byte for byte from the source; only replaced ones are serialized
 * again.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Text;

/// <summary>
/// Rewrites a PDF so that it keeps only the objects reachable from the catalog (plus /Info and
/// /Encrypt), followed by a fresh classic xref table and trailer.
/// </summary>
internal static class PdfCompactor
{
    /// <summary>
    /// Depth cap for the page-tree walk in CollectPages: a node reached at depth 65 or deeper is
    /// skipped together with all its descendants.
    /// </summary>
    private const int MaxDepth = 64;

    /// <summary>
    /// Compacts <paramref name="data"/>. When <paramref name="stripMetadata"/> is set, the catalog loses
    /// /StructTreeRoot, /MarkInfo and /Metadata, the page at <paramref name="pageIndex"/> (every page
    /// when it is negative) loses /Thumb and /Metadata, and /Info is dropped. On failure the input is
    /// returned unchanged.
    /// </summary>
    public static byte[] Compact(ReadOnlyMemory<byte> data, int pageIndex, bool stripMetadata)
    {
        // Any failure, including a missing /Root, lands in the catch below, so callers always get
        // usable bytes back.
        try
        {
            // Sized to the input length as a first estimate; the stream grows if the output is
            // larger.
            using (var output = new MemoryStream(data.Length))
            {
                WriteCompacted(data, pageIndex, stripMetadata, output);
                return output.ToArray();
            }
        }
        catch (Exception ex)
        {
            PdfViewerLog.LogOperationFailure(null, "Compacting the redacted document (unreferenced objects are kept)", ex);
            // The fallback is a fresh copy, so the caller never shares the input's memory.
            return data.ToArray();
        }
    }

    /// <summary>
    /// Throws on malformed input; Compact turns that into the unchanged-input fallback.
    /// </summary>
    private static void WriteCompacted(ReadOnlyMemory<byte> data, int pageIndex, bool stripMetadata, Stream destination)
    {
        var xref = CrossReferenceTable.Load(data.Span);
        var resolver = new ObjectResolver(data, xref);
        // Only an indirect /Root is accepted, because the walk below is keyed by object number.
        if (!(xref.Trailer.Get("Root") is PdfReference root))
            throw new PdfException2("Trailer has no /Root");

        // Maps object number to a substitute dictionary; an entry here also makes the writing loop
        // serialize that object instead of copying its source bytes.
        var replacements = new Dictionary<int, PdfObject>();
        if (stripMetadata)
        {
            // Dropping the keys here also drops their targets, unless another kept object still
            // refers to them.
            if (resolver.GetObject(root.Number).Item1 is PdfDictionary catalog)
                replacements[root.Number] = Without(catalog, "StructTreeRoot", "MarkInfo", "Metadata");

            var pages = new List<(int Number, PdfDictionary Page)>();
            var pagesRoot = GetPagesRoot(resolver, root);
            if (pagesRoot != null)
                CollectPages(resolver, pagesRoot, 0, new HashSet<int>(), pages);

            for (int i = 0; i < pages.Count; i++)
            {
                // A negative pageIndex selects every page; an index past the last page selects
                // none.
                if (pageIndex < 0 || i == pageIndex)
                {
                    var (number, page) = pages[i];
                    // Pages with neither key are left out of replacements, so they are still
                    // copied verbatim.
                    if (page.HasKey("Thumb") || page.HasKey("Metadata"))
                        replacements[number] = Without(page, "Thumb", "Metadata");
                }
            }
        }

        // Walk everything reachable from the trailer.
        var kept = new SortedDictionary<int, (PdfObject Value, int Generation, int Start, int End)>();
        // Depth-first walk with an explicit stack, so a long reference chain cannot overflow the
        // call stack; kept, sorted by number, holds each visited object's value, generation and
        // source span.
        var pending = new Stack<int>();
        pending.Push(root.Number);
        // When stripping, /Info is never pushed and is also left out of the new trailer, so its
        // object is dropped unless something else refers to it.
        var info = stripMetadata ? null : xref.Trailer.Get("Info") as PdfReference;
        if (info != null)
            pending.Push(info.Number);
        if (xref.Trailer.Get("Encrypt") is PdfReference encrypt)
            pending.Push(encrypt.Number);

        while (pending.Count > 0)
        {
            int number = pending.Pop();
            // A number already kept is skipped, which ends reference cycles; a number with no
            // entry in ObjectOffsets is skipped silently, so a dangling reference does not fail
            // the compaction.
            if (kept.ContainsKey(number) || !xref.ObjectOffsets.ContainsKey(number))
                continue;
            var (value, start, end) = resolver.GetObject(number);
            // The generation is read again from the object header, because the resolver's tuple
            // does not include it.
            int generation = PdfObjectParser.ParseIndirectObject(data.Span, xref.ObjectOffsets[number]).Item3;
            // The substitution happens before CollectReferences, so references held only by
            // removed keys are never followed.
            if (replacements.TryGetValue(number, out var replacement))
                value = replacement;
            kept[number] = (value, generation, start, end);
            // For a stream only its dictionary is scanned; content bytes are never searched for
            // references.
            CollectReferences(value, pending);
        }

        var output = new TrackingStream(destination);
        // The header version is fixed whatever the input declared; the next write adds a comment
        // line of bytes above 127, which marks the file as binary.
        output.Write("%PDF-1.7\n%"u8);
        output.Write(new byte[] { 0xE2, 0xE3, 0xCF, 0xD3, 0x0A });

        var offsets = new Dictionary<int, long>();
        int maxNumber = 0;
        // SortedDictionary enumerates in ascending object number, so objects appear in the file in
        // that order.
        foreach (var (number, (value, generation, start, end)) in kept)
        {
            // The offset is taken before the object header is written, which is what the xref
            // entry must point at; TrackingStream counts from zero and the destination starts
            // empty.
            offsets[number] = output.Position;
            maxNumber = Math.Max(maxNumber, number);
            if (replacements.ContainsKey(number))
            {
                output.Write(Encoding.ASCII.GetBytes(number.ToString(CultureInfo.InvariantCulture) + " " + generation.ToString(CultureInfo.InvariantCulture) + " obj\n"));
                new PdfObjectWriter(output, data).WriteValue(value, false);
                output.Write("\nendobj\n"u8);
            }
            else
            {
                // The source span from the resolver is copied as-is, then a newline keeps the next
                // header on its own line.
                output.Write(data.Slice(start, end - start).Span);
                output.Write("\n"u8);
            }
        }

        long xrefStart = output.Position;
        var table = new StringBuilder();
        // One subsection from 0 to maxNumber. For example, kept objects 1 and 3 give "0 4" and
        // four entries, with object 2 written as free.
        table.Append("xref\n0 ").Append((maxNumber + 1).ToString(CultureInfo.InvariantCulture)).Append('\n');
        // Object 0 is the head of the free list; each entry is exactly 20 bytes, ending in CR LF.
        table.Append("0000000000 65535 f\r\n");
        // Numbers that were not kept get a free entry with offset 0 and generation 65535, so entry
        // positions still line up with object numbers.
        for (int number = 1; number <= maxNumber; number++)
        {
            if (offsets.TryGetValue(number, out long offset))
                table.Append(offset.ToString("D10", CultureInfo.InvariantCulture)).Append(' ')
                     .Append(kept[number].Generation.ToString("D5", CultureInfo.InvariantCulture)).Append(" n\r\n");
            else
                table.Append("0000000000 65535 f\r\n");
        }
        output.Write(Encoding.ASCII.GetBytes(table.ToString()));

        var trailer = new PdfDictionary { Pairs = new List<KeyValuePair<string, PdfObject>>() };
        // /Size is maxNumber + 1, the same count as the xref subsection.
        trailer.Pairs.Add(new KeyValuePair<string, PdfObject>("Size", new PdfInteger { Value = maxNumber + 1 }));
        trailer.Pairs.Add(new KeyValuePair<string, PdfObject>("Root", root));
        if (info != null)
            trailer.Pairs.Add(new KeyValuePair<string, PdfObject>("Info", info));
        // /ID and /Encrypt are copied unchanged from the old trailer; the /Encrypt object was
        // pushed onto the walk, so it is kept.
        foreach (string key in new[] { "ID", "Encrypt" })
        {
            var entry = xref.Trailer.Get(key);
            if (entry != null)
                trailer.Pairs.Add(new KeyValuePair<string, PdfObject>(key, entry));
        }

        output.Write("trailer\n"u8);
        new PdfObjectWriter(output, data).WriteDictionary(trailer);
        // startxref gives the byte offset of the "xref" keyword recorded above.
        output.Write(Encoding.ASCII.GetBytes("\nstartxref\n" + xrefStart.ToString(CultureInfo.InvariantCulture) + "\n%%EOF\n"));
    }

    /// <summary>
    /// Returns null when the catalog is not a dictionary or /Pages is not an indirect reference;
    /// the caller then strips no page keys.
    /// </summary>
    private static PdfReference GetPagesRoot(ObjectResolver resolver, PdfReference root)
    {
        if (resolver.GetObject(root.Number).Item1 is PdfDictionary catalog && catalog.Get("Pages") is PdfReference pages)
            return pages;
        return null;
    }

    /// <summary>
    /// Any dictionary with a /Kids array counts as an inner node and any other dictionary counts as
    /// a page, whatever its /Type. Kids that are not references are ignored.
    /// </summary>
    private static void CollectPages(ObjectResolver resolver, PdfReference node, int depth, HashSet<int> visited, List<(int Number, PdfDictionary Page)> pages)
    {
        if (depth > MaxDepth || !visited.Add(node.Number))
            return;
        if (!(resolver.GetObject(node.Number).Item1 is PdfDictionary dict))
            return;
        if (dict.Get("Kids") is PdfArray kids)
        {
            foreach (var kid in kids.Items)
            {
                if (kid is PdfReference kidRef)
                    CollectPages(resolver, kidRef, depth + 1, visited, pages);
            }
            return;
        }
        pages.Add((node.Number, dict));
    }

    /// <summary>
    /// Builds a new dictionary and leaves the original untouched; the remaining pairs keep their
    /// order, and key matching is exact and case-sensitive.
    /// </summary>
    private static PdfDictionary Without(PdfDictionary dict, params string[] keys)
    {
        var pairs = new List<KeyValuePair<string, PdfObject>>(dict.Pairs.Count);
        foreach (var pair in dict.Pairs)
        {
            if (Array.IndexOf(keys, pair.Key) < 0)
                pairs.Add(pair);
        }
        return new PdfDictionary { Pairs = pairs };
    }

    /// <summary>
    /// Recurses into arrays, dictionaries and stream dictionaries; every other kind of object holds
    /// no references and is ignored. Duplicates are pushed again and filtered by the walk.
    /// </summary>
    private static void CollectReferences(PdfObject value, Stack<int> pending)
    {
        switch (value)
        {
            case PdfReference reference:
                pending.Push(reference.Number);
                break;
            case PdfArray array:
                foreach (var item in array.Items)
                    CollectReferences(item, pending);
                break;
            case PdfDictionary dict:
                foreach (var pair in dict.Pairs)
                    CollectReferences(pair.Value, pending);
                break;
            case PdfStream stream:
                CollectReferences(stream.Dict, pending);
                break;
        }
    }

    /// <summary>Write-only pass-through stream that counts the bytes written (for xref offsets).</summary>
    private sealed class TrackingStream : Stream
    {
        private readonly Stream inner;

        public TrackingStream(Stream inner)
        {
            this.inner = inner;
        }

        public override bool CanRead => false;
        public override bool CanSeek => false;
        public override bool CanWrite => true;
        public override long Length => throw new System.NotSupportedException();
        /// <summary>
        /// Counts only the bytes written through this wrapper, starting at 0, whatever the inner
        /// stream's own position is.
        /// </summary>
        public override long Position { get; set; }

        public override void Flush() => inner.Flush();

        public override int Read(byte[] buffer, int offset, int count) => throw new System.NotSupportedException();
        public override long Seek(long offset, SeekOrigin origin) => throw new System.NotSupportedException();
        public override void SetLength(long value) => throw new System.NotSupportedException();

        /// <summary>
        /// Each Write overload forwards straight to the inner stream and adds its own byte count
        /// once, so offsets stay right whichever overload PdfObjectWriter calls.
        /// </summary>
        public override void Write(byte[] buffer, int offset, int count)
        {
            inner.Write(buffer, offset, count);
            Position += count;
        }

        public override void Write(ReadOnlySpan<byte> buffer)
        {
            inner.Write(buffer);
            Position += buffer.Length;
        }

        public override void WriteByte(byte value)
        {
            inner.WriteByte(value);
            Position++;
        }
    }
}
