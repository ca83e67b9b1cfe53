/*
 * Splits a laid-out flow into pages by walking its lines top to bottom in flow coordinates. Each
 * page takes the constraint of the section active at its first line, with margins from that
 * section or from an optional provider, and accepts unbreakable line groups while their bottom
 * plus the reserved footnote height fits its content height. On overflow, RewindForKeep moves the
 * break back for widow, keep-together and keep-with-next rules; if that lands before the page's
 * start, earlier pages are discarded and rebuilt with a forced break at that line. Each finished
 * page gathers the footnotes of its lines and the anchors, links, kept lines and list markers
 * overlapping its window.
 */
using Avalonia;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel.Formatting;

/// <summary>
/// Partitions a laid-out <see cref="ContentFlow"/> into page-sized <see cref="PageSlice"/>s
/// by scanning its line boxes against the page size and margins of each section.
/// </summary>
internal static class PageLayoutEngine
{
    /// <summary>
    /// Receives the zero-based page index, the page's first line index and the section constraint,
    /// and returns the top and bottom margins to use.
    /// </summary>
    public delegate (double Top, double Bottom) PageMarginProvider(int pageIndex, int lineIndex, LayoutConstraint constraint);

    /// <summary>How close a line's bottom edge may sit to the content bottom before it is treated as
    /// touching, absorbing floating-point rounding from cumulative block heights.</summary>
    private const double BottomRoundingTolerance = 0.01;

    /// <summary>Gap kept between the body content and the first footnote of a page.</summary>
    private const double FootnoteSeparatorHeight = 12d;

    /// <summary>Slices <paramref name="flow"/> into pages of the given height with an unbounded width.</summary>
    public static List<PageSlice> LayoutPagesByHeight(ContentFlow flow, double pageHeight) =>
        LayoutPagesInConstraint(flow, new LayoutConstraint(new Size(double.PositiveInfinity, pageHeight), default));

    /// <summary>Slices <paramref name="flow"/> into pages using the margins of <paramref name="constraint"/>.</summary>
    public static List<PageSlice> LayoutPagesInConstraint(ContentFlow flow, LayoutConstraint constraint) =>
        LayoutPages(flow, constraint, null);

    public static List<PageSlice> LayoutPages(ContentFlow flow, LayoutConstraint constraint, PageMarginProvider? marginProvider)
    {
        var pages = new List<PageSlice>();
        // pageStarts[i] is the first line index of pages[i]; it stays parallel to pages and
        // ascending, which the rewind search and BinarySearch rely on.
        var pageStarts = new List<int>();
        var lines = flow.Lines;

        var lineIndex = 0;
        // Flow Y at which the page being built begins.
        var currentY = 0d;
        // -1 means none; after a rewind it holds the line that must open a new page.
        var forcedBreak = -1;

        // A do-while, so even a flow with no lines yields one page.
        do
        {
            var section = SectionFor(flow, lineIndex, constraint);

            var (marginTop, marginBottom) = marginProvider is null
                ? (section.Margin.Top, section.Margin.Bottom)
                : marginProvider(pages.Count, lineIndex, section);

            // Clamped to 1 so margins taller than the page still leave a positive area; for 842
            // with margins 72 and 72 it is 698.
            var contentLayoutHeight = Math.Max(1d, section.PageSize.Height - marginTop - marginBottom);

            // Y at which the page's content area ends.
            var endY = currentY + contentLayoutHeight;

            var pageStart = lineIndex;
            var pageLines = new List<LineLayout>();
            var rewinding = false;

            // The footnotes referenced from the lines placed on this page.
            var pageFootnotes = new List<(int Line, int Id)>();
            var pageFootnoteHeight = 0d;

            while (lineIndex < lines.Count)
            {
                // A break is honored only after a line is placed, so a break at a page's first
                // line never yields an empty page; the one-shot forcedBreak is cleared once used.
                if (pageLines.Count > 0 && (flow.ForcedBreaks.Contains(lineIndex) || lineIndex == forcedBreak))
                {
                    if (lineIndex == forcedBreak)
                        forcedBreak = -1;
                    break;
                }

                var groupEnd = GroupEnd(lines, lineIndex);
                var groupBottom = GroupBottom(flow, lines, lineIndex, groupEnd);
                var groupFootnoteHeight = MeasureFootnotes(flow, lineIndex, groupEnd, pageFootnoteHeight);
                // Example: currentY 0, height 698, nothing reserved, group bottom 700: 700 <=
                // 698.01 is false, so the group does not fit.
                var fits = groupBottom - currentY <= contentLayoutHeight - pageFootnoteHeight - groupFootnoteHeight + BottomRoundingTolerance;

                if (!fits && pageLines.Count > 0)
                {
                    lineIndex = RewindForKeep(flow, lines, lineIndex, pageStart, pageStarts, contentLayoutHeight, pageLines);
                    // Footnotes of lines that moved off this page no longer take space on it.
                    DropFootnotesFrom(flow, pageFootnotes, ref pageFootnoteHeight, lineIndex);
                    // The new break is still on this page, so the page ends there.
                    if (lineIndex >= pageStart)
                        break;

                    // The kept content starts on an earlier page: lay out again from there.
                    forcedBreak = lineIndex;
                    // Walks back to the last earlier page starting at or before the kept line
                    // (page 0 at most), resets position to that page, and drops it and every later
                    // page with their starts.
                    var restart = pages.Count - 1;
                    while (restart > 0 && pageStarts[restart] > lineIndex)
                        restart--;
                    lineIndex = pageStarts[restart];
                    currentY = pages[restart].Top;
                    pages.RemoveRange(restart, pages.Count - restart);
                    pageStarts.RemoveRange(restart, pageStarts.Count - restart);
                    rewinding = true;
                    break;
                }

                // Reached when the group fits or the page is still empty; an overflowing group on
                // an empty page is placed anyway and ends the page, so lineIndex always advances.
                for (var l = lineIndex; l < groupEnd; l++)
                {
                    pageLines.Add(lines[l]);
                }

                if (groupFootnoteHeight > 0d)
                {
                    ReserveFootnotes(flow, pageFootnotes, ref pageFootnoteHeight, lineIndex, groupEnd);
                }

                lineIndex = groupEnd;

                if (!fits)
                {
                    break;
                }
            }

            // A rewind emits no page; the loop restarts from the reset position.
            if (rewinding)
                continue;

            // The next page starts at the next group's top, and this page's content bottom is
            // capped there; with endY 698 and next group top 690 both become 690.
            var nextTop = endY;
            var contentBottom = endY;
            if (lineIndex < lines.Count)
            {
                var nextEnd = GroupEnd(lines, lineIndex);
                var nextGroupTop = GroupTop(flow, lines, lineIndex, nextEnd);
                nextTop = nextGroupTop;
                contentBottom = Math.Min(endY, nextGroupTop);
            }

            var page = new PageSlice(currentY, contentLayoutHeight, pageLines, contentBottom)
            {
                Section = section,
                ContentTop = marginTop,
                ContentBottom = marginBottom,
                Offset = pageFootnoteHeight,
            };

            // Footnotes stack up from the top of the reserved area, past the separator; their link
            // bounds are shifted into flow coordinates. Height 698 with 52 reserved puts the first
            // at 658.
            var footnoteY = currentY + contentLayoutHeight - pageFootnoteHeight + FootnoteSeparatorHeight;
            foreach (var (_, id) in pageFootnotes)
            {
                if (flow.Footnotes.TryGetValue(id, out var footnote))
                {
                    page.Bands.Add(footnote);
                    foreach (var region in footnote.Hyperlinks)
                    {
                        var placed = region;
                        placed.Bounds = new Rect(region.Bounds.X, footnoteY + region.Bounds.Y, region.Bounds.Width, region.Bounds.Height);
                        page.Boxes.Add(placed);
                    }
                    footnoteY += footnote.Height;
                }
            }

            // An object straddling the page edge overlaps both windows and so is added to both
            // pages.
            foreach (var anchor in flow.Anchors)
            {
                if (anchor.Bounds.Y < contentBottom && anchor.Bounds.Bottom > currentY)
                    page.Anchors.Add(anchor);
            }

            foreach (var hyperlink in flow.Hyperlinks)
            {
                if (hyperlink.Bounds.Y < contentBottom && hyperlink.Bounds.Bottom > currentY)
                    page.Boxes.Add(hyperlink);
            }

            foreach (var kept in flow.KeptLines)
            {
                if (kept.Top < contentBottom && kept.Bottom > currentY)
                    page.KeptLines.Add(kept);
            }

            foreach (var marker in flow.ListMarkers)
            {
                if (marker.Bounds.Y < contentBottom && marker.Bounds.Bottom > currentY)
                    page.Decorations.Add(marker);
            }

            pages.Add(page);
            pageStarts.Add(pageStart);
            currentY = nextTop;
        } while (lineIndex < lines.Count);

        return pages;
    }

    /// <summary>
    /// Returns the extra height the footnotes referenced from lines <paramref name="start"/> up to
    /// <paramref name="end"/> would need, including the separator when none is reserved yet.
    /// </summary>
    private static double MeasureFootnotes(ContentFlow flow, int start, int end, double reservedHeight)
    {
        // The separator is counted once, and only when this page has none reserved yet: two
        // footnotes 20 and 30 high on a bare page give 12 + 20 + 30 = 62.
        var height = 0d;
        foreach (var (line, id) in flow.FootnoteReferences)
        {
            if (line >= start && line < end && flow.Footnotes.TryGetValue(id, out var footnote))
            {
                if (height == 0d && reservedHeight == 0d)
                {
                    height += FootnoteSeparatorHeight;
                }
                height += footnote.Height;
            }
        }
        return height;
    }

    private static void ReserveFootnotes(ContentFlow flow, List<(int Line, int Id)> pageFootnotes, ref double pageFootnoteHeight, int start, int end)
    {
        // Adds exactly what MeasureFootnotes measured for the same lines, and records each line so
        // DropFootnotesFrom can take it back.
        foreach (var (line, id) in flow.FootnoteReferences)
        {
            if (line >= start && line < end && flow.Footnotes.TryGetValue(id, out var footnote))
            {
                if (pageFootnoteHeight == 0d)
                {
                    pageFootnoteHeight = FootnoteSeparatorHeight;
                }
                pageFootnoteHeight += footnote.Height;
                pageFootnotes.Add((line, id));
            }
        }
    }

    /// <summary>Retires the footnotes referenced at or after <paramref name="cutLine"/> and recomputes the reserved height.</summary>
    private static void DropFootnotesFrom(ContentFlow flow, List<(int Line, int Id)> pageFootnotes, ref double pageFootnoteHeight, int cutLine)
    {
        pageFootnotes.RemoveAll(booking => booking.Line >= cutLine);
        // Recomputed from zero so the separator vanishes once no footnote remains.
        pageFootnoteHeight = 0d;
        foreach (var (_, id) in pageFootnotes)
        {
            if (flow.Footnotes.TryGetValue(id, out var footnote))
            {
                if (pageFootnoteHeight == 0d)
                {
                    pageFootnoteHeight = FootnoteSeparatorHeight;
                }
                pageFootnoteHeight += footnote.Height;
            }
        }
    }

    /// <summary>
    /// Moves the page break at <paramref name="breakLine"/> back so that widow, keep-together and
    /// keep-with-next rules hold, and removes the lines that moved from <paramref name="pageLines"/>.
    /// </summary>
    private static int RewindForKeep(ContentFlow flow, List<LineLayout> lines, int breakLine, int pageStart, List<int> pageStarts, double available, List<LineLayout> pageLines)
    {
        // Handed to BreakMath.ChooseBreakPoint with the block's start, its keep-together flag,
        // whether the whole block fits and the paragraph's widow scope.
        var minimumBreak = GroupEnd(lines, pageStart);
        var line = breakLine;
        if (FindBlock(flow.Blocks, line) is { } block)
        {
            var policy = GetParagraphPolicy(lines, line, available);
            var blockFits = BlockFits(flow, lines, in block, available);
            line = BreakMath.ChooseBreakPoint(line, minimumBreak, block.Start, block.KeepTogether, blockFits, in policy);
        }
        line = ApplyKeepWithNext(flow, lines, line, pageStart, pageStarts, available);
        if (line < breakLine && line >= pageStart)
        {
            pageLines.RemoveRange(pageLines.Count - (breakLine - line), breakLine - line);
        }
        return line;
    }

    private static int ApplyKeepWithNext(ContentFlow flow, List<LineLayout> lines, int line, int pageStart, List<int> pageStarts, double available)
    {
        var blocks = flow.Blocks;
        var blockIndex = FindBlockStartingAt(blocks, line);
        // Applies only when the break falls at a block start, that block has no page break before
        // it, and the previous block keeps with next.
        if (blockIndex <= 0 || blocks[blockIndex].PageBreakBefore || !blocks[blockIndex - 1].KeepWithNext)
        {
            return line;
        }

        var chainStart = BreakMath.FindBreakIndex(blockIndex - 1, j => blocks[j].KeepWithNext, j => blocks[j].PageBreakBefore);
        var chainLine = blocks[chainStart].Start;
        // Nothing moves if the chain already starts this page or an earlier one, or its first
        // block has no lines.
        if (chainLine == pageStart || pageStarts.BinarySearch(chainLine) >= 0 || chainLine >= blocks[chainStart].End)
        {
            return line;
        }

        var chainTop = GroupTop(flow, lines, chainLine, GroupEnd(lines, chainLine));
        var block = blocks[blockIndex];
        // The span measured runs from the chain's top to the bottom of the whole broken-at block
        // when it keeps together and fits, else to the bottom of its first group.
        var chainBottom = block.KeepTogether && BlockFits(flow, lines, in block, available)
            ? BlockBottom(flow, lines, in block)
            : GroupBottom(flow, lines, line, GroupEnd(lines, line));

        return BreakMath.FitsWithin(chainBottom - chainTop, available) ? chainLine : line;
    }

    /// <summary>Describes the run of lines of the paragraph broken at <paramref name="line"/>, for widow control.</summary>
    private static BreakScope GetParagraphPolicy(List<LineLayout> lines, int line, double available)
    {
        var current = lines[line];
        // Grouped lines and the flow's first line get no widow scope.
        if (current.GroupId != 0 || line == 0)
        {
            return BreakScope.Empty;
        }

        var previous = lines[line - 1];
        if (previous.GroupId != 0 || !ReferenceEquals(previous.Paragraph, current.Paragraph))
        {
            return BreakScope.Empty;
        }

        var first = line - 1;
        while (first > 0 && lines[first - 1].GroupId == 0 && ReferenceEquals(lines[first - 1].Paragraph, current.Paragraph))
        {
            first--;
        }

        var end = line + 1;
        while (end < lines.Count && lines[end].GroupId == 0 && ReferenceEquals(lines[end].Paragraph, current.Paragraph))
        {
            end++;
        }

        var formatting = (current.Paragraph.Node as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
        var fits = lines[end - 1].Bottom - lines[first].Top <= available + BottomRoundingTolerance;
        // Widow control defaults to on and keep-together to off when the block formatting leaves
        // them unset.
        return new BreakScope(first, end, formatting.WidowControl ?? true, formatting.KeepTogether ?? false, fits);
    }

    private static BlockKeepInfo? FindBlock(List<BlockKeepInfo> blocks, int line)
    {
        foreach (var block in blocks)
        {
            if (block.Start <= line && line < block.End)
            {
                return block;
            }
            // Blocks are taken to be ordered by Start, so the search stops once a block starts
            // past the line.
            if (block.Start > line)
            {
                break;
            }
        }
        return null;
    }

    private static int FindBlockStartingAt(List<BlockKeepInfo> blocks, int line)
    {
        for (var i = 0; i < blocks.Count; i++)
        {
            // Blocks with no lines never count as starting at a line.
            if (blocks[i].Start == line && blocks[i].End > line)
            {
                return i;
            }
            if (blocks[i].Start > line)
            {
                break;
            }
        }
        return -1;
    }

    private static bool BlockFits(ContentFlow flow, List<LineLayout> lines, in BlockKeepInfo block, double available)
    {
        if (block.Start >= block.End)
        {
            return true;
        }
        var top = GroupTop(flow, lines, block.Start, GroupEnd(lines, block.Start));
        return BlockBottom(flow, lines, in block) - top <= available + BottomRoundingTolerance;
    }

    private static double BlockBottom(ContentFlow flow, List<LineLayout> lines, in BlockKeepInfo block)
    {
        var bottom = double.NegativeInfinity;
        for (var i = block.Start; i < block.End; i++)
        {
            bottom = Math.Max(bottom, lines[i].Bottom);
            var groupId = lines[i].GroupId;
            // A group's stored extent can reach below its lines, so it is folded into the bottom.
            if (groupId > 0 && flow.GroupExtents.TryGetValue(groupId, out var extent))
            {
                bottom = Math.Max(bottom, extent.Item2);
            }
        }
        return bottom;
    }

    private static double GroupTop(ContentFlow flow, List<LineLayout> lines, int start, int end)
    {
        var top = lines[start].Top;
        for (var i = start + 1; i < end; i++)
        {
            top = Math.Min(top, lines[i].Top);
        }
        var groupId = lines[start].GroupId;
        // A group's stored extent can reach above its lines, so it is folded into the top.
        if (groupId > 0 && flow.GroupExtents.TryGetValue(groupId, out var extent))
        {
            top = Math.Min(top, extent.Item1);
        }
        return top;
    }

    private static double GroupBottom(ContentFlow flow, List<LineLayout> lines, int start, int end)
    {
        var bottom = lines[start].Bottom;
        for (var i = start + 1; i < end; i++)
        {
            bottom = Math.Max(bottom, lines[i].Bottom);
        }
        var groupId = lines[start].GroupId;
        if (groupId > 0 && flow.GroupExtents.TryGetValue(groupId, out var extent))
        {
            bottom = Math.Max(bottom, extent.Item2);
        }
        return bottom;
    }

    /// <summary>Returns the index after the last line of the unbreakable group starting at <paramref name="line"/>.</summary>
    private static int GroupEnd(List<LineLayout> lines, int line)
    {
        var groupId = lines[line].GroupId;
        var end = line + 1;
        // GroupId 0 means ungrouped: the group is the single line.
        if (groupId > 0)
        {
            while (end < lines.Count && lines[end].GroupId == groupId)
            {
                end++;
            }
        }
        return end;
    }

    private static LayoutConstraint SectionFor(ContentFlow flow, int line, LayoutConstraint fallback)
    {
        var sections = flow.Sections;
        if (sections.Count == 0)
        {
            return fallback;
        }
        var section = sections[0].Item2;
        for (var i = 1; i < sections.Count; i++)
        {
            if (sections[i].Item1 > line)
            {
                break;
            }
            section = sections[i].Item2;
        }
        return section;
    }
}
