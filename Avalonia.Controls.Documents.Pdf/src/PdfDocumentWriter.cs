using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Text;
using System.Threading;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Pdf;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

/// <summary>
/// Emits the PDF byte stream for one document: the catalog and page tree, one page per laid-out
/// page slice with its compressed content stream, a shared resources dictionary (fonts, graphics
/// states, image XObjects), the font objects of every used font (Type0/CID with an embedded
/// program, or a simple font otherwise), image and soft-mask streams, link annotations, the
/// document information dictionary, plus the cross-reference table and trailer. Object order is
/// deterministic.
/// </summary>
internal sealed class PdfDocumentWriter
{
    // 96 DIPs per inch = 72 points per inch.
    private const double DipsToPoints = 0.75;
    private const string TimestampEpoch = "D:19700101000000Z";
    private const string DeterministicId = "00112233445566778899AABBCCDDEEFF";
    private const int MaxBandPasses = 8;

    internal static readonly double DefaultPageWidth = PageMetrics.A4Width;
    internal static readonly double DefaultPageHeight = PageMetrics.A4Height;
    internal static readonly double DefaultMargin = PageMetrics.DefaultMargin;

    private readonly PdfSerializerOptions _options;
    /// <summary>
    /// Holds the whole PDF before anything reaches the caller, because the cross-reference table
    /// needs each object's byte offset as a position in this stream. Neither this stream nor
    /// _objectOffsets is ever reset, so an instance serves one Write; a second call fails in
    /// BeginObject(1).
    /// </summary>
    private readonly MemoryStream _output = new MemoryStream();
    /// <summary>
    /// Holds the byte offset of each object, indexed by object number. The leading 0 stands for the
    /// free object 0, so Count is always the number that the next BeginObject call must receive.
    /// </summary>
    private readonly List<long> _objectOffsets = new List<long> { 0L };

    public PdfDocumentWriter(PdfSerializerOptions? options = null)
    {
        // Null options fall back to a default instance, so every later _options read is non-null.
        _options = options ?? new PdfSerializerOptions();
    }

    public void Write(
        DocumentSnapshot snapshot,
        Stream output,
        CancellationToken cancellationToken = default)
    {
        cancellationToken.ThrowIfCancellationRequested();
        // An explicit page size is checked before any layout runs, so a bad value fails at once
        // instead of shaping the whole document first.
        ValidatePageSize();

        var pageSize = ResolvePageSize(snapshot.DocumentFormatting);
        var pageMargin = ResolvePageMargins(snapshot.DocumentFormatting);
        var documentGeometry = new LayoutConstraint(pageSize, pageMargin);
        var contentWidth = documentGeometry.ContentWidth;
        var bodyHeight = documentGeometry.ContentHeight;
        // A page whose margins leave less than one DIP of width or height for content is rejected
        // here for the whole document. ResolveSectionGeometry applies the same rule to each
        // section.
        if (contentWidth < 1 || bodyHeight < 1)
        {
            throw new SerializationException(
                $"Page margins leave no usable content area (page {FormatNumber(pageSize.Width)} x {FormatNumber(pageSize.Height)} DIPs, margins {pageMargin}).");
        }

        ContentFlow? shapedForLayout = null;
        // Headers and footers are resolved even when there is no body content, so the font
        // platform must be available whenever bands exist.
        if (snapshot.PageBands.Count > 0)
        {
            EnsurePlatformInitialized();
        }

        PageBandResolver bands;
        List<PageSlice> pages;
        int totalPages;
        if (snapshot.Root.Children.Count > 0)
        {
            EnsurePlatformInitialized();
            // The callback gives a section node its own page size and margins. It returns null for
            // nodes that have no page setup of their own.
            shapedForLayout = DocumentLayoutBuilder.LayoutWithConstraint(
                snapshot,
                documentGeometry,
                node => ResolveSectionGeometry(node, documentGeometry),
                cancellationToken,
                null,
                null);
            cancellationToken.ThrowIfCancellationRequested();
            bands = new PageBandResolver(snapshot, shapedForLayout, cancellationToken);
            // The band distance goes through DefaultHeaderFooterDistance, so an invalid document
            // value falls back to the policy default.
            pages = LayoutPagesWithBands(shapedForLayout, documentGeometry, bands, DefaultHeaderFooterDistance(snapshot.DocumentFormatting), out totalPages);
        }
        else
        {
            // A document with no content still gets one empty page.
            bands = new PageBandResolver(snapshot, null, cancellationToken);
            // An empty document gets one slice that spans the full body height and has no lines.
            // It carries the document geometry so the page loop can read its size and margins.
            pages = new List<PageSlice>
            {
                new PageSlice(0, bodyHeight, new List<LineLayout>(), null) { Section = documentGeometry },
            };
            totalPages = pages.Count;
        }

        var fonts = new FontEmbeddingRegistry(_options.FontEmbedding);
        var extGStates = new ExtGStateRegistry();
        var xObjects = new XObjectRegistry(_options.Document);
        var resourceWriter = new ResourceWriter(fonts, extGStates, xObjects);
        var pageContentBytes = new List<byte[]>(pages.Count);
        // Content is built one page at a time with the final total page count, so bands can print
        // page numbers. The font, state and image registries are shared with resourceWriter, and
        // they are read for object numbering only after every page has been built.
        for (var page = 0; page < pages.Count; page++)
        {
            cancellationToken.ThrowIfCancellationRequested();
            var (header, footer) = bands.ResolveBandsForPage(pages[page], page, totalPages);
            pageContentBytes.Add(Encoding.ASCII.GetBytes(resourceWriter.BuildPageContent(pages[page], header, footer)));
        }

        // Deterministic object layout.
        var pageCount = pages.Count;
        // Numbers are handed out in exactly the order the objects are emitted below, because
        // BeginObject rejects any other order. Each page gets a page object and then its content
        // stream: two pages take 3–4 and 5–6, and the shared resources dictionary then takes 7.
        var next = 3; // catalog = 1, pages tree = 2
        var pageObjects = new int[pageCount];
        var contentObjects = new int[pageCount];
        for (var i = 0; i < pageCount; i++)
        {
            pageObjects[i] = next++;
            contentObjects[i] = next++;
        }

        var resourcesObject = next++;

        var fontObjects = new List<FontResource>(fonts.Fonts.Count);
        foreach (var font in fonts.Fonts)
        {
            // The order for each font is: the font dictionary; a descendant CIDFont only when a
            // program is embedded; a descriptor always; a font file only when a program is
            // embedded; and a ToUnicode stream when there is any mapping. WriteFontObjects and
            // WriteSimpleFont emit objects in this same order.
            var objects = new FontResource(font);
            objects.FontProgramBytes = font.GetEmbeddedProgram();
            objects.FontObjectNumber = next++;
            if (objects.FontProgramBytes != null)
            {
                objects.DescendantObjectNumber = next++;
            }

            objects.DescriptorObjectNumber = next++;
            if (objects.FontProgramBytes != null)
            {
                objects.FontFileObjectNumber = next++;
            }

            // Embedded fonts use two-byte glyph codes and simple fonts use single-byte codes, so
            // each kind gets its own CMap. A null result means no ToUnicode object is numbered,
            // and the number stays 0.
            objects.ToUnicodeBytes = objects.FontProgramBytes != null
                ? BuildCidToUnicode(font)
                : BuildSimpleToUnicode(font);
            if (objects.ToUnicodeBytes != null)
            {
                objects.ToUnicodeObjectNumber = next++;
            }

            fontObjects.Add(objects);
            EmitFontDiagnostics(font);
        }

        var stateObjects = new int[extGStates.States.Count];
        for (var i = 0; i < stateObjects.Length; i++)
        {
            stateObjects[i] = next++;
        }

        var imageObjects = new int[xObjects.Images.Count];
        var maskObjects = new int[xObjects.Images.Count];
        for (var i = 0; i < imageObjects.Length; i++)
        {
            imageObjects[i] = next++;
            // A value of 0 marks an image without a soft mask. Otherwise the mask takes the number
            // right after its image, which matches the image-then-mask emission order.
            maskObjects[i] = xObjects.Images[i].SoftMask == null ? 0 : next++;
        }

        var annotationsPerPage = new int[pageCount][];
        for (var page = 0; page < pageCount; page++)
        {
            // Each page gets one link annotation per box, numbered page by page in box order.
            annotationsPerPage[page] = new int[pages[page].Boxes.Count];
            for (var i = 0; i < annotationsPerPage[page].Length; i++)
            {
                annotationsPerPage[page][i] = next++;
            }
        }

        // The information dictionary takes the last number and is written just before the trailer.
        var infoObject = next++;

        // Emit.
        WriteHeader();
        BeginObject(1);
        Ascii("<< /Type /Catalog /Pages 2 0 R");
        // /Lang is added only when the language option is non-empty.
        if (_options.Language is { Length: > 0 })
        {
            Ascii(" /Lang ");
            PdfString(_options.Language);
        }

        Line(" >>");
        EndObject();

        BeginObject(2);
        Ascii("<< /Type /Pages /Kids [");
        for (var i = 0; i < pageCount; i++)
        {
            if (i > 0)
            {
                Ascii(" ");
            }

            Ascii(FormattableString.Invariant($"{pageObjects[i]} 0 R"));
        }

        Line(FormattableString.Invariant($"] /Count {pageCount} >>"));
        EndObject();

        for (var page = 0; page < pageCount; page++)
        {
            // Each page takes its size from its own slice's section, so sections with different
            // page setups get different MediaBoxes. For example, 816 DIPs becomes 612 points.
            var size = pages[page].Section.PageSize;
            var widthPt = size.Width * DipsToPoints;
            var heightPt = size.Height * DipsToPoints;
            BeginObject(pageObjects[page]);
            // Every page refers to the same resources dictionary, which lists every font, state
            // and image registered while content was built.
            Ascii(FormattableString.Invariant($"<< /Type /Page /Parent 2 0 R /MediaBox [0 0 {FormatNumber(widthPt)} {FormatNumber(heightPt)}] /Resources {resourcesObject} 0 R /Contents {contentObjects[page]} 0 R"));
            if (annotationsPerPage[page].Length != 0)
            {
                Ascii(" /Annots [");
                for (var i = 0; i < annotationsPerPage[page].Length; i++)
                {
                    if (i > 0)
                    {
                        Ascii(" ");
                    }

                    Ascii(FormattableString.Invariant($"{annotationsPerPage[page][i]} 0 R"));
                }

                Ascii("]");
            }

            Line(" >>");
            EndObject();
            // The content stream is written directly after its page object, which keeps the
            // numbering reserved above.
            WriteStream(contentObjects[page], FlateCompress(pageContentBytes[page]), "/Filter /FlateDecode");
        }

        // Resources: paint fonts by tag, image XObjects.
        BeginObject(resourcesObject);
        Ascii("<< /Font <<");
        foreach (var objects in fontObjects)
        {
            Ascii(FormattableString.Invariant($" /{objects.Font.ResourceName} {objects.FontObjectNumber} 0 R"));
        }

        Ascii(" >> /ExtGState <<");
        for (var i = 0; i < stateObjects.Length; i++)
        {
            // Item1 is the resource name that content streams use; Item2 is the alpha value
            // written into the state object below.
            Ascii(FormattableString.Invariant($" /{extGStates.States[i].Item1} {stateObjects[i]} 0 R"));
        }

        Ascii(" >> /XObject <<");
        for (var i = 0; i < imageObjects.Length; i++)
        {
            Ascii(FormattableString.Invariant($" /{xObjects.Images[i].Name} {imageObjects[i]} 0 R"));
        }

        Line(" >> >>");
        EndObject();

        foreach (var objects in fontObjects)
        {
            WriteFontObjects(objects);
        }

        for (var i = 0; i < stateObjects.Length; i++)
        {
            BeginObject(stateObjects[i]);
            var stateValue = ExtGStateRegistry.FormatDecimal(extGStates.States[i].Item2);
            // The same value is used for both fill alpha (/ca) and stroke alpha (/CA).
            Line(FormattableString.Invariant($"<< /Type /ExtGState /ca {stateValue} /CA {stateValue} >>"));
            EndObject();
        }

        for (var i = 0; i < imageObjects.Length; i++)
        {
            var image = xObjects.Images[i];
            var dictionaryCore = FormattableString.Invariant($"/Type /XObject /Subtype /Image /Width {image.Width} /Height {image.Height} /ColorSpace /DeviceRGB /BitsPerComponent 8");
            if (maskObjects[i] != 0)
            {
                dictionaryCore += FormattableString.Invariant($" /SMask {maskObjects[i]} 0 R");
            }

            // Pass-through image data is stored unchanged under DCTDecode. Any other image is
            // treated as raw 8-bit RGB samples and compressed with Flate.
            if (image.PassThrough)
            {
                WriteStream(imageObjects[i], image.Data, dictionaryCore + " /Filter /DCTDecode");
            }
            else
            {
                WriteStream(imageObjects[i], FlateCompress(image.Data), dictionaryCore + " /Filter /FlateDecode");
            }

            if (maskObjects[i] != 0 && image.SoftMask != null)
            {
                // The alpha channel becomes a separate 8-bit gray image with the same dimensions,
                // linked from its image through /SMask.
                var alphaCore = FormattableString.Invariant($"/Type /XObject /Subtype /Image /Width {image.Width} /Height {image.Height} /ColorSpace /DeviceGray /BitsPerComponent 8 /Filter /FlateDecode");
                WriteStream(maskObjects[i], FlateCompress(image.SoftMask), alphaCore);
            }
        }

        for (var page = 0; page < pageCount; page++)
        {
            var slice = pages[page];
            for (var i = 0; i < annotationsPerPage[page].Length; i++)
            {
                var link = slice.Boxes[i];
                var margin = slice.Section.Margin;
                var pageHeight = slice.Section.PageSize.Height;
                // PDF user space starts at the bottom left and is measured in points. Horizontal
                // positions add the left margin, while vertical ones are measured down from the
                // page top and then flipped. Subtracting slice.Top makes the bounds relative to
                // the slice. For example, with page height 1000, ContentTop 96, Top 500 and a link
                // spanning Y 520 to 540, top is (1000-96-20)*0.75=663 and bottom is 648.
                var left = (margin.Left + link.Bounds.X) * DipsToPoints;
                var right = (margin.Left + link.Bounds.Right) * DipsToPoints;
                var top = (pageHeight - slice.ContentTop - (link.Bounds.Y - slice.Top)) * DipsToPoints;
                var bottom = (pageHeight - slice.ContentTop - (link.Bounds.Bottom - slice.Top)) * DipsToPoints;
                BeginObject(annotationsPerPage[page][i]);
                // /Rect is written as lower-left x, lower-left y, upper-right x, upper-right y.
                // /Border [0 0 0] hides the outline of the link box.
                Ascii(FormattableString.Invariant($"<< /Type /Annot /Subtype /Link /Rect [{FormatNumber(left)} {FormatNumber(bottom)} {FormatNumber(right)} {FormatNumber(top)}] /Border [0 0 0] /A << /Type /Action /S /URI /URI "));
                WriteUriString(link.Uri);
                Line(" >> >>");
                EndObject();
            }
        }

        {
            BeginObject(infoObject);
            Ascii("<< /Producer ");
            PdfString("Avalonia.Controls.Documents.Serialization.Pdf");
            Ascii(" /CreationDate ");
            // Byte-deterministic mode stamps an epoch constant; otherwise the current UTC time.
            string creationDate = _options.Deterministic
                ? TimestampEpoch
                : "D:" + DateTimeOffset.UtcNow.ToString("yyyyMMddHHmmss", CultureInfo.InvariantCulture) + "Z";
            PdfString(creationDate);
            // WriteInfoEntry skips null or empty values, so unset metadata adds no keys.
            WriteInfoEntry("/Title", _options.Title);
            WriteInfoEntry("/Author", _options.Author);
            WriteInfoEntry("/Subject", _options.Subject);
            WriteInfoEntry("/Keywords", _options.Keywords);
            Line(" >>");
            EndObject();
        }

        WriteTrailer(catalog: 1, info: infoObject);
        // The buffer is rewound before the copy. The caller's stream is flushed but left open.
        _output.Position = 0;
        _output.CopyTo(output);
        output.Flush();
    }

    private void WriteFontObjects(FontResource resource)
    {
        // Without an embedded program, the font takes the simple single-byte path, for which no
        // descendant or font file numbers were allocated.
        if (resource.FontProgramBytes == null)
        {
            WriteSimpleFont(resource);
            return;
        }

        var font = resource.Font;
        var baseFont = font.GetBaseFontName();
        var isCff = font.IsCff;
        BeginObject(resource.FontObjectNumber);
        // With Identity-H, the two-byte codes in content streams are used directly as CIDs.
        Ascii(FormattableString.Invariant($"<< /Type /Font /Subtype /Type0 /BaseFont /{baseFont} /Encoding /Identity-H /DescendantFonts [{resource.DescendantObjectNumber} 0 R]"));
        if (resource.ToUnicodeObjectNumber != 0)
        {
            Ascii(FormattableString.Invariant($" /ToUnicode {resource.ToUnicodeObjectNumber} 0 R"));
        }

        Line(" >>");
        EndObject();

        BeginObject(resource.DescendantObjectNumber);
        // CFF outlines become CIDFontType0 with FontFile3 and /Subtype /OpenType. Other outlines
        // become CIDFontType2 with /CIDToGIDMap /Identity, so each CID equals the glyph index, and
        // with FontFile2. /DW 1000 gives the width for any CID missing from /W.
        var subtype = isCff ? "CIDFontType0" : "CIDFontType2";
        Ascii(FormattableString.Invariant($"<< /Type /Font /Subtype /{subtype} /BaseFont /{baseFont} /CIDSystemInfo << /Registry (Adobe) /Ordering (Identity) /Supplement 0 >> /FontDescriptor {resource.DescriptorObjectNumber} 0 R /DW 1000"));
        WriteCidWidths(font);
        if (!isCff)
        {
            Ascii(" /CIDToGIDMap /Identity");
        }

        Line(" >>");
        EndObject();

        var metrics = font.GetMetrics(true);
        BeginObject(resource.DescriptorObjectNumber);
        Ascii(FormattableString.Invariant($"<< /Type /FontDescriptor /FontName /{baseFont} /Flags {metrics.Flags} /FontBBox [{FormatNumber(metrics.XMin)} {FormatNumber(metrics.YMin)} {FormatNumber(metrics.XMax)} {FormatNumber(metrics.YMax)}] /ItalicAngle {FormatNumber(metrics.ItalicAngle)} /Ascent {FormatNumber(metrics.Ascent)} /Descent {FormatNumber(metrics.Descent)} /CapHeight {FormatNumber(metrics.CapHeight)} /StemV {metrics.StemV}"));
        if (resource.FontFileObjectNumber != 0)
        {
            var fontFileKey = isCff ? "FontFile3" : "FontFile2";
            Ascii(FormattableString.Invariant($" /{fontFileKey} {resource.FontFileObjectNumber} 0 R"));
        }

        Line(" >>");
        EndObject();

        if (resource.FontFileObjectNumber != 0 && resource.FontProgramBytes != null)
        {
            // /Length1 is the uncompressed program size, while WriteStream's /Length is the
            // compressed size. A 40000-byte program gives /Length1 40000 whatever it compresses
            // to.
            var entries = !isCff
                ? FormattableString.Invariant($"/Filter /FlateDecode /Length1 {resource.FontProgramBytes.Length}")
                : "/Filter /FlateDecode /Subtype /OpenType";
            WriteStream(resource.FontFileObjectNumber, FlateCompress(resource.FontProgramBytes), entries);
        }

        if (resource.ToUnicodeObjectNumber != 0 && resource.ToUnicodeBytes != null)
        {
            // ToUnicode CMaps are written without a filter.
            WriteStream(resource.ToUnicodeObjectNumber, resource.ToUnicodeBytes, null);
        }
    }

    private void WriteSimpleFont(FontResource resource)
    {
        var font = resource.Font;
        var baseFont = font.GetBaseFontName();
        BeginObject(resource.FontObjectNumber);
        // The simple-font descriptor written below has no font file entry, so the face is named
        // but not embedded.
        Ascii(FormattableString.Invariant($"<< /Type /Font /Subtype /{(font.IsCff ? "Type1" : "TrueType")} /BaseFont /{baseFont}"));
        WriteSimpleWidths(font);
        WriteSimpleEncoding(font);
        Ascii(FormattableString.Invariant($" /FontDescriptor {resource.DescriptorObjectNumber} 0 R"));
        if (resource.ToUnicodeObjectNumber != 0)
        {
            Ascii(FormattableString.Invariant($" /ToUnicode {resource.ToUnicodeObjectNumber} 0 R"));
        }

        Line(" >>");
        EndObject();

        var metrics = font.GetMetrics(false);
        BeginObject(resource.DescriptorObjectNumber);
        Ascii(FormattableString.Invariant($"<< /Type /FontDescriptor /FontName /{baseFont} /Flags {metrics.Flags} /FontBBox [{FormatNumber(metrics.XMin)} {FormatNumber(metrics.YMin)} {FormatNumber(metrics.XMax)} {FormatNumber(metrics.YMax)}] /ItalicAngle {FormatNumber(metrics.ItalicAngle)} /Ascent {FormatNumber(metrics.Ascent)} /Descent {FormatNumber(metrics.Descent)} /CapHeight {FormatNumber(metrics.CapHeight)} /StemV {metrics.StemV} >>\n"));
        EndObject();

        if (resource.ToUnicodeObjectNumber != 0 && resource.ToUnicodeBytes != null)
        {
            WriteStream(resource.ToUnicodeObjectNumber, resource.ToUnicodeBytes, null);
        }
    }

    private void WriteSimpleWidths(FontProgram font)
    {
        // The first and last keys met while enumerating SingleByteGlyphs become /FirstChar and
        // /LastChar. Every code between them gets a GetWidth entry, including codes with no glyph:
        // keys 65 and 67 produce widths for 65, 66 and 67. Nothing is written when there are no
        // glyphs.
        byte firstChar = 0;
        byte lastChar = 0;
        var any = false;
        foreach (var entry in font.SingleByteGlyphs)
        {
            if (!any)
            {
                firstChar = entry.Key;
            }

            lastChar = entry.Key;
            any = true;
        }

        if (!any)
        {
            return;
        }

        Ascii(FormattableString.Invariant($" /FirstChar {firstChar} /LastChar {lastChar} /Widths ["));
        // The loop variable is an int so that a last code of 255 can end the loop; a byte counter
        // would wrap to 0 and never stop.
        for (int code = firstChar; code <= lastChar; code++)
        {
            Ascii(" ");
            Ascii(font.GetWidth((byte)code).ToString(CultureInfo.InvariantCulture));
        }

        Ascii(" ]");
    }

    private void WriteSimpleEncoding(FontProgram font)
    {
        // Only codes whose assigned code point differs from the Win1252 decoding of that code are
        // listed under /Differences; every other code keeps the WinAnsiEncoding meaning.
        Ascii(" /Encoding << /Type /Encoding /BaseEncoding /WinAnsiEncoding");
        var differences = new List<KeyValuePair<byte, int>>();
        foreach (var entry in font.SingleByteGlyphs)
        {
            if (Win1252Codec.DecodeWin1252(entry.Key) != entry.Value.CodePoint)
            {
                differences.Add(new KeyValuePair<byte, int>(entry.Key, entry.Value.CodePoint));
            }
        }

        if (differences.Count > 0)
        {
            Ascii(" /Differences [");
            // Starting at -2 makes the first difference always get an explicit code, even code 0.
            // Consecutive codes share one starting number: 128, 129 and 131 produce " 128 /x /y
            // 131 /z".
            var previous = -2;
            foreach (var difference in differences)
            {
                if (difference.Key != previous + 1)
                {
                    Ascii(FormattableString.Invariant($" {difference.Key}"));
                }

                Ascii(" /" + Win1252Codec.FormatUnicodeEscape(difference.Value));
                previous = difference.Key;
            }

            Ascii(" ]");
        }

        Ascii(" >>");
    }

    private void WriteCidWidths(FontProgram font)
    {
        // Runs of consecutive CIDs share one width array. (3,500), (4,600), (7,250) becomes " /W [
        // 3 [500 600] 7 [250] ]". Only entries that are next to each other in list order are
        // merged. An empty list writes no /W, leaving /DW for all glyphs.
        var widths = font.GetCidWidths();
        if (widths.Count == 0)
        {
            return;
        }

        Ascii(" /W [");
        for (var i = 0; i < widths.Count; i++)
        {
            var start = i;
            while (i + 1 < widths.Count && widths[i + 1].Item1 == widths[i].Item1 + 1)
            {
                i++;
            }

            Ascii(FormattableString.Invariant($" {widths[start].Item1} ["));
            for (var j = start; j <= i; j++)
            {
                if (j > start)
                {
                    Ascii(" ");
                }

                Ascii(widths[j].Item2.ToString(CultureInfo.InvariantCulture));
            }

            Ascii("]");
        }

        Ascii(" ]");
    }

    private static byte[]? BuildCidToUnicode(FontProgram font)
    {
        var entries = new List<(string, string)>();
        foreach (var entry in font.GlyphText)
        {
            if (!string.IsNullOrEmpty(entry.Value))
            {
                // Glyph ids are written as four hex digits to fit the two-byte codespace. Entries
                // with no text are skipped.
                entries.Add((entry.Key.ToString("X4", CultureInfo.InvariantCulture), entry.Value));
            }
        }

        return BuildToUnicodeCMap(entries, "<0000> <FFFF>");
    }

    private static byte[]? BuildSimpleToUnicode(FontProgram font)
    {
        var entries = new List<(string, string)>();
        foreach (var entry in font.SingleByteGlyphs)
        {
            // Each single-byte code maps to exactly one code point. char.ConvertFromUtf32 throws
            // for surrogate or out-of-range values.
            entries.Add((entry.Key.ToString("X2", CultureInfo.InvariantCulture), char.ConvertFromUtf32(entry.Value.CodePoint)));
        }

        return BuildToUnicodeCMap(entries, "<00> <FF>");
    }

    private static byte[]? BuildToUnicodeCMap(List<(string, string)> entries, string codeSpaceRange)
    {
        // Returning null when there is nothing to map tells the caller to allocate no ToUnicode
        // object.
        if (entries.Count == 0)
        {
            return null;
        }

        var sb = new StringBuilder(256 + entries.Count * 24);
        sb.Append("/CIDInit /ProcSet findresource begin\n12 dict begin\nbegincmap\n");
        sb.Append("/CIDSystemInfo << /Registry (Adobe) /Ordering (UCS) /Supplement 0 >> def\n");
        sb.Append("/CMapName /Adobe-Identity-UCS def\n/CMapType 2 def\n");
        sb.Append("1 begincodespacerange\n").Append(codeSpaceRange).Append("\nendcodespacerange\n");
        // Mappings are written in blocks of at most 100 bfchar entries: 250 entries give blocks of
        // 100, 100 and 50.
        for (var offset = 0; offset < entries.Count; offset += 100)
        {
            var count = Math.Min(100, entries.Count - offset);
            sb.Append(count.ToString(CultureInfo.InvariantCulture)).Append(" beginbfchar\n");
            for (var i = 0; i < count; i++)
            {
                var (code, text) = entries[offset + i];
                sb.Append('<').Append(code).Append("> <");
                foreach (var c in text)
                {
                    // The target text is written as UTF-16 code units, four hex digits each. "fi"
                    // becomes <00660069>, and a character above U+FFFF becomes a surrogate pair of
                    // eight digits.
                    sb.Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
                }

                sb.Append(">\n");
            }

            sb.Append("endbfchar\n");
        }

        sb.Append("endcmap\nCMapName currentdict /CMap defineresource pop\nend\nend\n");
        return Encoding.ASCII.GetBytes(sb.ToString());
    }

    private void EmitFontDiagnostics(FontProgram font)
    {
        // Nothing is computed without a callback. Each font reports at most one not-embedded
        // message, at most one exhausted-encoding message, and one message for each fidelity note.
        var diagnostics = _options.Diagnostics;
        if (diagnostics == null)
        {
            return;
        }

        var reason = font.NotEmbeddedReason;
        if (reason != null)
        {
            diagnostics(new PdfDiagnostic(PdfDiagnosticKind.FontNotEmbedded, reason + "; viewers substitute a locally available face."));
        }

        if (font.EncodingExhausted)
        {
            diagnostics(new PdfDiagnostic(PdfDiagnosticKind.EncodingExhausted, "'" + font.GlyphTypeface.FamilyName + "' uses more than 255 characters without an embedded font program; the characters past that limit were dropped."));
        }

        foreach (var note in font.GetFidelityNotes())
        {
            diagnostics(new PdfDiagnostic(PdfDiagnosticKind.FontFidelity, note));
        }
    }

    private void ValidatePageSize()
    {
        if (_options.PageSize is not { } size)
        {
            return;
        }

        // NaN, infinity, zero or a negative value on either axis is rejected. A null option means
        // there is nothing to check.
        if (!double.IsFinite(size.Width) || size.Width <= 0 || !double.IsFinite(size.Height) || size.Height <= 0)
        {
            throw new SerializationException(FormattableString.Invariant(
                $"PdfSerializerOptions.PageSize must be finite and greater than zero on both axes, but is {size.Width} x {size.Height} DIPs."));
        }
    }

    internal Size ResolvePageSize(DocumentFormatting formatting)
    {
        // An explicit option size wins outright. Otherwise each axis on its own uses the
        // document's fixed size only when it is flagged fixed, finite and greater than 1, and
        // falls back to the A4 default in every other case.
        if (_options.PageSize is { } size)
        {
            return size;
        }

        var width = formatting.IsPageWidthFixed && formatting.PageWidth is { } fixedWidth && double.IsFinite(fixedWidth) && fixedWidth > 1
            ? fixedWidth
            : DefaultPageWidth;
        var height = formatting.IsPageHeightFixed && formatting.PageHeight is { } fixedHeight && double.IsFinite(fixedHeight) && fixedHeight > 1
            ? fixedHeight
            : DefaultPageHeight;
        return new Size(width, height);
    }

    internal Thickness ResolvePageMargins(DocumentFormatting formatting)
    {
        // Option margins replace the document padding entirely. Each side is sanitized separately,
        // and when neither is set every side gets DefaultMargin.
        var margins = _options.Margins ?? formatting.PagePadding;
        return margins is { } value ? SanitizeThickness(value) : new Thickness(DefaultMargin);
    }

    private static Thickness SanitizeThickness(Thickness value)
    {
        return new Thickness(
            SanitizeDimension(value.Left),
            SanitizeDimension(value.Top),
            SanitizeDimension(value.Right),
            SanitizeDimension(value.Bottom));
    }

    private static double DefaultHeaderFooterDistance(DocumentFormatting formatting)
    {
        // A missing, NaN, infinite or negative distance falls back to the policy default. Zero is
        // kept.
        return formatting.PageBandDistance is { } distance && double.IsFinite(distance) && distance >= 0
            ? distance
            : PageBandPolicy.DefaultDistance;
    }

    internal static List<PageSlice> LayoutPagesWithBands(
        ContentFlow flow,
        LayoutConstraint constraint,
        PageBandResolver bands,
        double distance,
        out int totalPages)
    {
        // Bands that show the page count depend on the number of pages, which in turn depends on
        // how much room the bands take. The loop lays out with an assumed count and repeats with
        // the actual count until the two agree, no page-number bands exist, or the pass cap is
        // reached. For example, assuming 1 yields 3 pages; laying out again with 3 yields 3, which
        // is accepted.
        var assumedCount = 1;
        List<PageSlice> pages;
        var pass = 0;
        while (true)
        {
            // This copy, declared inside the loop, is what the lambda captures, so the margin
            // provider sees this pass's assumption and not a later change to assumedCount.
            var count = assumedCount;
            pages = PageLayoutEngine.LayoutPages(
                flow,
                constraint,
                new PageLayoutEngine.PageMarginProvider((pageIndex, firstLine, geometry) =>
                    bands.MeasureBandExtents(pageIndex, firstLine, geometry, count, distance)));
            // totalPages reports the count assumed during the final layout. It differs from
            // pages.Count only when the pass cap ends the loop.
            totalPages = count;
            if (!bands.HasPageNumberBands || pages.Count == count || pass >= MaxBandPasses)
            {
                break;
            }

            assumedCount = pages.Count;
            pass++;
        }

        return pages;
    }

    private LayoutConstraint? ResolveSectionGeometry(SnapshotNode node, LayoutConstraint documentGeometry)
    {
        // Nodes that are not sections, and sections with an empty page setup, get null.
        if (node is not SectionSnapshotNode section || section.PageSetup.IsEmpty)
        {
            return null;
        }

        var setup = section.PageSetup;
        Size pageSize;
        // An option page size overrides every section. Otherwise each axis is checked as at
        // document level, but the fallback is the document geometry's size, not A4.
        if (_options.PageSize is { } optionSize)
        {
            pageSize = optionSize;
        }
        else
        {
            var width = setup.PageWidth is { } setupWidth && double.IsFinite(setupWidth) && setupWidth > 1
                ? setupWidth
                : documentGeometry.PageSize.Width;
            var height = setup.PageHeight is { } setupHeight && double.IsFinite(setupHeight) && setupHeight > 1
                ? setupHeight
                : documentGeometry.PageSize.Height;
            pageSize = new Size(width, height);
        }

        // Option margins override the section padding. When neither is set, the section inherits
        // the document geometry's margins.
        var margins = _options.Margins ?? setup.PagePadding;
        var pageMargin = margins is { } value ? SanitizeThickness(value) : documentGeometry.Margin;
        var geometry = new LayoutConstraint(pageSize, pageMargin);
        if (geometry.ContentWidth < 1 || geometry.ContentHeight < 1)
        {
            throw new SerializationException(
                $"A section's page margins leave no usable content area (page {FormatNumber(pageSize.Width)} x {FormatNumber(pageSize.Height)} DIPs, margins {pageMargin}).");
        }

        return geometry;
    }

    private static void EnsurePlatformInitialized()
    {
        try
        {
            // Reading FontManager.Current throws when no platform is set up. The exception is
            // wrapped with guidance on how to run the export.
            _ = FontManager.Current;
        }
        catch (Exception ex)
        {
            throw new InvalidOperationException(
                "PDF export requires an initialized Avalonia platform (font manager and text shaper). Run inside an Avalonia application, or initialize a headless platform before exporting.",
                ex);
        }
    }

    private void WriteHeader()
    {
        Ascii("%PDF-1.7\n");
        _output.Write(new byte[] { 37, 226, 227, 207, 211, 10 });
    }

    private void BeginObject(int number)
    {
        // This check keeps the emission order equal to the numbering plan. The offset is recorded
        // before the "N 0 obj" header so that the xref entry points at that header.
        if (number != _objectOffsets.Count)
        {
            throw new InvalidOperationException($"PDF objects must be written in order; expected {_objectOffsets.Count}, got {number}.");
        }

        _objectOffsets.Add(_output.Position);
        Ascii(FormattableString.Invariant($"{number} 0 obj\n"));
    }

    private void EndObject() => Ascii("endobj\n");

    private void WriteStream(int number, byte[] data, string? entries)
    {
        BeginObject(number);
        Ascii("<< ");
        if (!string.IsNullOrEmpty(entries))
        {
            Ascii(entries);
            Ascii(" ");
        }

        // /Length is the byte count of data exactly as written, which for filtered streams is the
        // compressed size.
        Ascii(FormattableString.Invariant($"/Length {data.Length} >>\nstream\n"));
        _output.Write(data);
        Ascii("\nendstream\n");
        EndObject();
    }

    private static byte[] FlateCompress(byte[] data)
    {
        using (var buffer = new MemoryStream())
        {
            // ZLibStream wraps deflate data in the zlib header and checksum that FlateDecode
            // expects. Disposing it before ToArray flushes the final block, and leaveOpen keeps
            // the buffer readable afterwards.
            using (var zlib = new ZLibStream(buffer, CompressionLevel.Optimal, leaveOpen: true))
            {
                zlib.Write(data);
            }

            return buffer.ToArray();
        }
    }

    private void Line(string text) => Ascii(text + "\n");

    private void WriteInfoEntry(string key, string? text)
    {
        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        Ascii(" " + key + " ");
        PdfString(text!);
    }

    private void WriteTrailer(int catalog, int info)
    {
        var xrefOffset = _output.Position;
        var count = _objectOffsets.Count;
        Ascii(FormattableString.Invariant($"xref\n0 {count}\n"));
        // The table covers objects 0 to count-1, with object 0 free at generation 65535. Each
        // entry is exactly 20 bytes with a ten-digit offset: offset 15 gives "0000000015 00000 n
        // \n".
        Ascii("0000000000 65535 f \n");
        for (var i = 1; i < count; i++)
        {
            Ascii(FormattableString.Invariant($"{_objectOffsets[i]:D10} 00000 n \n"));
        }

        // Both halves of /ID are the same value. Outside deterministic mode the value is a new
        // GUID as 32 uppercase hex digits.
        var id = _options.Deterministic
            ? DeterministicId
            : Guid.NewGuid().ToString("N").ToUpperInvariant();
        Ascii(FormattableString.Invariant($"trailer\n<< /Size {count} /Root {catalog} 0 R /Info {info} 0 R /ID [<{id}> <{id}>] >>\n"));
        // startxref gives the offset of the "xref" keyword, captured before the table was written.
        Ascii(FormattableString.Invariant($"startxref\n{xrefOffset}\n%%EOF\n"));
    }

    // URI string: UTF-8 bytes in parentheses; spaces, control and non-ASCII bytes are percent-encoded.
    private void WriteUriString(string value)
    {
        var sb = new StringBuilder(value.Length + 8);
        sb.Append('(');
        foreach (var b in Encoding.UTF8.GetBytes(value))
        {
            // Bytes 0 to 32, which include space, and all bytes above 126 are percent-encoded: "a
            // b/é" becomes (a%20b/%C3%A9).
            if (b <= 32 || b > 126)
            {
                sb.Append('%').Append(b.ToString("X2", CultureInfo.InvariantCulture));
                continue;
            }

            var c = (char)b;
            // Parentheses and backslash delimit and escape literal strings, so they get a leading
            // backslash.
            if (c is '(' or ')' or '\\')
            {
                sb.Append('\\');
            }

            sb.Append(c);
        }

        sb.Append(')');
        Ascii(sb.ToString());
    }

    // PDF text string: printable ASCII in parentheses; anything else as UTF-16BE hex with the FEFF
    // byte order mark in angle brackets.
    private void PdfString(string value)
    {
        var printable = true;
        foreach (var c in value)
        {
            // One character outside the range from space to tilde forces the hex form for the
            // whole string. "Café" becomes <FEFF00430061006600E9>; a character above U+FFFF is
            // written as its surrogate pair.
            if (c < ' ' || c > '~')
            {
                printable = false;
                break;
            }
        }

        if (printable)
        {
            var sb = new StringBuilder(value.Length + 2);
            sb.Append('(');
            foreach (var c in value)
            {
                // Parentheses and backslash are escaped so the literal string stays balanced.
                if (c is '(' or ')' or '\\')
                {
                    sb.Append('\\');
                }

                sb.Append(c);
            }

            sb.Append(')');
            Ascii(sb.ToString());
            return;
        }

        var hex = new StringBuilder(value.Length * 4 + 6);
        hex.Append("<FEFF");
        foreach (var c in value)
        {
            hex.Append(((int)c).ToString("X4", CultureInfo.InvariantCulture));
        }

        hex.Append('>');
        Ascii(hex.ToString());
    }

    /// <summary>
    /// At most three decimals are kept, trailing zeros are dropped and the invariant '.' is used:
    /// 612.0 gives "612" and 1.23456 gives "1.235".
    /// </summary>
    private static string FormatNumber(double value) => value.ToString("0.###", CultureInfo.InvariantCulture);

    private void Ascii(string text)
    {
        // Encoding.ASCII turns any non-ASCII character into '?', so text that may hold such
        // characters must first pass through PdfString or WriteUriString.
        var bytes = Encoding.ASCII.GetBytes(text);
        _output.Write(bytes);
    }

    internal static double SanitizeDimension(double value)
    {
        // Writing !(value >= 0) also catches NaN. Negative and non-finite sides become
        // DefaultMargin, and zero is kept.
        if (!double.IsFinite(value) || !(value >= 0))
        {
            return DefaultMargin;
        }

        return value;
    }

    /// <summary>
    /// An object number stays 0 when that object was not allocated for the font. Real numbers start
    /// at 3, so 0 can never be mistaken for one.
    /// </summary>
    private sealed class FontResource
    {
        private readonly FontProgram _font;

        public int FontObjectNumber;
        public int DescendantObjectNumber;
        public int DescriptorObjectNumber;
        public int FontFileObjectNumber;
        public int ToUnicodeObjectNumber;
        public byte[]? FontProgramBytes;
        public byte[]? ToUnicodeBytes;

        public FontResource(FontProgram font)
        {
            _font = font;
        }

        public FontProgram Font => _font;
    }
}
