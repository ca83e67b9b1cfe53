/*
 * Shows search hits on the current page as translucent rectangles on a canvas. Setting the page,
 * zoom or search state, or a ResultsChanged event from the search, triggers Refresh. Refresh
 * rebuilds every child from scratch: it fetches the match indices for the page, picks the active
 * or normal brush for each, and maps each match bound through PageToDevicePoint. The active brush
 * and the normal brush are looked up by theme key, with the static brushes below as fallbacks.
 */
using System;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Layout;
using Avalonia.Media;

/// Draws one highlight rectangle per search match bound on the current page; the
/// current match uses a distinct brush. Refreshes on page, zoom and result changes.
internal sealed class SearchHighlightCanvas : Canvas
{
    private static readonly IBrush HighlightBrush =
        new SolidColorBrush(Color.FromArgb(0x66, 0xFF, 0xEB, 0x3B)); // yellow, ~40% alpha

    private static readonly IBrush ActiveHighlightBrush =
        new SolidColorBrush(Color.FromArgb(0x99, 0xFF, 0x98, 0x00)); // orange, ~60% alpha

    private PdfiumPage? _page;
    private PdfSearchState? _search;
    private double _scale = 1.0;

    internal PdfiumPage? CurrentPage
    {
        get => _page;
        set
        {
            // Setting the same page instance again does not rebuild the rectangles.
            if (!ReferenceEquals(_page, value))
            {
                _page = value;
                Refresh();
            }
        }
    }

    internal double Zoom
    {
        get => _scale;
        set
        {
            // Changes of 0.001 or less are ignored to avoid rebuilding for tiny zoom differences.
            if (Math.Abs(_scale - value) > 0.001)
            {
                _scale = value;
                Refresh();
            }
        }
    }

    internal PdfSearchState? ActiveSearch
    {
        get => _search;
        set
        {
            if (!ReferenceEquals(_search, value))
            {
                // Detaching from the old state first stops it from refreshing this canvas, and
                // prevents a duplicate handler when the same object is assigned again later.
                if (_search != null)
                {
                    _search.ResultsChanged -= OnSearchChanged;
                }
                _search = value;
                if (_search != null)
                {
                    _search.ResultsChanged += OnSearchChanged;
                }
                Refresh();
            }
        }
    }

    private void OnSearchChanged(object? sender, EventArgs e) => Refresh();

    private void Refresh()
    {
        // Clearing first means any early return below leaves no stale highlights behind.
        Children.Clear();
        if (_page == null || _search == null || _search.Count == 0)
        {
            return;
        }

        // The returned values index into _search.Results, and CurrentIndex uses the same
        // numbering.
        var indices = _search.GetPageMatches(_page.Index);
        if (indices.Count == 0)
        {
            return;
        }

        var activeIndex = _search.CurrentIndex;
        var activeBrush = ThemeBrushes.FindBrushResource(
            this, "PdfSearchHighlightActive", ActiveHighlightBrush);
        var normalBrush = ThemeBrushes.FindBrushResource(
            this, "PdfSearchHighlight", HighlightBrush);

        foreach (var index in indices)
        {
            PdfSearchResult result = _search.Results[index];
            var brush = index == activeIndex ? activeBrush : normalBrush;
            // A match can have several bounds, and each one gets its own rectangle.
            foreach (Rect bounds in result.Bounds)
            {
                // The two corners are mapped separately, and Min and Abs make the rectangle valid
                // whichever way the mapping flips the axes.
                var (left, bottom) = _page.PageToDevicePoint(bounds.Left, bounds.Top + bounds.Height, _scale);
                var (right, top) = _page.PageToDevicePoint(bounds.Right, bounds.Top, _scale);
                var pdfLeft = Math.Min(left, right);
                var pdfTop = Math.Min(bottom, top);
                var rect = new Avalonia.Controls.Shapes.Rectangle
                {
                    Width = Math.Abs(right - left),
                    Height = Math.Abs(bottom - top),
                    Fill = brush,
                    IsHitTestVisible = false,
                };
                Canvas.SetLeft(rect, pdfLeft);
                Canvas.SetTop(rect, pdfTop);
                Children.Add(rect);
            }
        }
    }
}
