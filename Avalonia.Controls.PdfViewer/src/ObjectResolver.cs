/*
 * Finds an indirect object by number, either by parsing it at its byte offset in the file or by
 * taking it out of a compressed object stream. GetObject tries direct offsets first and falls back
 * to the compressed map. GetFromObjectStream calls GetObject back to load the container stream,
 * decodes it, parses its header of number/offset pairs and caches the result per stream number.
 * Objects read from a stream are deep-copied by Detach so their Start and End are -1, matching the
 * -1 positions GetObject returns for them.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.Globalization;
using System.IO.MemoryMappedFiles;
using System.Linq;
using System.Security.Cryptography;
using System.Text;

using System.Runtime.CompilerServices;
using System.Runtime.InteropServices;

/// <summary>Resolves objects from the cross-reference table, including object streams.</summary>
internal sealed class ObjectResolver(ReadOnlyMemory<byte> data, CrossReferenceTable xref)
{
    // Object stream substream cache: object stream number -> (decoded data, parsed index table, first offset).
    private readonly Dictionary<int, (byte[] Data, List<(int Number, int Offset)> Index, int First)> streamCache = new();

    /// <summary>
    /// Returns the parsed object with its byte range in data. Objects from object streams have no
    /// file range, so both positions come back as -1. A number in neither map throws.
    /// </summary>
    public (PdfObject Object, int Start, int End) GetObject(int number)
    {
        if (xref.ObjectOffsets.TryGetValue(number, out int offset))
        {
            // The parsed generation number is discarded; only the object number is checked against
            // the request.
            var (objObj, objNum, _, objStart, objEnd) = PdfObjectParser.ParseIndirectObject(data.Span, offset);
            if (objNum != number)
                throw new PdfException2($"Object number mismatch at offset {offset}: " +
                    $"expected {number}, got {objNum}");
            return (objObj, objStart, objEnd);
        }

        if (xref.CompressedObjects.TryGetValue(number, out var loc))
            return (GetFromObjectStream(number, loc.Item1, loc.Item2), -1, -1);

        throw new PdfException2($"Object {number} not in xref table");
    }

    /// <summary>
    /// indexInStream is only a hint: if that slot holds another object number, the whole index is
    /// searched.
    /// </summary>
    private PdfObject GetFromObjectStream(int objectNumber, int streamNumber, int indexInStream)
    {
        // Decoding and index parsing happen once per stream number. Later lookups into the same
        // stream reuse the cached buffer, and entries are never removed.
        if (!streamCache.TryGetValue(streamNumber, out var cached))
        {
            // The object stream's own object must be loaded directly, not via another
            // object stream (illegal by spec but possible in damaged files).
            if (xref.CompressedObjects.ContainsKey(streamNumber))
                throw new PdfException2($"Object stream {streamNumber} is itself compressed");

            // The compressed case is excluded above, so this GetObject call either parses at a
            // direct offset or throws; it cannot lead into another object stream.
            PdfObject sobj = GetObject(streamNumber).Object;
            if (sobj is not PdfStream stream)
                throw new PdfException2($"Object {streamNumber} is not an object stream");

            byte[] raw = StreamDecoder.DecodeStream(data, stream);
            // A missing or non-integer N or First counts as 0. With N = 0 the index is empty and
            // every lookup below throws.
            int n = (int) ((stream.Dict.Get("N") as PdfInteger)?.Value ?? 0);
            int first = (int) ((stream.Dict.Get("First") as PdfInteger)?.Value ?? 0);
            // Every index entry takes at least two bytes ("num offset" pairs), so the count
            // can never exceed half the decoded length.
            if (n < 0 || n > raw.Length / 2)
                throw new PdfException2($"Object stream {streamNumber} has an invalid object count {n}");

            var index = new List<(int Number, int Offset)>(n);
            int position = 0;
            for (int k = 0; k < n; k++)
            {
                PdfLexer.SkipWhitespaceAndComments(raw, ref position);
                int entryNumber = ParseUnsignedNumber(PdfLexer.ReadNumber(raw, ref position));
                PdfLexer.SkipWhitespaceAndComments(raw, ref position);
                int offset = ParseUnsignedNumber(PdfLexer.ReadNumber(raw, ref position));
                index.Add((entryNumber, offset));
            }

            cached = (raw, index, first);
            streamCache[streamNumber] = cached;
        }

        (int Number, int Offset) entry = indexInStream >= 0 && indexInStream < cached.Index.Count
            && cached.Index[indexInStream].Number == objectNumber
                ? cached.Index[indexInStream]
                : cached.Index.Find(h => h.Number == objectNumber);
        // List.Find returns the default (0, 0) when nothing matches, which looks the same as a
        // real entry for object 0 at offset 0. That result is accepted only when the first index
        // entry carries the requested number.
        if (entry is (0, 0))
        {
            if (cached.Index.Count is 0 || cached.Index[0].Number != objectNumber)
                throw new PdfException2($"Object {objectNumber} not found in object stream {streamNumber}");
        }

        // Index offsets are relative to First. With First = 40 and Offset = 12, parsing starts at
        // byte 52 of the decoded buffer.
        int objectPosition = cached.First + entry.Offset;
        return Detach(PdfObjectParser.Parse(cached.Data, ref objectPosition));
    }

    /// <summary>
    /// Parses with the invariant culture. int.Parse throws FormatException on an empty span or on a
    /// real such as 1.5, and it accepts a leading sign.
    /// </summary>
    private static int ParseUnsignedNumber(ReadOnlySpan<byte> digits) =>
        int.Parse(Encoding.ASCII.GetString(digits), CultureInfo.InvariantCulture);

    /// <summary>
    /// Copies an object parsed from a decoded object stream, marking it and every
    /// nested value as having no position in the file.
    /// </summary>
    private static PdfObject Detach(PdfObject value)
    {
        PdfObject copy;
        // Scalars are rebuilt from their values. Arrays and dictionaries are rebuilt recursively,
        // keeping their order. References are copied as number and generation without being
        // resolved.
        switch (value)
        {
            case PdfNull:
                copy = new PdfNull();
                break;

            case PdfBoolean boolean:
                copy = new PdfBoolean { Value = boolean.Value };
                break;

            case PdfInteger integer:
                copy = new PdfInteger { Value = integer.Value };
                break;

            case PdfReal real:
                copy = new PdfReal { Value = real.Value };
                break;

            case PdfName name:
                copy = new PdfName { Value = name.Value };
                break;

            case PdfString text:
                copy = new PdfString { Bytes = text.Bytes, IsHex = text.IsHex };
                break;

            case PdfReference reference:
                copy = new PdfReference { Number = reference.Number, Gen = reference.Gen };
                break;

            case PdfArray array:
                copy = new PdfArray { Items = array.Items.ConvertAll(Detach) };
                break;

            case PdfDictionary dictionary:
                copy = new PdfDictionary
                {
                    Pairs = dictionary.Pairs.ConvertAll(e => new KeyValuePair<string, PdfObject>(e.Key, Detach(e.Value)))
                };
                break;

            default:
                // Any type not matched above, a stream among them, ends up here and aborts the
                // whole lookup.
                throw new PdfException2("A stream cannot live inside an object stream");
        }

        copy.Start = -1;
        copy.End = -1;
        return copy;
    }
}
