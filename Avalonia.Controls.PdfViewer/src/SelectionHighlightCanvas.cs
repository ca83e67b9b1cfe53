/*
 * Draws translucent rectangles over the selected text of one PDF page, placing each on this Canvas
 * in device coordinates. Setting the page, scale or selection, or a selection-updated event,
 * clears the cached bounds and calls Rebuild. Rebuild fetches page bounds through
 * PdfiumAdapter.RunGated, either for a character range or for the region between the anchor and
 * current points, and records the range and points they came from. It then maps each rectangle to
 * device space. HitTest reuses those bounds, or fetches them the same way when none are cached.
 */
using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Media;

// Text-selection highlight overlay. Subscribes to the selection-changed event and rebuilds its
// rectangles when the selection, the page or the scale changes; the computed page-space rectangles
// are cached until the selected range or region differs.

internal sealed class SelectionHighlightCanvas : Canvas
{
    /// <summary>Fallback fill for selected text when the theme provides no highlight brush.</summary>
    private static readonly IBrush DefaultHighlightBrush = new SolidColorBrush(Color.FromArgb(0x50, 0x00, 0x78, 0xd7));

    /// <summary>
    /// Bounds from the last fetch; null means nothing is cached, which forces Rebuild to refetch
    /// and makes HitTest fetch its own copy.
    /// </summary>
    IReadOnlyList<Rect>? _rects;
    /// <summary>
    /// True when _rects came from a region probe, so switching between region and range mode always
    /// triggers a refetch.
    /// </summary>
    bool _cachedRegion;
    double _cachedAnchorX;
    double _cachedAnchorY;
    double _cachedCurrentX;
    double _cachedCurrentY;
    PdfiumPage? _page;
    TextSelection? _selection;

    /// <summary>
    /// Compared by reference, so assigning the same page object again does nothing.
    /// </summary>
    internal PdfiumPage? Page { get => _page;
                          set { if (!ReferenceEquals(_page, value)) { _page = value; ResetCache(); this.Rebuild(); } } }
    /// <summary>
    /// Changes of 0.001 or less are ignored, e.g. going from 1.0 to 1.0005 keeps the existing
    /// children.
    /// </summary>
    internal double Scale { get => _scale;
                              set { if (Math.Abs(_scale - value) > 0.001) { _scale = value; ResetCache(); this.Rebuild(); } } }
    internal TextSelection? Selection { get => _selection;
                       // The old selection is unsubscribed before the new one is hooked, so only
                       // the current selection can trigger rebuilds.
                       set { if (!ReferenceEquals(_selection, value)) { if (_selection != null) _selection.SelectionUpdated -= OnSelectionUpdated; _selection = value; if (_selection != null) _selection.SelectionUpdated += OnSelectionUpdated; ResetCache(); this.Rebuild(); } } }
    private void OnSelectionUpdated(object? sender, EventArgs e) { ResetCache(); this.Rebuild(); }


    private void ResetCache()
    {
        _rects = null;
        // Setting these to -1 makes the next start/count comparison miss for any non-negative
        // range.
        _cachedStart = _cachedCount = -1;
        _cachedRegion = false;
        _cachedAnchorX = _cachedAnchorY = _cachedCurrentX = _cachedCurrentY = 0;
    }

    private void Rebuild()
    {
        // Children are cleared first, so every early return below leaves the canvas both empty and
        // transparent.
        this.Children.Clear();
        if (Page == null || Selection == null || !Selection.HasSelection) { this.Opacity = 0; return; }
        if (Selection.AnchorPage != Page.Index) { this.Opacity = 0; return; }    // selection belongs to another page — hidden through Opacity rather than IsVisible.

        int start = Selection.FirstIndex;
        int count = Selection.SpanLength;
        PdfiumPage page = Page;
        if (Selection.IsRegion)
        {
            // Re-run the spatial probe only when its rect set changes (region retargeted, selection
            // text replaced, or we just switched out of word mode).
            if (_rects == null || !_cachedRegion || _cachedStart != start || _cachedCount != count
                || Math.Abs(_cachedAnchorX - Selection.AnchorX) > 0.01 || Math.Abs(_cachedAnchorY - Selection.AnchorY) > 0.01
                || Math.Abs(_cachedCurrentX - Selection.CurrentX) > 0.01 || Math.Abs(_cachedCurrentY - Selection.CurrentY) > 0.01)
            {
                // The points are copied into locals, so the gated lambda works on these values
                // rather than reading Selection again.
                double ax = Selection.AnchorX, ay = Selection.AnchorY, ex = Selection.CurrentX, ey = Selection.CurrentY;
                _rects = PdfiumAdapter.RunGated<IReadOnlyList<Rect>>(() => page.GetRangeBounds(page.GetCharRangesInRect(ax, ay, ex, ey)));
                _cachedStart = start;
                _cachedCount = count;
                _cachedRegion = true;
                _cachedAnchorX = Selection.AnchorX;
                _cachedAnchorY = Selection.AnchorY;
                _cachedCurrentX = Selection.CurrentX;
                _cachedCurrentY = Selection.CurrentY;
            }
        }
        else
        {
            if (_rects == null || _cachedRegion || _cachedStart != start || _cachedCount != count)
            {
                _rects = PdfiumAdapter.RunGated<IReadOnlyList<Rect>>(() => page.GetTextBounds(start, count));
                _cachedStart = start;
                _cachedCount = count;
                _cachedRegion = false;
            }
        }

        // An empty result is hidden just like a missing selection.
        if (_rects.Count == 0) { this.Opacity = 0; return; }

        var brush = ThemeBrushes.FindBrushResource(this, "PdfTextSelectionHighlight", DefaultHighlightBrush);
        foreach (var item in _rects)
        {
            // Two opposite corners are mapped, and Min/Abs normalise them whichever way the y axis
            // flips. For example, corners mapping to (10,50) and (40,30) give left 10, top 30,
            // width 30 and height 20.
            var bottomLeft = Page.PageToDevicePoint(item.Left, item.Top + item.Height, Scale);
            var x1 = bottomLeft.Item1;
            var y1 = bottomLeft.Item2;
            var topRight = Page.PageToDevicePoint(item.Right, item.Top, Scale);
            var x2 = topRight.Item1;
            var y2 = topRight.Item2;
            var left = Math.Min(x1, x2);
            var top = Math.Min(y1, y2);
            var width = Math.Abs(x2 - x1);
            var height = Math.Abs(y2 - y1);
            // Anything thinner than one device unit in either direction is not drawn.
            if (width < 1 || height < 1) continue;
            // The rectangles let pointer input pass through, so hits on the selection go through
            // HitTest instead.
            var rectangle = new Avalonia.Controls.Shapes.Rectangle { Width = width, Height = height, Fill = brush, IsHitTestVisible = false };
            Canvas.SetLeft(rectangle, left);
            Canvas.SetTop(rectangle, top);
            this.Children.Add(rectangle);
        }
        this.Opacity = 1;
    }

    /// <summary>True when viewport-space point (<paramref name="x"/>, <paramref name="y"/>) lies
    /// on the current selection highlight, using the same rectangles the highlight was built from.</summary>
    internal bool HitTest(double x, double y)
    {
        if (Page == null || Selection == null || !Selection.HasSelection || Selection.AnchorPage != Page.Index) return false;
        var rects = _rects;
        // Without a cache, the bounds are fetched exactly as Rebuild would fetch them, but they
        // are not stored.
        if (rects == null)
        {
            var page = Page;
            var spatial = Selection.IsRegion;
            double ax = Selection.AnchorX, ay = Selection.AnchorY, ex = Selection.CurrentX, ey = Selection.CurrentY;
            int start = Selection.FirstIndex, count = Selection.SpanLength;
            rects = PdfiumAdapter.RunGated<IReadOnlyList<Rect>>(() => spatial ? page.GetRangeBounds(page.GetCharRangesInRect(ax, ay, ex, ey)) : page.GetTextBounds(start, count));
        }

        foreach (var r in rects)
        {
            // Each edge has a one-unit tolerance: a rectangle with Left 10 and Right 20 accepts x
            // from 9 to 21.
            if (x >= r.Left - 1 && x <= r.Right + 1 && y >= r.Top - 1 && y <= r.Top + r.Height + 1)
                return true;
        }

        return false;
    }

    /// <summary>
    /// Both start at -1, so a fresh instance holds no cached range.
    /// </summary>
    int _cachedStart = -1;
    int _cachedCount = -1;
    /// <summary>
    /// A fresh canvas starts at scale 1.
    /// </summary>
    double _scale = 1;
}
