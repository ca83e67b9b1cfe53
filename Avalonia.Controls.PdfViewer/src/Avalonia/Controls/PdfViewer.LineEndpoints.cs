/*
 * Handles a line-endpoint edit event by replacing the annotation at annotationIndex with a new
 * line annotation built from the event's device points. The points are converted to page
 * coordinates, and the page swap runs under the native gate. The old annotation's properties and
 * name are copied onto the new one, and before and after mementos go to EditAnnotation. The page
 * is then re-rendered and saved when AutoSave is on.
 */
using System;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    private async void HandleDocumentEventAsync(object? sender, LineEndpointsEventArgs e)
    {
        // Returns early, leaving isBusy untouched, when no document is loaded, the adapter is not
        // Pdfium, or CurrentPageIndex is negative.
        if (loadedDocument == null || pdfAdapter is not PdfiumAdapter || CurrentPageIndex < 0)
            return;

        var canvas = currentPage;
        if (canvas?.Page == null)
            return;

        // The fields are copied into locals before any await, so later changes to them cannot
        // alter this edit.
        int pageIndex = activeAnnotationIndex;
        int annotationIndex = CurrentPageIndex;
        PdfAnnotationColor? color = editStrokeColor;
        float width = strokeWidth;

        try
        {
            try
            {
                // FloatExtent carries the page x in Width and the page y in Height.
                var (startX, startY) = canvas.Page.DeviceToPagePoint(e.Start.X, e.Start.Y, canvas.Scale);
                var (endX, endY) = canvas.Page.DeviceToPagePoint(e.End.X, e.End.Y, canvas.Scale);
                var start = new FloatExtent { Width = (float)startX, Height = (float)startY };
                var end = new FloatExtent { Width = (float)endX, Height = (float)endY };
                FloatExtent? control = null;
                if (e.Control is { } controlPoint)
                {
                    var (controlX, controlY) = canvas.Page.DeviceToPagePoint(controlPoint.X, controlPoint.Y, canvas.Scale);
                    control = new FloatExtent { Width = (float)controlX, Height = (float)controlY };
                }

                using (var page = await LoadPageAsync(pageIndex, default))
                {
                    // A page that is not a PdfiumPage only clears the editor controls and changes
                    // nothing.
                    if (page is not PdfiumPage pdfiumPage)
                    {
                        RemoveEditorControls();
                        return;
                    }

                    AnnotationMemento? before = null;
                    AnnotationMemento? after = null;
                    // The native gate serializes the Pdfium calls, and the finally block releases
                    // it even when a call throws.
                    await PdfiumAdapter.NativeGate.LockAsync();
                    try
                    {
                        before = BuildAnnotationEntry(pdfiumPage, pageIndex, annotationIndex);
                        // Without a memento, the properties to copy are read by FindPageById
                        // instead.
                        var info = before?.Model ?? FindPageById(pdfiumPage, annotationIndex);
                        int newIndex = pdfiumPage.AddLineAnnotation(start, end, color, width, hasArrowHead, control, 0d);
                        if (newIndex < 0)
                            throw new InvalidOperationException("The line annotation could not be added.");
                        pdfiumPage.RemoveAnnotation(annotationIndex);
                        // Removing an earlier annotation shifts later ones down: old 2 and new 5
                        // leave the new one at 4, while old 6 and new 5 leave it at 5.
                        if (annotationIndex >= 0 && annotationIndex < newIndex)
                            newIndex--;
                        CurrentPageIndex = newIndex;
                        PdfAnnotationHelper.WriteAnnotationProperties(pdfiumPage.PageHandle, newIndex, info);
                        // The name is carried over only when a before memento exists, and the
                        // after memento is built from the re-read annotation.
                        if (before != null && newIndex >= 0)
                        {
                            PdfAnnotationHelper.SetAnnotationName(pdfiumPage.PageHandle, newIndex, before.Name);
                            var updated = FindPageById(pdfiumPage, newIndex);
                            if (updated != null)
                                after = new AnnotationMemento(pageIndex, before.Name, updated, null);
                        }
                    }
                    finally
                    {
                        PdfiumAdapter.NativeGate.Release();
                    }

                    EditAnnotation(before, after);
                    pathPoints = null;
                    await RenderPageAsync(pageIndex);
                    RemoveEditorControls();
                    await AddAnnotationAsync(pageIndex, OperationCode.Code15, color, null, width);
                    if (AutoSave)
                        await SaveIfAutoSaveAsync();
                }
            }
            catch (Exception ex)
            {
                // Any failure, including a negative index from AddLineAnnotation, clears the
                // editor and raises a Modify error with the exception message.
                RemoveEditorControls();
                RaiseAnnotationError(PdfAnnotationOperation.Modify,
                    string.Format(Strings.FailedToMoveTheLineFormat, ex.Message), ex);
            }
        }
        finally
        {
            // Every path that enters the outer try clears isBusy here.
            isBusy = false;
        }
    }
}
