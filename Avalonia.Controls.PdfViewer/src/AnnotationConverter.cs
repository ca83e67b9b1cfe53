/*
 * Rewrites a parsed PDF so that stamp annotations carrying recognisable shape hints become
 * standard annotation subtypes, and falls back to the untouched input bytes when nothing changes
 * or anything throws. ConvertAnnotations drives the work. CollectReplacements loads the
 * cross-reference table, resolves the catalog and walks the page tree. For each leaf page,
 * CollectAnnotsReplacement and CollectArrayReplacements pass every annotation dictionary through
 * ConvertStampAnnotation. Each rewrite is recorded as a PendingObject keyed by object and
 * generation number, and the shared list and the table are then handed to PdfWriter.Write2.
 * ConvertStampAnnotation uses CopyWithSubtype to rebuild entries, plus small helpers that parse
 * vertex strings, numbers and border widths.
 */
using System;
using System.Collections.Generic;
using System.IO;

internal static class AnnotationConverter
{
    /// <summary>
    /// Upper bound on page-tree nesting; WalkPagesTree stops descending once depth exceeds it, so
    /// levels 0 through 64 are visited.
    /// </summary>
    private const int MaxDepth = 64;

    /// <summary>
    /// Re-emits <paramref name="parsedPdf"/> into <paramref name="output"/>, rewriting any stamp
    /// annotation that can be recognised as one of the standard subtypes. On <b>any</b> exception
    /// the original <paramref name="parsedPdf"/> bytes are written unchanged.
    /// </summary>
    public static void ConvertAnnotations(ReadOnlyMemory<byte> parsedPdf, Stream output, bool convertAnnotationsWithContents)
    {
        try
        {
            // table is assigned as soon as the cross-reference loads, so it is ready for Write2
            // whenever the walk returns any replacements.
            var replacements = CollectReplacements(parsedPdf, convertAnnotationsWithContents, out var table);
            if (replacements.Count == 0)
            {
                // Nothing rewritable: echo the bytes verbatim.
                output.Write(parsedPdf.Span);
                return;
            }

            PdfWriter.Write2(parsedPdf, table, replacements, output);
        }
        catch (Exception e)
        {
            // Every failure lands here, including the deliberate throws for an encrypted document
            // or a broken trailer, catalog or page-tree link, and the input is then copied out
            // unchanged.
            PdfViewerLog.LogOperationFailure(null, "Converting annotations to standard subtypes (they are saved as /Stamp instead)", e);
            output.Write(parsedPdf.Span);
        }
    }

    /// <summary>Maps a /Subtype /Stamp dict to the equivalent standard annotation, or <c>null</c>
    /// if it isn't one of the recognised shapes.</summary>
    internal static PdfDictionary? ConvertStampAnnotation(PdfDictionary dict, bool convertAnnotationsWithContents = true)
    {
        // Only a /Subtype whose value is the name Stamp qualifies; anything else, including a
        // string "Stamp", returns null.
        if (dict.Get("Subtype") is not PdfName { Value: "Stamp" })
            return null;

        // SH and ST are read as string values through GetName, so a name-typed or missing SH or ST
        // counts as absent.
        var sh = GetName(dict, "SH");
        var st = GetName(dict, "ST");

        // With no shape hints and a string /Name, the result keeps /Subtype /Stamp and only turns
        // /Name into a name object with the same text, preserving entry order.
        if (sh is null && st is null && dict.Get("Name") is PdfString nameValue)
        {
            var renamed = new List<KeyValuePair<string, PdfObject>>(dict.Pairs.Count);
            foreach (var entry in dict.Pairs)
            {
                renamed.Add(entry.Key == "Name"
                    ? new KeyValuePair<string, PdfObject>("Name", new PdfName { Value = nameValue.ToText() })
                    : entry);
            }
            return new PdfDictionary { Pairs = renamed };
        }

        // FreeText is tested before the contents rule, so it converts even when
        // convertAnnotationsWithContents is false.
        if (sh == "FT")
            return CopyWithSubtype(dict, "FreeText", AddTextAlignment);

        // With the flag off, any stamp whose /Contents string is non-empty stays a stamp for every
        // shape below.
        if (!convertAnnotationsWithContents && !string.IsNullOrEmpty(GetName(dict, "Contents")))
            return null;

        if (sh == "R") return CopyWithSubtype(dict, "Square");
        if (sh == "E") return CopyWithSubtype(dict, "Circle");

        // A polygon needs at least three points (six numbers); with fewer, or an unparsable VTX,
        // control falls through to the line check.
        if (st == "P" || st == "S")
        {
            var vertices = ParseVertices(GetName(dict, "VTX"));
            if (vertices is { Length: >= 6 })
            {
                return CopyWithSubtype(dict, "Polygon", entries =>
                {
                    entries.Add(new KeyValuePair<string, PdfObject>("Vertices", VerticesArray(vertices)));
                });
            }
        }

        // Line is the last resort for any SH/ST combination not matched above: LPTS must parse to
        // exactly four numbers, e.g. "0 0 100 50" gives endpoints (0,0) and (100,50), while two or
        // six numbers return null.
        var line = ParseVertices(GetName(dict, "LPTS"));
        if (line is { Length: 4 })
        {
            return CopyWithSubtype(dict, "Line", entries =>
            {
                PopulateLine(dict, entries, line);
            });
        }

        return null;
    }

    /// <summary>Rebuilds the dict with its /Subtype swapped out and optional subtype-specific fields
    /// added, preserving the other entries.</summary>
    private static PdfDictionary CopyWithSubtype(PdfDictionary dict, string newSubtype, Action<List<KeyValuePair<string, PdfObject>>>? fixup = null)
    {
        // Width is read before the loop because it decides both whether /C survives and whether a
        // fresh /BS is appended.
        var widthValue = GetBorderWidth(dict);
        // The +3 is only a capacity hint; the list grows if the fixup adds more entries.
        var entries = new List<KeyValuePair<string, PdfObject>>(dict.Pairs.Count + 3);
        foreach (var entry in dict.Pairs)
        {
            switch (entry.Key)
            {
                case "Subtype":
                    entries.Add(new KeyValuePair<string, PdfObject>("Subtype", new PdfName { Value = newSubtype }));
                    break;
                // With zero width the stroke colour is dropped along with the border, e.g. /Border
                // [0 0 0] yields neither /C nor /BS.
                case "C":
                    if (widthValue > 0)
                        entries.Add(entry);
                    break;
                // These keys are removed so stamp values don't carry over; BS is rebuilt below,
                // and Q and LE are added again by AddTextAlignment and PopulateLine where they
                // apply.
                case "SH": break;
                case "LE": break;
                case "BS": break;
                case "CA": break;
                case "Q": break;
                default:
                    entries.Add(entry);
                    break;
            }
        }

        // Example: /BS <</W 2>> or /Border [0 0 2] gives a new /BS <</W 2>> holding a real; with
        // neither present the width defaults to 1.
        if (widthValue > 0)
            entries.Add(new KeyValuePair<string, PdfObject>("BS", new PdfDictionary
            {
                Pairs = [new KeyValuePair<string, PdfObject>("W", new PdfReal { Value = widthValue })],
            }));

        // The fixup runs after filtering and after /BS is added, so anything it appends comes
        // after all copied keys.
        fixup?.Invoke(entries);

        return new PdfDictionary { Pairs = entries };
    }

    private static void AddTextAlignment(List<KeyValuePair<string, PdfObject>> entries)
    {
        // Stays 0 when no usable TTA entry exists.
        long alignment = 0;
        foreach (var entry in entries)
        {
            // Every TTA entry is examined and the last one that parses as an invariant integer in
            // 0..2 wins: "2" gives /Q 2, while "5" or "left" leaves 0.
            if (entry.Key == "TTA"
                && entry.Value is PdfString text
                && long.TryParse(text.ToText(), System.Globalization.NumberStyles.Integer, System.Globalization.CultureInfo.InvariantCulture, out var q)
                && q >= 0 && q <= 2)
                alignment = q;
        }

        entries.Add(new KeyValuePair<string, PdfObject>("Q", new PdfInteger { Value = alignment }));
    }

    private static void PopulateLine(PdfDictionary original, List<KeyValuePair<string, PdfObject>> entries, double[] vertices)
    {
        // /L receives the four parsed coordinates as reals, in LPTS order.
        entries.Add(new KeyValuePair<string, PdfObject>("L", VerticesArray(vertices)));

        // LE is read from the original dictionary because CopyWithSubtype has already removed it
        // from entries.
        if (GetName(original, "LE") == "Arrow")
        {
            entries.Add(new KeyValuePair<string, PdfObject>("LE", new PdfArray
            {
                Items = [new PdfName { Value = "None" }, new PdfName { Value = "ClosedArrow" }],
            }));

            // The colour comes from the original /C even when CopyWithSubtype dropped /C for a
            // zero width; an /IC already present in entries is kept.
            if (original.Get("C") is PdfArray color && !HasKey(entries, "IC"))
                entries.Add(new KeyValuePair<string, PdfObject>("IC", color));
        }
    }

    private static bool HasKey(List<KeyValuePair<string, PdfObject>> entries, string key)
    {
        foreach (var entry in entries)
            if (entry.Key == key)
                return true;
        return false;
    }

    private static string? GetName(PdfDictionary dict, string key)
    {
        // Only string objects yield text; names, numbers and missing keys all give null.
        return dict.Get(key) is PdfString text ? text.ToText() : null;
    }

    private static double GetNumber(PdfObject value)
    {
        // Non-numeric values count as 0, which CopyWithSubtype treats as no border.
        return value switch
        {
            PdfInteger integer => integer.Value,
            PdfReal real => real.Value,
            _ => 0,
        };
    }

    private static double GetBorderWidth(PdfDictionary dict)
    {
        // /BS /W takes precedence over /Border; a /BS without /W falls back to the third /Border
        // element, and with neither the width is 1.
        if (dict.Get("BS") is PdfDictionary borderStyle &&
            borderStyle.Get("W") is { } width)
            return GetNumber(width);
        if (dict.Get("Border") is PdfArray border && border.Items.Count >= 3)
            return GetNumber(border.Items[2]);
        return 1;
    }

    private static double[]? ParseVertices(string? text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return null;

        // Only spaces separate numbers; an odd count can't form x,y pairs, so "1 2 3" returns
        // null.
        var parts = text.Split(' ', StringSplitOptions.RemoveEmptyEntries);
        if (parts.Length % 2 != 0)
            return null;

        var result = new double[parts.Length];
        for (int i = 0; i < parts.Length; ++i)
        {
            // Any token that isn't an invariant-culture float, such as "1,5", rejects the whole
            // string.
            if (!double.TryParse(parts[i], System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result[i]))
                return null;
        }

        return result;
    }

    private static PdfArray VerticesArray(double[] vertices)
    {
        // Each coordinate becomes a PdfReal, whole numbers included.
        var items = new List<PdfObject>(vertices.Length);
        foreach (var v in vertices)
            items.Add(new PdfReal { Value = v });
        return new PdfArray { Items = items };
    }

    /// <summary>
    /// Walks Catalog → Pages tree → each leaf page's <c>/Annots</c>, collecting the
    /// rewritten stamp annotations.
    /// </summary>
    private static List<PendingObject> CollectReplacements(ReadOnlyMemory<byte> parsedPdf, bool convertAnnotationsWithContents, out CrossReferenceTable table)
    {
        var crossReference = CrossReferenceTable.Load(parsedPdf.Span);
        table = crossReference;
        // An /Encrypt entry in the trailer throws, and ConvertAnnotations turns that into an
        // unchanged copy.
        if (crossReference.Trailer.Get("Encrypt") is not null)
            throw new PdfException2("Encrypted PDFs are not supported for annotation rewriting");
        var reader = new ObjectResolver(parsedPdf, crossReference);

        // Each missing link in trailer, catalog and /Pages throws, so a document without a
        // reachable page tree passes through as is.
        if (crossReference.Trailer.Get("Root") is not PdfReference catalogRef)
            throw new PdfException2("Trailer has no /Root reference");
        if (reader.GetObject(catalogRef.Number).Item1 is not PdfDictionary catalog)
            throw new PdfException2("/Root does not resolve to a dictionary");
        if (catalog.Get("Pages") is not PdfReference pagesRef)
            throw new PdfException2("Catalog has no /Pages reference");

        var replacements = new List<PendingObject>();
        // visited is shared across the whole walk, so a page node reached twice is processed once.
        var visited = new HashSet<int>();
        WalkPagesTree(reader, pagesRef, 0, visited, replacements, convertAnnotationsWithContents);
        return replacements;
    }

    private static void WalkPagesTree(ObjectResolver reader, PdfReference pageRef, int depth, HashSet<int> visited, List<PendingObject> replacements, bool convertAnnotationsWithContents)
    {
        if (depth > MaxDepth || !visited.Add(pageRef.Number))
            return; // cycle or absurd depth — stop rather than hang on a malformed document

        if (reader.GetObject(pageRef.Number).Item1 is not PdfDictionary dict)
            return;

        // Any node with /Kids is treated as an intermediate node: its children are walked, its own
        // /Annots is ignored, and kids that aren't references are skipped.
        if (dict.Get("Kids") is PdfArray kids)
        {
            foreach (var kid in kids.Items)
                if (kid is PdfReference kidRef)
                    WalkPagesTree(reader, kidRef, depth + 1, visited, replacements, convertAnnotationsWithContents);
            return;
        }

        // A node without /Kids is handled as a leaf page.
        CollectAnnotsReplacement(reader, pageRef, dict, replacements, convertAnnotationsWithContents);
    }

    /// <summary>A leaf page: an indirect <c>/Annots</c> array is replaced as its own object, an
    /// inline one by replacing the page dictionary that holds it.</summary>
    private static void CollectAnnotsReplacement(ObjectResolver reader, PdfReference pageRef, PdfDictionary pageDict, List<PendingObject> replacements, bool convertAnnotationsWithContents)
    {
        var annots = pageDict.Get("Annots");
        if (annots is PdfReference annotsRef)
        {
            if (reader.GetObject(annotsRef.Number).Item1 is not PdfArray resolvedArray)
                return;

            // Referenced annotations inside the array are queued one by one by
            // CollectArrayReplacements; only inline changes require rewriting the array object
            // itself.
            var items = CollectArrayReplacements(reader, resolvedArray, replacements, convertAnnotationsWithContents, out var changed);
            if (changed)
            {
                replacements.Add(new PendingObject
                {
                    ObjectNumber = annotsRef.Number,
                    GenerationNumber = annotsRef.Gen,
                    Value = new PdfArray { Items = items },
                });
            }
            return;
        }

        // Anything other than a reference or an inline array, including a missing /Annots, leaves
        // the page alone.
        if (annots is not PdfArray array)
            return;

        var updatedItems = CollectArrayReplacements(reader, array, replacements, convertAnnotationsWithContents, out var anyChanged);
        if (!anyChanged)
            return;

        // The page is rebuilt with the same keys in the same order, swapping only /Annots, and
        // queued under the page's own object and generation number.
        var pageEntries = new List<KeyValuePair<string, PdfObject>>(pageDict.Pairs.Count);
        foreach (var e in pageDict.Pairs)
            pageEntries.Add(e.Key == "Annots" ? new KeyValuePair<string, PdfObject>("Annots", new PdfArray { Items = updatedItems }) : e);

        replacements.Add(new PendingObject
        {
            ObjectNumber = pageRef.Number,
            GenerationNumber = pageRef.Gen,
            Value = new PdfDictionary { Pairs = pageEntries },
        });
    }

    /// <summary>Maps each rewritable entry of an <c>/Annots</c> array. An indirect annotation is
    /// replaced as its own object; an inline one is substituted in the returned items, which sets
    /// <paramref name="changed"/>.</summary>
    private static List<PdfObject> CollectArrayReplacements(ObjectResolver reader, PdfArray array, List<PendingObject> replacements, bool convertAnnotationsWithContents, out bool changed)
    {
        changed = false;
        var updatedItems = new List<PdfObject>(array.Items.Count);
        foreach (var item in array.Items)
        {
            // A reference stays in the array as is, because the replacement reuses its object and
            // generation number; only the target object is queued.
            if (item is PdfReference itemRef)
            {
                if (reader.GetObject(itemRef.Number).Item1 is PdfDictionary annotDict)
                {
                    var mapped = ConvertStampAnnotation(annotDict, convertAnnotationsWithContents);
                    if (mapped is not null)
                    {
                        replacements.Add(new PendingObject
                        {
                            ObjectNumber = itemRef.Number,
                            GenerationNumber = itemRef.Gen,
                            Value = mapped,
                        });
                    }
                }
                updatedItems.Add(item);
                continue;
            }

            // Inline dictionaries are substituted in place and mark the container as changed;
            // other inline values pass through.
            if (item is PdfDictionary inlineDict)
            {
                var mapped = ConvertStampAnnotation(inlineDict, convertAnnotationsWithContents);
                if (mapped is not null)
                {
                    updatedItems.Add(mapped);
                    changed = true;
                    continue;
                }
            }

            updatedItems.Add(item);
        }

        return updatedItems;
    }
}
