using System;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.Media;
using Path = Avalonia.Controls.Shapes.Path;

/// <summary>
/// Sticky-note marker placed on top of the page image. A click opens the
/// note, a left-drag moves it within its parent, and a right-click
/// requests the context menu.
/// </summary>
internal sealed class StickyNote : ContentControl
{
    /// <summary>
    /// Matches AnnotationCanvas.NoteSize; both must agree or the placement and drop conversions
    /// stop being inverses.
    /// </summary>
    private const double ThumbSize = 22.0;
    /// <summary>
    /// Pixels along either axis that the pointer must move before a press becomes a drag.
    /// </summary>
    private const double DragThreshold = 3.0;

    private readonly int _pageIndex;
    private readonly Path _outer;

    private bool _isPointerDown;
    private bool _isDragging;
    private bool _thresholdExceeded;
    private Point _dragStartPositionInViewport;
    private double _dragStartLeft;
    private double _dragStartTop;

    public event EventHandler? Clicked2;
    public event EventHandler? DragCompleted2;
    public event EventHandler? DragMoved2;
    public event EventHandler? RightClicked2;

    public StickyNote(int pageIndex, int annotationIndex, PdfAnnotationColor color, string text)
    {
        _pageIndex = pageIndex;
        AnnotationIndex = annotationIndex;
        Text = text;
        Width = ThumbSize;
        Height = ThumbSize;
        Padding = new Avalonia.Thickness(0);
        Background = Brushes.Transparent;
        Cursor = new Cursor(StandardCursorType.Hand);

        ToolTip.SetTip(this, "Sticky note — click to open, drag to move");

        // Semi-transparent black shared by the outline and the crease line.
        var border = new SolidColorBrush(Avalonia.Media.Color.FromArgb(80, 0, 0, 0), 1.0);

        _outer = new Path
        {
            Width = ThumbSize,
            Height = ThumbSize,
            Stretch = Stretch.None,
            // Square page with a notch taken out of the bottom-right
            // corner — the classic Adobe / Word "commented" affordance.
            Data = Geometry.Parse("M0 0 H22 V14 L14 22 H0 Z"),
            StrokeThickness = 1.0,
            Stroke = border
        };

        var inner = new Path
        {
            Width = ThumbSize,
            Height = ThumbSize,
            Stretch = Stretch.None,
            // Folded dog-ear corner along the bottom-right diagonal.
            Data = Geometry.Parse("M14 14 H22 L14 22 Z"),
            Fill = Brushes.White
        };

        var dogEarCorner = new Path
        {
            Width = ThumbSize,
            Height = ThumbSize,
            Stretch = Stretch.None,
            // Open L-polyline tracing the diagonal fold edge — no closing
            // Z — so the result renders as a crisp crease line rather than
            // a stray filled triangle in the lower-right corner.
            Data = Geometry.Parse("M14 22 V14 H22"),
            StrokeThickness = 1.0,
            Stroke = border
        };

        // Must run after _outer is created, because it writes the outer shape's fill.
        SetColor(color);

        var grid = new Grid { Width = ThumbSize, Height = ThumbSize };
        grid.Children.Add(_outer);
        grid.Children.Add(inner);
        grid.Children.Add(dogEarCorner);
        Content = grid;
    }

    public int PageIndex => _pageIndex;

    public int AnnotationIndex { get; private set; }

    public string Text { get; private set; }

    public PdfAnnotationColor Color { get; private set; }

    /// <summary>
    /// Reports the pointer-down state, so it is true from press until release even before the
    /// threshold is crossed.
    /// </summary>
    public bool IsDragging => _isPointerDown;

    public bool HasDragged => _thresholdExceeded;

    /// <summary>Sets the fill color of the outer (page) shape.</summary>
    public void SetColor(PdfAnnotationColor color)
    {
        Color = color;
        _outer.Fill = new SolidColorBrush(
            Avalonia.Media.Color.FromArgb(color.A, color.R, color.G, color.B), 1.0);
    }

    /// <summary>Stores the note text; does not modify the backing
    /// annotation.</summary>
    public void SetText(string text)
    {
        Text = text;
    }

    protected override void OnPointerPressed(PointerPressedEventArgs e)
    {
        base.OnPointerPressed(e);

        var point = e.GetCurrentPoint(this);
        // Right-click is reported on press, and no drag or click state is started for it.
        if (point.Properties.IsRightButtonPressed)
        {
            RightClicked2?.Invoke(this, EventArgs.Empty);
            e.Handled = true;
            return;
        }

        if (!point.Properties.IsLeftButtonPressed)
        {
            return;
        }

        _isPointerDown = true;
        _isDragging = false;
        _thresholdExceeded = false;

        // Coordinates are in the parent's space (the same space Canvas
        // left/top live in).
        _dragStartPositionInViewport = e.GetPosition(Parent as Visual);
        // Canvas.GetLeft returns NaN when no left was set; the marker canvas always sets both
        // before display.
        _dragStartLeft = Canvas.GetLeft(this);
        _dragStartTop = Canvas.GetTop(this);
        // Capture keeps move and release events coming to this marker after the pointer leaves its
        // 22 px box.
        e.Pointer.Capture(this);
        e.Handled = true;
    }

    protected override void OnPointerMoved(PointerEventArgs e)
    {
        base.OnPointerMoved(e);

        if (!_isPointerDown || Parent is not Visual parentVisual)
        {
            return;
        }

        var currentPosition = e.GetPosition(parentVisual);
        var deltaX = currentPosition.X - _dragStartPositionInViewport.X;
        var deltaY = currentPosition.Y - _dragStartPositionInViewport.Y;

        // Wait for a small (3 px on either axis) movement before
        // treating the gesture as a drag — this lets a press+release
        // without movement fall through as a click so the popup
        // still opens on a stationary tap.
        if (!_thresholdExceeded)
        {
            // Both axes must stay under 3 px; for example, a move of (2, 2.9) is still a click,
            // while (0, 3) starts a drag.
            if (Math.Abs(deltaX) < DragThreshold && Math.Abs(deltaY) < DragThreshold)
            {
                return;
            }

            _thresholdExceeded = true;
            _isDragging = true;
            Cursor = new Cursor(StandardCursorType.SizeAll);
        }

        // Offsets are taken from the press position, not from the previous move, so rounding does
        // not accumulate.
        var nextLeft = _dragStartLeft + deltaX;
        var nextTop = _dragStartTop + deltaY;

        // Clamp the icon within the parent's bounds. -2 lets it peek slightly
        // past the edge so the user can still grab it from near the
        // corner.
        const double PageMargin = -2.0;
        var boundsWidth = parentVisual.Bounds.Width;
        var boundsHeight = parentVisual.Bounds.Height;

        // A parent with no measured size yet leaves the position unclamped.
        if (boundsWidth > 0)
        {
            // Example: a 600 px wide parent allows left from -2 to 580, so the marker can overhang
            // each edge by 2 px.
            nextLeft = Math.Min(Math.Max(nextLeft, PageMargin), boundsWidth - ThumbSize - PageMargin);
        }

        if (boundsHeight > 0)
        {
            nextTop = Math.Min(Math.Max(nextTop, PageMargin), boundsHeight - ThumbSize - PageMargin);
        }

        Canvas.SetLeft(this, nextLeft);
        Canvas.SetTop(this, nextTop);

        DragMoved2?.Invoke(this, EventArgs.Empty);
        e.Handled = true;
    }

    protected override void OnPointerReleased(PointerReleasedEventArgs e)
    {
        base.OnPointerReleased(e);

        if (!_isPointerDown)
        {
            return;
        }

        _isPointerDown = false;
        e.Pointer.Capture(null);
        Cursor = new Cursor(StandardCursorType.Hand);

        // A drag reports completion only; a moved gesture never also reports a click.
        if (_thresholdExceeded)
        {
            _thresholdExceeded = false;
            DragCompleted2?.Invoke(this, EventArgs.Empty);
        }
        else if (!_isDragging)
        {
            Clicked2?.Invoke(this, EventArgs.Empty);
        }

        e.Handled = true;
    }

    /// <summary>
    /// Capture loss, for example from a window losing focus, ends a drag as if released, and a
    /// pending click is dropped.
    /// </summary>
    protected override void OnPointerCaptureLost(PointerCaptureLostEventArgs e)
    {
        base.OnPointerCaptureLost(e);

        if (_thresholdExceeded)
        {
            _thresholdExceeded = false;
            _isPointerDown = false;
            Cursor = new Cursor(StandardCursorType.Hand);
            DragCompleted2?.Invoke(this, EventArgs.Empty);
        }
        else
        {
            _isPointerDown = false;
        }
    }
}
