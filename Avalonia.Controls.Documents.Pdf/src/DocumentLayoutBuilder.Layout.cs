/*
 * Turns block nodes into positioned text lines and decoration shapes by moving one shared vertical
 * cursor, _cursorY, down the page. LayoutBlock is the recursive dispatcher: tables go to
 * LayoutTable, lists go to LayoutList, and text-bearing blocks go to LayoutParagraph. Any other
 * container has its children laid out inside its own margin, border and padding. Every block
 * follows the same box order: add the top margin, lay out the content, add the bottom padding and
 * border, insert chrome beneath the content through EmitChrome, then add the bottom margin.
 * Paragraph layout also records hyperlink regions and the line each footnote reference falls on,
 * scanning only the lines that paragraph has just appended.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.Serialization.Snapshot;
using Avalonia.Controls.Documents.TextModel;
using Avalonia.Controls.Documents.TextModel.Formatting;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Media.TextFormatting;

internal sealed partial class DocumentLayoutBuilder
{
    // ───────────────────────── Block layout ─────────────────────────

    /// <summary>
    /// Emits line boxes for a block-level <see cref="SnapshotNode"/> at <paramref name="indentLeft"/>
    /// and the current cursor, <paramref name="maxWidth"/> wide — recursing into nested blocks and
    /// handing tables, lists and paragraphs to their own layout.
    /// </summary>
    private void LayoutBlock(SnapshotNode node, double indentLeft, double maxWidth, LayoutContext context, int depth)
    {
        // Checked on entry to every block, nested ones included, so a cancelled layout stops
        // before the next block is measured.
        _cancellationToken.ThrowIfCancellationRequested();

        if (node is BlockSnapshotNode { BlockFormatting.PageBreakBefore: true })
        {
            // Records the index the block's first line will receive, because nothing of this block
            // has been appended yet; the break therefore lands on that line.
            _pageBreakLines.Add(_lines.Count);
        }

        if (node is TableSnapshotNode table)
        {
            LayoutTable(table, indentLeft, maxWidth, context, depth);
            return;
        }

        if (node is ListSnapshotNode list)
        {
            LayoutList(list, indentLeft, maxWidth, context, depth);
            return;
        }

        // A node counts as one text flow when it is a paragraph, has no children, or holds only
        // inline children. Only containers with at least one block child fall through to the
        // nested layout below.
        if (node.Kind == TextDocumentNodeKind.Paragraph || node.IsLeaf || !HasBlockChild(node))
        {
            LayoutParagraph(node, indentLeft, maxWidth, context);
            return;
        }

        var formatting = (node as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
        var margin = NormalizeThickness(formatting.Margin);
        var border = NormalizeThickness(formatting.BorderThickness);
        var padding = NormalizeThickness(formatting.Padding);
        var top = _cursorY + margin.Top;
        var innerLeft = indentLeft + margin.Left + border.Left + padding.Left;
        // Example: maxWidth 400 with a margin of 10, a border of 1 and padding of 5 on each side
        // gives innerWidth 400 - 20 - 2 - 10 = 368, starting 16 right of indentLeft. The width is
        // clamped so it never goes below zero.
        var innerWidth = Math.Max(0, maxWidth - margin.Left - margin.Right - border.Left - border.Right - padding.Left - padding.Right);
        _cursorY = top + border.Top + padding.Top;
        // The shape count is taken before the children run, so EmitChrome can insert this block's
        // background and border ahead of every shape the children add; they then paint underneath.
        var chromeIndex = _shapes.Count;
        var innerContext = context;
        // The children resolve their formatting with this node pushed onto the context.
        innerContext.Push(node);

        foreach (var child in node.Children)
        {
            LayoutBlock(child, innerLeft, innerWidth, innerContext, depth);
        }

        _cursorY += padding.Bottom + border.Bottom;
        // The chrome rectangle is the border box. It starts after the left margin, at the top
        // taken before the border, and reaches down to the cursor after the bottom padding and
        // border, so both margins stay outside it.
        EmitChrome(chromeIndex, node, formatting, new Rect(indentLeft + margin.Left, top, Math.Max(0, maxWidth - margin.Left - margin.Right), _cursorY - top), border);
        _cursorY += margin.Bottom;
    }

    /// <summary>
    /// Lays out list items with a shared marker gutter. It first measures every marker to find the
    /// widest, then derives the item indent and lays each item out as a block one level deeper, and
    /// last places each marker against that item's first line. Markers go to _markerLines or
    /// _markerShapes, never to _lines.
    /// </summary>
    private void LayoutList(ListSnapshotNode list, double indentLeft, double maxWidth, LayoutContext context, int depth)
    {
        var formatting = list.BlockFormatting;
        var listFormatting = list.ListFormatting;
        var margin = NormalizeThickness(formatting.Margin);
        var border = NormalizeThickness(formatting.BorderThickness);
        var padding = NormalizeThickness(formatting.Padding);
        // An unset style means a disc bullet and an unset start index means 1. Items are numbered
        // startIndex + itemIndex, so with StartIndex 5 the third item gets 7.
        var markerStyle = listFormatting.MarkerStyle.GetValueOrDefault(TextMarkerStyle.Disc);
        var startIndex = listFormatting.StartIndex.GetValueOrDefault(1);
        var numbered = MarkerTextSource.IsNumberStyle(markerStyle);
        // Bullet styles are drawn as vector shapes and number styles as shaped text. A style that
        // is neither draws no marker but still sets the indent through the em size.
        var shaped = MarkerTextSource.IsBulletStyle(markerStyle);
        var listContext = context;
        listContext.Push(list);

        var items = new List<SnapshotNode>();

        foreach (var child in list.Children)
        {
            // Only list items and block children become items; inline children of the list are
            // skipped.
            if (child.Kind == TextDocumentNodeKind.ListItem || child.IsBlock)
            {
                items.Add(child);
            }
        }

        // One marker layout and run properties per item; the widest marker decides the gutter.
        var markerLayouts = new TextLayout?[items.Count];
        var markerProperties = new TextRunProperties[items.Count];
        var maxEmSize = 0.0;
        var maxMarkerWidth = 0.0;
        // Starts as null and is passed by reference to every MarkerRunProperties call, so all
        // items of this list share one cache.
        Dictionary<uint, ImmutableSolidColorBrush>? brushCache = null;

        for (var itemIndex = 0; itemIndex < items.Count; itemIndex++)
        {
            // The em size is tracked even when the style is None, so the fallback indent and the
            // marker gap scale with the largest item font.
            var properties = MarkerRunProperties(items[itemIndex], listContext, ref brushCache);
            markerProperties[itemIndex] = properties;
            maxEmSize = Math.Max(maxEmSize, properties.FontRenderingEmSize);

            if (markerStyle == TextMarkerStyle.None)
            {
                continue;
            }

            if (shaped)
            {
                // Bullet width is MarkerShapeSize em, e.g. 3.6 at em size 12.
                maxMarkerWidth = Math.Max(maxMarkerWidth, properties.FontRenderingEmSize * MarkerShapeSize);
            }
            else if (numbered)
            {
                // Decimal markers use tabular digits, so numbers with the same digit count line
                // up.
                var runProperties = markerStyle == TextMarkerStyle.Decimal ? WithTabularNumbers(properties) : properties;
                var paragraphProperties = new GenericTextParagraphProperties(FlowDirection.LeftToRight, TextAlignment.Left, true, false,
                    runProperties, TextWrapping.Wrap, double.NaN, 0, 0);
                // Measured with unbounded width and height so the marker never wraps. The item's
                // number and the nesting depth are passed to MarkerTextSource.
                var markerLayout = new TextLayout(
                    new MarkerTextSource(paragraphProperties, markerStyle, startIndex + itemIndex, depth),
                    paragraphProperties, null, double.PositiveInfinity, double.PositiveInfinity, 0);
                markerLayouts[itemIndex] = markerLayout;
                maxMarkerWidth = Math.Max(maxMarkerWidth, markerLayout.Width);
            }
        }

        // No items, or items whose font size is zero, fall back to em size 12 so the gutter is
        // never zero.
        if (maxEmSize <= 0)
        {
            maxEmSize = 12;
        }

        // A positive left padding serves as the item indent instead of being added to the content
        // box. That is why contentLeft below leaves out padding.Left and contentWidth subtracts
        // only padding.Right.
        var indent = padding.Left > 0 ? padding.Left : maxEmSize * 1.5;
        var markerGap = maxEmSize * MarkerGapFactor;
        var markerOffset = listFormatting.MarkerOffset is { } offset && !double.IsNaN(offset) ? offset : indent;
        var neededOffset = maxMarkerWidth + markerGap;

        // Example at em size 12 with no padding and no MarkerOffset: indent is 18 and the gap is
        // 3. If the widest number layout is 20 wide, the needed offset is 23, so markerOffset and
        // then indent both grow to 23. Offset and indent only ever grow to fit the markers.
        if (neededOffset > markerOffset)
        {
            markerOffset = neededOffset;
        }

        if (markerOffset > indent)
        {
            indent = markerOffset;
        }

        // Number markers default to right alignment so their ends line up against the text; all
        // other markers align left.
        var markerAlignment = listFormatting.MarkerAlignment ?? (numbered ? TextAlignment.Right : TextAlignment.Left);
        var top = _cursorY + margin.Top;
        var contentLeft = indentLeft + margin.Left + border.Left;
        var contentWidth = Math.Max(0, maxWidth - margin.Left - margin.Right - border.Left - border.Right - padding.Right);
        _cursorY = top + border.Top + padding.Top;
        var chromeIndex = _shapes.Count;

        for (var itemIndex = 0; itemIndex < items.Count; itemIndex++)
        {
            var firstLine = _lines.Count;
            var itemTop = _cursorY;
            var itemLeft = contentLeft + indent;
            var available = contentWidth - indent;
            // When the indent takes up all of the available width, the item is laid out with
            // unbounded width instead of zero.
            var itemWidth = available > 0 ? available : double.PositiveInfinity;
            // Items are laid out one depth level deeper, and that depth reaches the number markers
            // of nested lists.
            LayoutBlock(items[itemIndex], itemLeft, itemWidth, listContext, depth + 1);

            if (markerStyle == TextMarkerStyle.None)
            {
                continue;
            }

            double anchorX, baseline;

            // The marker is anchored to the left edge and baseline of the first line the item
            // produced. An item that produced no lines is anchored at its left edge, one em size
            // below its top.
            if (_lines.Count > firstLine)
            {
                var line = _lines[firstLine];
                anchorX = line.Left;
                baseline = line.Top + line.Line.Baseline;
            }
            else
            {
                anchorX = itemLeft;
                baseline = itemTop + maxEmSize;
            }

            if (shaped)
            {
                var emSize = markerProperties[itemIndex].FontRenderingEmSize;
                var size = emSize * MarkerShapeSize;
                var strokeThickness = Math.Max(MinimumStrokeThickness, size * MarkerStrokeFactor);
                // The shape's top is set so its centre sits MarkerShapeRise em above the baseline.
                // At em 12 the size is 3.6, the stroke is max(0.75, 0.54) = 0.75 and the rise is
                // 1.8 + 3.6 = 5.4.
                var rise = size * 0.5 + emSize * MarkerShapeRise;
                // Right alignment ends the shape one gap before the text; left alignment starts it
                // markerOffset before the text.
                var markerX = markerAlignment == TextAlignment.Right ? anchorX - markerGap - size : anchorX - markerOffset;
                var markerY = baseline - rise;
                // Only a solid brush supplies a colour; any other brush paints the marker opaque
                // black.
                var argb = markerProperties[itemIndex].ForegroundBrush is ISolidColorBrush brush ? brush.Color.ToUInt32() : 0xFF000000u;
                var kind = markerStyle switch
                {
                    TextMarkerStyle.Circle => ListMarkerShapeKind.Circle,
                    TextMarkerStyle.Square => ListMarkerShapeKind.Square,
                    TextMarkerStyle.Box => ListMarkerShapeKind.Box,
                    _ => ListMarkerShapeKind.Disc,
                };
                _markerShapes.Add(new PdfListMarker(kind, new Rect(markerX, markerY, size, size), argb, strokeThickness));
            }
            else
            {
                var markerLayout = markerLayouts[itemIndex];

                if (markerLayout != null && markerLayout.TextLines.Count > 0)
                {
                    // Trailing overhang is left out so right-aligned numbers end exactly one gap
                    // before the text.
                    var markerWidth = markerLayout.Width - markerLayout.OverhangTrailing;
                    var markerX = markerAlignment == TextAlignment.Right ? anchorX - markerGap - markerWidth : anchorX - markerOffset;
                    // Subtracting the marker's own baseline puts both baselines on the same y.
                    // Only the marker's first line is kept.
                    var markerY = baseline - markerLayout.TextLines[0].Baseline;
                    var markerParagraph = new ParagraphLayout(items[itemIndex], markerLayout, markerX, markerY);
                    // Marker lines are stored apart from _lines, so they take no index among the
                    // body lines that page breaks, keeps and footnote references point to.
                    _markerLines.Add(new LineLayout(markerParagraph, markerLayout.TextLines[0], markerY, 0));
                }
            }
        }

        _cursorY += padding.Bottom + border.Bottom;
        EmitChrome(chromeIndex, list, formatting, new Rect(indentLeft + margin.Left, top, Math.Max(0, maxWidth - margin.Left - margin.Right), _cursorY - top), border);
        _cursorY += margin.Bottom;
    }

    /// <summary>
    /// The run properties an item's marker paints with: those of the item's first run, following
    /// its leading inline children.
    /// </summary>
    private static TextRunProperties MarkerRunProperties(SnapshotNode item, LayoutContext context,
        ref Dictionary<uint, ImmutableSolidColorBrush>? brushCache)
    {
        var itemContext = context;
        itemContext.Push(item);
        SnapshotNode? firstChild = null;

        // The marker follows the first child that is a paragraph, an inline text run or any block;
        // inline children of other kinds before it are skipped.
        foreach (var child in item.Children)
        {
            if (child.Kind == TextDocumentNodeKind.Paragraph || !child.IsBlock && child.IsTextRun)
            {
                firstChild = child;
                break;
            }

            if (child.IsBlock)
            {
                firstChild = child;
                break;
            }
        }

        if (firstChild != null)
        {
            itemContext.Push(firstChild);

            // Descends through first children while they are inline, pushing each one, so the
            // marker picks up formatting set on a leading span. The walk stops at the first block
            // child or at a leaf.
            for (var node = firstChild; node.Children.Count > 0;)
            {
                var child = node.Children[0];

                if (child.IsBlock)
                {
                    break;
                }

                itemContext.Push(child);
                node = child;
            }
        }

        var resolved = itemContext.Resolve(DefaultRunProperties(), ref brushCache);

        // Only the typeface, size and foreground brush carry over to the marker, at the normal
        // baseline.
        return new GenericTextRunProperties(resolved.Typeface, resolved.FontRenderingEmSize, null, resolved.ForegroundBrush, null,
            BaselineAlignment.Baseline, null, null);
    }

    /// <summary>
    /// Keeps typeface, size and brush and adds the tnum feature, so every digit takes the same
    /// advance width.
    /// </summary>
    private static TextRunProperties WithTabularNumbers(TextRunProperties properties) =>
        new GenericTextRunProperties(properties.Typeface, properties.FontRenderingEmSize, null, properties.ForegroundBrush, null,
            BaselineAlignment.Baseline, null, TabularNumbers);

    /// <summary>
    /// Lays a block out as one TextLayout wrapped at the width inside its margin, border and
    /// padding, then appends its lines to _lines stacked down from the text top.
    /// </summary>
    private void LayoutParagraph(SnapshotNode node, double indentLeft, double maxWidth, LayoutContext context)
    {
        var formatting = (node as BlockSnapshotNode)?.BlockFormatting ?? default(BlockFormatting);
        var margin = NormalizeThickness(formatting.Margin);
        var border = NormalizeThickness(formatting.BorderThickness);
        var padding = NormalizeThickness(formatting.Padding);
        var top = _cursorY + margin.Top;
        var textLeft = indentLeft + margin.Left + border.Left + padding.Left;
        var textTop = top + border.Top + padding.Top;
        var textWidth = Math.Max(0, maxWidth - margin.Left - margin.Right - border.Left - border.Right - padding.Left - padding.Right);
        var paragraphContext = context;
        paragraphContext.Push(node);
        Dictionary<uint, ImmutableSolidColorBrush>? brushCache = null;
        var runProperties = paragraphContext.Resolve(DefaultRunProperties(), ref brushCache);
        // An unset line height passes NaN, an unset flow direction or alignment uses its enum
        // default, and letter spacing comes from the context.
        var paragraphProperties = new GenericTextParagraphProperties(
            formatting.FlowDirection.GetValueOrDefault(),
            formatting.TextAlignment.GetValueOrDefault(),
            true,
            false,
            runProperties,
            TextWrapping.Wrap,
            formatting.LineHeight.GetValueOrDefault(double.NaN),
            0,
            paragraphContext.LetterSpacing.GetValueOrDefault());
        // Wrapping uses the text box width and the height is unbounded, so the whole paragraph is
        // formatted in one pass.
        var layout = new TextLayout(
            new DocumentTextSource(_document, node, runProperties, textWidth, _textOptions, _pageNumberCallback, _footnoteCounterfactual),
            paragraphProperties, null, textWidth, double.PositiveInfinity, 0);
        var paragraph = new ParagraphLayout(node, layout, textLeft, textTop);
        _paragraphs.Add(paragraph);
        var firstLine = _lines.Count;
        var lineTop = textTop;

        // Lines are stacked by their heights: heights 16 and 18 starting at textTop 100 put the
        // lines at 100 and 116 and leave lineTop at 134.
        foreach (var line in layout.TextLines)
        {
            _lines.Add(new LineLayout(paragraph, line, lineTop, 0));
            lineTop += line.Height;
        }

        // Both collectors scan from firstLine to the end of _lines, which at this point holds
        // exactly this paragraph's lines.
        CollectHyperlinks(node, paragraph, firstLine);
        CollectFootnoteReferences(node, firstLine);
        _cursorY = lineTop + padding.Bottom + border.Bottom;
        // Passing the current shape count appends the chrome, since this method has added nothing
        // to _shapes.
        EmitChrome(_shapes.Count, node, formatting, new Rect(indentLeft + margin.Left, top, Math.Max(0, maxWidth - margin.Left - margin.Right), _cursorY - top), border);
        _cursorY += margin.Bottom;
    }

    /// <summary>
    /// Inserts a block's background fill and border strokes at <paramref name="index"/>, so they
    /// paint under the block's content.
    /// </summary>
    private void EmitChrome(int index, SnapshotNode node, BlockFormatting formatting, Rect bounds, Thickness border)
    {
        // Capacity five: at most one fill and four border sides.
        var chrome = new List<AnchoredShape>(5);

        // The fill covers the whole border box and is listed first, so the border strips added
        // after it sit on top.
        if (node.TextElementFormatting.BackgroundArgb is { } backgroundArgb)
        {
            chrome.Add(AnchoredShape.Fill(bounds, backgroundArgb));
        }

        if (formatting.BorderBrushArgb is { } borderArgb)
        {
            // A side is drawn only when a border colour is set and its thickness is positive. The
            // strips lie inside the bounds, and the left and right strips run the full height, so
            // each corner is covered twice.
            if (border.Left > 0)
            {
                chrome.Add(AnchoredShape.Frame(new Rect(bounds.X, bounds.Y, border.Left, bounds.Height), borderArgb));
            }

            if (border.Right > 0)
            {
                chrome.Add(AnchoredShape.Frame(new Rect(bounds.Right - border.Right, bounds.Y, border.Right, bounds.Height), borderArgb));
            }

            if (border.Top > 0)
            {
                chrome.Add(AnchoredShape.Frame(new Rect(bounds.X, bounds.Y, bounds.Width, border.Top), borderArgb));
            }

            if (border.Bottom > 0)
            {
                chrome.Add(AnchoredShape.Frame(new Rect(bounds.X, bounds.Bottom - border.Bottom, bounds.Width, border.Bottom), borderArgb));
            }
        }

        _shapes.InsertRange(index, chrome);
    }

    private void CollectHyperlinks(SnapshotNode paragraphNode, ParagraphLayout paragraph, int firstLine)
    {
        foreach (var descendant in paragraphNode.EnumerateDescendants())
        {
            // Links with no target or no text are skipped.
            if (descendant is not HyperlinkSnapshotNode link || string.IsNullOrEmpty(link.HyperlinkUri) || link.Length <= 0)
            {
                continue;
            }

            // Link offsets are made relative to the paragraph's start so they can be compared with
            // the lines' text source indices.
            var linkStart = link.StartOffset - paragraphNode.StartOffset;
            var linkEnd = linkStart + link.Length;

            for (var lineIndex = firstLine; lineIndex < _lines.Count; lineIndex++)
            {
                var lineLayout = _lines[lineIndex];
                var line = lineLayout.Line;
                var lineStart = line.FirstTextSourceIndex;
                var lineEnd = lineStart + line.Length;
                // Example: a link at paragraph offsets 8 to 18 over lines covering 0 to 12 and 12
                // to 30 yields 8 to 12 on the first line and 12 to 18 on the second. Lines with no
                // overlap are skipped.
                var from = Math.Max(linkStart, lineStart);
                var to = Math.Min(linkEnd, lineEnd);

                if (to <= from)
                {
                    continue;
                }

                foreach (var textBounds in line.GetTextBounds(from, to - from))
                {
                    var rectangle = textBounds.Rectangle;
                    // Each returned rectangle becomes one region, spanning the full line height at
                    // the line's top rather than the glyph bounds.
                    _links.Add(new HyperlinkRegion(new Rect(paragraph.Left + rectangle.X, lineLayout.Top, rectangle.Width, line.Height), link.HyperlinkUri));
                }
            }
        }
    }

    private void CollectFootnoteReferences(SnapshotNode paragraphNode, int firstLine)
    {
        // A paragraph that produced no lines records no references.
        if (firstLine >= _lines.Count)
        {
            return;
        }

        foreach (var descendant in paragraphNode.EnumerateDescendants())
        {
            if (descendant is not FootnoteReferenceSnapshotNode reference || reference.Kind != TextDocumentNodeKind.FootnoteReference)
            {
                continue;
            }

            var offset = reference.StartOffset - paragraphNode.StartOffset;
            // Defaults to the paragraph's last line, then takes the first line whose end lies past
            // the reference offset. With lines ending at 12 and 30, offset 12 picks the second
            // line.
            var referenceLine = _lines.Count - 1;

            for (var lineIndex = firstLine; lineIndex < _lines.Count; lineIndex++)
            {
                var line = _lines[lineIndex].Line;

                if (offset < line.FirstTextSourceIndex + line.Length)
                {
                    referenceLine = lineIndex;
                    break;
                }
            }

            // Stored as the global line index and the note id; NoteWidth later uses the first
            // entry for each note.
            _footnoteRefIndices.Add((referenceLine, reference.NoteId));
        }
    }
}
