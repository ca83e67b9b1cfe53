/*
 * Adds a text-markup annotation or a redaction for the viewer's current selection, working on the
 * selection's anchor page. A rectangular region selection is turned into character ranges and
 * quads on the page itself while the adapter's native gate is held. Any other selection passes a
 * start value and a length to the adapter's character-based calls. A redaction replaces the whole
 * loaded document with the returned bytes, queues an undo and rerenders, whereas a markup only
 * rerenders its page and records the new annotation. Failures come back as -1, and exceptions are
 * reported through the annotation error path.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Adds a markup annotation, or a redaction, for the current text selection.
    /// </summary>
    private async Task<int> AddSelectionAnnotationAsync(
        OperationCode subtype,
        PdfAnnotationColor color)
    {
        // With no loaded document there is nothing to annotate; -1 is the failure value every
        // early exit here uses.
        if (loadedDocument is null)
            return -1;

        // Only the Pdfium adapter supplies the redaction and character-based markup calls used
        // below, so any other adapter, or an empty selection, yields -1.
        var adapter = pdfAdapter as PdfiumAdapter;
        if (adapter is null || !selection.HasSelection)
            return -1;

        // Only AnchorPage chooses the page. FirstIndex and SpanLength are handed unchanged to the
        // character-based adapter calls.
        int firstPage = selection.AnchorPage;
        int lastPage = selection.FirstIndex;
        int pageCount = selection.SpanLength;

        try
        {
            // The page stays loaded until the method returns, so it is still usable for the
            // redaction, rerender and annotation lookup that follow.
            using var page = await LoadPageAsync(firstPage, CancellationToken.None);

            if (subtype == OperationCode.Code28)
            {
                RedactionResult pageResult;
                if (selection.IsRegion && page is PdfiumPage redactionPage)
                {
                    IReadOnlyList<FloatQuad> quads;
                    // Native page queries are serialized through this gate, and the finally
                    // releases it even when an empty result returns -1 from inside the try.
                    await PdfiumAdapter.NativeGate.LockAsync();
                    try
                    {
                        var charRanges = redactionPage.GetCharRangesInRect(
                            selection.AnchorX,
                            selection.AnchorY,
                            selection.CurrentX,
                            selection.CurrentY);

                        if (charRanges.Count == 0)
                            return -1;

                        quads = redactionPage.GetQuadsForRanges(charRanges);
                    }
                    finally
                    {
                        PdfiumAdapter.NativeGate.Release();
                    }

                    // The gate is released before this check and before RedactQuadsAsync, so the
                    // adapter call runs without this method holding it.
                    if (quads.Count == 0)
                        return -1;

                    pageResult = await adapter.RedactQuadsAsync(
                        loadedDocument, page, quads, color, CancellationToken.None, RedactionRemovesHiddenInformation);
                }
                else
                {
                    pageResult = await adapter.RedactAsync(
                        loadedDocument, page, lastPage, pageCount, color, CancellationToken.None, RedactionRemovesHiddenInformation);
                }

                if (pageResult is null)
                    return -1;

                // Redaction produces new document bytes, so the loaded document is replaced before
                // the undo is queued and the view is rerendered.
                await ReplaceDocumentAsync(pageResult.DocumentBytes);
                QueueRedactionUndo(firstPage, pageResult, color);
                SetToggleChecked(subtype, true);
                await ScrollAndRenderAsync(0);

                // The event reports id -1 because a redaction yields no annotation id here.
                var buf = new AnnotationInfo(firstPage, -1, subtype,
                    OptionFlags.Gamma, default, color,
                    null, null, null, null, null,
                    null, null, null, false,
                    null, 0d, null, 0d, 0.5, false, null, 0f,
                    FontAttributes.None, TextAnnotationAlignment.Left,
                    null, null, null, PdfStampStyle.Classic, null, null, true);
                AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(buf));

                if (AutoSave)
                    await SaveIfAutoSaveAsync();

                // A finished redaction reports int.MaxValue instead of an annotation id.
                return int.MaxValue;
            }

            int annotationId;
            if (selection.IsRegion && page is PdfiumPage markupPage)
            {
                // Unlike the redaction path, the markup annotation is also created while the gate
                // is held, so all native work on this page happens in one locked span.
                await PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    var charRanges = markupPage.GetCharRangesInRect(
                        selection.AnchorX,
                        selection.AnchorY,
                        selection.CurrentX,
                        selection.CurrentY);

                    if (charRanges.Count == 0)
                        return -1;

                    var quads = markupPage.GetQuadsForRanges(charRanges);
                    if (quads.Count == 0)
                        return -1;

                    annotationId = markupPage.AddMarkupAnnotation(subtype, quads, color);
                }
                finally
                {
                    PdfiumAdapter.NativeGate.Release();
                }
            }
            else
            {
                annotationId = await adapter.AddMarkupByCharsAsync(
                    page, subtype, lastPage, pageCount, color, CancellationToken.None);
            }

            // A negative id from either path means nothing was added. It is returned as is, with
            // no rerender, event or save.
            if (annotationId >= 0)
            {
                SetToggleChecked(subtype, true);
                await RenderPageAsync(firstPage);

                // When FindPageByIndex finds no view for the page, the ?. passes null as the page.
                var memento = await CreateAnnotationAsync(FindPageByIndex(firstPage)?.Page, firstPage, annotationId);
                AddAnnotation(memento);

                var buf = new AnnotationInfo(firstPage, annotationId, subtype,
                    OptionFlags.Gamma, default, color,
                    null, null, null, null, null,
                    null, null, null, false,
                    null, 0d, null, 0d, 0.5, false, null, 0f,
                    FontAttributes.None, TextAnnotationAlignment.Left,
                    null, null, null, PdfStampStyle.Classic, null, null, true);
                AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(buf));

                if (AutoSave)
                    await SaveIfAutoSaveAsync();
            }

            return annotationId;
        }
        catch (Exception ex)
        {
            // Every exception, redaction failures included, is reported as an AddMarkup error and
            // turned into -1 rather than rethrown.
            RaiseAnnotationError(
                PdfAnnotationOperation.AddMarkup,
                string.Format(Strings.FailedToAddTheMarkupFormat, ex.Message),
                ex);
            return -1;
        }
    }
}
