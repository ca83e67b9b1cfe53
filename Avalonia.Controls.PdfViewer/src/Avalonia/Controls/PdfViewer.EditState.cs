/*
 * Manages the in-place editing session for an existing annotation on a viewer page. A hit test at
 * page coordinates runs while the native gate is held and finds the annotation of a hit-testable
 * kind that is latest in the page's list. ShowEditingAnnotation then copies that annotation's
 * properties into shared editing fields, pushes them into the toolbar properties, and adds either
 * a line adorner with endpoint handles or a shape adorner with a resize frame to the canvas's
 * parent grid. ResetAnnotationState undoes this: it detaches handlers, removes adorners and editor
 * controls, and restores the fields to idle defaults. The annotation overlay hides the edited
 * annotation through HiddenIndex and HiddenTextIndex, where -1 means none.
 */
using System;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Media;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Draws the text of the annotation being edited (or a new text box) onto the given shape.
    /// </summary>
    /// <param name="shape">The shape that renders the text.</param>
    private void RenderPendingText(ShapeAnnotation shape)
    {
        // Without a page there is no scale to size the text by, so nothing is drawn.
        if (currentPage == null)
        {
            return;
        }

        // An annotation being edited keeps its own font settings;
        // a new text box takes the toolbar's current choices.
        var font = editorFontFamily ?? TextAnnotationFont;
        // fontSizeOverride is positive only when an edited annotation brought its own size, since
        // ShowEditingAnnotation copies it and ResetAnnotationState zeroes it. It chooses between
        // the annotation's stored size, attributes and alignment and the toolbar's current ones;
        // the font name is chosen separately by editorFontFamily.
        var fontSize = fontSizeOverride > 0f ? fontSizeOverride : TextAnnotationFontSize;
        var fontAttributes = fontSizeOverride > 0f ? fontAttributesOverride : TextAnnotationFontAttributes;
        var textAlign = fontSizeOverride > 0f ? textAlignment : TextAnnotationTextAlign;

        // When no text color was copied from an annotation, the toolbar color is converted
        // component by component into a PdfAnnotationColor.
        var color = textColor ?? new PdfAnnotationColor(TextAnnotationTextColor.R, TextAnnotationTextColor.G, TextAnnotationTextColor.B, TextAnnotationTextColor.A);
        var fontWeight = fontAttributes.HasFlag(FontAttributes.Bold) ? FontWeight.Bold : FontWeight.Normal;
        var fontStyle = fontAttributes.HasFlag(FontAttributes.Italic) ? FontStyle.Italic : FontStyle.Normal;
        var alignment = textAlign switch
        {
            TextAnnotationAlignment.Center => TextAlignment.Center,
            TextAnnotationAlignment.Right => TextAlignment.Right,
            _ => TextAlignment.Left
        };

        // Opacity is fixed at 1, so transparency comes only from the color's alpha. Color.FromArgb
        // takes alpha first, unlike the PdfAnnotationColor constructor above.
        var textBrush = new SolidColorBrush(Color.FromArgb(color.A, color.R, color.G, color.B), 1d);

        // Font size and padding are page units multiplied by the page scale. For example, a
        // 12-point font at scale 1.5 becomes 18, and a stroke width of 2 gives padding (5 + 2) ×
        // 1.5 = 10.5.
        var scale = currentPage.Scale;
        shape.SetTextStyle(annotationText,
            font,
            fontSize * scale,
            fontWeight,
            fontStyle,
            alignment,
            textBrush,
            (5d + GetEffectiveStrokeWidth()) * scale);
    }

    /// <summary>
    /// Copies the line adorner's endpoints into the shape annotation.
    /// </summary>
    private void SyncEditorPoints()
    {
        // Both the menu shape and the line adorner must exist, or there is nothing to copy
        // between.
        if (annotationMenu == null || activeOutline == null)
        {
            return;
        }

        annotationMenu.SetStartPoint(activeOutline.StartPoint);
        annotationMenu.SetEndPoint(activeOutline.EndPoint);
    }

    /// <summary>
    /// Removes the editor controls from their container and cleans up editing state.
    /// </summary>
    private void RemoveEditorControls()
    {
        // A control is removed only while its container is still known; the fields are cleared
        // afterwards either way, so a control whose container reference is gone is just dropped.
        if (annotationMenu != null && previewHost != null)
        {
            previewHost.Children.Remove(annotationMenu);
        }

        if (currentMarkup != null && previewHost != null)
        {
            previewHost.Children.Remove(currentMarkup);
        }

        annotationMenu = null;
        currentMarkup = null;
        previewHost = null;

        // Clearing the pen hides the line adorner's preview stroke, and then the overlay stops
        // hiding the edited annotation.
        activeOutline?.SetLinePen(null);
        ClearActivePageIndex();
    }

    /// <summary>
    /// Tells the annotation overlay to hide the annotation with the given index.
    /// </summary>
    private void SetActivePageIndex(int index)
    {
        // The index is stored on whichever overlay FindAnnotationPage returns; with no overlay the
        // call does nothing.
        var overlay = FindAnnotationPage();
        if (overlay != null)
        {
            overlay.HiddenIndex = index;
        }
    }

    /// <summary>
    /// Stops hiding an annotation on the annotation overlay.
    /// </summary>
    private void ClearActivePageIndex()
    {
        var overlay = FindAnnotationPage();
        if (overlay != null)
        {
            // -1 is the same "none" value that ResetAnnotationState gives CurrentPageIndex.
            overlay.HiddenIndex = -1;
        }
    }

    /// <summary>
    /// Tells the annotation overlay to hide the text of the annotation with the given index.
    /// </summary>
    private void SetPageHighlight(int index)
    {
        var overlay = FindAnnotationPage();
        if (overlay != null)
        {
            overlay.HiddenTextIndex = index;
        }
    }

    /// <summary>
    /// Stops hiding annotation text on the annotation overlay.
    /// </summary>
    private void ClearPageHighlight()
    {
        var overlay = FindAnnotationPage();
        if (overlay != null)
        {
            overlay.HiddenTextIndex = -1;
        }
    }

    /// <summary>
    /// Gets the annotation overlay currently associated with annotation editing.
    /// </summary>
    private AnnotationOverlay? FindAnnotationPage()
    {
        // Lookup order is the focused overlay, then the overlay whose page index equals
        // activeAnnotationIndex (which ShowEditingAnnotation sets to the annotation's page index),
        // then the first overlay in the list.
        if (focusedPage != null)
        {
            return focusedPage;
        }

        if (activeAnnotationIndex >= 0)
        {
            foreach (var overlay in outlineNodes)
            {
                if (overlay.Page?.Index == activeAnnotationIndex)
                {
                    return overlay;
                }
            }
        }

        // An empty list yields null, and every caller in this file then skips the update.
        return outlineNodes.Count > 0 ? outlineNodes[0] : null;
    }

    /// <summary>
    /// Hit tests annotations at the given page coordinates and begins editing
    /// if a match is found. Returns true if an annotation was opened for editing.
    /// </summary>
    private bool TryHitTestEdit(SelectionHighlightCanvas pageCanvas, double pageX, double pageY)
    {
        // Editing needs a loaded document, a page on the canvas and editing permission.
        if (loadedDocument == null || pageCanvas.Page == null || !CanEditAnnotations)
        {
            return false;
        }

        try
        {
            var page = pageCanvas.Page;
            // Native page calls go through the gate. This acquire waits, and the finally block
            // releases it even when a hit returns early.
            PdfiumAdapter.NativeGate.Acquire();
            try
            {
                var annotations = page.GetAnnotations();
                // Walking from the last annotation down means the latest one in the list wins
                // where annotations overlap.
                for (var i = annotations.Count - 1; i >= 0; i--)
                {
                    var annotation = annotations[i];
                    if (!hitTestableKinds.Contains(annotation.AnnotationType))
                    {
                        continue;
                    }

                    // Tolerance is the border width (2 when absent) but never below 4; a width of
                    // 1 gives 4, and a width of 6 gives 6.
                    var tolerance = Math.Max(annotation.BorderWidth ?? 2f, 4f);
                    if (!AnnotationHitTester.HitTest(annotation, pageX, pageY, tolerance))
                    {
                        continue;
                    }

                    // Any active drawing tool is reset before the editing handles are shown.
                    ResetAllAnnotationTools();
                    ShowEditingAnnotation(pageCanvas, annotation);
                    return true;
                }
            }
            finally
            {
                PdfiumAdapter.NativeGate.Release();
            }
        }
        catch (Exception ex)
        {
            // Exceptions are logged and not rethrown, and the method then reports no hit.
            PdfViewerLog.LogOperationFailure(this, "Hit-testing annotations", ex);
        }

        return false;
    }

    /// <summary>
    /// Returns <c>true</c> if the given page coordinates hit an existing editable annotation.
    /// </summary>
    private bool HasAnnotationAt(SelectionHighlightCanvas pageCanvas, double pageX, double pageY)
    {
        var page = pageCanvas.Page;
        if (page == null)
        {
            return false;
        }

        // Unlike TryHitTestEdit this does not wait: with a zero timeout, a gate held elsewhere
        // simply yields false. The early return sits outside the try, so Release runs only after a
        // successful acquire.
        if (!PdfiumAdapter.NativeGate.TryAcquire(0))
        {
            return false;
        }

        try
        {
            var annotations = page.GetAnnotations();
            for (var i = annotations.Count - 1; i >= 0; i--)
            {
                var annotation = annotations[i];
                if (!hitTestableKinds.Contains(annotation.AnnotationType))
                {
                    continue;
                }

                // Same tolerance rule as TryHitTestEdit, so both methods agree on what counts as a
                // hit.
                var tolerance = Math.Max(annotation.BorderWidth ?? 2f, 4f);
                if (AnnotationHitTester.HitTest(annotation, pageX, pageY, tolerance))
                {
                    return true;
                }
            }
        }
        catch (ObjectDisposedException)
        {
            // The page was disposed while hit-testing.
        }
        finally
        {
            PdfiumAdapter.NativeGate.Release();
        }

        return false;
    }

    /// <summary>
    /// Shows editing handles for an existing annotation and syncs its style into the toolbar.
    /// </summary>
    private void ShowEditingAnnotation(SelectionHighlightCanvas pageCanvas, AnnotationInfo annotation)
    {
        // Any earlier session, with its adorners and event handlers, is torn down before the new
        // annotation's state is loaded.
        ResetAnnotationState();

        if (!CanEditAnnotations)
        {
            return;
        }

        // Adorners are placed in the canvas's parent Grid; if the canvas is not hosted in a Grid,
        // editing does not start.
        var host = pageCanvas.Parent as Grid;
        if (host == null || pageCanvas.Page == null)
        {
            return;
        }

        // CurrentPageIndex holds the annotation index and activeAnnotationIndex the page index.
        CurrentPageIndex = annotation.AnnotationIndex;
        activeAnnotationIndex = annotation.PageIndex;
        annotationMode = annotation.AnnotationType;
        currentPage = pageCanvas;
        editStrokeColor = annotation.Color;
        editFillColor = annotation.InteriorColor;
        // A missing border width falls back to TextAnnotationStrokeWidth for Code3 and to 2 for
        // every other kind.
        strokeWidth = annotation.BorderWidth ?? (annotation.AnnotationType == OperationCode.Code3 ? TextAnnotationStrokeWidth : 2f);
        pathPoints = annotation.InkStrokes;
        annotationRect = annotation.Bounds;
        annotationText = annotation.Contents;
        allowsEdit = annotation.AllowsEdit;
        blockingMessage = annotation.StampLabel;
        stampStyle = annotation.StampStyle;
        stampDate = annotation.StampDetail;
        editorFontFamily = annotation.FontName;
        fontSizeOverride = annotation.FontSize;
        fontAttributesOverride = annotation.FontStyle;
        textAlignment = annotation.TextAlignment;
        textColor = annotation.TextColor;

        // Only Code15 annotations take the line adorner, and only when the first stroke has
        // exactly 2 points or 3 points; in the 3-point case the middle point becomes a control
        // point.
        var linePaths = annotation.AnnotationType == OperationCode.Code15 ? annotation.InkStrokes : null;
        isEditorBusy = linePaths != null
            && linePaths.Count >= 1
            && linePaths[0].Count is 2 or 3;

        hasArrowHead = annotation.HasArrowHead;
        isTextSelecting = annotation.IsStar;
        cornerRadius = annotation.CornerRadius;

        // For stars, defaultPenWidth holds the point count (default 5) and dashFraction the inner
        // ratio. Code7 keeps its side count in highlightThickness (default 3). These feed
        // PointCount and InnerRatio of the shape adorner below.
        if (annotation.IsStar)
        {
            defaultPenWidth = annotation.Sides ?? 5;
            dashFraction = annotation.InnerRatio;
        }
        else if (annotation.AnnotationType == OperationCode.Code7)
        {
            highlightThickness = annotation.Sides ?? 3;
        }

        // Sync the annotation's values into the toolbar preview properties
        ShapeStrokeColor = editStrokeColor;
        ShapeFillColor = editFillColor;
        ShapeStrokeWidth = strokeWidth;
        RebuildAnnotationPanel();

        // Font settings reach the toolbar only when the annotation had its own size; a missing
        // font name becomes "Helvetica".
        if (fontSizeOverride > 0f)
        {
            TextAnnotationFont = editorFontFamily ?? "Helvetica";
            TextAnnotationFontSize = fontSizeOverride;
            TextAnnotationFontAttributes = fontAttributesOverride;
            TextAnnotationTextAlign = textAlignment;
            if (textColor.HasValue)
            {
                TextAnnotationTextColor = textColor.Value;
            }
        }

        SyncTextFormatControls();
        // Kept so that ResetAnnotationState removes the adorner from this same grid.
        adornerHost = host;

        // Lines and arrows get endpoint handles instead of a resize frame.
        if (isEditorBusy)
        {
            var paths = annotation.InkStrokes;
            if (paths != null && paths.Count >= 1)
            {
                var path = paths[0];
                var start = path[0];
                // The end comes from LineEnd when present, else from the stroke's last point.
                // Every point is converted from page to device coordinates at the canvas's current
                // scale.
                var end = annotation.LineEnd ?? path[path.Count - 1];
                var (startX, startY) = pageCanvas.Page.PageToDevicePoint(start.Width, start.Height, pageCanvas.Scale);
                var (endX, endY) = pageCanvas.Page.PageToDevicePoint(end.Width, end.Height, pageCanvas.Scale);
                Point? controlPoint = null;
                if (path.Count == 3)
                {
                    var middle = path[1];
                    var (middleX, middleY) = pageCanvas.Page.PageToDevicePoint(middle.Width, middle.Height, pageCanvas.Scale);
                    controlPoint = new Point(middleX, middleY);
                }

                activeOutline = new LineAdornerControl
                {
                    StartPoint = new Point(startX, startY),
                    EndPoint = new Point(endX, endY),
                    ControlPoint = controlPoint,
                    ShowArrows = hasArrowHead,
                    ClampToBounds = IsShapeSubtypeVisible
                };
                // ResetAnnotationState detaches this handler, so a removed adorner no longer
                // raises events into the viewer.
                activeOutline.LineEndpointsChanged2 += HandleDocumentEventAsync;
                host.Children.Add(activeOutline);
                UpdateLoadState();
                // Returning here means a line annotation gets no resize frame.
                return;
            }
        }

        // The corners are converted separately, and Min and Abs normalise the rectangle however
        // the conversion orders them. For example, device corners (100, 300) and (50, 200) give a
        // rectangle at (50, 200) that is 50 wide and 100 high.
        var (topLeftX, topLeftY) = pageCanvas.Page.PageToDevicePoint(annotation.Bounds.Left, annotation.Bounds.Bottom, pageCanvas.Scale);
        var (bottomRightX, bottomRightY) = pageCanvas.Page.PageToDevicePoint(annotation.Bounds.Right, annotation.Bounds.Top, pageCanvas.Scale);
        var frameBounds = new Rect(
            Math.Min(topLeftX, bottomRightX),
            Math.Min(topLeftY, bottomRightY),
            Math.Abs(bottomRightX - topLeftX),
            Math.Abs(bottomRightY - topLeftY));

        // Only stamps (non-null StampLabel) snap to aspect ratio, and Code3 gets side handles
        // only. The rotate handle is hidden for non-editable Code5, Code6 and Code7 annotations,
        // and the frame is locked for kinds where UsesFillColor is false.
        activeFrame = new ShapeAdorner
        {
            ShapeBounds = frameBounds,
            Rotation = annotation.Rotation,
            Shape = GetShapeTypeForKind(annotation.AnnotationType),
            PointCount = isTextSelecting ? defaultPenWidth : highlightThickness,
            InnerRatio = dashFraction,
            CornerRadiusRatio = cornerRadius,
            SideHandlesOnly = annotation.AnnotationType == OperationCode.Code3,
            SnapToAspectRatio = annotation.StampLabel != null,
            HideRotateHandle = !annotation.AllowsEdit
                && annotation.AnnotationType is OperationCode.Code5 or OperationCode.Code6 or OperationCode.Code7,
            IsLocked = !UsesFillColor(annotation.AnnotationType)
        };
        // The starting rotation is kept in lastZoomValue, which ResetAnnotationState sets back to
        // 0.
        lastZoomValue = annotation.Rotation;
        activeFrame.Resized += OnOverlayChangedAsync;
        activeFrame.ParametersChanged += HandleSurfaceEventAsync;
        host.Children.Add(activeFrame);

        UpdateLoadState();
    }

    /// <summary>
    /// Removes the editing handles and resets all annotation editing state.
    /// </summary>
    internal void ResetAnnotationState()
    {
        // Read before teardown because CurrentPageIndex becomes -1 below; only a session that was
        // really editing rebuilds the panel and updates load state.
        bool wasEditing = CurrentPageIndex >= 0;

        // The pending nudge is finished and the shape detached before handlers are removed and
        // controls are taken out.
        FinishNudge();
        DetachAnnotationShape();

        if (activeFrame != null)
        {
            activeFrame.Resized -= OnOverlayChangedAsync;
            activeFrame.ParametersChanged -= HandleSurfaceEventAsync;
            if (adornerHost != null)
            {
                adornerHost.Children.Remove(activeFrame);
            }
        }

        if (activeOutline != null)
        {
            activeOutline.LineEndpointsChanged2 -= HandleDocumentEventAsync;
            if (adornerHost != null)
            {
                adornerHost.Children.Remove(activeOutline);
            }
        }

        // RemoveEditorControls still reads activeOutline to clear its pen, so it must run before
        // activeOutline is set to null.
        RemoveEditorControls();
        activeFrame = null;
        activeOutline = null;
        adornerHost = null;
        currentPage = null;
        CurrentPageIndex = -1;
        activeAnnotationIndex = -1;
        isDraggingAdorner = false;
        isDrawing = false;
        editStrokeColor = null;
        editFillColor = null;
        strokeWidth = 0f;
        hasArrowHead = false;
        isEditorBusy = false;
        pathPoints = null;
        annotationRect = default;
        lastZoomValue = 0d;
        isTextSelecting = false;
        // allowsEdit idles at true, unlike the other flags, which reset to false.
        allowsEdit = true;
        annotationText = null;
        editorFontFamily = null;
        fontSizeOverride = 0f;
        fontAttributesOverride = FontAttributes.None;
        textAlignment = TextAnnotationAlignment.Left;
        textColor = null;

        DetachEditor();
        cornerRadius = 0d;
        // The values 3 and 5 match the fallbacks ShowEditingAnnotation uses when an annotation has
        // no side count.
        highlightThickness = 3;
        defaultPenWidth = 5;
        dashFraction = 0.5;

        if (wasEditing)
        {
            RebuildAnnotationPanel();
        }

        if (wasEditing)
        {
            UpdateLoadState();
        }
    }
}
