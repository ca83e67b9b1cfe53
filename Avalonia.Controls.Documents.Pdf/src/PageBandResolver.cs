/*
 * Picks a header and footer band for each page and lays them out against the page's constraint.
 * The constructor records each flow line's position and the root's top-level nodes, so a page's
 * first line can be matched to a flow block and, by position, to a top-level node. When that node
 * is a section, its own band references are tried before the document-wide first, even and default
 * bands. Bands without page number fields are laid out once per band index and content width and
 * reused. MeasureBandExtents is meant to run while pages are being sliced; ResolveBandsForPage
 * runs on finished PageSlices.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;

/// <summary>
/// Chooses and lays out the header and footer of each page, following the section's own band
/// references and the document's first-page, even-page and default bands.
/// </summary>
internal sealed class PageBandResolver
{
    private readonly DocumentSnapshot _document;
    private readonly ContentFlow? _flow;
    private readonly CancellationToken _cancellationToken;
    /// <summary>
    /// Keyed by the LineLayout instance, so FindSection can turn a page's first line object back
    /// into its index in the flow.
    /// </summary>
    private readonly Dictionary<LineLayout, int> _lineIndices = new();
    /// <summary>
    /// FindSectionForLine pairs the i-th entry here with flow.Blocks[i], so both must be in the
    /// same document order.
    /// </summary>
    private readonly List<SnapshotNode> _topLevelNodes = new();
    /// <summary>
    /// Only bands without page number fields are stored here; the key holds content width alone, so
    /// a later call at the same width returns the stored flow.
    /// </summary>
    private readonly Dictionary<(int Band, double Width), ContentFlow> _layoutCache = new();
    /// <summary>
    /// Memo for ContainsPageNumber: later calls for the same band index return the stored answer
    /// without scanning the content again.
    /// </summary>
    private readonly Dictionary<int, bool> _pageNumberBands = new();

    public PageBandResolver(DocumentSnapshot document, ContentFlow? flow, CancellationToken cancellationToken)
    {
        _document = document;
        _flow = flow;
        _cancellationToken = cancellationToken;
        // With no flow both lookup tables stay empty, so every page is treated as outside any
        // section and only page index 0 counts as a section's first page.
        if (flow is null)
        {
            return;
        }

        for (var i = 0; i < flow.Lines.Count; i++)
        {
            _lineIndices[flow.Lines[i]] = i;
        }

        foreach (var node in document.Root.Children)
        {
            _topLevelNodes.Add(node);
        }
    }

    /// <summary>Lays out the header and footer shown on <paramref name="page"/>.</summary>
    public (ContentFlow? Header, ContentFlow? Footer) ResolveBandsForPage(PageSlice page, int pageIndex, int pageCount)
    {
        if (_document.PageBands.Count == 0)
        {
            return (null, null);
        }

        var (section, firstPageOfSection) = FindSection(page, pageIndex);
        // pageIndex is zero-based while the first and even rules use one-based numbers: index 1
        // gives page 2, an even page.
        var pageNumber = pageIndex + 1;
        return (
            LayoutBand(SelectBand(section, PageBandRole.Header, firstPageOfSection, pageNumber), page.Section, pageNumber, pageCount),
            LayoutBand(SelectBand(section, PageBandRole.Footer, firstPageOfSection, pageNumber), page.Section, pageNumber, pageCount));
    }

    /// <summary>Whether any band shows a page number or page count.</summary>
    public bool HasPageNumberBands
    {
        get
        {
            // Goes by index so ContainsPageNumber fills its cache under the same keys LayoutBand
            // later uses.
            for (var i = 0; i < _document.PageBands.Count; i++)
            {
                if (ContainsPageNumber(i, _document.PageBands[i].Content))
                {
                    return true;
                }
            }
            return false;
        }
    }

    /// <summary>
    /// Returns the top and bottom margins of a page so that its header and footer fit, never less
    /// than the margins of <paramref name="constraint"/>.
    /// </summary>
    public (double Top, double Bottom) MeasureBandExtents(int pageIndex, int lineIndex, LayoutConstraint constraint, int pageCount, double bandDistance)
    {
        // The constraint's margins are lower bounds: a band can only enlarge them.
        var top = constraint.Margin.Top;
        var bottom = constraint.Margin.Bottom;
        if (_document.PageBands.Count == 0)
        {
            return (top, bottom);
        }

        var (section, firstPageOfSection) = FindSectionForLine(lineIndex, pageIndex);
        var pageNumber = pageIndex + 1;

        var header = LayoutBand(SelectBand(section, PageBandRole.Header, firstPageOfSection, pageNumber), constraint, pageNumber, pageCount);
        if (header is not null)
        {
            // Example: top margin 72, bandDistance 36, header 50 high gives max(72, 86) = 86.
            top = Math.Max(top, bandDistance + header.Height);
        }

        var footer = LayoutBand(SelectBand(section, PageBandRole.Footer, firstPageOfSection, pageNumber), constraint, pageNumber, pageCount);
        if (footer is not null)
        {
            bottom = Math.Max(bottom, bandDistance + footer.Height);
        }

        return (top, bottom);
    }

    private (SectionSnapshotNode? Section, bool FirstPageOfSection) FindSection(PageSlice page, int pageIndex)
    {
        // A page with no lines, or whose first line is not in the flow, is treated as outside any
        // section.
        if (page.Lines.Count == 0 || !_lineIndices.TryGetValue(page.Lines[0], out var lineIndex))
        {
            return (null, pageIndex == 0);
        }
        return FindSectionForLine(lineIndex, pageIndex);
    }

    private (SectionSnapshotNode? Section, bool FirstPageOfSection) FindSectionForLine(int lineIndex, int pageIndex)
    {
        if (_flow is null)
        {
            return (null, pageIndex == 0);
        }

        // Stops at the shorter of the two lists; a line in no block falls through to the null
        // result below.
        for (var i = 0; i < _flow.Blocks.Count && i < _topLevelNodes.Count; i++)
        {
            var block = _flow.Blocks[i];
            if (lineIndex >= block.Start && lineIndex < block.End)
            {
                if (_topLevelNodes[i] is not SectionSnapshotNode section)
                {
                    return (null, pageIndex == 0);
                }
                return (section, lineIndex == block.Start);
            }
        }

        return (null, pageIndex == 0);
    }

    /// <summary>
    /// Precedence: the section's first band on its first page, then the document's first band on
    /// page 1, then its even band on even pages, then the section's default reference, then the
    /// document's default band; null when none matches.
    /// </summary>
    private int? SelectBand(SectionSnapshotNode? section, PageBandRole role, bool firstPageOfSection, int pageNumber)
    {
        if (section is not null && firstPageOfSection)
        {
            if (IndexOfBand(section.PageBandReferences[role, PageBandRule.First]) is { } sectionFirst)
            {
                return sectionFirst;
            }
        }

        if (pageNumber == 1 && FindBand(role, PageBandRule.First) is { } first)
        {
            return first;
        }

        if (pageNumber % 2 == 0 && FindBand(role, PageBandRule.Even) is { } even)
        {
            return even;
        }

        // A section reference whose id is not found falls through to the document-wide default
        // band.
        var reference = section is null ? null : section.PageBandReferences[role, PageBandRule.Default];
        return IndexOfBand(reference) ?? FindBand(role, PageBandRule.Default);
    }

    private int? FindBand(PageBandRole role, PageBandRule rule)
    {
        // The first band in document order that matches role and rule wins.
        for (var i = 0; i < _document.PageBands.Count; i++)
        {
            if (_document.PageBands[i].Role == role && _document.PageBands[i].Rule == rule)
            {
                return i;
            }
        }
        return null;
    }

    private int? IndexOfBand(Guid? id)
    {
        if (id is { } bandId)
        {
            var index = _document.IndexOfPageBand(bandId);
            // A negative index means no band has that id; it becomes null.
            if (index >= 0)
            {
                return index;
            }
        }
        return null;
    }

    private ContentFlow? LayoutBand(int? bandIndex, LayoutConstraint constraint, int pageNumber, int pageCount)
    {
        if (bandIndex is not { } index)
        {
            return null;
        }

        var content = _document.PageBands[index].Content;
        // A band with no content yields no flow, so MeasureBandExtents leaves that margin as it
        // is.
        if (content.Root.Children.Count == 0)
        {
            return null;
        }

        if (ContainsPageNumber(index, content))
        {
            // Page count fields get pageCount and every other field kind gets pageNumber; the
            // output differs per page, so it is never cached.
            return DocumentLayoutBuilder.LayoutWithConstraint(content, constraint, null, _cancellationToken,
                kind => kind == PageNumberFieldKind.PageCount ? pageCount : pageNumber, null);
        }

        var key = (index, constraint.ContentWidth);
        if (_layoutCache.TryGetValue(key, out var cached))
        {
            return cached;
        }

        cached = DocumentLayoutBuilder.LayoutWithConstraint(content, constraint, null, _cancellationToken, null, null);
        _layoutCache[key] = cached;
        return cached;
    }

    private bool ContainsPageNumber(int bandIndex, DocumentSnapshot content)
    {
        if (_pageNumberBands.TryGetValue(bandIndex, out var known))
        {
            return known;
        }

        var found = false;
        foreach (var node in content.EnumerateNodes())
        {
            if (node.Kind == TextDocumentNodeKind.PageNumberField)
            {
                found = true;
                break;
            }
        }

        _pageNumberBands[bandIndex] = found;
        return found;
    }
}
