using System;
using System.Collections.Generic;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Media;

/// <summary>
/// Internal <see cref="Canvas"/> that hosts the sticky-note markers of a
/// single page on top of the page image.
///
/// Children are recreated whenever the page, the zoom or the annotation
/// list changes, via <see cref="Rebuild"/>.
///
/// Coordinates flow in PDF page space and are converted to Canvas space
/// through the current <see cref="PdfiumPage"/> at the current zoom.
/// </summary>
internal sealed class AnnotationCanvas : Canvas
{
    /// <summary>
    /// Marker width and height in canvas pixels; used to center the marker horizontally on its
    /// anchor and to offset it back on drag completion.
    /// </summary>
    internal const double NoteSize = 22d;

    /// <summary>
    /// Entry 0 is the default color for notes whose annotation carries no icon color.
    /// </summary>
    internal static readonly (string Name, PdfAnnotationColor Color)[] NoteColors =
    {
        ("Yellow", new PdfAnnotationColor(255, 240, 154, 255)),
        ("Orange", new PdfAnnotationColor(255, 203, 164, 255)),
        ("Pink", new PdfAnnotationColor(255, 201, 221, 255)),
        ("Blue", new PdfAnnotationColor(184, 219, 255, 255)),
        ("Green", new PdfAnnotationColor(205, 232, 181, 255)),
    };

    public delegate void NoteClickedHandler(StickyNote note);

    public delegate void NoteDragCompletedHandler(StickyNote note, double pageX, double pageY);

    public delegate void NoteDragMovedHandler(StickyNote note);

    public delegate void NoteRightClickedHandler(StickyNote note);

    private PdfiumPage? _page;
    private IReadOnlyList<AnnotationInfo>? _annotations;
    private NoteClickedHandler? _noteClicked;
    private NoteDragCompletedHandler? _noteDragCompleted;
    private NoteDragMovedHandler? _noteDragMoved;
    private NoteRightClickedHandler? _noteRightClicked;
    private double _zoom = 1d;

    public AnnotationCanvas()
    {
        // A non-null background makes the canvas take part in hit testing over its whole area.
        Background = Brushes.Transparent;
    }

    /// <summary>Page used to convert PDF page-space note positions into
    /// Canvas-space pixel offsets.</summary>
    internal PdfiumPage? CurrentTransform
    {
        get => _page;
        set
        {
            _page = value;
            // Every assignment rebuilds all markers, even when the value is unchanged, so any
            // marker position left by a drag is replaced.
            Rebuild();
        }
    }

    internal double Zoom
    {
        get => _zoom;
        set
        {
            _zoom = value;
            Rebuild();
        }
    }

    internal IReadOnlyList<AnnotationInfo>? Annotations
    {
        get => _annotations;
        set
        {
            _annotations = value;
            Rebuild();
        }
    }

    /// <summary>
    /// Only one handler is kept per event; a later call replaces the earlier one, and no handler is
    /// ever removed.
    /// </summary>
    internal void SetClickedHandler(NoteClickedHandler handler)
    {
        _noteClicked = handler;
    }

    internal void SetDragCompletedHandler(NoteDragCompletedHandler handler)
    {
        _noteDragCompleted = handler;
    }

    internal void SetDragMovedHandler(NoteDragMovedHandler handler)
    {
        _noteDragMoved = handler;
    }

    internal void SetRightClickedHandler(NoteRightClickedHandler handler)
    {
        _noteRightClicked = handler;
    }

    /// <summary>
    /// Drops every marker and recreates one per qualifying annotation, so markers never carry state
    /// across rebuilds.
    /// </summary>
    private void Rebuild()
    {
        Children.Clear();

        // With no page, no list, or a zoom of zero or below, the canvas is left empty.
        if (_page is null || _annotations is null || _zoom <= 0d)
        {
            return;
        }

        foreach (var annotation in _annotations)
        {
            // Only annotations of kind Code1 get a marker; all others are skipped.
            if (annotation.AnnotationType != OperationCode.Code1)
            {
                continue;
            }

            var pageIndex = annotation.PageIndex;
            var annotationIndex = annotation.AnnotationIndex;
            var color = annotation.Color ?? NoteColors[0].Color;
            var content = annotation.Contents ?? string.Empty;
            var overlay = new StickyNote(pageIndex, annotationIndex, color, content);

            // Seed the initial position.
            UpdateStickyNoteMarkerPosition(overlay, annotation.Bounds);

            // These handlers are attached to markers created here, and each rebuild clears the old
            // markers.
            overlay.Clicked2 += (s, _) => {
                if (s is StickyNote a)
                {
                    _noteClicked?.Invoke(a);
                }
            };
            overlay.DragCompleted2 += OnStickyNoteMarkerDragCompleted;
            overlay.DragMoved2 += (s, _) => {
                if (s is StickyNote a)
                {
                    _noteDragMoved?.Invoke(a);
                }
            };
            overlay.RightClicked2 += (s, _) => {
                if (s is StickyNote a)
                {
                    _noteRightClicked?.Invoke(a);
                }
            };

            Children.Add(overlay);
        }
    }

    /// <summary>
    /// Convert the center of a sticky note's PDF page-space bounds into
    /// canvas space and place the marker so that it is horizontally
    /// centered on that point, with its top edge at the point.
    /// </summary>
    private void UpdateStickyNoteMarkerPosition(
        StickyNote overlay,
        FloatRect bounds)
    {
        if (_page is null)
        {
            return;
        }

        // Example: bounds from 100 to 120 on X and 500 to 520 on Y give an anchor of (110, 510) in
        // page space.
        var centerX = (bounds.Left + bounds.Right) / 2f;
        var centerY = (bounds.Top + bounds.Bottom) / 2f;
        var position = _page.PageToDevicePoint(centerX, centerY, _zoom);
        // With NoteSize 22, an anchor at device X 200 gives left 189, so the marker spans 189 to
        // 211.
        var left = position.Item1 - (NoteSize / 2.0);
        var top = position.Item2;
        Canvas.SetLeft(overlay, left);
        Canvas.SetTop(overlay, top);
    }

    /// <summary>
    /// Reports the drop point in page space; the annotation itself is not updated here.
    /// </summary>
    private void OnStickyNoteMarkerDragCompleted(object? s, EventArgs _)
    {
        if (s is not StickyNote marker || _page is null)
        {
            return;
        }

        // Convert the marker's top-center point back into PDF page space.
        var left = Canvas.GetLeft(marker) + (NoteSize / 2.0);
        // Top edge, matching the placement rule that puts the marker top at the anchor point.
        var top = Canvas.GetTop(marker);
        var position = _page.DeviceToPagePoint(left, top, _zoom);
        _noteDragCompleted?.Invoke(marker, position.Item1, position.Item2);
    }
}
