/*
 * Keeps a list of highlight regions, each a text range with a style, and draws them over a text
 * view. Derived layers add, remove and clear regions through the protected methods, and each
 * change, like each change of IsVisible, raises RegionsChanged so listeners know to redraw. Render
 * hands each region to RenderRegion, which picks a drawing method by style. Every drawing method
 * first asks GetHighlightRectangles for one rectangle per visible line the range covers, then
 * fills, strokes or underlines those rectangles. The rectangle walk uses the document's node tree
 * to decide when a line break or an empty line inside the range gets a small extra box.
 */
using Avalonia.Controls.Documents;
using Avalonia.Controls.Documents.Primitives.DocumentNodes;
using Avalonia.Controls.Documents.TextModel;
using System;
using System.Collections.Generic;
using Avalonia.Media;

namespace Avalonia.Controls.Documents.Primitives.Highlighting;

public abstract class HighlightLayerBase : IHighlightLayer
{
    /// <summary>
    /// Width in layout units of the box drawn for a selected line break or an empty line, so a
    /// range spanning it shows something even where the text has no width.
    /// </summary>
    internal const double LineEndWidth = 4.0;
    /// <summary>
    /// Regions in insertion order; drawing follows this order, so a later region paints over an
    /// earlier one.
    /// </summary>
    private readonly List<HighlightRegion> _regions = new();
    private bool _isVisible = true;

    protected HighlightLayerBase(string name, int zIndex)
    {
        Name = name ?? throw new ArgumentNullException(nameof(name));
        ZIndex = zIndex;
    }

    public string Name { get; }
    public int ZIndex { get; }

    public bool IsVisible
    {
        get => _isVisible;
        set
        {
            // Setting the same value again raises nothing.
            if (_isVisible != value)
            {
                _isVisible = value;
                OnRegionsChanged();
            }
        }
    }

    public event EventHandler? RegionsChanged;

    /// <summary>
    /// Read-only wrapper over the live list, so later changes to the layer show through it.
    /// </summary>
    public IReadOnlyList<HighlightRegion> GetRegions() => _regions.AsReadOnly();

    public IEnumerable<HighlightRegion> GetRegionsInRange(TextPointer start, TextPointer end)
    {
        foreach (var region in _regions)
        {
            // The overlap test is inclusive at both ends: a region from 5 to 10 is returned for a
            // range from 10 to 20, because 10 >= 10 and 5 <= 20. Results come out lazily, so
            // changing the layer while enumerating throws.
            if (region.End.CompareTo(start) >= 0 && region.Start.CompareTo(end) <= 0)
                yield return region;
        }
    }

    public virtual void Render(DrawingContext context, ITextView textView)
    {
        // Hidden layers draw nothing; HighlightLayerCollection also skips them, so this check
        // matters when a layer is rendered on its own.
        if (!IsVisible)
            return;

        foreach (var region in _regions)
        {
            RenderRegion(context, textView, region);
        }
    }

    protected void AddRegion(HighlightRegion region)
    {
        // Every mutation raises RegionsChanged at once, so a caller that clears and then re-adds
        // causes two notifications.
        _regions.Add(region);
        OnRegionsChanged();
    }

    protected bool RemoveRegion(HighlightRegion region)
    {
        // List.Remove uses the region's equality, which for this class is reference equality, so
        // only the same instance is removed, and only its first occurrence.
        if (_regions.Remove(region))
        {
            OnRegionsChanged();
            return true;
        }
        return false;
    }

    protected void ClearRegions()
    {
        // Clearing an empty layer raises no event.
        if (_regions.Count > 0)
        {
            _regions.Clear();
            OnRegionsChanged();
        }
    }

    /// <summary>
    /// Each style's drawer is virtual, so a derived layer can change how one style looks without
    /// touching the others.
    /// </summary>
    protected virtual void RenderRegion(DrawingContext context, ITextView textView, HighlightRegion region)
    {
        switch (region.Style)
        {
            case HighlightStyle.Background:
                RenderBackgroundHighlight(context, textView, region);
                break;
            case HighlightStyle.Underline:
                RenderUnderline(context, textView, region, false);
                break;
            case HighlightStyle.WavyUnderline:
                RenderUnderline(context, textView, region, true);
                break;
            case HighlightStyle.DottedUnderline:
                RenderDottedUnderline(context, textView, region);
                break;
            case HighlightStyle.Strikethrough:
                RenderStrikethrough(context, textView, region);
                break;
            case HighlightStyle.Border:
                RenderBorder(context, textView, region);
                break;
            default:
                // Styles without a generic renderer must be drawn by an override of RenderRegion.
                throw new ArgumentOutOfRangeException(nameof(region), region.Style,
                    $"The highlight style has no renderer. Override {nameof(RenderRegion)} to draw it.");
        }
    }

    protected virtual void RenderBackgroundHighlight(DrawingContext context, ITextView textView, HighlightRegion region)
    {
        var rectangles = GetHighlightRectangles(textView, region.Start, region.End);
        var brush = region.Brush;
        // A region without a brush draws no background; Opacity is applied only here, not to the
        // line and border styles.
        if (brush is null)
            return;

        using (context.PushOpacity(region.Opacity))
        {
            foreach (var rect in rectangles)
            {
                context.DrawRectangle(brush, null, rect);
            }
        }
    }

    protected virtual void RenderUnderline(DrawingContext context, ITextView textView, HighlightRegion region, bool isWavy)
    {
        var rectangles = GetHighlightRectangles(textView, region.Start, region.End);
        // The region's own Pen wins; otherwise a 1-unit pen is built from its brush.
        var pen = region.Pen ?? new Pen(region.Brush, 1.0);

        foreach (var rect in rectangles)
        {
            var bottomY = rect.Bottom - 2; // Small offset from bottom

            if (isWavy)
            {
                // Control points sit 2 units above and below bottomY, so each quadratic half-wave
                // actually swings about 1 unit either way of it.
                var geometry = CreateWavyLine(rect.Left, bottomY, rect.Right, 2.0);
                context.DrawGeometry(null, pen, geometry);
            }
            else
            {
                context.DrawLine(pen, new Point(rect.Left, bottomY), new Point(rect.Right, bottomY));
            }
        }
    }

    protected virtual void RenderDottedUnderline(DrawingContext context, ITextView textView, HighlightRegion region)
    {
        var rectangles = GetHighlightRectangles(textView, region.Start, region.End);
        // The default pen has thickness 1, so its dash pattern draws 1 unit on and 2 off, which
        // reads as dots.
        var pen = region.Pen ?? new Pen(region.Brush, 1.0, new DashStyle(new double[] {1, 2}, 0));

        foreach (var rect in rectangles)
        {
            var bottomY = rect.Bottom - 2;
            context.DrawLine(pen, new Point(rect.Left, bottomY), new Point(rect.Right, bottomY));
        }
    }

    protected virtual void RenderStrikethrough(DrawingContext context, ITextView textView, HighlightRegion region)
    {
        var rectangles = GetHighlightRectangles(textView, region.Start, region.End);
        var pen = region.Pen ?? new Pen(region.Brush, 1.0);

        foreach (var rect in rectangles)
        {
            // The line goes through the vertical middle of each line box; a top of 40 and a height
            // of 20 gives y = 50.
            var middleY = rect.Top + rect.Height / 2;
            context.DrawLine(pen, new Point(rect.Left, middleY), new Point(rect.Right, middleY));
        }
    }

    protected virtual void RenderBorder(DrawingContext context, ITextView textView, HighlightRegion region)
    {
        var rectangles = GetHighlightRectangles(textView, region.Start, region.End);
        var pen = region.Pen ?? new Pen(region.Brush, 1.0);

        foreach (var rect in rectangles)
        {
            // Each line's rectangle is outlined on its own, so a range over three lines shows
            // three boxes rather than one outline around the whole range.
            context.DrawRectangle(null, pen, rect);
        }
    }

    protected virtual List<Rect> GetHighlightRectangles(ITextView textView, TextPointer start, TextPointer end)
    {
        var rectangles = new List<Rect>();
        var textDocument = start.TextDocument;
        if (textDocument is null)
            return rectangles;

        var line = textView.GetVisibleLineAtOrAfter(start);

        var previousLineStart = -1;
        var previousLineEnd = -1;
        object? previousLineElement = null;
        var safety = 0;
        // Bound on loop passes: at least 1024, growing with the range length; offsets 0 to 5000
        // allow 6024 passes.
        var maxIterations = Math.Max(1024, end.Offset - start.Offset + 1024);
        while (line is not null && line.StartPosition.Offset <= end.Offset)
        {
            if (++safety > maxIterations)
                break;

            var lineStart = line.StartPosition.Offset;
            var lineEnd = line.EndPosition.Offset;

            // Stop if the view hands back the same line twice, which would otherwise repeat
            // forever.
            if (lineStart == previousLineStart && lineEnd == previousLineEnd && Equals(line.ContainingElement, previousLineElement))
                break;

            // A line that begins at or after end holds none of the range, unless it is an empty
            // line whose block lies between the range's blocks.
            if (lineStart >= end.Offset && !SelectionSpanExtendsPastLineUIContainer(line, start, end, lineStart, lineEnd))
                break;

            // The line ends exactly where the selection starts.
            if (lineEnd == start.Offset && lineStart < lineEnd && start.Offset < end.Offset)
            {
                // Nothing on this line is selected, so only the line-break padding may be drawn; a
                // line from 0 to 10 with the range starting at 10 gets just a 4-unit box at its
                // right edge.
                if (line.Bounds.Height > 0
                    && ShouldPadSelectionLineBoundary(line, start, end, lineEnd))
                {
                    rectangles.Add(new Rect(line.Bounds.Right, line.Bounds.Top, LineEndWidth, line.Bounds.Height));
                }

                previousLineStart = lineStart;
                previousLineEnd = lineEnd;
                previousLineElement = line.ContainingElement;
                line = AdvanceSelectionLine(textView, textDocument, line, lineEnd, end.Offset);
                continue;
            }

            var segmentBounds = line.Bounds;
            var top = segmentBounds.Top;
            var height = segmentBounds.Height;
            var x0 = segmentBounds.Left;
            var x1 = segmentBounds.Right;

            // Lines without height add no rectangle but still advance the walk.
            if (height <= 0)
            {
                previousLineStart = lineStart;
                previousLineEnd = lineEnd;
                previousLineElement = line.ContainingElement;
                line = AdvanceSelectionLine(textView, textDocument, line, lineEnd, end.Offset);
                continue;
            }

            // Clip to the selection endpoints on lines that contain them.
            if (lineStart < start.Offset && start.Offset <= lineEnd)
            {
                // Forward takes the edge of the character after start; a zero-height result leaves
                // the line's left edge in place.
                var leftEdge = textView.GetRectangleFromTextPosition(start, LogicalDirection.Forward);
                if (leftEdge.Height > 0)
                    x0 = leftEdge.Left;
            }

            if (end.Offset < lineEnd && end.Offset >= lineStart)
            {
                // Backward takes the edge of the character before end; a zero-height result leaves
                // the line's right edge in place.
                var rightEdge = textView.GetRectangleFromTextPosition(end, LogicalDirection.Backward);
                if (rightEdge.Height > 0)
                    x1 = rightEdge.Right;
            }

            // An empty line has no width; it gets a LineEndWidth box when it lies strictly inside
            // the range or when its block sits between the range's blocks.
            var width = Math.Max(0, x1 - x0);
            if (width <= 0 && lineStart == lineEnd
                && ((lineStart > start.Offset && lineStart < end.Offset)
                    || SelectionSpanExtendsPastLineUIContainer(line, start, end, lineStart, lineEnd)))
            {
                width = LineEndWidth;
            }

            rectangles.Add(new Rect(x0, top, width, height));
            // A non-empty line gets a trailing pad when the range runs past its end into a later
            // block, or past a line break in the end block.
            if (lineStart != lineEnd && ShouldPadSelectionLineBoundary(line, start, end, lineEnd))
            {
                rectangles.Add(new Rect(line.Bounds.Right, top, LineEndWidth, height));
            }

            previousLineStart = lineStart;
            previousLineEnd = lineEnd;
            previousLineElement = line.ContainingElement;
            line = AdvanceSelectionLine(textView, textDocument, line, lineEnd, end.Offset);
        }

        return rectangles;
    }

    // An empty line counts as selected when its block lies between the selection's blocks.
    private static bool SelectionSpanExtendsPastLineUIContainer(ITextLine line, TextPointer start, TextPointer end,
        int lineStart, int lineEnd)
    {
        if (lineStart != lineEnd)
            return false;

        // Only lines from a DocumentNode carry a text-model node to compare; any other line
        // answers false.
        if (line.ContainingElement is not DocumentNode node)
            return false;

        var uiContainer = node.TextNodeReference;
        if (uiContainer is null)
            return false;

        // Each endpoint is raised to its nearest block-level ancestor, so inline nodes are
        // compared through the paragraph holding them.
        var startParagraph = GetContainingParagraph(start.Node);
        var endParagraph = GetContainingParagraph(end.Node);
        if (startParagraph is null || endParagraph is null)
            return false;

        // Inclusive on both sides, so the line's node may be the start or end block itself;
        // CompareOrderTo returns 0 for unrelated nodes, so those count as inside.
        if (CompareOrderTo(startParagraph, uiContainer) > 0
            || CompareOrderTo(uiContainer, endParagraph) > 0)
        {
            return false;
        }

        return true;
    }

    private static bool ShouldPadSelectionLineBoundary(ITextLine line, TextPointer start, TextPointer end, int boundary)
    {
        // A boundary outside start..end is never padded.
        if (boundary < start.Offset || boundary > end.Offset)
            return false;

        if (line.ContainingElement is not DocumentNode node)
            return false;

        var uiContainer = node.TextNodeReference;
        if (uiContainer is null)
            return false;

        var endParagraph = GetContainingParagraph(end.Node);
        if (endParagraph is null)
            return false;

        // The selection continues into a later block.
        if (CompareOrderTo(uiContainer, endParagraph) < 0)
            return true;

        // The selection ends in this block: pad only after a line break.
        return ReferenceEquals(uiContainer, endParagraph)
               && start.Offset < boundary
               && end.Offset >= boundary
               && FollowsLineBreak(start.TextDocument, boundary);
    }

    private static bool FollowsLineBreak(TextDocument? document, int endOffset)
    {
        // Offset 0 has no preceding character.
        if (document is null || endOffset <= 0)
            return false;

        // Reads the single character before endOffset; a boundary at 12 checks the character at
        // 11.
        var lastChar = document.GetTextMemory(endOffset - 1, 1);
        if (lastChar.IsEmpty)
            return false;

        var ch = lastChar.Span[0];
        // Both a line feed and a carriage return count, so either character of a CRLF pair
        // matches.
        return ch == '\n' || ch == '\r';
    }

    /// <summary>
    /// Walks up from element itself: returns element when it is already a block, or null when no
    /// ancestor is a block, including when element is null.
    /// </summary>
    private static TextNode? GetContainingParagraph(TextNode? element)
    {
        for (var node = element; node is not null; node = node.Parent)
        {
            if (RichTextRules.IsBlockKind(node.Kind))
                return node;
        }

        return null;
    }

    /// <summary>
    /// Orders two nodes by the positions, under their nearest common ancestor, of the children that
    /// lead to each. Example: a inside the 2nd child and b inside the 5th child of the same parent
    /// gives -1. Returns 0 for the same node, for nodes in different trees, and when one node is an
    /// ancestor of the other, since the ancestor then has no child on its own path below the common
    /// ancestor.
    /// </summary>
    private static int CompareOrderTo(TextNode? a, TextNode? b)
    {
        if (ReferenceEquals(a, b))
            return 0;

        // A set of a and all its ancestors lets the walk up from b stop at the first shared node.
        var ancestorsOfA = new HashSet<TextNode>();
        for (var node = a; node is not null; node = node.Parent)
            ancestorsOfA.Add(node);

        TextNode? commonAncestor = null;
        for (var node = b; node is not null; node = node.Parent)
        {
            if (ancestorsOfA.Contains(node))
            {
                commonAncestor = node;
                break;
            }
        }

        if (commonAncestor is null)
            return 0;

        TextNode? topLevelA = null;
        for (var node = a; node is not null; node = node.Parent)
        {
            if (ReferenceEquals(node.Parent, commonAncestor))
            {
                topLevelA = node;
                break;
            }
        }

        TextNode? topLevelB = null;
        for (var node = b; node is not null; node = node.Parent)
        {
            if (ReferenceEquals(node.Parent, commonAncestor))
            {
                topLevelB = node;
                break;
            }
        }

        if (topLevelA is null || topLevelB is null)
            return 0;

        if (ReferenceEquals(topLevelA, topLevelB))
            return 0;

        return topLevelA.GetIndexInParent().CompareTo(topLevelB.GetIndexInParent());
    }

    /// <summary>
    /// Moves to the line after the current one. When the view has no next line but the range goes
    /// on, it asks for the first visible line at or after one past lineEnd, and accepts it only if
    /// it starts beyond lineEnd, so the walk always moves forward.
    /// </summary>
    private static ITextLine? AdvanceSelectionLine(ITextView textView, TextDocument? textDocument, ITextLine? line, int lineEnd, int rangeEnd)
    {
        var next = textView.GetNextLine(line!);
        if (next is not null)
            return next;

        // Without a following line, look past the current line's end while the range continues.
        if (lineEnd >= rangeEnd || textDocument is null)
            return null;

        var nextPoint = textDocument.ContentStart.CreatePointer(lineEnd + 1, LogicalDirection.Forward);
        if (nextPoint is null)
            return null;

        var candidate = textView.GetVisibleLineAtOrAfter(nextPoint);
        if (candidate is null)
            return null;

        if (candidate.StartPosition.Offset <= lineEnd)
            return null;

        return candidate;
    }

    /// <summary>
    /// Builds an open curve of half-waves 2 units long, each a quadratic Bezier whose control point
    /// alternates above and below y by amplitude. From x 0 to 5 the segments end at 2, 4 and 5, the
    /// last cut short at endX. An empty or reversed span yields a figure holding only its start
    /// point.
    /// </summary>
    private Geometry CreateWavyLine(double startX, double y, double endX, double amplitude)
    {
        var geometry = new StreamGeometry();
        using (var context = geometry.Open())
        {
            context.BeginFigure(new Point(startX, y), false);
            
            var wavelength = 4.0; // Length of one full wave
            var currentX = startX;
            var isUp = true;
            
            while (currentX < endX)
            {
                var nextX = Math.Min(currentX + wavelength / 2, endX);
                var controlY = isUp ? y - amplitude : y + amplitude;
                
                context.QuadraticBezierTo(
                    new Point((currentX + nextX) / 2, controlY),
                    new Point(nextX, y),
                    true);
                
                currentX = nextX;
                isUp = !isUp;
            }
            
            context.EndFigure(false);
        }
        return geometry;
    }

    protected void OnRegionsChanged()
    {
        // Raised with empty args, so listeners learn only that something changed.
        RegionsChanged?.Invoke(this, EventArgs.Empty);
    }
}
