/*
 * Lets the user draw a shape annotation by dragging on a rendered page, and opens an in-place text
 * editor over a shape or free-text box. A press records the page and the start point twice: once
 * in page coordinates for the final draw and once in screen coordinates for previewing and Shift
 * constraints. It then adds a preview shape and captures the pointer. Moves update the preview
 * endpoint. A release either starts an asynchronous draw or discards the preview when the drag was
 * too short. The fields dragPage, isDragging, dragStartPoint, dragStartScreen and activeShape
 * carry state between these handlers, so a press must come before its moves and release.
 */
using System;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    /// <summary>
    /// Gets the rendered page view for a page index, checking the active page before
    /// the other rendered pages.
    /// </summary>
    private SelectionHighlightCanvas? FindPageByIndex(int pageIndex)
    {
        // The active page is tried first; if it, or its page object, is null, the null-conditional
        // comparison is false and the search falls through to the loop.
        if (activePage?.Page?.Index == pageIndex)
        {
            return activePage;
        }

        // The first rendered page with a matching index wins; null is returned when none matches.
        foreach (SelectionHighlightCanvas page in pageImageSources)
        {
            if (page.Page?.Index == pageIndex)
            {
                return page;
            }
        }

        return null;
    }

    private void OnShapePointerPressed(PointerPressedEventArgs e, SelectionHighlightCanvas page)
    {
        // Earlier annotation state is cleared before a new drag begins, so nothing left from a
        // previous shape or editor mixes into this one.
        ResetAnnotationState();

        dragPage = page;

        Point position = e.GetPosition(page);
        (double pageX, double pageY) = page.Page.DeviceToPagePoint(position.X, position.Y, page.Scale);

        // FloatExtent's Width and Height hold page X and Y here; release compares against this
        // value and draws from it.
        dragStartPoint = new FloatExtent { Width = (float)pageX, Height = (float)pageY };
        dragStartScreen = position;

        AddShapeAnnotation(page);
        // The preview gets the device position, not page coordinates, because it is drawn in the
        // page view's own space.
        activeShape?.SetStartPoint(position);

        isDragging = true;
        // Capturing to the viewer keeps move and release events coming even after the pointer
        // leaves the page view.
        e.Pointer.Capture(this);
        e.Handled = true;
    }

    private void OnShapePointerMoved(PointerEventArgs e)
    {
        // Moves outside an active drag, or after the page or preview shape is gone, are ignored.
        if (!isDragging || dragPage?.Page == null || activeShape == null)
        {
            return;
        }

        try
        {
            Point position = e.GetPosition(dragPage);
            if (e.KeyModifiers.HasFlag(KeyModifiers.Shift))
            {
                position = ConstrainShapePoint(dragStartScreen, position);
            }

            activeShape.SetEndPoint(position);
            e.Handled = true;
        }
        catch (ObjectDisposedException)
        {
            // Page was disposed during drawing, ignore
        }
    }

    /// <summary>
    /// Constrains a shape-drag endpoint: lines and arrows snap to angles that are multiples
    /// of 45°, all other shapes go to a square.
    /// </summary>
    private Point ConstrainShapePoint(Point start, Point position)
    {
        ShapeType shapeType = SelectedShapeType;
        if (shapeType == ShapeType.Line || shapeType == ShapeType.Arrow)
        {
            // Keep the drag distance, but snap its direction to the nearest angle that is a
            // multiple of 45° (horizontal, vertical or diagonal).
            double dx = position.X - start.X;
            double dy = position.Y - start.Y;
            double distance = Math.Sqrt(dx * dx + dy * dy);

            // Below one device unit the direction is meaningless, so the raw position is returned.
            if (distance < 1)
            {
                return position;
            }

            const double step = Math.PI / 4; // 45°
            // Example: start (0,0), position (10,4) gives distance about 10.77 and atan2 about
            // 0.38 rad; 0.38 / 0.785 rounds to 0, so the result is (10.77, 0).
            double angle = Math.Round(Math.Atan2(dy, dx) / step) * step;
            return new Point(
                start.X + distance * Math.Cos(angle),
                start.Y + distance * Math.Sin(angle)
            );
        }

        // Square bounding box of the drag, keeping its direction from the start point.
        double squareDx = position.X - start.X;
        double squareDy = position.Y - start.Y;
        // Example: start (0,0), position (10,-4) gives size 10 and result (10,-10). If one delta
        // is zero, Math.Sign returns 0 and that axis stays at the start.
        double size = Math.Max(Math.Abs(squareDx), Math.Abs(squareDy));

        return new Point(
            start.X + Math.Sign(squareDx) * size,
            start.Y + Math.Sign(squareDy) * size
        );
    }

    private void CompleteShapePointer(PointerReleasedEventArgs e)
    {
        if (!isDragging)
        {
            return;
        }

        // The drag flag and capture are cleared before any drawing starts, so later move events
        // are ignored whatever happens next.
        isDragging = false;
        e.Pointer.Capture(null);

        if (dragPage?.Page != null)
        {
            Point endPosition = e.GetPosition(dragPage);
            if (e.KeyModifiers.HasFlag(KeyModifiers.Shift))
            {
                endPosition = ConstrainShapePoint(dragStartScreen, endPosition);
            }

            (double pageX, double pageY) = dragPage.Page.DeviceToPagePoint(endPosition.X, endPosition.Y, dragPage.Scale);
            FloatExtent endPoint = new FloatExtent { Width = (float)pageX, Height = (float)pageY };

            // Distances here are in page units; if neither axis moved more than one unit, the
            // gesture counts as a click and the preview is dropped instead of drawn.
            if (Math.Abs(endPoint.Width - dragStartPoint.Width) > 1 || Math.Abs(endPoint.Height - dragStartPoint.Height) > 1)
            {
                // The index is read into a local because dragPage is set to null below, while the
                // draw runs asynchronously after this method returns.
                int pageIndex = dragPage.Page.Index;
                SelectionHighlightCanvas page = dragPage;
                // The draw task is not awaited; it is handed to ObserveTaskFaults together with a
                // handler label.
                global::TaskExtensions.ObserveTaskFaults(
                    DrawShapeOnPageAsync(pageIndex, dragStartPoint, endPoint),
                    "OnShapePointerReleased");
            }
            else
            {
                RemovePreviewShape();
                RefreshOverlays();
            }
        }
        else
        {
            RemovePreviewShape();
            RefreshOverlays();
        }

        // dragPage is cleared on every path that follows an active drag.
        dragPage = null;
        e.Handled = true;
    }

    private void RefreshOverlays()
    {
        ClearShapeSelection();
        ResetTextToggle();
    }

    /// <summary>
    /// The two corners are normalized: start (5,10) and end (2,3) give Left 2, Top 3, Right 5,
    /// Bottom 10.
    /// </summary>
    private static FloatRect ComputeBounds(FloatExtent start, FloatExtent end)
    {
        return new FloatRect
        {
            Left = Math.Min(start.Width, end.Width),
            Top = Math.Min(start.Height, end.Height),
            Right = Math.Max(start.Width, end.Width),
            Bottom = Math.Max(start.Height, end.Height)
        };
    }

    /// <summary>
    /// Only the horizontal extent uses both points; the vertical extent comes from start alone.
    /// Example: start (2,50), end (8,40), height 12 give Left 2, Right 8, Bottom 50, Top 38.
    /// </summary>
    private static FloatRect ComputeLineBounds(FloatExtent start, FloatExtent end, float height)
    {
        return new FloatRect
        {
            Left = Math.Min(start.Width, end.Width),
            Right = Math.Max(start.Width, end.Width),
            Bottom = start.Height,
            Top = start.Height - height
        };
    }

    /// <summary>
    /// Writes the edited text onto an annotation of the page: its appearance first, then
    /// the wrapped text block.
    /// </summary>
    private void ApplyTextToPage(PdfiumPage page, int annotationIndex)
    {
        // Nothing is written for a negative index, empty text, or while blockingMessage is set.
        if (annotationIndex < 0 || string.IsNullOrEmpty(annotationText) || blockingMessage != null)
        {
            return;
        }

        PdfAnnotationHelper.WriteFreeTextAppearance(page, annotationIndex, annotationText, editorFontFamily,
            fontSizeOverride, fontAttributesOverride, textAlignment, textColor);
        // The text is wrapped to the annotation rectangle after rotation has been applied, using
        // the same font settings and stroke width as the appearance.
        PdfAnnotationHelper.WriteTextBlock(page, annotationIndex, annotationText,
            WrapTextWithoutPadding(GetRotatedBounds(page, annotationRect), annotationText, editorFontFamily,
                fontSizeOverride, fontAttributesOverride, strokeWidth),
            editorFontFamily, fontSizeOverride, fontAttributesOverride, textAlignment, textColor, strokeWidth);
    }

    /// <summary>
    /// Opens an in-place text editor over the active shape or free-text box, styled with the
    /// annotation's font, size, attributes, alignment, color and rotation.
    /// </summary>
    private void CreateTextEditor()
    {
        if (activeFrame == null || adornerHost == null || currentPage?.Page == null)
        {
            return;
        }

        // A running or busy editor blocks creating a second one.
        if (IsAnnotating || isEditorBusy)
        {
            return;
        }

        DetachEditor();

        Rect shapeBounds = activeFrame.ShapeBounds;
        // Code3 selects the free-text layout: the editor covers the shape bounds exactly and may
        // grow taller, while other shapes get an inset, fixed-size editor.
        bool isFreeText = annotationMode == OperationCode.Code3;
        Rect editorBounds;
        if (isFreeText)
        {
            editorBounds = shapeBounds;
            if (editorBounds.Width < 20)
            {
                return;
            }
        }
        else
        {
            // Example: strokeWidth 2 at scale 1.5 gives inset max(3,4) = 4, so each side shrinks
            // by 8. A 40×30 shape becomes 24×14, which is under 16 high, so no editor opens.
            double inset = Math.Max(strokeWidth * currentPage.Scale, 4);
            editorBounds = shapeBounds.Deflate(new Thickness(inset + 4));
            if (editorBounds.Width < 20 || editorBounds.Height < 16)
            {
                return;
            }
        }

        string fontFamily = editorFontFamily ?? TextAnnotationFont;
        // A positive fontSizeOverride switches size, attributes and alignment to the overrides
        // together; otherwise all three come from the defaults.
        float fontSize = fontSizeOverride > 0 ? fontSizeOverride : TextAnnotationFontSize;
        FontAttributes attributes = fontSizeOverride > 0 ? fontAttributesOverride : TextAnnotationFontAttributes;
        TextAnnotationAlignment alignment = fontSizeOverride > 0 ? textAlignment : TextAnnotationTextAlign;

        PdfAnnotationColor fallbackColor = TextAnnotationTextColor;
        // Without a chosen textColor, a copy of the default annotation text color is used.
        PdfAnnotationColor color = textColor
            ?? new PdfAnnotationColor(fallbackColor.R, fallbackColor.G, fallbackColor.B, fallbackColor.A);

        // Scaling by the page scale makes the editor text match the rendered page size; the
        // TextBox clamps the result to at least 8.
        double scaledFontSize = fontSize * currentPage.Scale;
        FontWeight fontWeight = attributes.HasFlag(FontAttributes.Bold) ? FontWeight.Bold : FontWeight.Normal;
        FontStyle fontStyle = attributes.HasFlag(FontAttributes.Italic) ? FontStyle.Italic : FontStyle.Normal;
        HorizontalAlignment horizontalAlignment = alignment switch
        {
            TextAnnotationAlignment.Center => HorizontalAlignment.Center,
            TextAnnotationAlignment.Right => HorizontalAlignment.Right,
            _ => HorizontalAlignment.Left
        };

        Color textBrushColor = Color.FromArgb(color.A, color.R, color.G, color.B);

        // Free text gets Height NaN so the box grows with its content, with MinHeight keeping the
        // shape's height. Other shapes get a fixed height. Margin places the box from the adorner
        // host's top-left corner.
        textEditor = new TextBox
        {
            AcceptsReturn = true,
            TextWrapping = TextWrapping.Wrap,
            Text = annotationText ?? "",
            FontFamily = new FontFamily(fontFamily),
            FontSize = Math.Max(8, scaledFontSize),
            FontWeight = fontWeight,
            FontStyle = fontStyle,
            Foreground = new SolidColorBrush(textBrushColor),
            CaretBrush = new SolidColorBrush(textBrushColor),
            SelectionBrush = GetBrushResourceOrDefault("PdfTextSelectionHighlight",
                new SolidColorBrush(Color.FromArgb(80, 0, 120, 215))),
            HorizontalContentAlignment = horizontalAlignment,
            VerticalContentAlignment = isFreeText ? VerticalAlignment.Top : VerticalAlignment.Center,
            Width = editorBounds.Width,
            Height = isFreeText ? double.NaN : editorBounds.Height,
            MinHeight = isFreeText ? editorBounds.Height : 0,
            Margin = new Thickness(editorBounds.X, editorBounds.Y, 0, 0),
            HorizontalAlignment = HorizontalAlignment.Left,
            VerticalAlignment = VerticalAlignment.Top,
            Background = Brushes.Transparent,
            BorderThickness = new Thickness(0),
            Padding = isFreeText
                ? new Thickness((5 + GetEffectiveStrokeWidth()) * currentPage.Scale)
                : new Thickness(PdfAnnotationHelper.ClampMinFontSize(strokeWidth) * currentPage.Scale)
        };
        textEditor.Classes.Add("shape-text-editor");

        // lastZoomValue is treated as radians and converted to degrees for a rotation about the
        // box center; magnitudes within 0.001 skip the transform.
        if (Math.Abs(lastZoomValue) > 0.001)
        {
            textEditor.RenderTransform = new RotateTransform(lastZoomValue * 180 / Math.PI);
            textEditor.RenderTransformOrigin = new RelativePoint(0.5, 0.5, RelativeUnit.Relative);
        }

        textEditor.KeyDown += OnEditorKeyDown;
        textEditor.LostFocus += OnEditorLostFocus;
        // The tunnel route with handledEventsToo set lets the viewer see pointer releases even
        // when the TextBox marks them handled.
        textEditor.AddHandler(InputElement.PointerReleasedEvent, OnEditorPointerReleased, Interactivity.RoutingStrategies.Tunnel, true);
        if (isFreeText)
        {
            // Only free-text editors follow their own property changes, since their height grows
            // with the text.
            textEditor.PropertyChanged += OnEditorBoundsChanged;
        }

        annotationLayer = adornerHost;
        annotationLayer.Children.Add(textEditor);
        // IsAnnotating is set after the editor is in the tree; the guard above then refuses a
        // second editor until it is cleared.
        IsAnnotating = true;
        SetPageHighlight(CurrentPageIndex);
        if (isFreeText)
        {
            FindAnnotationPage()?.SetHover(CurrentPageIndex, activeFrame.ShapeBounds);
        }

        textEditor.Focus();
        // Existing text is selected so that typing replaces it; with empty text only the caret is
        // placed.
        if (!string.IsNullOrEmpty(annotationText))
        {
            textEditor.SelectAll();
        }
    }
}
