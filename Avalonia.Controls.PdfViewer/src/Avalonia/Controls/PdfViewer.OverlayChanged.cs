/*
 * Applies a resize or rotation of the on-screen annotation editor to the PDF page. The handler
 * converts the editor's screen bounds to page coordinates. Then, while holding the shared native
 * lock, it either deletes and rebuilds the annotation for the current mode or moves the existing
 * annotation's rectangle. It also captures before-and-after state for the edit history. After the
 * lock is released, it re-renders the page, resets the editor, re-enters the add-annotation flow
 * with the same settings and optionally auto-saves.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Annotations;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Documents;
using Avalonia.Controls.Pdf.Forms;
using Avalonia.Controls.Pdf.Internal;
using Avalonia.Controls.Pdf.Security;
using Avalonia.Controls.Pdf.Tools;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Immutable;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;
using Avalonia.Controls;
using Avalonia;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// The handler is async void, so any failure after the early guards is caught below and
    /// reported as an annotation error instead of escaping to the event source.
    /// </summary>
    private async void OnOverlayChangedAsync(object? sender, ShapeResizedEventArgs e)
    {
        // The previous value of lastZoomValue is kept as the prior rotation before the field takes
        // the new one. The ink branch uses it to undo the old rotation before remapping points.
        double previousRotation = lastZoomValue;
        lastZoomValue = e.Rotation;
        // When there is no document, the adapter is not Pdfium, CurrentPageIndex is negative or
        // editing is disabled, the editor is removed and nothing is written to the page.
        if (loadedDocument == null || pdfAdapter is not PdfiumAdapter || CurrentPageIndex < 0 || !CanEditAnnotations)
        {
            RemoveEditorControls();
            return;
        }
        // These fields are copied into locals before any await, so later steps use the values as
        // they were when the event fired. pageIdx is used as the page number and annotationIdx as
        // the annotation index on that page.
        int pageIdx = activeAnnotationIndex;
        int annotationIdx = CurrentPageIndex;
        OperationCode mode = annotationMode;
        Rect screenRect = e.Bounds;
        PdfAnnotationColor? strokeColor = editStrokeColor;
        PdfAnnotationColor? fillColor = editFillColor;
        float lineWidth = strokeWidth;
        // A positive overlayX is used as the zoom for coordinate conversion; otherwise the
        // control's ZoomLevel is used.
        double zoom = overlayX > 0d
            ? overlayX
            : ZoomLevel;
        double left, top, right, bottom;
        // This page is opened only to convert coordinates and is disposed before the asynchronous
        // load below.
        using (IPdfPage annotationPage = loadedDocument.GetPage(pageIdx))
        {
            if (annotationPage is not PdfiumPage pdfiumPage)
            {
                RemoveEditorControls();
                return;
            }
            (left, top) = pdfiumPage.DeviceToPagePoint(screenRect.Left, screenRect.Top, zoom);
            (right, bottom) = pdfiumPage.DeviceToPagePoint(screenRect.Right, screenRect.Bottom, zoom);
        }
        // Min and Max put the corners in order whichever way the conversion maps the axes. For
        // example, page values top 700 and bottom 600 become Top 600 and Bottom 700.
        FloatRect resizedRect = new FloatRect
        {
            Left = (float)Math.Min(left, right),
            Top = (float)Math.Min(top, bottom),
            Right = (float)Math.Max(left, right),
            Bottom = (float)Math.Max(top, bottom)
        };
        // The inset rectangle is used only for the rectangle, ellipse and path shapes. Free text,
        // stamp and ink use resizedRect.
        FloatRect insetRect = InsetRect(resizedRect, lineWidth);
        try
        {
            using IPdfPage page = await LoadPageAsync(pageIdx, default);
            if (page is not PdfiumPage pdfPage)
            {
                RemoveEditorControls();
                return;
            }
            AnnotationMemento previous = null;
            AnnotationMemento updated = null;
            (string Text, FloatRect Bounds)? previousText = null;
            // Every native page call is made between this lock and the Release in the finally
            // block. Rendering and saving happen only after the lock is released.
            await PdfiumAdapter.NativeGate.LockAsync();
            try
            {
                // The annotation's state is snapshotted before any change so the history can
                // record what it was.
                previous = BuildAnnotationEntry(pdfPage, pageIdx, annotationIdx);
                AnnotationInfo info = previous?.Model ?? FindPageById(pdfPage, annotationIdx);
                // In recreate mode the annotation is deleted and rebuilt from the new bounds.
                // Otherwise only its rectangle is changed in place, and its name and old bounds
                // are kept for a resize history entry.
                bool recreate = IsKindEnabled(mode);
                if (recreate)
                {
                    pdfPage.RemoveAnnotation(annotationIdx);
                }
                else
                {
                    // If the annotation can't be found, the annotationRect field serves as the old
                    // bounds.
                    FloatRect oldRect = FindPageById(pdfPage, annotationIdx)?.Bounds ?? annotationRect;
                    previousText = (GetOrCreateAnnotationId(pdfPage, annotationIdx), oldRect);
                    PdfAnnotationHelper.SetAnnotationRect(pdfPage, annotationIdx, resizedRect);
                    annotationRect = resizedRect;
                }
                int newIndex;
                // Without recreation the switch sees Code0 and falls to default, which keeps the
                // same annotation index.
                switch (recreate ? mode : OperationCode.Code0)
                {
                    case OperationCode.Code5:
                        newIndex = pdfPage.AddRectangleAnnotation(insetRect, strokeColor, fillColor, lineWidth, cornerRadius, e.Rotation);
                        break;
                    case OperationCode.Code6:
                        newIndex = pdfPage.AddEllipseAnnotation(insetRect, strokeColor, fillColor, lineWidth, e.Rotation);
                        break;
                    case OperationCode.Code7:
                        newIndex = pdfPage.AddPathAnnotation(insetRect, strokeColor, fillColor, lineWidth, isTextSelecting ? defaultPenWidth : highlightThickness, cornerRadius, isTextSelecting, defaultPenWidth, dashFraction, e.Rotation);
                        break;
                    case OperationCode.Code3:
                    {
                        // Padding counts the line width only when there is a stroke color. For
                        // example, with a stroke of width 2 and a box 100 wide, the margin is 7,
                        // the text is measured at width 86 and the height is max(line height, text
                        // height + 14).
                        float padding = !strokeColor.HasValue ? 0f : lineWidth;
                        double margin = 5d + padding;
                        float width = resizedRect.Right - resizedRect.Left;
                        double textHeight = MeasureTextHeight(annotationText, editorFontFamily, fontSizeOverride, fontAttributesOverride, width - 2d * margin);
                        float height = (float)Math.Max((double)(float)GetLineHeight(padding), textHeight + 2d * margin);
                        // Bottom is kept and Top is recomputed from the measured height, so the
                        // box fits its text instead of the dragged height.
                        resizedRect = new FloatRect
                        {
                            Left = resizedRect.Left,
                            Right = resizedRect.Right,
                            Bottom = resizedRect.Bottom,
                            Top = resizedRect.Bottom - height
                        };
                        newIndex = PdfAnnotationHelper.CreateFreeTextAnnotation(pdfPage.PageHandle, pageIdx, resizedRect, annotationText, editorFontFamily, fontSizeOverride, fontAttributesOverride, textColor, strokeColor, fillColor, lineWidth, textAlignment, e.Rotation);
                        // Wrapped text is added only when the free-text annotation was created,
                        // meaning the index is zero or more.
                        if (newIndex >= 0)
                        {
                            AddWrappedTextAnnotation(pdfPage, newIndex, resizedRect, annotationText, editorFontFamily, fontSizeOverride, fontAttributesOverride, textAlignment, textColor, strokeColor, fillColor, lineWidth);
                        }
                        break;
                    }
                    case OperationCode.Code15:
                    {
                        // Ink points are un-rotated by the previous rotation about the old box
                        // center, then mapped from the old box to the new one. Bounds are computed
                        // including the line width, and the points are rotated by the new angle
                        // about the new ink center. Angles of 0.001 or less count as none.
                        float centerX = (annotationRect.Left + annotationRect.Right) / 2f;
                        float centerY = (annotationRect.Top + annotationRect.Bottom) / 2f;
                        IReadOnlyList<IReadOnlyList<FloatExtent>> remapped = RemapPoints(Math.Abs(previousRotation) > 0.001 ? RotatePoints(pathPoints, centerX, centerY, -previousRotation) : pathPoints, annotationRect, resizedRect);
                        FloatRect inkBounds = ComputeBounds(remapped, lineWidth);
                        float inkCenterX = (inkBounds.Left + inkBounds.Right) / 2f;
                        float inkCenterY = (inkBounds.Top + inkBounds.Bottom) / 2f;
                        IReadOnlyList<IReadOnlyList<FloatExtent>> strokes = Math.Abs(e.Rotation) > 0.001 ? RotatePoints(remapped, inkCenterX, inkCenterY, e.Rotation) : remapped;
                        // Ink with no stroke color is drawn in opaque black.
                        newIndex = pdfPage.AddInkAnnotation(strokes, strokeColor ?? new PdfAnnotationColor(0, 0, 0, byte.MaxValue), lineWidth, hasArrowHead, e.Rotation, inkBounds);
                        // The transformed strokes and bounds are stored back so the next resize
                        // starts from them.
                        pathPoints = strokes;
                        annotationRect = inkBounds;
                        break;
                    }
                    case OperationCode.Code13:
                    {
                        // blockingMessage is the stamp kind. When it is null, no stamp is created
                        // and the index stays the same.
                        string stampKind = blockingMessage;
                        if (stampKind == null)
                        {
                            newIndex = annotationIdx;
                            break;
                        }
                        // The stamp text falls back to the stamp kind when annotationText is null.
                        newIndex = PdfAnnotationHelper.CreateStampAnnotation(pdfPage, resizedRect, 0d, 0d, annotationText ?? stampKind, stampKind, strokeColor ?? DefaultStampColorFor(stampKind), e.Rotation, stampStyle, stampDate);
                        break;
                    }
                    default:
                        newIndex = annotationIdx;
                        break;
                }
                CurrentPageIndex = newIndex;
                if (recreate)
                {
                    // Properties read from the original annotation are copied onto the rebuilt
                    // one.
                    PdfAnnotationHelper.WriteAnnotationProperties(pdfPage.PageHandle, newIndex, info);
                }
                // Ink is skipped because its rotation is already built into the stroke points.
                if (Math.Abs(e.Rotation) > 0.001 && newIndex >= 0 && mode != OperationCode.Code15)
                {
                    PdfAnnotationHelper.SetRotation(pdfPage, newIndex, e.Rotation);
                }
                // Free text already received its text in its branch.
                if (mode != OperationCode.Code3)
                {
                    ApplyTextToPage(pdfPage, newIndex);
                }
                if (previous != null && newIndex >= 0)
                {
                    // The rebuilt annotation gets the previous name, so history entries keep
                    // referring to the same annotation by name.
                    PdfAnnotationHelper.SetAnnotationName(pdfPage.PageHandle, newIndex, previous.Name);
                    AnnotationInfo newInfo = FindPageById(pdfPage, newIndex);
                    if (newInfo != null)
                    {
                        updated = new AnnotationMemento(pageIdx, previous.Name, newInfo, null);
                    }
                }
            }
            finally
            {
                PdfiumAdapter.NativeGate.Release();
            }
            // An in-place rectangle change is recorded as a resize of the named annotation. A
            // rebuild is recorded as an edit from the previous memento to the updated one, which
            // may be null.
            if (previousText.HasValue)
            {
                (string annotationName, FloatRect previousBounds) = previousText.GetValueOrDefault();
                ResizeAnnotation(pageIdx, annotationName, previousBounds, resizedRect);
            }
            else
            {
                EditAnnotation(previous, updated);
            }
            await RenderPageAsync(pageIdx);
            RemoveEditorControls();
            // Re-entering the add flow with the same mode, colors and width leaves the tool ready
            // for the next shape.
            await AddAnnotationAsync(pageIdx, mode, strokeColor, fillColor, lineWidth);
            if (AutoSave)
            {
                await SaveIfAutoSaveAsync();
            }
        }
        catch (Exception ex)
        {
            // Any exception after the guards removes the editor and raises a Modify error carrying
            // the exception message.
            RemoveEditorControls();
            RaiseAnnotationError(PdfAnnotationOperation.Modify, string.Format(Strings.FailedToResizeTheAnnotationFormat, ex.Message), ex);
        }
        finally
        {
            // isBusy is cleared on every exit from the try block, including its early return and
            // exceptions; the returns before the try leave it unchanged.
            isBusy = false;
        }
    }
}
