/*
 * Stores page bookmarks, as page index and UUID pairs, in an RDF sequence inside the XMP metadata
 * stream that the document catalog references. Reading loads the cross-reference table, follows
 * the trailer's /Root to the catalog's /Metadata stream, inflates it if needed and pulls out
 * entries with regular expressions. Writing rebuilds the XMP text with the old bookmarks block
 * replaced. It then passes the new metadata object, plus a catalog with an added /Metadata link
 * when none existed, to PdfWriter.Write2 together with the loaded table. Reading turns any failure
 * into an empty list, and writing falls back to the original bytes.
 */
using System.Text.RegularExpressions;

internal static class XmpBookmarks
{
    public const string XmpNamespaceUri = "http://ns.apple.com/Preview/1.0/";

    /// <summary>
    /// Caps XMP text at 16 MiB; larger streams, compressed or not, are read as having no XMP.
    /// </summary>
    internal const int MaxXmpBytes = 16777216;

    /// <summary>
    /// Any exception, including a malformed cross-reference chain, gives an empty list instead of
    /// an error.
    /// </summary>
    public static List<(int PageIndex, string GuidUpper)> ReadBookmarks(ReadOnlyMemory<byte> pdf)
    {
        try
        {
            string? xml = ReadXmpStreamText(pdf);
            return xml == null
                ? new()
                : ParseRecordsFromXml(xml);
        }
        catch
        {
            return new();
        }
    }

    /// <summary>
    /// Only the first bookmarks block is read. Each rdf:li needs a PageIndex that parses as a
    /// non-negative int; a later item repeating a page is dropped, and an item without a UUID gets
    /// a new uppercase GUID. Example: items for pages 3, 3 and 1 yield two entries, 3 then 1.
    /// </summary>
    private static List<(int PageIndex, string GuidUpper)> ParseRecordsFromXml(string xml)
    {
        List<(int PageIndex, string GuidUpper)> list = new();

        Match outer = OuterBookmarksBlockRegex.Match(xml);
        if (!outer.Success)
        {
            return list;
        }

        HashSet<int> seen = new();
        foreach (Match item in RdfLiRegex.Matches(outer.Value))
        {
            Match pi = PageIndexElementRegex.Match(item.Value);
            Match uiMatch = UuidElementRegex.Match(item.Value);
            if (!pi.Success
                || !int.TryParse(pi.Groups[1].Value, System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out int pageIndex)
                || pageIndex < 0 || !seen.Add(pageIndex))
            {
                continue;
            }

            string guidRaw = uiMatch.Success
                ? uiMatch.Groups[1].Value
                : Guid.NewGuid().ToString("D").ToUpperInvariant();
            list.Add((PageIndex: pageIndex, GuidUpper: guidRaw));
        }

        return list;
    }

    /// <summary>
    /// Writes the updated file to output, or the original bytes when nothing changes or any step
    /// throws; a thrown failure is logged first.
    /// </summary>
    public static void WriteBookmarks(ReadOnlyMemory<byte> original, IReadOnlyList<(int PageIndex, string GuidUpper)> entries, Stream output)
    {
        try
        {
            List<PendingObject> sections = BuildSectionsForBookmarkUpdate(original, entries, out CrossReferenceTable document);
            if (sections.Count == 0)
            {
                output.Write(original.Span);
                return;
            }

            PdfWriter.Write2(original, document, sections, output);
        }
        catch (Exception ex)
        {
            PdfViewerLog.LogOperationFailure(null, "Writing user bookmarks to XMP metadata (bookmarks may not persist)", ex);
            output.Write(original.Span);
        }
    }

    /// <summary>
    /// Returns the objects to write, or an empty list when nothing needs to change, and sets
    /// document for the caller's writer call. Encrypted files are refused by throwing.
    /// </summary>
    private static List<PendingObject> BuildSectionsForBookmarkUpdate(ReadOnlyMemory<byte> original, IReadOnlyList<(int PageIndex, string GuidUpper)> entries, out CrossReferenceTable document)
    {
        document = CrossReferenceTable.Load(original.Span);
        if (document.Trailer.Get("Encrypt") != null)
        {
            throw new PdfException2("Encrypted PDFs are not supported for bookmark writing");
        }

        ObjectResolver resolver = new(original, document);
        PdfReference? rootRef = document.Trailer.Get("Root") as PdfReference ?? throw new PdfException2("Trailer has no /Root reference");
        PdfDictionary rootDict = resolver.GetObject(rootRef.Number).Item1 is PdfDictionary d ? d : throw new PdfException2("/Root does not resolve to a dictionary");

        int metadataObj;
        int metadataGen;
        string? existingXml = null;
        bool newStub = false;
        // An existing metadata object keeps its number and generation so the new object replaces
        // it; if it does not resolve to a stream, the XMP is rebuilt from an empty packet.
        if (rootDict.Get("Metadata") is PdfReference metadataRef)
        {
            metadataObj = metadataRef.Number;
            metadataGen = metadataRef.Gen;
            if (resolver.GetObject(metadataRef.Number).Item1 is PdfStream existingStream)
            {
                existingXml = ReadXmpStreamText(original, existingStream);
            }
        }
        else
        {
            // With no metadata yet, a fresh object number is chosen, and the catalog must be
            // rewritten to point to it.
            metadataObj = ComputeNextXrefObjText(document);
            metadataGen = 0;
            newStub = true;
        }

        // With no bookmarks to save, a write is needed only to strip a bookmarks block that is
        // already present; otherwise the file is left as it is.
        if (entries.Count == 0)
        {
            if (existingXml == null || !existingXml.Contains("apple-preview:Bookmarks", StringComparison.Ordinal))
            {
                return new();
            }
        }

        string xml = BuildUpdatedXmpDocument(existingXml, entries);

        byte[] xmlBytes = System.Text.Encoding.UTF8.GetBytes(xml);
        // No /Filter is set, so the payload is stored uncompressed and /Length equals its UTF-8
        // byte count.
        PdfDictionary metaDict = new()
        {
            Pairs = new()
            {
                new KeyValuePair<string, PdfObject>("Type", new PdfName { Value = "Metadata" }),
                new KeyValuePair<string, PdfObject>("Subtype", new PdfName { Value = "XML" }),
                new KeyValuePair<string, PdfObject>("Length", new PdfInteger { Value = xmlBytes.Length })
            }
        };

        List<PendingObject> sections = new()
        {
            new PendingObject
            {
                ObjectNumber = metadataObj,
                GenerationNumber = metadataGen,
                Value = metaDict,
                Payload = xmlBytes
            }
        };

        if (newStub)
        {
            // The catalog's pairs are copied into a new list so the resolved dictionary stays
            // unchanged, and the result is written back under the catalog's own number and
            // generation.
            List<KeyValuePair<string, PdfObject>> updatedCat = new(rootDict.Pairs);
            updatedCat.Add(new KeyValuePair<string, PdfObject>(
                "Metadata",
                new PdfReference
                {
                    Number = metadataObj,
                    Gen = 0
                }));

            sections.Add(new PendingObject
            {
                ObjectNumber = rootRef.Number,
                GenerationNumber = rootRef.Gen,
                Value = new PdfDictionary { Pairs = updatedCat }
            });
        }

        return sections;
    }

    /// <summary>
    /// Takes the larger of the trailer's /Size and one past the highest object number that has a
    /// byte offset. Example: /Size 10 with offsets up to object 12 gives 13.
    /// </summary>
    private static int ComputeNextXrefObjText(CrossReferenceTable document)
    {
        int nextGuess = 0;
        if (document.Trailer.Get("Size") is PdfInteger s)
        {
            nextGuess = (int)s.Value;
        }

        foreach (int k in document.ObjectOffsets.Keys)
        {
            if (k + 1 > nextGuess)
            {
                nextGuess = k + 1;
            }
        }

        return nextGuess;
    }

    /// <summary>
    /// Starts from the existing XMP, or from an empty packet if that is blank, and removes every
    /// bookmarks block along with any rdf:Description declaring the bookmark namespace that is left
    /// empty. It then inserts a new Description before the last &lt;/rdf:RDF&gt;, or appends it if
    /// that tag is absent. With no items, only the removal is done.
    /// </summary>
    private static string BuildUpdatedXmpDocument(string? existingRaw, IReadOnlyList<(int PageIndex, string GuidUpper)> items)
    {
        string baseXml = string.IsNullOrWhiteSpace(existingRaw)
            ? XmpAppleCleanXmpDisk()
            : existingRaw!;
        baseXml = OuterBookmarksBlockRegex.Replace(baseXml, string.Empty);
        baseXml = InnerEmptyDescriptionRegex.Replace(baseXml, string.Empty);

        if (items.Count == 0)
        {
            return baseXml;
        }

        System.Text.StringBuilder bk = new();
        bk.Append("<rdf:Description rdf:about=\"\" xmlns:apple-preview=\"").Append(XmpNamespaceUri).Append("\">\n");
        bk.Append("<apple-preview:Bookmarks>\n<rdf:Seq>\n");
        foreach ((int pageLine, string uuidVal) in items)
        {
            bk.Append("<rdf:li rdf:parseType=\"Resource\">\n");
            bk.Append("<apple-preview:PageIndex>").Append(pageLine.ToString(System.Globalization.CultureInfo.InvariantCulture)).Append("</apple-preview:PageIndex>\n");
            bk.Append("<apple-preview:UUID>").Append(EscapeXmlBasicInner(uuidVal)).Append("</apple-preview:UUID>\n");
            bk.Append("</rdf:li>\n");
        }

        bk.Append("</rdf:Seq>\n</apple-preview:Bookmarks>\n</rdf:Description>\n");
        string injected = bk.ToString();

        int insertAt = baseXml.LastIndexOf("</rdf:RDF>", StringComparison.Ordinal);
        if (insertAt < 0)
        {
            return baseXml + injected;
        }

        return baseXml.Insert(insertAt, injected);
    }

    private static string XmpAppleCleanXmpDisk()
    {
        return "<?xpacket begin=\"\uFEFF\" id=\"W5M0MpCehiHzreSzNTczkc9d\"?>\n<x:xmpmeta xmlns:x=\"adobe:ns:meta/\">\n<rdf:RDF xmlns:rdf=\"http://www.w3.org/1999/02/22-rdf-syntax-ns#\">\n</rdf:RDF>\n</x:xmpmeta>\n<?xpacket end=\"w\"?>";
    }

    /// <summary>
    /// Escapes only &amp;, &lt; and &gt;, which is enough for element text.
    /// </summary>
    private static string EscapeXmlBasicInner(string s) =>
        s.Replace("&", "&amp;").Replace("<", "&lt;").Replace(">", "&gt;");

    /// <summary>
    /// Returns null at the first missing or mistyped link in the chain from /Root to /Metadata to
    /// the stream.
    /// </summary>
    private static string? ReadXmpStreamText(ReadOnlyMemory<byte> pdf)
    {
        CrossReferenceTable document = CrossReferenceTable.Load(pdf.Span);
        ObjectResolver resolver = new(pdf, document);

        PdfReference? rootRef = document.Trailer.Get("Root") as PdfReference;
        if (rootRef == null)
        {
            return null;
        }

        PdfDictionary? catalog = resolver.GetObject(rootRef.Number).Item1 is PdfDictionary d ? d : null;
        if (catalog == null)
        {
            return null;
        }

        PdfReference? metaRef = catalog.Get("Metadata") as PdfReference;
        if (metaRef == null)
        {
            return null;
        }

        PdfStream? metaStream = resolver.GetObject(metaRef.Number).Item1 as PdfStream;
        if (metaStream == null)
        {
            return null;
        }

        return ReadXmpStreamText(pdf, metaStream);
    }

    /// <summary>
    /// Only FlateDecode is undone, and any other filter leaves the bytes as stored. The text is
    /// decoded as UTF-8, and null is returned on a decompression error or when the cap is exceeded.
    /// </summary>
    private static string? ReadXmpStreamText(ReadOnlyMemory<byte> pdf, PdfStream range)
    {
        ReadOnlyMemory<byte> rawSpan = pdf.Slice(range.ContentStart, range.StreamEnd - range.ContentStart);

        if (StreamUsesFlateDecode(range.Dict))
        {
            try
            {
                using MemoryStream comp = new(rawSpan.ToArray());
                using System.IO.Compression.ZLibStream zlib = new(comp, System.IO.Compression.CompressionMode.Decompress);
                using MemoryStream plain = new();
                byte[] buffer = new byte[65536];
                int n;
                while ((n = zlib.Read(buffer, 0, buffer.Length)) > 0)
                {
                    // Checked per 64 KiB chunk, so an oversized stream is abandoned before it is
                    // fully inflated.
                    if (plain.Length + n > MaxXmpBytes)
                    {
                        return null;
                    }

                    plain.Write(buffer, 0, n);
                }

                return System.Text.Encoding.UTF8.GetString(plain.GetBuffer(), 0, (int)plain.Length);
            }
            catch
            {
                return null;
            }
        }

        if (rawSpan.Length > MaxXmpBytes)
        {
            return null;
        }

        return System.Text.Encoding.UTF8.GetString(rawSpan.Span);
    }

    /// <summary>
    /// /Filter may be a single name or an array of names, and either form counts if FlateDecode
    /// appears.
    /// </summary>
    private static bool StreamUsesFlateDecode(PdfDictionary dict)
    {
        PdfObject? filter = dict.Get("Filter");
        return filter switch
        {
            PdfName n => n.Value == "FlateDecode",
            PdfArray arr => ArrayContainsFlateDecode(arr),
            _ => false
        };
    }

    private static bool ArrayContainsFlateDecode(PdfArray arr)
    {
        foreach (PdfObject item in arr.Items)
        {
            if (item is PdfName n && n.Value == "FlateDecode")
            {
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Singleline lets . cross line breaks, and the lazy .*? stops at the first closing tag, so
    /// each match is a single block.
    /// </summary>
    private static readonly Regex OuterBookmarksBlockRegex = new(
        "<apple-preview:Bookmarks\\b.*?</apple-preview:Bookmarks>",
        RegexOptions.CultureInvariant | RegexOptions.Singleline);

    private static readonly Regex RdfLiRegex = new(
        "<rdf:li\\b.*?</rdf:li>",
        RegexOptions.CultureInvariant | RegexOptions.Singleline);

    private static readonly Regex PageIndexElementRegex = new(
        "<apple-preview:PageIndex>\\s*(\\d+)\\s*</apple-preview:PageIndex>",
        RegexOptions.CultureInvariant | RegexOptions.Singleline);

    /// <summary>
    /// Captures a run without whitespace or '&lt;' and drops the whitespace around it.
    /// </summary>
    private static readonly Regex UuidElementRegex = new(
        "<apple-preview:UUID>\\s*([^<\\s]+)\\s*</apple-preview:UUID>",
        RegexOptions.CultureInvariant | RegexOptions.Singleline);

    /// <summary>
    /// Matches a Description whose opening tag declares the bookmark namespace and whose body is
    /// only whitespace.
    /// </summary>
    private static readonly Regex InnerEmptyDescriptionRegex = new(
        "<rdf:Description\\b[^>]*xmlns:apple-preview=[^>]*>\\s*</rdf:Description>",
        RegexOptions.CultureInvariant | RegexOptions.Singleline);
}
