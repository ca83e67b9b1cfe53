/// <summary>
/// Builds a lookup of where each PDF object lives by walking the cross-reference chain from the
/// last startxref offset back through every /Prev link. Each section is either a classic xref table
/// followed by a trailer dictionary or a cross-reference stream, and both parsers fill the same two
/// maps: byte offsets for uncompressed objects and (container object, index) pairs for objects
/// stored inside object streams. Sections are read newest first, and an object number is recorded
/// only the first time it is seen, so later updates override earlier ones. The trailer that is kept
/// comes from the newest section.
/// </summary>
internal sealed class CrossReferenceTable
{
    private readonly PdfDictionary _trailer;

    private readonly int _firstXrefOffset;

    private readonly bool _usesXrefStream;

    /// <summary>
    /// Object number to the byte offset of the object's definition, filled from type 1 stream
    /// entries and 'n' classic entries.
    /// </summary>
    private readonly Dictionary<int, int> _objectOffsets;

    /// <summary>
    /// Object number to the object stream holding it and its position within that stream, filled
    /// only from type 2 entries of cross-reference streams.
    /// </summary>
    private readonly Dictionary<int, (int ContainerObjectNumber, int IndexInContainer)> _compressedObjects;

    public PdfDictionary Trailer => _trailer;

    public int FirstXrefOffset => _firstXrefOffset;

    public bool UsesXrefStream => _usesXrefStream;

    public IReadOnlyDictionary<int, int> ObjectOffsets => _objectOffsets;

    public IReadOnlyDictionary<int, (int ContainerObjectNumber, int IndexInContainer)> CompressedObjects => _compressedObjects;

    private CrossReferenceTable(PdfDictionary trailer, int firstXrefOffset, bool usesXrefStream, Dictionary<int, int> objectOffsets, Dictionary<int, (int ContainerObjectNumber, int IndexInContainer)> compressedObjects)
    {
        _trailer = trailer;
        _firstXrefOffset = firstXrefOffset;
        _usesXrefStream = usesXrefStream;
        _objectOffsets = objectOffsets;
        _compressedObjects = compressedObjects;
    }

    /// <summary>
    /// Parses the whole chain in one pass and throws PdfException2 when startxref is missing, a
    /// section is malformed or a /Prev offset repeats. Example: if the newest section maps object 5
    /// to offset 900 and its /Prev section maps it to 400, the map keeps 900.
    /// </summary>
    public static CrossReferenceTable Load(ReadOnlySpan<byte> pdf)
    {
        int startXref = FindStartXref(pdf);
        Dictionary<int, int> offsetByObject = new();
        Dictionary<int, (int, int)> objectStreamRef = new();
        PdfDictionary? trailer = null;
        bool first = false;
        int offset = startXref;
        HashSet<int> visitedOffset = new();
        while (true)
        {
            // A /Prev offset seen before would loop forever, so a repeat is treated as a corrupt
            // file.
            if (!visitedOffset.Add(offset))
            {
                throw new PdfException2($"xref chain cycle at offset {offset}");
            }

            bool isXrefStreamSection = IsXrefStreamSectionAt(pdf, offset);
            PdfDictionary trailerOfThisSection = isXrefStreamSection
                ? ParseXrefStreamSection(pdf, offset, offsetByObject, objectStreamRef)
                : ParseClassicXrefSectionAndTrailer(pdf, offset, offsetByObject);

            // Only the first, newest section supplies the trailer and the stream-or-table flag;
            // older trailers are read just for their /Prev and /XRefStm links.
            if (trailer == null)
            {
                trailer = trailerOfThisSection;
                first = isXrefStreamSection;
            }

            // A classic trailer may point through /XRefStm to an extra cross-reference stream. It
            // is parsed right after its table and before /Prev is followed, so the table's own
            // entries win, and adding its offset to the visited set keeps it from being parsed
            // twice.
            if (!isXrefStreamSection
                && trailerOfThisSection.Get("XRefStm") is PdfInteger xrefStreamOffset
                && visitedOffset.Add((int)xrefStreamOffset.Value))
            {
                ParseXrefStreamSection(pdf, (int)xrefStreamOffset.Value, offsetByObject, objectStreamRef);
            }

            if (trailerOfThisSection.Get("Prev") is not PdfInteger prev)
            {
                break;
            }

            offset = (int)prev.Value;
        }

        // The loop runs at least once, so trailer is set by this point.
        return new CrossReferenceTable(trailer!, startXref, first, offsetByObject, objectStreamRef);
    }

    /// <summary>
    /// A cross-reference stream begins with an indirect object header such as '12 0 obj', while a
    /// classic section begins with the keyword xref, so a leading digit is enough to tell them
    /// apart.
    /// </summary>
    private static bool IsXrefStreamSectionAt(ReadOnlySpan<byte> pdf, int offset)
    {
        int p = offset;
        PdfLexer.SkipWhitespaceAndComments(pdf, ref p);
        return p < pdf.Length && PdfLexer.IsDigit(pdf[p]);
    }

    /// <summary>
    /// Decodes the stream and reads its fixed-width binary entries, then returns the stream's
    /// dictionary, which serves as that section's trailer.
    /// </summary>
    private static PdfDictionary ParseXrefStreamSection(
        ReadOnlySpan<byte> pdf,
        int offset,
        Dictionary<int, int> offsetByObject,
        Dictionary<int, (int, int)> objectStreamRef)
    {
        if (PdfObjectParser.ParseIndirectObject(pdf, offset).Item1 is not PdfStream xrefStream)
        {
            throw new PdfException2($"Expected a cross-reference stream at offset {offset}");
        }

        PdfDictionary dict = xrefStream.Dict;
        // /W gives the byte widths of the three fields of each entry, and all three must be
        // integers.
        if (dict.Get("W") is not PdfArray wArray || wArray.Items.Count < 3)
        {
            throw new PdfException2("Cross-reference stream has no /W");
        }

        int[] widths = new int[3];
        for (int i = 0; i < 3; i++)
        {
            widths[i] = wArray.Items[i] is PdfInteger widthInt
                ? (int)widthInt.Value
                : throw new PdfException2("Bad /W entry");
        }

        PdfInteger? sizeObject = dict.Get("Size") as PdfInteger;
        int size = sizeObject != null ? (int)sizeObject.Value : 0;

        List<(int First, int Count)> subs = new();
        // /Index lists (first object, count) pairs, and an odd trailing number or a non-integer
        // pair is skipped. Without /Index the stream covers objects 0 to /Size - 1, and a missing
        // /Size gives no entries.
        if (dict.Get("Index") is PdfArray idxArray)
        {
            IReadOnlyList<PdfObject> idx = idxArray.Items;
            for (int i = 0; i + 1 < idx.Count; i += 2)
            {
                if (idx[i] is PdfInteger p0 && idx[i + 1] is PdfInteger p1)
                {
                    subs.Add(((int)p0.Value, (int)p1.Value));
                }
            }
        }
        else
        {
            subs.Add((0, size));
        }

        byte[] decoded = StreamDecoder.DecodeStream(pdf.ToArray(), xrefStream);
        // Example: /W [1 2 1] gives 4-byte entries, so the bytes 0x01 0x01 0x2C 0x00 form a type 1
        // entry at offset 300.
        int entryLen = widths[0] + widths[1] + widths[2];

        int pos = 0;
        foreach ((int first, int count) in subs)
        {
            for (int i = 0; i < count; i++)
            {
                // Decoded data shorter than /Index promises ends the section early and keeps the
                // entries already read.
                if (pos + entryLen > decoded.Length)
                {
                    return dict;
                }

                // A zero-width type field means every entry is type 1.
                long type = widths[0] == 0 ? 1 : ReadBe(decoded, ref pos, widths[0]);
                long field2 = ReadBe(decoded, ref pos, widths[1]);
                long field3 = ReadBe(decoded, ref pos, widths[2]);

                int objectNumber = first + i;
                // Entries already recorded by a newer section are not overwritten, and type 0
                // (free) and unknown types are ignored.
                if (!offsetByObject.ContainsKey(objectNumber) && !objectStreamRef.ContainsKey(objectNumber))
                {
                    if (type == 1)
                    {
                        offsetByObject[objectNumber] = (int)field2;
                    }
                    else if (type == 2)
                    {
                        objectStreamRef[objectNumber] = ((int)field2, (int)field3);
                    }
                }
            }
        }

        return dict;
    }

    /// <summary>
    /// Reads width bytes as a big-endian unsigned number and advances pos; width 0 returns 0 and
    /// reads nothing. Example: the bytes 0x01 0x2C with width 2 give 300.
    /// </summary>
    private static long ReadBe(byte[] buf, ref int pos, int width)
    {
        long v = 0;
        for (int i = 0; i < width; i++)
        {
            v = (v << 8) | buf[pos++];
        }

        return v;
    }

    /// <summary>
    /// Scans backwards through at most the last 1024 bytes, so it finds the last startxref in the
    /// file, which is the one an incremental update appends. Example: in a 5000-byte file the
    /// search starts at 4991 and stops at 3976.
    /// </summary>
    private static int FindStartXref(ReadOnlySpan<byte> pdf)
    {
        int tailStart = Math.Max(0, pdf.Length - 1024);
        ReadOnlySpan<byte> keyword = "startxref"u8;
        for (int i = pdf.Length - keyword.Length; i >= tailStart; i--)
        {
            if (pdf.Slice(i, keyword.Length).SequenceEqual(keyword))
            {
                int p = i + keyword.Length;
                PdfLexer.SkipWhitespaceAndComments(pdf, ref p);
                ReadOnlySpan<byte> offsetDigits = PdfLexer.ReadNumber(pdf, ref p);
                return int.Parse(System.Text.Encoding.ASCII.GetString(offsetDigits), System.Globalization.CultureInfo.InvariantCulture);
            }
        }

        throw new PdfException2("Could not find 'startxref' near end of file");
    }

    /// <summary>
    /// Reads a classic table: the xref keyword, then subsections each headed by a first object
    /// number and a count, then one line per object holding an offset, a generation and 'n' or 'f'.
    /// This continues until the trailer keyword, whose dictionary is returned.
    /// </summary>
    private static PdfDictionary ParseClassicXrefSectionAndTrailer(ReadOnlySpan<byte> pdf, int offset, Dictionary<int, int> offsetByObject)
    {
        int p = offset;
        PdfLexer.SkipWhitespaceAndComments(pdf, ref p);
        if (!PdfLexer.MatchesKeyword(pdf, p, "xref"u8))
        {
            throw new PdfException2($"Expected 'xref' keyword at offset {offset}");
        }

        p += 4;
        while (p < pdf.Length && (pdf[p] == '\r' || pdf[p] == '\n'))
        {
            p++;
        }

        // Each pass handles one subsection, and the loop ends only when the trailer keyword is
        // found.
        while (true)
        {
            PdfLexer.SkipWhitespaceAndComments(pdf, ref p);
            if (PdfLexer.MatchesKeyword(pdf, p, "trailer"u8))
            {
                p += 7;
                break;
            }

            ReadOnlySpan<byte> firstToken = PdfLexer.ReadNumber(pdf, ref p);
            PdfLexer.SkipWhitespaceAndComments(pdf, ref p);
            ReadOnlySpan<byte> countToken = PdfLexer.ReadNumber(pdf, ref p);
            while (p < pdf.Length && (pdf[p] == '\r' || pdf[p] == '\n'))
            {
                p++;
            }

            int firstObject = int.Parse(System.Text.Encoding.ASCII.GetString(firstToken), System.Globalization.CultureInfo.InvariantCulture);
            int count = int.Parse(System.Text.Encoding.ASCII.GetString(countToken), System.Globalization.CultureInfo.InvariantCulture);
            for (int i = 0; i < count; i++)
            {
                int start = p;
                while (p < pdf.Length && PdfLexer.IsDigit(pdf[p]))
                {
                    p++;
                }

                if (p - start == 0)
                {
                    throw new PdfException2($"Expected xref offset at {start}");
                }

                long entryOffset = long.Parse(System.Text.Encoding.ASCII.GetString(pdf.Slice(start, p - start)), System.Globalization.CultureInfo.InvariantCulture);

                while (p < pdf.Length && pdf[p] == ' ')
                {
                    p++;
                }

                // The generation number is skipped and not kept.
                while (p < pdf.Length && PdfLexer.IsDigit(pdf[p]))
                {
                    p++;
                }

                while (p < pdf.Length && pdf[p] == ' ')
                {
                    p++;
                }

                if (p >= pdf.Length)
                {
                    throw new PdfException2("Truncated xref entry");
                }

                byte kind = pdf[p];
                p++;
                while (p < pdf.Length && (pdf[p] == '\r' || pdf[p] == '\n' || pdf[p] == ' '))
                {
                    p++;
                }

                // Only in-use entries are kept, though free 'f' entries still use up an object
                // number. TryAdd leaves an offset from a newer section in place.
                if (kind == 'n')
                {
                    offsetByObject.TryAdd(firstObject + i, (int)entryOffset);
                }
            }
        }

        PdfLexer.SkipWhitespaceAndComments(pdf, ref p);
        if (PdfObjectParser.Parse(pdf, ref p) is not PdfDictionary trailer)
        {
            throw new PdfException2("Trailer is not a dict");
        }

        return trailer;
    }
}
