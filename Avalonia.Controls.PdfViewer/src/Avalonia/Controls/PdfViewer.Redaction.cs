/*
 * Two async viewer operations live here. One loads a page's annotations under the native gate,
 * picks one and rebuilds it from the viewer's current editor settings before showing it for
 * editing. The other redacts quad areas on a page through the Pdfium adapter, swaps in the
 * returned document bytes, scrolls back to the start and saves when AutoSave is set. Both rely on
 * the shared loadedDocument and do nothing if it is null.
 */
using System;
using System.Threading.Tasks;
using System.Collections.Generic;
using System.Threading;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private async Task AddAnnotationAsync(Int32 pageIndex, global::OperationCode annotSubtype, Avalonia.Controls.Pdf.Core.PdfAnnotationColor? strokeColor, Avalonia.Controls.Pdf.Core.PdfAnnotationColor? fillColor, Single borderWidth)
        {
            var document = FindPageByIndex(pageIndex);
            // Nothing happens without a page match, a current page index of zero or more, and a
            // loaded document.
            if (document == null || CurrentPageIndex < 0 || loadedDocument == null)
                return;

            global::AnnotationInfo? updated = null;
            try
            {
                // The page is disposed when the try block ends, which is after the gate has been
                // released.
                using var page = await LoadPageAsync(pageIndex);
                // Release sits in the finally block so an exception in LoadAnnotations cannot
                // leave the gate held.
                await global::PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    if (page is global::PdfiumPage pdfiumPage)
                    {
                        foreach (var ann in pdfiumPage.LoadAnnotations())
                        {
                            // The match is made on AnnotationIndex against CurrentPageIndex, and only
                            // the first match is used.
                            if (ann.AnnotationIndex == CurrentPageIndex)
                            {
                                updated = ann;
                                break;
                            }
                        }
                    }
                }
                finally
                {
                    global::PdfiumAdapter.NativeGate.Release();
                }
            }
            catch (Exception ex)
            {
                // Failures are logged and swallowed, so updated stays null and nothing is shown.
                global::PdfViewerLog.LogOperationFailure(this, "Restoring the selection adorner after re-render", ex);
            }
            if (updated != null)
            {
                // Vertices are kept only for Code15, and pathPoints wins over the stored ink
                // strokes; any other subtype passes null.
                var retainedVertices =
                    annotSubtype == global::OperationCode.Code15
                        ? (pathPoints ?? updated.InkStrokes)
                        : null;
                // Geometry, flags and shape or stamp details come from the found annotation, while
                // colours, text, border width, zoom, font and alignment come from the viewer's
                // current state.
                var adjusted = new global::AnnotationInfo(
                    updated.PageIndex, updated.AnnotationIndex, updated.AnnotationType, updated.Flags, updated.Bounds,
                    strokeColor, fillColor, annotationText,
                    null, null,
                    retainedVertices,
                    borderWidth,
                    updated.LineStart, updated.LineEnd, updated.HasArrowHead,
                    updated.ArrowTip,
                    lastZoomValue,
                    updated.Sides,
                    updated.CornerRadius, updated.InnerRatio, updated.IsStar,
                    editorFontFamily, fontSizeOverride,
                    fontAttributesOverride, textAlignment,
                    textColor,
                    updated.Vertices,
                    updated.StampLabel, updated.StampStyle,
                    updated.StampDetail, null,
                    true);
                ShowEditingAnnotation(document, adjusted);
            }
        }

        private async Task ApplyRedactionAsync(Int32 pageIndex, IReadOnlyList<global::FloatQuad> areas, PdfAnnotationColor color)
        {
            if (loadedDocument == null)
                return;
            // For example, with PageCount 5, index 5 is rejected; a non-Pdfium adapter also skips
            // the redaction.
            if (pdfAdapter is global::PdfiumAdapter anctxadapter && pageIndex >= 0 && pageIndex < loadedDocument.PageCount)
            {
                await RenderPageAsync(pageIndex);
                var adapter = anctxadapter;
                global::RedactionResult result;
                using (var page = await LoadPageAsync(pageIndex))
                {
                    // The call cannot be cancelled, and the page is disposed before the document
                    // is replaced.
                    result = await adapter.RedactQuadsAsync(loadedDocument, page, areas, color, CancellationToken.None, RedactionRemovesHiddenInformation);
                }
                // A null result leaves the current document untouched and skips saving.
                if (result != null)
                {
                    await ReplaceDocumentAsync(result.DocumentBytes);
                    await ScrollAndRenderAsync(0);

                    if (AutoSave)
                    {
                        await SaveIfAutoSaveAsync();
                    }
                }
            }
        }
    }
}
