/*
 * Converts a document snapshot to RTF in two passes. Prepare walks the main content and every page
 * band. It fills the font list, the color list and one list definition per list node, and stores
 * the resulting indices on the nodes as format metadata. The font, color and list tables are then
 * written from those lists ahead of the body, so the indices used in the content match them. Page
 * bands become header and footer groups, and later sections write only the bands that differ from
 * those already emitted. Runs are written against a RunState holding the last emitted character
 * formatting, so only changed control words are written.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using System.Threading;
using Avalonia;
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization;
using Avalonia.Controls.Documents.Serialization.Rtf;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;

/// <summary>
/// Генератор RTF (Rich Text Format) с поддержкой метаданных Avalonia.
/// </summary>
internal sealed partial class RtfWriter
{
    /// <summary>
    /// Fifteen twips per DIP, because 1440 twips and 96 DIPs both make one inch; used when scaling
    /// letter spacing.
    /// </summary>
    private const double TwipsPerDip = 15d;
    /// <summary>
    /// Bytes per hex line in picture data, so each line holds 128 hex digits.
    /// </summary>
    private const int HexLineLength = 64;
    private const double DefaultPageWidthDips = 793.7007874015749d;
    private const double LegacyContentWidthDips = 601.7007874015749d;
    private readonly StreamWriter _writer;
    private readonly bool _leaveOpen;
    /// <summary>
    /// Maps a font name to its position in _fontList, which is the number written after \f.
    /// </summary>
    private readonly Dictionary<string, int> _fontIndices;
    /// <summary>
    /// Maps a color to its 1-based color table index; position i in _uniqueColors is index i+1,
    /// because entry 0 is the empty auto entry.
    /// </summary>
    private readonly Dictionary<uint, int> _colorIndices;
    private readonly List<string> _fontList;
    private readonly List<uint> _uniqueColors;
    /// <summary>
    /// List definitions in creation order; a definition's position plus one equals its OverrideId.
    /// </summary>
    private readonly List<ListDefinition> _listStyleMappings;
    private readonly RtfTraceSink? _trace;
    private readonly DocumentSerializerOptions _options;
    private Dictionary<SnapshotNode, double>? _availableWidthByNode;
    private CancellationToken _cancellationToken;
    private int _defaultFontIndex;
    /// <summary>
    /// Count of plain characters waiting in _textBuffer; it is back at zero after every
    /// WriteRtfString call.
    /// </summary>
    private int _textBufferPos;
    /// <summary>
    /// Band indices last written for each header/footer slot, compared against by
    /// WriteSectionPageBands.
    /// </summary>
    private EffectiveBands _emittedPageBands;
    /// <summary>
    /// Snapshot being written, set in Prepare; used for first-root and even-page checks.
    /// </summary>
    private DocumentSnapshot? _documentSnapshot;
    private readonly char[] _textBuffer = new char[256];
    private readonly char[] _digitBuf = new char[16];

    private static readonly PageBandRole[] s_splitRoles = [PageBandRole.Header, PageBandRole.Footer];
    /// <summary>
    /// Order in which the document-wide header and footer groups are written.
    /// </summary>
    private static readonly (PageBandRole Role, PageBandRule Rule)[] s_splitHeaderFooterSlots =
    [
        (PageBandRole.Header, PageBandRule.All),
        (PageBandRole.Header, PageBandRule.FirstPage),
        (PageBandRole.Header, PageBandRule.EvenPages),
        (PageBandRole.Footer, PageBandRule.All),
        (PageBandRole.Footer, PageBandRule.FirstPage),
        (PageBandRole.Footer, PageBandRule.EvenPages)
    ];
    private static readonly char[] s_hexChars = "0123456789abcdef".ToCharArray();
    private static readonly ToggleState[] s_toggleStates = [default, ToggleState.On];

    /// <summary>
    /// Puts a color at a fixed 1-based index taken from border metadata instead of appending it.
    /// Gaps below that index are filled with opaque black, and an entry already at the index is
    /// overwritten. Example: with an empty list and idx 3, two black entries are added and the
    /// color lands at list position 2, which is table index 3.
    /// </summary>
    private void CollectColorIndex(int idx, uint color)
    {
        // Nothing to do when the color already maps to exactly this index. A color mapped to a
        // different index still falls through, so it can sit at two indices, with the dictionary
        // pointing at the newer one.
        if (_colorIndices.TryGetValue(color, out int existingIdx) && existingIdx == idx)
        {
            return;
        }

        // Padding entries are not added to _colorIndices, so a later GetColorIndex for black
        // appends a separate entry.
        while (_uniqueColors.Count < idx - 1)
        {
            _uniqueColors.Add(0xFF000000);
        }

        if (_uniqueColors.Count == idx - 1)
        {
            _uniqueColors.Add(color);
            _colorIndices[color] = idx;
        }
        else
        {
            // The displaced color loses its dictionary entry only when that entry pointed at this
            // slot.
            uint old = _uniqueColors[idx - 1];
            _uniqueColors[idx - 1] = color;
            if (_colorIndices.TryGetValue(old, out int oldIdx) && oldIdx == idx)
            {
                _ = _colorIndices.Remove(old);
            }

            _colorIndices[color] = idx;
        }
    }

    /// <summary>
    /// The leading ';' writes empty entry 0, so _uniqueColors[i] is written as index i+1, as
    /// GetColorIndex hands it out. Only red, green and blue are written; alpha is dropped.
    /// </summary>
    private void WriteColorTable()
    {
        _writer.Write("{\\colortbl;");
        for (int i = 0; i < _uniqueColors.Count; i++)
        {
            Color c = Color.FromUInt32(_uniqueColors[i]);
            _writer.Write("\\red");
            WriteNum(c.R);
            _writer.Write("\\green");
            WriteNum(c.G);
            _writer.Write("\\blue");
            WriteNum(c.B);
            _writer.Write(';');
        }

        _writer.Write('}');
    }

    /// <summary>
    /// Returns the 1-based table index of a color and appends the color on first use. The new index
    /// is the list count after the add, so the first color gets 1.
    /// </summary>
    private int GetColorIndex(uint color)
    {
        if (_colorIndices.TryGetValue(color, out int index))
        {
            return index;
        }

        _uniqueColors.Add(color);
        index = _uniqueColors.Count;
        _colorIndices[color] = index;
        return index;
    }

    public RtfWriter(
        Stream stream,
        bool leaveOpen = false,
        RtfTraceSink? trace = null,
        DocumentSerializerOptions? options = null)
    {
        _writer = new StreamWriter(stream, System.Text.Encoding.ASCII, bufferSize: 8192, leaveOpen: leaveOpen);
        _leaveOpen = leaveOpen;
        _fontIndices = new Dictionary<string, int>();
        _colorIndices = new Dictionary<uint, int>();
        _fontList = new List<string>();
        _uniqueColors = new List<uint>();
        _listStyleMappings = new List<ListDefinition>();
        _trace = trace;
        _options = options ?? new DocumentSerializerOptions();
    }

    /// <summary>
    /// Кодирует снимок документа в RTF формат.
    /// </summary>
    public void WriteDocument(DocumentSnapshot snapshot, CancellationToken cancellationToken = default)
    {
        // Kept in a field so deep helpers such as WriteListItem and WritePageBandContent can check
        // for cancellation without the token being passed down.
        _cancellationToken = cancellationToken;
        // Must come first: it fills the font, color and list tables and picks the default font
        // that the header and the table writers read.
        Prepare(snapshot);

        WriteRtfHeader();
        WriteFontTable();
        WriteColorTable();
        WriteListTable();
        WriteDocumentFormatting(snapshot);
        WriteSplitHeaderFooter(snapshot);
        BuildCellWidthMap(snapshot);
        WriteDocumentContent(snapshot);
        _writer.Write("}"); // закрывающая группа
        _writer.Flush();
    }

    private void Prepare(DocumentSnapshot document)
    {
        // All tables are reset, so one writer can encode several snapshots without indices from an
        // earlier document leaking in.
        _fontList.Clear();
        _fontIndices.Clear();
        _uniqueColors.Clear();
        _colorIndices.Clear();
        _listStyleMappings.Clear();
        _defaultFontIndex = 0;
        _documentSnapshot = document;

        CollectFontsAndColors(document);
        // Header and footer contents share the body's font and color tables, so they are collected
        // as well.
        foreach (PageBandSnapshot pageBand in document.PageBands)
        {
            CollectFontsAndColors(pageBand.Content);
        }

        // Guarantee at least one font exists — without \f, RTF viewers use system default
        if (_fontList.Count == 0)
        {
            _defaultFontIndex = GetOrCreateFontIndex("Arial");
            return;
        }

        // Use the first non-Symbol font as the default
        for (int idx = 0; idx < _fontList.Count; idx++)
        {
            if (!string.Equals(_fontList[idx], "Symbol", StringComparison.OrdinalIgnoreCase))
            {
                _defaultFontIndex = idx;
                return;
            }
        }

        _defaultFontIndex = GetOrCreateFontIndex("Arial");
    }

    /// <summary>
    /// The three type checks are independent ifs, so a node matching more than one type is
    /// collected for each match.
    /// </summary>
    private void CollectFontsAndColors(DocumentSnapshot document)
    {
        foreach (SnapshotNode node in document.EnumerateNodes())
        {
            if (node is InlineSnapshotNode inline)
            {
                CollectInlineFormatting(node, inline.InlineFormatting);
            }

            if (node is BlockSnapshotNode block)
            {
                CollectBlockFormatting(node, block.BlockFormatting);
            }

            if (node is ListSnapshotNode list)
            {
                CollectListFormatting(node, list);
            }
        }
    }

    /// <summary>
    /// Returns the position of the first band with this role and rule, so a later duplicate is
    /// never chosen. Returns null when there is no match or no snapshot.
    /// </summary>
    private static int? TryResolvePageBand(
        DocumentSnapshot? documentSnapshot,
        PageBandRole role,
        PageBandRule rule)
    {
        if (documentSnapshot is null)
        {
            return null;
        }

        for (int i = 0; i < documentSnapshot.PageBands.Count; i++)
        {
            if (documentSnapshot.PageBands[i].Role == role && documentSnapshot.PageBands[i].Rule == rule)
            {
                return i;
            }
        }

        return null;
    }

    private static bool HasPageBandRule(DocumentSnapshot? documentSnapshot, PageBandRule rule)
    {
        return TryResolvePageBand(documentSnapshot, PageBandRole.Header, rule).HasValue ||
            TryResolvePageBand(documentSnapshot, PageBandRole.Footer, rule).HasValue;
    }

    /// <summary>
    /// Turns a section's band id into a position in PageBands. An absent id and an id the snapshot
    /// does not know both give null, which lets callers fall back with ??.
    /// </summary>
    private static int? TryResolveReferencedPageBand(
        DocumentSnapshot documentSnapshot,
        Guid? pageBandId)
    {
        if (!pageBandId.HasValue)
        {
            return null;
        }

        int index = documentSnapshot.IndexOfPageBand(pageBandId.Value);
        if (index < 0)
        {
            return null;
        }

        return index;
    }

    /// <summary>
    /// Compared by reference, so only the node that is the root's first child counts.
    /// </summary>
    private bool IsFirstRootElement(SnapshotNode node)
    {
        if (_documentSnapshot is not null && _documentSnapshot.Root.Children.Count > 0)
        {
            return ReferenceEquals(_documentSnapshot.Root.Children[0], node);
        }
        return false;
    }

    /// <summary>
    /// True when the section names its own first-page band, or when it is the first root child and
    /// the document has a first-page header or footer.
    /// </summary>
    private bool HasSectionSpecificFirstPage(SnapshotNode section)
    {
        if (section is SectionSnapshotNode sectionNode && sectionNode.PageBandReferences.HasFirstPage)
        {
            return true;
        }

        return IsFirstRootElement(section) && HasPageBandRule(_documentSnapshot, PageBandRule.FirstPage);
    }

    /// <summary>
    /// Picks the band index for each of the six header/footer slots of a section, or of the
    /// document start when section is null. For each role the order is: a band the section
    /// references, then a document band with the same rule, then the All band. Example: with no
    /// references, Header/All at 0 and Header/FirstPage at 2, the first root gets first = 2; a
    /// later section has hasFirstPageBands false and gets first = null.
    /// </summary>
    private EffectiveBands ResolveEffectivePageBands(
        DocumentSnapshot documentSnapshot,
        SectionSnapshotNode? section)
    {
        PageBandReferences references = section?.PageBandReferences ?? default;
        // A null section stands for the document start and counts as the first root.
        bool isFirstRoot = section is null || IsFirstRootElement(section);
        bool hasFirstPageBands = references.HasFirstPage ||
            (isFirstRoot && HasPageBandRule(documentSnapshot, PageBandRule.FirstPage));
        bool hasEvenPageBands = HasPageBandRule(documentSnapshot, PageBandRule.EvenPages);

        var result = default(EffectiveBands);
        foreach (PageBandRole role in s_splitRoles)
        {
            int? all = TryResolveReferencedPageBand(documentSnapshot, references[role, PageBandRule.All])
                ?? TryResolvePageBand(documentSnapshot, role, PageBandRule.All);
            // Document-level first-page bands apply only to the first root. Other sections with a
            // first-page reference fall back straight to the All band.
            int? first = hasFirstPageBands
                ? TryResolveReferencedPageBand(documentSnapshot, references[role, PageBandRule.FirstPage])
                    ?? (isFirstRoot ? TryResolvePageBand(documentSnapshot, role, PageBandRule.FirstPage) : null)
                    ?? all
                : null;
            // Even-page bands come only from the document, never from section references, and fall
            // back to the All band.
            int? even = hasEvenPageBands
                ? TryResolvePageBand(documentSnapshot, role, PageBandRule.EvenPages)
                    ?? all
                : null;

            result = result
                .WithBand(role, PageBandRule.All, all)
                .WithBand(role, PageBandRule.FirstPage, first)
                .WithBand(role, PageBandRule.EvenPages, even);
        }

        return result;
    }

    /// <summary>
    /// Writes the document-wide header and footer groups before the body and records them as the
    /// emitted set.
    /// </summary>
    private void WriteSplitHeaderFooter(DocumentSnapshot documentSnapshot)
    {
        EffectiveBands initialBands = ResolveEffectivePageBands(documentSnapshot, null);
        int? first = initialBands.FirstPageHeader ?? initialBands.FirstPageFooter;
        if (first.HasValue)
        {
            // \titlepg enables separate first-page headers and footers, which the headerf and
            // footerf groups written below depend on.
            _writer.Write("\\titlepg ");
        }

        foreach ((PageBandRole role, PageBandRule rule) in s_splitHeaderFooterSlots)
        {
            first = initialBands[role, rule];
            if (!first.HasValue)
            {
                continue;
            }

            int index = first.GetValueOrDefault();
            WritePageBandContent(documentSnapshot.PageBands[index].Content, ResolvePageBandKeyword(role, rule));
        }

        _emittedPageBands = initialBands;
    }

    /// <summary>
    /// In split mode, each band the section references is written as it is, with no comparison and
    /// no fallback. Otherwise the section's effective bands are compared slot by slot with those
    /// last emitted. A changed slot is rewritten, a slot that became empty gets a group holding
    /// only \par, and a first-page slot that became empty is left untouched.
    /// </summary>
    private void WriteSectionPageBands(DocumentSnapshot documentSnapshot, SnapshotNode section, bool splitMode)
    {
        SectionSnapshotNode? sectionNode = section as SectionSnapshotNode;
        if (splitMode)
        {
            PageBandReferences references = sectionNode?.PageBandReferences ?? default;
            foreach ((PageBandRole role, PageBandRule rule) in PageBandReferences.Slots)
            {
                int? index = TryResolveReferencedPageBand(
                    documentSnapshot,
                    references[role, rule]);

                if (!index.HasValue)
                {
                    continue;
                }

                WritePageBandContent(
                    documentSnapshot.PageBands[index.Value].Content,
                    ResolvePageBandKeyword(role, rule));
            }

            return;
        }

        EffectiveBands target = ResolveEffectivePageBands(documentSnapshot, sectionNode);
        foreach ((PageBandRole role, PageBandRule rule) in s_splitHeaderFooterSlots)
        {
            int? index = target[role, rule];
            int? previousIndex = _emittedPageBands[role, rule];
            // Equal indices, including both null, mean the band already in force still applies.
            if (index == previousIndex)
            {
                continue;
            }

            if (rule == PageBandRule.FirstPage && !index.HasValue)
            {
                continue;
            }

            if (index.HasValue)
            {
                int selectedIndex = index.GetValueOrDefault();
                WritePageBandContent(
                    documentSnapshot.PageBands[selectedIndex].Content,
                    ResolvePageBandKeyword(role, rule));
                continue;
            }

            // The empty group replaces the inherited header or footer with a blank paragraph.
            _writer.Write("{\\");
            _writer.Write(ResolvePageBandKeyword(role, rule));
            _writer.Write("\\par}");
        }

        _emittedPageBands = target;
    }

    /// <summary>
    /// Each band is its own RTF group. Formatting state therefore starts fresh, and anything set
    /// inside ends at the closing brace.
    /// </summary>
    private void WritePageBandContent(DocumentSnapshot documentSnapshot, string keyword)
    {
        ThrowIfCancellationRequested();
        _writer.Write("{\\");
        _writer.Write(keyword);
        _writer.Write(' ');

        RunState context = default;
        bool isFirstInlineInParagraph = true;
        WriteChildNodes(
            documentSnapshot,
            documentSnapshot.Root,
            ref context,
            ref isFirstInlineInParagraph);

        if (EndsWithParagraph(documentSnapshot.Root))
        {
            _writer.Write("\\par ");
        }

        _writer.Write('}');
    }

    /// <summary>
    /// Builds the control word name. FirstPage gives headerf or footerf and EvenPages gives headerl
    /// or footerl. All gives headerr or footerr when the document has even-page bands, so left and
    /// right pages each get a band; otherwise it gives plain header or footer.
    /// </summary>
    private string ResolvePageBandKeyword(PageBandRole role, PageBandRule rule)
    {
        string roleKeyword = role == PageBandRole.Header ? "header" : "footer";
        string ruleSuffix = rule switch
        {
            PageBandRule.FirstPage => "f",
            PageBandRule.EvenPages => "l",
            _ => HasPageBandRule(_documentSnapshot, PageBandRule.EvenPages) ? "r" : string.Empty
        };

        return roleKeyword + ruleSuffix;
    }

    /// <summary>
    /// Registers the element's font and colors and records their indices in InlineMetadata. A
    /// property without a value keeps the index already stored, and the metadata is only written
    /// when at least one index was found.
    /// </summary>
    private void CollectInlineFormatting(SnapshotNode node, InlineFormatting inlineFormatting)
    {
        int? fontIndex = null;
        int? fgIndex = null;
        int? bgIndex = null;

        TextElementFormatting elemFmt = node.TextElementFormatting;

        if (!string.IsNullOrEmpty(elemFmt.FontFamily))
        {
            fontIndex = GetOrCreateFontIndex(elemFmt.FontFamily!);
        }
        if (elemFmt.ForegroundArgb.HasValue)
        {
            fgIndex = GetColorIndex(elemFmt.ForegroundArgb.Value);
        }
        if (elemFmt.BackgroundArgb.HasValue)
        {
            bgIndex = GetColorIndex(elemFmt.BackgroundArgb.Value);
        }

        if (fontIndex.HasValue || fgIndex.HasValue || bgIndex.HasValue)
        {
            InlineMetadata metadata = node.GetFormatMetadata<InlineMetadata>() ?? new InlineMetadata();
            node.SetFormatMetadata(metadata with
                {
                    FontIndex = fontIndex ?? metadata.FontIndex,
                    ColorIndex = fgIndex ?? metadata.ColorIndex,
                    BackgroundColorIndex = bgIndex ?? metadata.BackgroundColorIndex
                });
        }
    }

    /// <summary>
    /// With block metadata, each border's stored color index is bound to the block's border brush
    /// at exactly that index. Without metadata, a nonzero brush is appended normally. A background
    /// becomes a shading index, stored only when metadata exists and has no shading index yet;
    /// otherwise the color is only added to the table.
    /// </summary>
    private void CollectBlockFormatting(SnapshotNode node, BlockFormatting blockFormatting)
    {
        _trace?.Log("CollectFormatting.Enter", "Block", node.FormatMetadata, null, null);

        BlockMetadata? blockMetadata = node.GetFormatMetadata<BlockMetadata>();
        if (blockMetadata is not null)
        {
            CollectBorderColor(blockMetadata.BorderTop, blockFormatting.BorderBrushArgb);
            CollectBorderColor(blockMetadata.BorderLeft, blockFormatting.BorderBrushArgb);
            CollectBorderColor(blockMetadata.BorderRight, blockFormatting.BorderBrushArgb);
            CollectBorderColor(blockMetadata.BorderBottom, blockFormatting.BorderBrushArgb);
        }
        else if (blockFormatting.BorderBrushArgb.HasValue && blockFormatting.BorderBrushArgb.Value != 0u)
        {
            _ = GetColorIndex(blockFormatting.BorderBrushArgb.Value);
        }

        if (node.TextElementFormatting.BackgroundArgb.HasValue)
        {
            int shadingIndex = GetColorIndex(node.TextElementFormatting.BackgroundArgb.Value);
            _trace?.Log("BeforeMetadataUpdate", "Block", blockMetadata, null, null);
            if (blockMetadata is not null)
            {
                node.SetFormatMetadata(blockMetadata with
                    {
                        ShadingBackgroundColorIndex = blockMetadata.ShadingBackgroundColorIndex ?? shadingIndex
                    });
                _trace?.Log("AfterMetadataUpdate.Preserved", "Block", node.FormatMetadata, null, null);
                return;
            }

            _trace?.Log("CollectFormatting.BackgroundOnly.NoMetadata", "Block", null, null, null);
        }
    }

    /// <summary>
    /// All three must be present: a border, its recorded color index and a brush color.
    /// </summary>
    private void CollectBorderColor(RtfBorderMetadata? border, uint? brushArgb)
    {
        if (border.HasValue && border.Value.ColorIndex.HasValue && brushArgb.HasValue)
        {
            CollectColorIndex(border.Value.ColorIndex.Value, brushArgb.Value);
        }
    }

    private void WriteRtfHeader()
    {
        _writer.Write("{\\rtf1\\ansi\\ansicpg1252\\deff");
        WriteNum(_defaultFontIndex);
        _writer.Write("\\uc1");
    }

    /// <summary>
    /// Font number N is the font's position in _fontList, matching what GetOrCreateFontIndex
    /// returns.
    /// </summary>
    private void WriteFontTable()
    {
        _writer.Write("{\\fonttbl");
        for (int i = 0; i < _fontList.Count; i++)
        {
            _writer.Write("{\\f");
            WriteNum(i);
            _writer.Write("\\fnil\\fcharset0 ");
            WriteFontName(_fontList[i]);
            _writer.Write(";}");
        }

        _writer.Write('}');
    }

    /// <summary>
    /// Writes a font table name with RTF escaping; ';' ends the entry, so it is written as a hex
    /// escape.
    /// </summary>
    private void WriteFontName(string name)
    {
        // Example: "A;B" is written as A, then \'3b, then B.
        int start = 0;
        for (int i = 0; i < name.Length; i++)
        {
            if (name[i] == ';')
            {
                WriteRtfString(name.AsSpan(start, i - start));
                _writer.Write("\\'3b");
                start = i + 1;
            }
        }

        WriteRtfString(name.AsSpan(start));
    }

    /// <summary>
    /// Names match exactly and case-sensitively. A blank name gets index 0 without being added, so
    /// it shares the first font.
    /// </summary>
    private int GetOrCreateFontIndex(string fontName)
    {
        if (string.IsNullOrWhiteSpace(fontName))
        {
            return 0;
        }

        if (_fontIndices.TryGetValue(fontName, out int index))
        {
            return index;
        }

        index = _fontList.Count;
        _fontList.Add(fontName);
        _fontIndices[fontName] = index;
        return index;
    }

    /// <summary>
    /// Converts a width in DIPs to rounded twips. The available content width is preferred and the
    /// table width is the fallback; the result is 0 when neither is positive. Example: 600 DIPs
    /// gives 9000 twips.
    /// </summary>
    private static int ResolveTableLayoutWidthTwips(double availableContentWidth, int fallbackTableWidth)
    {
        if (!double.IsNaN(availableContentWidth) && availableContentWidth > 0)
        {
            return (int)Math.Round(availableContentWidth * 1440d / 96d);
        }

        if (fallbackTableWidth > 0)
        {
            return (int)Math.Round(fallbackTableWidth * 1440d / 96d);
        }

        return 0;
    }

    /// <summary>
    /// Each definition becomes a \list entry whose \listid equals its template id, plus a
    /// \listoverride mapping that id to \ls OverrideId. Both ids are the definition's 1-based
    /// position, so \ls N in the body refers to the Nth definition.
    /// </summary>
    private void WriteListTable()
    {
        _writer.Write("{\\listtable");
        foreach (ListDefinition mapping in _listStyleMappings)
        {
            _writer.Write("{\\list\\listtemplateid");
            WriteNum(mapping.TemplateId);
            foreach (ListLevel level in mapping.Levels)
            {
                WriteListLevel(level);
            }
            _writer.Write("\\listid");
            WriteNum(mapping.TemplateId);
            _writer.Write('}');
        }
        _writer.Write('}');

        _writer.Write("{\\listoverridetable");
        foreach (ListDefinition mapping in _listStyleMappings)
        {
            _writer.Write("{\\listoverride\\listid");
            WriteNum(mapping.TemplateId);
            _writer.Write("\\listoverridecount0\\ls");
            WriteNum(mapping.OverrideId);
            _writer.Write('}');
        }
        _writer.Write('}');
    }

    /// <summary>
    /// Writes one level: the number format code, a start number of at least 1 (0 or less becomes
    /// 1), and indents only when they are nonzero.
    /// </summary>
    private void WriteListLevel(ListLevel level)
    {
        _writer.Write("{\\listlevel");
        int nfcInt = GetNumberFormatCode(level.MarkerStyle);
        _writer.Write("\\levelnfc");
        WriteNum(nfcInt);
        _writer.Write("\\levelstartat");
        WriteNum(level.StartIndex > 0 ? level.StartIndex : 1);
        if (level.LeftIndent != 0.0)
        {
            _writer.Write("\\li");
            WriteNum(ConvertDipsToTwips(level.LeftIndent));
        }
        if (level.TextIndent != 0.0)
        {
            _writer.Write("\\fi");
            WriteNum(ConvertDipsToTwips(level.TextIndent));
        }

        // Code 23 is the value GetNumberFormatCode gives the four bullet styles. Bullet levels get
        // a one-character level text and the marker's font; numbered levels get a number
        // placeholder.
        if (nfcInt == 23)
        {
            WriteLevelText(level.MarkerStyle);
            _writer.Write("{\\levelnumbers;}");
            int fontIdx = GetOrCreateFontIndex(GetMarkerFontName(level.MarkerStyle));
            _writer.Write("\\f");
            WriteNum(fontIdx);
        }
        else
        {
            WriteLevelTextAndNumbers(level.MarkerStyle);
        }

        _writer.Write("}");
    }

    /// <summary>
    /// \'01 is the length of the level text: one character, the bullet.
    /// </summary>
    private void WriteLevelText(TextMarkerStyle markerStyle)
    {
        string bulletChar = GetBulletCharEscaped(markerStyle);
        _writer.Write("{\\leveltext\\'01");
        _writer.Write(bulletChar);
        _writer.Write(";}");
    }

    /// <summary>
    /// Glyph codes for the fonts named by GetMarkerFontName, and the same codes WriteListTextField
    /// writes. The code and the font for each style must stay paired.
    /// </summary>
    private static string GetBulletCharEscaped(TextMarkerStyle markerStyle) => markerStyle switch
    {
        TextMarkerStyle.Disc => "\\'B7",
        TextMarkerStyle.Circle => "o",
        TextMarkerStyle.Square => "\\'A7",
        TextMarkerStyle.Box => "\\'A8",
        _ => "\\'B7"
    };

    private static string GetMarkerFontName(TextMarkerStyle markerStyle) => markerStyle switch
    {
        TextMarkerStyle.Disc => "Symbol",
        TextMarkerStyle.Circle => "Courier New",
        TextMarkerStyle.Square => "Wingdings",
        TextMarkerStyle.Box => "Wingdings",
        _ => "Symbol"
    };

    /// <summary>
    /// The level text is two characters long: \'00, a placeholder for the level-0 number, then the
    /// suffix. \levelnumbers\'01 gives that placeholder's position. Every marker style gets the
    /// same period suffix.
    /// </summary>
    private void WriteLevelTextAndNumbers(TextMarkerStyle markerStyle)
    {
        string fmtCode = markerStyle switch
        {
            TextMarkerStyle.LowerRoman or TextMarkerStyle.UpperRoman => ".",
            TextMarkerStyle.LowerLatin or TextMarkerStyle.UpperLatin => ".",
            _ => "."
        };

        _writer.Write("{\\leveltext\\'02\\'00");
        _writer.Write(fmtCode);
        _writer.Write(";}");
        _writer.Write("{\\levelnumbers\\'01;}");
    }
    #region List Writing

    /// <summary>
    /// Writes a list's items in order, numbering only ListItem children, starting from the start
    /// index. Marker style and start number come from the list's definition when it has one,
    /// otherwise from its formatting, with disc and 1 as defaults. Nested lists come back here
    /// through WriteListItem with nestingLevel one higher, sharing prevFmt and isFirstItem.
    /// </summary>
    private void WriteList(DocumentSnapshot documentSnapshot, SnapshotNode listSnapshot, int nestingLevel, ref RunState prevFmt, ref bool isFirstItem, bool insideCell = false)
    {
        ListSnapshotNode? listNode = listSnapshot as ListSnapshotNode;
        ListDefinition? mapping = TryGetListMapping(listSnapshot);

        TextMarkerStyle markerStyle = mapping?.Levels.Count > 0
            ? mapping.Levels[0].MarkerStyle
            : listNode?.ListFormatting.MarkerStyle ?? TextMarkerStyle.Disc;

        int startIndex = mapping?.Levels.Count > 0
            ? mapping.Levels[0].StartIndex
            : listNode?.ListFormatting.StartIndex ?? 1;

        // A list node without a definition gets one created and recorded on the node.
        if (mapping is null && listNode is not null)
        {
            mapping = CreateListStyleMapping(listSnapshot, listNode, markerStyle, startIndex);
        }

        // Registers the Symbol font for any bullet style.
        if (IsSymbolMarker(markerStyle))
        {
            _ = GetOrCreateFontIndex("Symbol");
        }

        if (listNode is not null)
        {
            WriteListPaddingMetadata(listNode.BlockFormatting);
        }

        int itemIndexInList = startIndex;
        foreach (SnapshotNode itemNode in listSnapshot.Children)
        {
            if (itemNode.Kind != TextDocumentNodeKind.ListItem)
            {
                continue;
            }
            WriteListItem(documentSnapshot, itemNode, markerStyle, itemIndexInList, mapping, nestingLevel, ref prevFmt, ref isFirstItem, insideCell);
            itemIndexInList++;
        }
    }

    /// <summary>
    /// OverrideId is 1-based and equals the definition's list position, so the position is
    /// OverrideId - 1. An id outside the list gives null.
    /// </summary>
    private ListDefinition? TryGetListMapping(SnapshotNode listSnapshot)
    {
        if (listSnapshot.FormatMetadata is ListMetadata metadata &&
            metadata.OverrideId.HasValue)
        {
            int idx = metadata.OverrideId.Value - 1;
            if (idx >= 0 && idx < _listStyleMappings.Count)
            {
                return _listStyleMappings[idx];
            }
        }
        return null;
    }

    /// <summary>
    /// Numbers definitions the same way CollectListFormatting does: template, list and override ids
    /// all equal the 1-based position, and the node is tagged so later lookups find the definition.
    /// </summary>
    private ListDefinition CreateListStyleMapping(SnapshotNode listSnapshot, ListSnapshotNode listNode,
                                                   TextMarkerStyle markerStyle, int startIndex)
    {
        int styleIndex = _listStyleMappings.Count + 1;
        int listId = styleIndex;
        IReadOnlyList<ListLevel> levels = BuildDefaultListLevels(markerStyle, startIndex);
        var mapping = new ListDefinition(styleIndex, listId, levels);
        _listStyleMappings.Add(mapping);
        listSnapshot.SetFormatMetadata(new ListMetadata
        {
            OverrideId = styleIndex,
            ListId = listId
        });
        return mapping;
    }

    /// <summary>
    /// Each paragraph of the item starts a fresh RTF paragraph with \pard\plain, so all paragraph
    /// and character formatting is stated again. Only the first paragraph gets the list reference
    /// and the marker text; later paragraphs continue with the same indents. A nested list child
    /// recurses into WriteList one level deeper.
    /// </summary>
    private void WriteListItem(DocumentSnapshot documentSnapshot, SnapshotNode itemNode, TextMarkerStyle markerStyle, int itemIndexInList,
                              ListDefinition? mapping, int nestingLevel, ref RunState prevFmt, ref bool isFirstItem,
                              bool insideCell)
    {
        ThrowIfCancellationRequested();
        bool first = true;

        foreach (SnapshotNode child in itemNode.Children)
        {
            if (child.Kind == TextDocumentNodeKind.Paragraph)
            {
                // Буллет/нумерация: \par + \pard для старта нового абзаца списка
                if (!isFirstItem)
                {
                    // isFirstItem is shared across the whole flow, so this \par separates the
                    // paragraph from whatever came before it, not only from the previous item.
                    _writer.Write("\\par ");
                }
                isFirstItem = false;
                _writer.Write("\\pard\\plain");
                // \plain resets character formatting, so the tracked state is reset too.
                // hasFontIndex stays false, so the next run with a font family writes its font.
                prevFmt = new RunState { fontIndex = _defaultFontIndex };

                if (itemNode is BlockSnapshotNode blockItem &&
                    blockItem.FormatMetadata is BlockMetadata metadata)
                {
                    _trace?.Log("WriteListItem.UsingMetadata", "ListItem", metadata, null, null);
                    // Indents stored as twips in metadata are written directly, and
                    // WriteBlockFormattingDirectives is told to leave out its own \fi and \li.
                    if (metadata.MarkerIndentTwips.HasValue)
                    {
                        _writer.Write("\\li");
                        WriteNum(metadata.MarkerIndentTwips.Value);
                        _trace?.Log("EmitControlWord.li", "ListItem", metadata, null, $"\\li{metadata.MarkerIndentTwips.Value}");
                    }
                    if (metadata.TextIndentTwips.HasValue)
                    {
                        _writer.Write("\\fi");
                        WriteNum(metadata.TextIndentTwips.Value);
                        _trace?.Log("EmitControlWord.fi", "ListItem", metadata, null, $"\\fi{metadata.TextIndentTwips.Value}");
                    }
                    WriteBlockFormattingDirectives(blockItem.BlockFormatting, nestingLevel, indentsFromMetadata: true);
                }
                else
                {
                    _trace?.Log("WriteListItem.Fallback", "ListItem", null, null, null);
                    if (itemNode is BlockSnapshotNode fallbackBlock)
                    {
                        WriteBlockFormattingDirectives(fallbackBlock.BlockFormatting, nestingLevel, indentsFromMetadata: false);
                    }
                    else
                    {
                        // fi отрицательный = выступ буллета, li = отступ текста
                        int defaultLi = 720 * (nestingLevel + 1);
                        // Example: nesting level 1 gives \fi-360\li1440.
                        _writer.Write("\\fi-360\\li");
                        WriteNum(defaultLi);
                        _trace?.Log("EmitControlWord.li", "ListItem", null, null, $"\\li{defaultLi}");
                        _trace?.Log("EmitControlWord.fi", "ListItem", null, null, "\\fi-360");
                    }
                }

                if (mapping is not null && first)
                {
                    // Clamps the nesting level to the levels the definition has. A single-level
                    // definition uses 0, and nesting 12 with 9 levels uses 8.
                    int levelIndex = nestingLevel;
                    if (mapping.Levels.Count <= 1)
                    {
                        levelIndex = 0;
                    }
                    else if (levelIndex >= mapping.Levels.Count)
                    {
                        levelIndex = mapping.Levels.Count - 1;
                    }

                    _writer.Write("\\ls");
                    WriteNum(mapping.OverrideId);
                    _writer.Write("\\ilvl");
                    WriteNum(levelIndex);
                }

                if (child is BlockSnapshotNode fmtBlock)
                {
                    WriteSpacingParagraphFormatting(fmtBlock, fmtBlock.BlockFormatting);
                }

                // The space ends the last control word so the following text is not read as part
                // of it.
                _writer.Write(" ");
                // Marks the paragraph as table content when the list sits inside a cell.
                if (insideCell) _writer.Write("\\intbl ");
                if (first)
                {
                    WriteListTextField(markerStyle, itemIndexInList);
                    first = false;
                }
                WriteBlockChildContent(documentSnapshot, child, ref prevFmt);
            }
            else if (child.Kind == TextDocumentNodeKind.List)
            {
                WriteList(documentSnapshot, child, nestingLevel + 1, ref prevFmt, ref isFirstItem, insideCell);
            }
        }
    }

    /// <summary>
    /// The left indent is 720 twips per nesting level plus the left margin, and the first-line
    /// indent is -360 unless TextIndent is set. Example: nesting 1 with a 10 DIP left margin gives
    /// \li1590.
    /// </summary>
    private void WriteBlockFormattingDirectives(BlockFormatting fmt, int nestingLevel, bool indentsFromMetadata)
    {
        int baseLeft = 720 * (nestingLevel + 1);
        int li = baseLeft;
        if (fmt.Margin.HasValue && fmt.Margin.Value.Left > 0)
        {
            li = baseLeft + ConvertDipsToTwips(fmt.Margin.Value.Left);
        }

        int fi = -360;
        if (fmt.TextIndent.HasValue)
        {
            fi = ConvertDipsToTwips(fmt.TextIndent.Value);
        }

        if (!indentsFromMetadata)
        {
            _writer.Write("\\fi");
            WriteNum(fi);
            _writer.Write("\\li");
            WriteNum(li);
        }

        // Right, top and bottom margins become \ri, \sb and \sa. These are written even when the
        // indents come from metadata.
        if (fmt.Margin.HasValue)
        {
            Thickness margin = fmt.Margin.Value;
            if (margin.Right > 0)
            {
                _writer.Write("\\ri");
                WriteNum(ConvertDipsToTwips(margin.Right));
            }
            if (margin.Top != 0)
            {
                _writer.Write("\\sb");
                WriteNum(ConvertDipsToTwips(margin.Top));
            }
            if (margin.Bottom != 0)
            {
                _writer.Write("\\sa");
                WriteNum(ConvertDipsToTwips(margin.Bottom));
            }
        }

        if (fmt.FlowDirection.HasValue && fmt.FlowDirection.Value == FlowDirection.RightToLeft)
        {
            _writer.Write("\\rtlpar");
        }

        WriteListItemBorders(fmt);
        WriteMetadataBlockFormatting(fmt);
        // The computed \fi and \li are logged even when they were not written.
        _trace?.Log("WriteListItem.SemanticFormatting", "ListItem", null, null, $"\\fi{fi}\\li{li}");
    }

    /// <summary>
    /// Writes a single-line border for each side that has a width. When PreservePadding is off, a
    /// side with only padding also gets one: a zero-width border whose \brsp carries the padding.
    /// Example: no border and 4 DIPs of top padding give \brdrt\brdrs\brdrw0\brsp60.
    /// </summary>
    private void WriteListItemBorders(BlockFormatting fmt)
    {
        Thickness border = fmt.BorderThickness ?? default;
        Thickness padding = fmt.Padding ?? default;
        bool paddingAsBorder = !_options.PreservePadding;
        bool hasBorder = border.Top > 0 || border.Left > 0 || border.Right > 0 || border.Bottom > 0;
        bool hasPadding = padding.Top > 0 || padding.Left > 0 || padding.Right > 0 || padding.Bottom > 0;
        if (!hasBorder && !hasPadding)
        {
            return;
        }

        // With PreservePadding on, padding by itself produces no border.
        if (!hasBorder && !paddingAsBorder)
        {
            return;
        }

        int top = ConvertDipsToTwips(border.Top);
        int left = ConvertDipsToTwips(border.Left);
        int right = ConvertDipsToTwips(border.Right);
        int bottom = ConvertDipsToTwips(border.Bottom);
        int padTop = ConvertDipsToTwips(padding.Top);
        int padLeft = ConvertDipsToTwips(padding.Left);
        int padRight = ConvertDipsToTwips(padding.Right);
        int padBottom = ConvertDipsToTwips(padding.Bottom);

        if (top > 0 || (paddingAsBorder && padTop > 0))
        {
            _writer.Write("\\brdrt\\brdrs\\brdrw");
            WriteNum(top);
            if (fmt.BorderBrushArgb.HasValue && fmt.BorderBrushArgb.Value != 0)
            {
                _writer.Write("\\brdrcf");
                WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
            }
            if (padTop > 0 && (top > 0 || paddingAsBorder))
            {
                _writer.Write("\\brsp");
                WriteNum(padTop);
            }
        }

        if (left > 0 || (paddingAsBorder && padLeft > 0))
        {
            _writer.Write("\\brdrl\\brdrs\\brdrw");
            WriteNum(left);
            if (fmt.BorderBrushArgb.HasValue && fmt.BorderBrushArgb.Value != 0)
            {
                _writer.Write("\\brdrcf");
                WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
            }
            if (padLeft > 0 && (left > 0 || paddingAsBorder))
            {
                _writer.Write("\\brsp");
                WriteNum(padLeft);
            }
        }

        if (right > 0 || (paddingAsBorder && padRight > 0))
        {
            _writer.Write("\\brdrr\\brdrs\\brdrw");
            WriteNum(right);
            if (fmt.BorderBrushArgb.HasValue && fmt.BorderBrushArgb.Value != 0)
            {
                _writer.Write("\\brdrcf");
                WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
            }
            if (padRight > 0 && (right > 0 || paddingAsBorder))
            {
                _writer.Write("\\brsp");
                WriteNum(padRight);
            }
        }

        if (bottom > 0 || (paddingAsBorder && padBottom > 0))
        {
            _writer.Write("\\brdrb\\brdrs\\brdrw");
            WriteNum(bottom);
            if (fmt.BorderBrushArgb.HasValue && fmt.BorderBrushArgb.Value != 0)
            {
                _writer.Write("\\brdrcf");
                WriteNum(GetColorIndex(fmt.BorderBrushArgb.Value));
            }
            if (padBottom > 0 && (bottom > 0 || paddingAsBorder))
            {
                _writer.Write("\\brsp");
                WriteNum(padBottom);
            }
        }
    }

    /// <summary>
    /// Writes alignment, tab stops, borders, line spacing and pagination flags. For tab stops and
    /// each pagination flag, a value set in metadata wins, and the block formatting is used only
    /// when metadata leaves it unset.
    /// </summary>
    private void WriteSpacingParagraphFormatting(SnapshotNode node, BlockFormatting fmt)
    {
        BlockMetadata? metadata = node.GetFormatMetadata<BlockMetadata>();
        if (fmt.TextAlignment.HasValue)
        {
            // Left alignment, and any other value, writes nothing.
            switch (fmt.TextAlignment.Value)
            {
                case TextAlignment.Center:
                    _writer.Write("\\qc");
                    break;
                case TextAlignment.Right:
                    _writer.Write("\\qr");
                    break;
                case TextAlignment.Justify:
                    _writer.Write("\\qj");
                    break;
            }
        }

        if (metadata?.TabStops is { Length: > 0 } tabStops)
        {
            foreach (RtfTabStopMetadata stop in tabStops)
            {
                // tql is skipped as the default alignment. Alignment and leader words come before
                // the \tx they apply to.
                if (!string.IsNullOrEmpty(stop.Alignment) && stop.Alignment != "tql")
                {
                    _writer.Write('\\');
                    _writer.Write(stop.Alignment);
                }

                if (!string.IsNullOrEmpty(stop.Leader))
                {
                    _writer.Write('\\');
                    _writer.Write(stop.Leader);
                }

                _writer.Write("\\tx");
                WriteNum(stop.PositionTwips);
            }
        }
        else if (fmt.TabStopPositions is { Length: > 0 } positions)
        {
            foreach (double position in positions)
            {
                _writer.Write("\\tx");
                WriteNum(ConvertDipsToTwips(position));
            }
        }

        if (metadata is not null)
        {
            if (metadata.BorderTop.HasValue)
            {
                WriteBorder("brdrt", metadata.BorderTop.Value);
            }
            if (metadata.BorderLeft.HasValue)
            {
                WriteBorder("brdrl", metadata.BorderLeft.Value);
            }
            if (metadata.BorderRight.HasValue)
            {
                WriteBorder("brdrr", metadata.BorderRight.Value);
            }
            if (metadata.BorderBottom.HasValue)
            {
                WriteBorder("brdrb", metadata.BorderBottom.Value);
            }
        }

        if (fmt.LineHeight.HasValue && fmt.LineHeight.Value > 0)
        {
            // A negative \sl with \slmult0 requests exactly this line spacing. At least 1 twip is
            // kept, so a tiny height does not become 0. Example: 20 DIPs gives \sl-300.
            int spacing = Math.Max(1, ConvertDipsToTwips(fmt.LineHeight.Value));
            _writer.Write("\\sl-");
            WriteNum(spacing);
            _writer.Write("\\slmult0");
        }

        if (metadata?.PageBreakBefore == true ||
            (metadata?.PageBreakBefore is null && fmt.PageBreakBefore == true))
        {
            _writer.Write("\\pagebb");
        }

        if (metadata?.KeepWithNext == true ||
            (metadata?.KeepWithNext is null && fmt.KeepWithNext == true))
        {
            _writer.Write("\\keepn");
        }

        if (metadata?.KeepTogether == true ||
            (metadata?.KeepTogether is null && fmt.KeepTogether == true))
        {
            _writer.Write("\\keep");
        }

        // Only an explicit false writes anything here; true and unset both leave the paragraph
        // unchanged.
        if (metadata?.WidowControl == false ||
            (metadata?.WidowControl is null && fmt.WidowControl == false))
        {
            _writer.Write("\\nowidctlpar");
        }
    }

    /// <summary>
    /// Writes the marker as literal text in a \listtext group, ending with a tab. Bullet fonts and
    /// glyphs match GetMarkerFontName and GetBulletCharEscaped, and None writes an empty group.
    /// </summary>
    private void WriteListTextField(TextMarkerStyle markerStyle, int itemIndex)
    {
        _writer.Write("{\\listtext ");
        switch (markerStyle)
        {
            case TextMarkerStyle.None:
                _writer.Write("}");
                return;
            case TextMarkerStyle.Disc:
                int discFont = GetOrCreateFontIndex("Symbol");
                _writer.Write("\\f");
                WriteNum(discFont);
                _writer.Write(" \\'B7\\tab}");
                return;
            case TextMarkerStyle.Circle:
                int circleFont = GetOrCreateFontIndex("Courier New");
                _writer.Write("\\f");
                WriteNum(circleFont);
                _writer.Write(" o\\tab}");
                return;
            case TextMarkerStyle.Square:
                int squareFont = GetOrCreateFontIndex("Wingdings");
                _writer.Write("\\f");
                WriteNum(squareFont);
                _writer.Write(" \\'A7\\tab}");
                return;
            case TextMarkerStyle.Box:
                int boxFont = GetOrCreateFontIndex("Wingdings");
                _writer.Write("\\f");
                WriteNum(boxFont);
                _writer.Write(" \\'A8\\tab}");
                return;
            case TextMarkerStyle.Decimal:
                // Numbered markers use the running item number; for example, item 3 writes "3.".
                _writer.Write(itemIndex);
                _writer.Write(".\\tab}");
                return;
            case TextMarkerStyle.LowerLatin:
                _writer.Write(ToLetterNumeral(itemIndex, lowercase: true));
                _writer.Write(".\\tab}");
                return;
            case TextMarkerStyle.UpperLatin:
                _writer.Write(ToLetterNumeral(itemIndex, lowercase: false));
                _writer.Write(".\\tab}");
                return;
            case TextMarkerStyle.LowerRoman:
                _writer.Write(ToRomanNumeral(itemIndex).ToLowerInvariant());
                _writer.Write(".\\tab}");
                return;
            case TextMarkerStyle.UpperRoman:
                _writer.Write(ToRomanNumeral(itemIndex));
                _writer.Write(".\\tab}");
                return;
            default:
                int defaultFont = GetOrCreateFontIndex("Symbol");
                _writer.Write("\\f");
                WriteNum(defaultFont);
                _writer.Write(" \\'B7\\tab}");
                return;
        }
    }

    /// <summary>
    /// Builds nine levels with the same marker style, where only level 0 takes the start index.
    /// Each level is indented 48 DIPs further than the one before, with a -24 DIP hanging indent.
    /// In twips that is 720 per level and -360, the same values WriteListItem uses as fallbacks.
    /// </summary>
    private static IReadOnlyList<ListLevel> BuildDefaultListLevels(TextMarkerStyle markerStyle, int startIndex)
    {
        var levels = new ListLevel[9];
        int firstStart = startIndex > 0 ? startIndex : 1;
        for (int l = 0; l < levels.Length; l++)
        {
            levels[l] = new ListLevel
            {
                MarkerStyle = markerStyle,
                StartIndex = l == 0 ? firstStart : 1,
                LeftIndent = 48 * (l + 1),
                TextIndent = -24.0,
                FirstLineIndent = 0.0,
                Alignment = TextAlignment.Left
            };
        }
        return levels;
    }

    private static bool IsSymbolMarker(TextMarkerStyle style) => style switch
    {
        TextMarkerStyle.Disc => true,
        TextMarkerStyle.Circle => true,
        TextMarkerStyle.Square => true,
        TextMarkerStyle.Box => true,
        _ => false
    };

    /// <summary>
    /// Gives a single letter only: values wrap after 26, so 27 gives "a" again, and values below 1
    /// are treated as 1.
    /// </summary>
    private static string ToLetterNumeral(int value, bool lowercase)
    {
        if (value < 1)
        {
            value = 1;
        }
        return ((char)((value - 1) % 26 + (lowercase ? 'a' : 'A'))).ToString();
    }

    /// <summary>
    /// Subtracts the largest symbols first: 14 takes X, then IV, giving "XIV". Values below 1 give
    /// "i", and values above 3999 fall back to decimal digits.
    /// </summary>
    private static string ToRomanNumeral(int value)
    {
        if (value < 1)
        {
            return "i";
        }
        if (value > 3999)
        {
            return value.ToString();
        }
        (int Value, string Symbol)[] symbols =
        [
            (1000, "M"), (900, "CM"), (500, "D"), (400, "CD"),
            (100, "C"), (90, "XC"), (50, "L"), (40, "XL"),
            (10, "X"), (9, "IX"), (5, "V"), (4, "IV"), (1, "I")
        ];
        var sb = new StringBuilder(capacity: 8);
        foreach ((int Value, string Symbol) in symbols)
        {
            int symbolValue = Value;
            string sym = Symbol;
            while (value >= symbolValue)
            {
                _ = sb.Append(sym);
                value -= symbolValue;
            }
        }
        return sb.ToString();
    }

    /// <summary>
    /// Maps marker styles to the numbers written as \levelnfc. The four bullet styles share 23,
    /// which WriteListLevel uses to choose the bullet branch; unknown styles count as decimal.
    /// </summary>
    private static int GetNumberFormatCode(TextMarkerStyle markerStyle) => markerStyle switch
    {
        TextMarkerStyle.Decimal => 0,
        TextMarkerStyle.UpperRoman => 1,
        TextMarkerStyle.LowerRoman => 2,
        TextMarkerStyle.UpperLatin => 3,
        TextMarkerStyle.LowerLatin => 4,
        TextMarkerStyle.Disc => 23,
        TextMarkerStyle.Circle => 23,
        TextMarkerStyle.Square => 23,
        TextMarkerStyle.Box => 23,
        _ => 0
    };

    /// <summary>
    /// In canonical mode only, writes the list's padding in twips inside a \* destination, which
    /// readers that do not know it skip. Negative sides are written as 0, and nothing is written
    /// when no side is positive. Example: a left padding of 12 DIPs with other sides 0 gives
    /// l:180;t:0;r:0;b:0.
    /// </summary>
    private void WriteListPaddingMetadata(BlockFormatting fmt)
    {
        if (!_options.IsCanonical || !fmt.Padding.HasValue)
        {
            return;
        }

        Thickness padding = fmt.Padding.Value;
        if (padding.Left <= 0 && padding.Top <= 0 && padding.Right <= 0 && padding.Bottom <= 0)
        {
            return;
        }

        _writer.Write("{\\*\\acdlistpad ");
        _writer.Write("l:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Left)));
        _writer.Write(";t:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Top)));
        _writer.Write(";r:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Right)));
        _writer.Write(";b:");
        WriteNum(ConvertDipsToTwips(Math.Max(0, padding.Bottom)));
        _writer.Write(";}");
    }
    #endregion

    /// <summary>
    /// Runs during Prepare and creates one definition per list node in document order, tagging the
    /// node with its ids. WriteListTable can then list the definition, and WriteList finds it again
    /// through TryGetListMapping. The marker font is registered now so it is in the font table
    /// before that table is written.
    /// </summary>
    private void CollectListFormatting(SnapshotNode node, ListSnapshotNode listNode)
    {
        TextMarkerStyle markerStyle = listNode.ListFormatting.MarkerStyle ?? TextMarkerStyle.Disc;

        if (IsSymbolMarker(markerStyle))
        {
            _ = GetOrCreateFontIndex(GetMarkerFontName(markerStyle));
        }

        int styleIndex = _listStyleMappings.Count + 1;
        int listId = styleIndex;
        IReadOnlyList<ListLevel> levels = BuildDefaultListLevels(
            listNode.ListFormatting.MarkerStyle ?? TextMarkerStyle.Disc,
            listNode.ListFormatting.StartIndex ?? 1);

        var mapping = new ListDefinition(styleIndex, listId, levels);
        _listStyleMappings.Add(mapping);

        node.SetFormatMetadata(new ListMetadata
        {
            OverrideId = styleIndex,
            ListId = listId
        });
    }

    /// <summary>
    /// Writes one side's border from metadata: the side word, the border type word, the width, then
    /// an optional color and spacing. With PreservePadding on, a zero-width border that only
    /// carries spacing counts as padding and is skipped.
    /// </summary>
    private void WriteBorder(string word, RtfBorderMetadata border)
    {
        if (_options.PreservePadding &&
            border.WidthTwips <= 0 &&
            border.SpaceTwips > 0)
        {
            return;
        }

        _writer.Write('\\');
        _writer.Write(word);
        _writer.Write('\\');
        _writer.Write(border.Type);
        _writer.Write("\\brdrw");
        WriteNum(border.WidthTwips);
        if (border.ColorIndex.HasValue)
        {
            _writer.Write("\\brdrcf");
            WriteNum(border.ColorIndex.Value);
        }

        if (border.SpaceTwips != 0)
        {
            _writer.Write("\\brsp");
            WriteNum(border.SpaceTwips);
        }
    }

    #region Inline Content Writing

    /// <summary>
    /// Block content starts from default inline formatting; anything inherited comes through the
    /// node's own children.
    /// </summary>
    private void WriteBlockChildContent(DocumentSnapshot documentSnapshot, SnapshotNode node, ref RunState prevFmt)
    {
        WriteInlineElement(documentSnapshot, node, InlineFormatting.Default, default, ref prevFmt);
    }

    /// <summary>
    /// Merges this node's formatting onto what it inherits, then handles each child. Hyperlinks,
    /// images, page fields and footnotes have their own writers. A run writes its changed
    /// formatting and then its text, and any other node recurses with the merged formatting.
    /// </summary>
    private void WriteInlineElement(DocumentSnapshot documentSnapshot, SnapshotNode node, InlineFormatting inheritedInlineFormatting,
                                    TextElementFormatting inheritedTextFormatting, ref RunState prevFmt,
                                    string? currentUnderlineWord = null, int? currentLetterSpacing = null)
    {
        InlineFormatting inlineFormatting = MergeInlineFormatting(
            node is InlineSnapshotNode inline ? inline.InlineFormatting : InlineFormatting.Default,
            inheritedInlineFormatting);
        TextElementFormatting textFormatting = MergeTextElementFormatting(node.TextElementFormatting, inheritedTextFormatting);
        InlineMetadata? metadata = node.GetFormatMetadata<InlineMetadata>();
        string? underlineWord = metadata?.UnderlineWord ?? currentUnderlineWord;
        // Underline word and letter spacing from metadata are passed down, so the nearest node
        // that has a value wins.
        int? letterSpacing = metadata?.CharacterSpacingTwips ?? currentLetterSpacing;

        foreach (SnapshotNode child in node.Children)
        {
            if (child is HyperlinkSnapshotNode hyperlink)
            {
                WriteHyperlink(documentSnapshot, hyperlink, inlineFormatting, textFormatting, ref prevFmt);
            }
            else if (child is ImageSnapshotNode image)
            {
                WriteImageElement(image);
            }
            else if (child is PageNumberFieldSnapshotNode pageField)
            {
                WritePageNumberField(documentSnapshot, pageField);
            }
            else if (child is FootnoteReferenceSnapshotNode footnote)
            {
                WriteFootnoteReference(documentSnapshot, footnote);
            }
            else if (child.Kind == TextDocumentNodeKind.LineBreak)
            {
                _writer.Write("\\line ");
            }
            else if (child.Kind == TextDocumentNodeKind.Run && child.Length > 0)
            {
                InlineSnapshotNode? childInline = child as InlineSnapshotNode;
                InlineFormatting childFormatting = MergeInlineFormatting(
                    childInline is not null ? childInline.InlineFormatting : InlineFormatting.Default,
                    inlineFormatting);
                TextElementFormatting childText = MergeTextElementFormatting(child.TextElementFormatting, textFormatting);
                InlineMetadata? childMetadata = child.GetFormatMetadata<InlineMetadata>();
                string? childUnderlineWord = childMetadata?.UnderlineWord ?? underlineWord;
                int? childLetterSpacing = childMetadata?.CharacterSpacingTwips ?? letterSpacing;
                WriteInlineFormatting(childText, childFormatting, childUnderlineWord, childLetterSpacing, ref prevFmt);
                WriteRunText(documentSnapshot, child);
            }
            else
            {
                WriteInlineElement(documentSnapshot, child, inlineFormatting, textFormatting, ref prevFmt,
                    underlineWord, letterSpacing);
            }
        }
    }

    private void WritePageNumberField(
        DocumentSnapshot documentSnapshot,
        PageNumberFieldSnapshotNode fieldNode)
    {
        // The node's text becomes the field result that is shown before the field is updated.
        _writer.Write("{\\field{\\*\\fldinst ");
        _writer.Write(
            fieldNode.FieldKind == PageNumberFieldKind.TotalPageCount
                ? "NUMPAGES"
                : "PAGE");
        _writer.Write("}{\\fldrslt ");
        WriteRunText(documentSnapshot, fieldNode);
        _writer.Write("}}");
    }

    /// <summary>
    /// An unknown note id writes nothing, not even the reference mark. Otherwise a superscript
    /// auto-number mark is followed by the footnote group, whose content starts with fresh
    /// formatting state because the group stands alone.
    /// </summary>
    private void WriteFootnoteReference(
        DocumentSnapshot documentSnapshot,
        FootnoteReferenceSnapshotNode reference)
    {
        FootnoteSnapshot? footnote = documentSnapshot.FindFootnote(reference.NoteId);
        if (footnote is null)
        {
            return;
        }

        _writer.Write("{\\super\\chftn}");
        _writer.Write("{\\footnote \\pard\\plain {\\super\\chftn}");
        var context = default(RunState);
        bool isFirstInlineInParagraph = true;
        WriteChildNodes(
            footnote.Content,
            footnote.Content.Root,
            ref context,
            ref isFirstInlineInParagraph);
        _writer.Write('}');
    }

    private void WriteHyperlink(DocumentSnapshot documentSnapshot, HyperlinkSnapshotNode hyperlink,
                                InlineFormatting inlineFormatting, TextElementFormatting textFormatting, ref RunState prevFmt)
    {
        // The field's closing braces end any formatting set inside, so the tracked state is
        // restored to what applies after the group.
        RunState savedFmt = prevFmt;

        _writer.Write("{\\field{\\*\\fldinst HYPERLINK \"");
        WriteRtfUri(hyperlink.HyperlinkUri);
        _writer.Write("\"}{\\fldrslt ");

        WriteInlineElement(documentSnapshot, hyperlink, inlineFormatting, textFormatting, ref prevFmt);

        _writer.Write("}}");
        prevFmt = savedFmt;
    }

    /// <summary>
    /// Child values win, except decorations, which are combined: a struck-through child inside an
    /// underlined parent gets both. Superscript and subscript come from the child when it sets
    /// anything about the baseline, otherwise from the parent, and an explicit baseline alignment
    /// then overrides both flags.
    /// </summary>
    private static InlineFormatting MergeInlineFormatting(InlineFormatting child, InlineFormatting parent)
    {
        InlineFormatting merged = child;

        TextDecorationFlags? decorations = child.TextDecorations;
        if (parent.TextDecorations.HasValue)
        {
            decorations = decorations.HasValue
                ? decorations.Value | parent.TextDecorations.Value
                : parent.TextDecorations;
        }
        merged.TextDecorations = decorations;
        merged.UnderlineStyle ??= parent.UnderlineStyle;

        BaselineAlignment? baseline = child.BaselineAlignment ?? parent.BaselineAlignment;
        bool superscript = child.BaselineAlignment.HasValue ||
            child.IsSuperscript ||
            child.IsSubscript
            ? child.IsSuperscript
            : parent.IsSuperscript;
        bool subscript = child.BaselineAlignment.HasValue ||
            child.IsSuperscript ||
            child.IsSubscript
            ? child.IsSubscript
            : parent.IsSubscript;
        if (baseline == BaselineAlignment.Superscript)
        {
            superscript = true;
            subscript = false;
        }
        else if (baseline == BaselineAlignment.Subscript)
        {
            subscript = true;
            superscript = false;
        }

        merged.BaselineAlignment = baseline;
        merged.IsSuperscript = superscript;
        merged.IsSubscript = subscript;
        return merged;
    }

    /// <summary>
    /// Each property the child leaves unset takes the parent's value.
    /// </summary>
    private static TextElementFormatting MergeTextElementFormatting(TextElementFormatting child, TextElementFormatting parent)
    {
        TextElementFormatting merged = child;
        merged.FontWeight ??= parent.FontWeight;
        merged.FontStyle ??= parent.FontStyle;
        merged.FontStretch ??= parent.FontStretch;
        merged.FontSize ??= parent.FontSize;
        merged.FontFamily ??= parent.FontFamily;
        merged.ForegroundArgb ??= parent.ForegroundArgb;
        merged.BackgroundArgb ??= parent.BackgroundArgb;
        merged.LetterSpacing ??= parent.LetterSpacing;
        return merged;
    }

    private void WriteInlineFormatting(TextElementFormatting te, InlineFormatting formatting,
                                       ref RunState prevFmt)
    {
        WriteInlineFormatting(te, formatting, null, null, ref prevFmt);
    }

    /// <summary>
    /// Writes only the control words whose value differs from prevFmt and updates prevFmt to match,
    /// so consecutive runs with the same formatting produce no control words. Each word ends with a
    /// space so the following text is not read as part of it.
    /// </summary>
    private void WriteInlineFormatting(TextElementFormatting te, InlineFormatting formatting,
                                       string? currentUnderlineWord, int? currentLetterSpacing,
                                       ref RunState prevFmt)
    {
        // Weights of 700 and above count as bold.
        bool bold = te.FontWeight.HasValue && (int)te.FontWeight.Value >= 700;
        if (bold != prevFmt.isBold)
        {
            string kw = bold ? "\\b " : "\\b0 ";
            _writer.Write(kw);
            _trace?.Log("EmitControlWord.b", "Run", null, null, kw);
            prevFmt.isBold = bold;
        }

        bool italic = te.FontStyle.HasValue && te.FontStyle.Value == FontStyle.Italic;
        if (italic != prevFmt.isItalic)
        {
            string kw = italic ? "\\i " : "\\i0 ";
            _writer.Write(kw);
            _trace?.Log("EmitControlWord.i", "Run", null, null, kw);
            prevFmt.isItalic = italic;
        }

        bool underline = formatting.TextDecorations.HasValue && (formatting.TextDecorations.Value & TextDecorationFlags.Underline) != 0;
        // An underline word from metadata wins; otherwise the underline style is mapped to a word,
        // with single when unset.
        string? ulWord = underline
            ? (currentUnderlineWord ?? UnderlineStyleWords.ToWord(formatting.UnderlineStyle ?? UnderlineStyle.Single))
            : null;
        // A change of underline word alone also rewrites the underline, for example from single to
        // double.
        if (underline != prevFmt.hasUnderline || (underline && !string.Equals(ulWord, prevFmt.underlineWord, StringComparison.Ordinal)))
        {
            string kw;
            if (underline)
            {
                kw = "\\" + ulWord + " ";
            }
            else
            {
                kw = "\\ulnone ";
            }

            _writer.Write(kw);
            _trace?.Log("EmitControlWord.ul", "Run", null, null, kw);
            prevFmt.hasUnderline = underline;
            prevFmt.underlineWord = ulWord;
        }

        bool strike = formatting.HasStrikethrough;
        if (strike != prevFmt.hasStrikethrough)
        {
            _writer.Write(strike ? "\\strike " : "\\strike0 ");
            prevFmt.hasStrikethrough = strike;
        }

        bool overline = formatting.HasOverline;
        if (overline != prevFmt.hasOverline)
        {
            _writer.Write(overline ? "\\ol " : "\\olnone ");
            prevFmt.hasOverline = overline;
        }

        bool superscript = formatting.IsSuperscript;
        bool subscript = formatting.IsSubscript;
        if (superscript != prevFmt.isSuperscript || subscript != prevFmt.isSubscript)
        {
            string kw;
            if (superscript)
            {
                kw = "\\super ";
                _writer.Write(kw);
            }
            else if (subscript)
            {
                kw = "\\sub ";
                _writer.Write(kw);
            }
            else
            {
                kw = "\\nosupersub ";
                _writer.Write(kw);
            }
            _trace?.Log("EmitControlWord.supersub", "Run", null, null, kw);
            prevFmt.isSuperscript = superscript;
            prevFmt.isSubscript = subscript;
        }

        if (!string.IsNullOrEmpty(te.FontFamily))
        {
            int fontIdx = GetOrCreateFontIndex(te.FontFamily!);
            if (fontIdx != prevFmt.fontIndex || !prevFmt.hasFontIndex)
            {
                _writer.Write("\\f");
                WriteNum(fontIdx);
                _writer.Write(" ");
                prevFmt.fontIndex = fontIdx;
                prevFmt.hasFontIndex = true;
            }
        }

        // FontSize is treated as points and \fs is in half-points, truncated, so 10.5 gives 21. A
        // missing size is tracked as 0 and written as \fs24 once, so later unsized runs write
        // nothing.
        int fsVal = te.FontSize.HasValue ? (int)(te.FontSize.Value * 2) : 0;
        if (fsVal == 0 && prevFmt.fontHalfPoints != 0)
        {
            _writer.Write("\\fs24 ");
            prevFmt.fontHalfPoints = 0;
        }
        else if (fsVal > 0 && fsVal != prevFmt.fontHalfPoints)
        {
            _writer.Write("\\fs");
            WriteNum(fsVal);
            _writer.Write(" ");
            prevFmt.fontHalfPoints = fsVal;
        }

        // A run without a color goes back to \cf0, the auto color; backgrounds do the same with
        // \cb0.
        if (te.ForegroundArgb.HasValue)
        {
            int cfIdx = GetColorIndex(te.ForegroundArgb.Value);
            if (cfIdx != prevFmt.foregroundIndex)
            {
                _writer.Write("\\cf");
                WriteNum(cfIdx);
                _writer.Write(" ");
                prevFmt.foregroundIndex = cfIdx;
            }
        }
        else if (prevFmt.foregroundIndex != 0)
        {
            _writer.Write("\\cf0 ");
            prevFmt.foregroundIndex = 0;
        }

        if (te.BackgroundArgb.HasValue)
        {
            int cbIdx = GetColorIndex(te.BackgroundArgb.Value);
            if (cbIdx != prevFmt.backgroundIndex)
            {
                _writer.Write("\\cb");
                WriteNum(cbIdx);
                _writer.Write(" ");
                prevFmt.backgroundIndex = cbIdx;
            }
        }
        else if (prevFmt.backgroundIndex != 0)
        {
            _writer.Write("\\cb0 ");
            prevFmt.backgroundIndex = 0;
        }

        // Letter spacing from metadata is already in twips. Otherwise LetterSpacing is multiplied
        // by 15 and rounded, so 0.5 gives 8.
        int letterSpacing = currentLetterSpacing.HasValue
            ? currentLetterSpacing.Value
            : te.LetterSpacing.HasValue ? (int)Math.Round(te.LetterSpacing.Value * TwipsPerDip) : 0;
        if (letterSpacing != prevFmt.letterSpacingTwips)
        {
            _writer.Write("\\expndtw");
            WriteNum(letterSpacing);
            _writer.Write(" ");
            prevFmt.letterSpacingTwips = letterSpacing;
        }
    }

    /// <summary>
    /// Reads the run's text in chunks, because one call may return less than requested. An empty
    /// chunk ends the loop so it cannot spin forever.
    /// </summary>
    private void WriteRunText(DocumentSnapshot documentSnapshot, SnapshotNode runNode)
    {
        int remaining = runNode.Length;
        int textPosition = runNode.StartOffset;
        while (remaining > 0)
        {
            ReadOnlyMemory<char> chunk = documentSnapshot.GetTextMemory(textPosition, remaining);
            if (chunk.IsEmpty)
            {
                break;
            }

            WriteRtfString(chunk.Span);
            textPosition += chunk.Length;
            remaining -= chunk.Length;
        }
    }

    /// <summary>
    /// Записывает текст RTF с экранированием спец-символов: \ { } (escape), \n → \line, \f → \page, \t → \tab,
    /// суррогатные пары и не-ASCII символы → \uN?.
    /// </summary>
    private void WriteRtfString(ReadOnlySpan<char> text)
    {
        for (int i = 0; i < text.Length; i++)
        {
            char c = text[i];
            if (c == '\\' || c == '{' || c == '}')
            {
                // Pending plain text is flushed before every escape so characters keep their
                // order.
                FlushTextBuffer();
                _writer.Write('\\');
                _writer.Write(c);
                continue;
            }

            if (c == '\n')
            {
                FlushTextBuffer();
                _writer.Write("\\line ");
            }
            else if (c == '\f')
            {
                FlushTextBuffer();
                _writer.Write("\\page ");
            }
            else if (c == '\t')
            {
                FlushTextBuffer();
                _writer.Write("\\tab ");
            }
            else if (char.IsHighSurrogate(c) && i + 1 < text.Length && char.IsLowSurrogate(text[i + 1]))
            {
                FlushTextBuffer();
                int codePoint = char.ConvertToUtf32(c, text[i + 1]);
                i++;
                WriteRtfUnicode(codePoint);
            }
            else if (c is < (char)0x20 or > (char)127)
            {
                FlushTextBuffer();
                WriteRtfUnicode(c);
            }
            else
            {
                if (_textBufferPos == _textBuffer.Length)
                {
                    FlushTextBuffer();
                }

                _textBuffer[_textBufferPos++] = c;
            }
        }

        // Nothing stays buffered between calls, because other writes go straight to _writer.
        FlushTextBuffer();
    }

    private void FlushTextBuffer()
    {
        if (_textBufferPos > 0)
        {
            _writer.Write(_textBuffer, 0, _textBufferPos);
            _textBufferPos = 0;
        }
    }

    private void WriteRtfUnicode(char c)
    {
        Span<char> buf = stackalloc char[16];
        buf[0] = '\\'; buf[1] = 'u';
        // The code is written as a signed 16-bit value, so characters at 32768 and above give
        // negative values.
        int code = (short)c;
        _ = code.TryFormat(buf.Slice(2), out int wi); // digits only, always succeeds
        buf[2 + wi] = '?';
        _writer.Write(buf.Slice(0, 3 + wi));
    }

    private void WriteRtfUnicode(int codePoint)
    {
        char high = (char)(0xD800 + ((codePoint - 0x10000) >> 10));
        char low = (char)(0xDC00 + ((codePoint - 0x10000) & 0x3FF));
        WriteRtfUnicode(high);
        WriteRtfUnicode(low);
    }

    private void ThrowIfCancellationRequested()
    {
        _cancellationToken.ThrowIfCancellationRequested();
    }

    #endregion

    #region Utility Methods

    /// <summary>
    /// Formats into a reused buffer so no string is created per number. Sixteen chars hold any int,
    /// so the fallback only guards the call.
    /// </summary>
    private void WriteNum(int val)
    {
        if (val.TryFormat(_digitBuf, out int written))
        {
            _writer.Write(_digitBuf, 0, written);
        }
        else
        {
            _writer.Write(val);
        }
    }

    /// <summary>
    /// Конвертирует DIP (1/96 дюйма) в твипы (1/1440 дюйма).
    /// </summary>
    private static int ConvertDipsToTwips(double dips) => (int)(dips * 1440.0 / 96.0);

    /// <summary>
    /// The URI sits inside a quoted field instruction, so the double quote is escaped along with
    /// RTF's own special characters. A null or empty URI leaves the quotes empty.
    /// </summary>
    private void WriteRtfUri(string? uri)
    {
        if (string.IsNullOrEmpty(uri)) return;

        foreach (char c in uri)
        {
            if (c == '\\' || c == '{' || c == '}' || c == '"')
            {
                _writer.Write('\\');
                _writer.Write(c);
            }
            else if (c is < (char)0x20 or > (char)127)
            {
                WriteRtfUnicode(c);
            }
            else
            {
                _writer.Write(c);
            }
        }
    }

    /// <summary>
    /// Picture formats that \pict accepts here, passed to the export helper.
    /// </summary>
    private static readonly ImageEncodeMode[] s_rtfImageFormats = [ImageEncodeMode.Png, ImageEncodeMode.Jpeg];

    /// <summary>
    /// Writes an image as a \pict group of PNG or JPEG data, with its display size in twips when
    /// the image has one. An image that cannot be had in either format is left out.
    /// </summary>
    private void WriteImageElement(ImageSnapshotNode image)
    {
        if (!ImageExportHelper.TryGetImageBytes(image, s_rtfImageFormats, ImageEncodeMode.Png, _options, out var data, out var format))
            return;

        _writer.Write(format == ImageEncodeMode.Jpeg ? "{\\pict\\jpegblip" : "{\\pict\\pngblip");
        // The pixel size is written only when the image header can be read. The goal size below
        // comes from the node's Width and Height and is written only when each is finite and
        // positive.
        if (ImageFormatDetector.TryGetDimensions(data.Span, out var pixelWidth, out var pixelHeight))
        {
            _writer.Write("\\picw");
            WriteNum(pixelWidth);
            _writer.Write("\\pich");
            WriteNum(pixelHeight);
        }

        if (double.IsFinite(image.Width) && image.Width > 0)
        {
            _writer.Write("\\picwgoal");
            WriteNum(RtfFormatHelpers.PixelsToTwips(image.Width));
        }

        if (double.IsFinite(image.Height) && image.Height > 0)
        {
            _writer.Write("\\pichgoal");
            WriteNum(RtfFormatHelpers.PixelsToTwips(image.Height));
        }

        WriteBinaryData(data.Span);
        _writer.Write('}');
    }

    /// <summary>
    /// Writes two lowercase hex digits per byte, with a line break before every 64 bytes and one at
    /// the end. Example: 130 bytes gives lines of 64, 64 and 2 bytes.
    /// </summary>
    private void WriteBinaryData(ReadOnlySpan<byte> data)
    {
        for (int i = 0; i < data.Length; i++)
        {
            if (i % HexLineLength == 0)
            {
                _writer.Write("\r\n");
            }
            byte b = data[i];
            _writer.Write(s_hexChars[b >> 4]);
            _writer.Write(s_hexChars[b & 0xF]);
        }
        _writer.Write("\r\n");
    }

    #endregion

    /// <summary>
    /// Band positions for the six header/footer slots; null means the slot has no band.
    /// </summary>
    private readonly record struct EffectiveBands(
        int? Header,
        int? FirstPageHeader,
        int? EvenPageHeader,
        int? Footer,
        int? FirstPageFooter,
        int? EvenPageFooter)
    {
        /// <summary>
        /// Any rule other than FirstPage and EvenPages reads the All slot; WithBand writes the same
        /// way.
        /// </summary>
        public int? this[PageBandRole role, PageBandRule rule] => (role, rule) switch
        {
            (PageBandRole.Header, PageBandRule.FirstPage) => FirstPageHeader,
            (PageBandRole.Header, PageBandRule.EvenPages) => EvenPageHeader,
            (PageBandRole.Header, _) => Header,
            (PageBandRole.Footer, PageBandRule.FirstPage) => FirstPageFooter,
            (PageBandRole.Footer, PageBandRule.EvenPages) => EvenPageFooter,
            _ => Footer
        };

        public EffectiveBands WithBand(PageBandRole role, PageBandRule rule, int? index) => (role, rule) switch
        {
            (PageBandRole.Header, PageBandRule.FirstPage) => this with { FirstPageHeader = index },
            (PageBandRole.Header, PageBandRule.EvenPages) => this with { EvenPageHeader = index },
            (PageBandRole.Header, _) => this with { Header = index },
            (PageBandRole.Footer, PageBandRule.FirstPage) => this with { FirstPageFooter = index },
            (PageBandRole.Footer, PageBandRule.EvenPages) => this with { EvenPageFooter = index },
            _ => this with { Footer = index }
        };
    }

    /// <summary>
    /// Both places that create a definition pass the same number as template id and override id:
    /// its 1-based position in _listStyleMappings.
    /// </summary>
    private sealed class ListDefinition
    {
        public ListDefinition(int templateId, int overrideId, IReadOnlyList<ListLevel> levels)
        {
            TemplateId = templateId;
            OverrideId = overrideId;
            Levels = levels;
        }

        public int TemplateId { get; }

        public int OverrideId { get; }

        public IReadOnlyList<ListLevel> Levels { get; }
    }

    /// <summary>
    /// Character formatting last written in the current group. The default value matches the state
    /// after \plain: fontHalfPoints 0 stands for the default size, color indices 0 for the auto
    /// colors, and hasFontIndex false means no font has been written yet.
    /// </summary>
    private struct RunState
    {
        public bool isBold;
        public bool isItalic;
        public bool hasUnderline;
        public string? underlineWord;
        public bool hasStrikethrough;
        public bool hasOverline;
        public bool isSuperscript;
        public bool isSubscript;
        public int fontIndex;
        public bool hasFontIndex;
        public int fontHalfPoints;
        public int foregroundIndex;
        public int backgroundIndex;
        public int letterSpacingTwips;
    }
}
