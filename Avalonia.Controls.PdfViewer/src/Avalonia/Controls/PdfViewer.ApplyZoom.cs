/*
 * Removes or trims markup annotations of one subtype where they overlap the current selection, and
 * re-applies the viewer's zoom. The annotation edit snapshots the page's annotations before and
 * after the change while holding the shared native gate, then records the edit, re-renders the
 * page and may save. Zoom application waits on the render lock, scales on the UI thread, restores
 * any saved scroll anchor, renders the visible pages and then resumes continuous rendering.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Annotations;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    private async Task CreateAnnotationAsync(OperationCode subtype)
    {
        // Nothing happens without a loaded document and a non-empty selection.
        if (loadedDocument == null || !selection.HasSelection)
            return;

        int currentPage = selection.AnchorPage;
        int firstVisiblePage = selection.FirstIndex;
        // Inclusive end of the selection. For example, FirstIndex 10 and SpanLength 5 give the
        // range 10..14.
        int lastVisiblePage = firstVisiblePage + selection.SpanLength - 1;

        try
        {
            using (IPdfPage currentPdfPage = await LoadPageAsync(currentPage, default(CancellationToken)))
            {
                // Only PdfiumPage exposes the quad and annotation calls used below, so other page
                // types end the call quietly.
                var annotatedPage = currentPdfPage as PdfiumPage;
                if (annotatedPage == null)
                    return;

                List<AnnotationMemento> before;
                List<AnnotationMemento> after;

                // The gate stays held from the first snapshot through the last, so the before and
                // after lists bracket exactly this edit.
                await PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    before = CollectAnnotations(annotatedPage, currentPage, subtype);
                    IReadOnlyList<AnnotationInfo> annotations = annotatedPage.LoadAnnotations();

                    var targets = new List<(int Index, int Start, int End, PdfAnnotationColor Color)>();
                    foreach (AnnotationInfo annotation in annotations)
                    {
                        if (annotation.AnnotationType != subtype || annotation.Paths == null || annotation.Paths.Count == 0)
                            continue;

                        var (start, end) = GetQuadPageRange(annotatedPage, annotation.Paths);
                        // Keeps annotations whose range overlaps the selection. For example, an
                        // annotation spanning 8..12 against a selection of 10..14 passes, since 8
                        // <= 14 and 12 >= 10.
                        if (start >= 0 && end >= 0 && start <= lastVisiblePage && end >= firstVisiblePage)
                        {
                            PdfAnnotationColor color = annotation.Color ?? GetColorForKind(subtype);
                            targets.Add((annotation.AnnotationIndex, start, end, color));
                        }
                    }

                    if (targets.Count == 0)
                        return;

                    // Remove from the highest index down so earlier indices stay valid.
                    targets.Sort((a, b) => b.Index.CompareTo(a.Index));

                    foreach (var (index, start, end, color) in targets)
                    {
                        // The properties are read before removal so that any re-created pieces can
                        // carry them over.
                        AnnotationInfo properties = FindPageById(annotatedPage, index);
                        annotatedPage.RemoveAnnotation(index);

                        // Part of the annotation lies before the selection and is re-added on its
                        // own. For example, start 8 with firstVisiblePage 10 gives GetQuads(8, 2),
                        // covering 8..9.
                        if (start < firstVisiblePage)
                        {
                            IReadOnlyList<FloatQuad> quads = annotatedPage.GetQuads(start, firstVisiblePage - start);
                            if (quads.Count > 0)
                            {
                                PdfAnnotationHelper.WriteAnnotationProperties(
                                    annotatedPage.PageHandle,
                                    annotatedPage.AddMarkupAnnotation(subtype, quads, color),
                                    properties);
                            }
                        }

                        if (end > lastVisiblePage)
                        {
                            // The tail after the selection is kept the same way. For example,
                            // lastVisiblePage 14 with end 20 gives GetQuads(15, 6), covering
                            // 15..20.
                            IReadOnlyList<FloatQuad> quads = annotatedPage.GetQuads(lastVisiblePage + 1, end - lastVisiblePage);
                            if (quads.Count > 0)
                            {
                                PdfAnnotationHelper.WriteAnnotationProperties(
                                    annotatedPage.PageHandle,
                                    annotatedPage.AddMarkupAnnotation(subtype, quads, color),
                                    properties);
                            }
                        }
                    }

                    after = CollectAnnotations(annotatedPage, currentPage, subtype);
                }
                finally
                {
                    PdfiumAdapter.NativeGate.Release();
                }

                // The recorded edit and the re-render run after the gate is released.
                PushMarkupEdit(currentPage, subtype, before, after);
                await RenderPageAsync(currentPage);

                if (AutoSave)
                    await SaveIfAutoSaveAsync();
            }
        }
        catch (Exception ex)
        {
            // Any failure, including one from loading, rendering or saving, is reported as a
            // Delete operation.
            RaiseAnnotationError(
                PdfAnnotationOperation.Delete,
                string.Format(Strings.FailedToRemoveTheAnnotationFormat, ex.Message),
                ex);
        }
    }

    private async Task ApplyZoomAsync(CancellationToken ct)
    {
        var zoomApplier = new ZoomApplier();
        zoomApplier.viewer = this;

        IPdfDocument? document = loadedDocument;
        if (isDetached || document == null)
            return;

        try
        {
            // Cancellation while waiting returns at once. The lock was never taken, so there is
            // nothing to release.
            await renderLock.WaitAsync(ct);
        }
        catch (OperationCanceledException)
        {
            return;
        }

        try
        {
            zoomApplier.scale = ZoomLevel;
            await Dispatcher.UIThread.InvokeAsync(zoomApplier.ApplyScale);
            ct.ThrowIfCancellationRequested();

            // A non-negative anchorPageIndex marks a pending scroll position. It is reset to -1
            // after one use.
            if (anchorPageIndex >= 0)
            {
                await Dispatcher.UIThread.InvokeAsync(RestoreScrollAnchor);
                anchorPageIndex = -1;
            }
            else
            {
                isNarrowLayout = false;
            }

            await RenderVisiblePagesAsync(ct);
        }
        finally
        {
            renderLock.Release();
        }

        // Runs only once the lock has been released, and is skipped when the method returns early
        // or throws.
        StartContinuousRender();
    }
}
