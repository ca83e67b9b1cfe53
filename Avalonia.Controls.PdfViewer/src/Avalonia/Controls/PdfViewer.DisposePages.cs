/*
 * Deletes a single annotation from a page, disposes native page objects, and re-renders the
 * visible pages in continuous mode. Native Pdfium work runs while holding
 * PdfiumAdapter.NativeGate. Each render refresh replaces the shared renderCancellation and waits
 * on renderLock, so a newer refresh cancels an older one.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        async Task RemoveAnnotationAtAsync(int pageIndex, int annotIndex)
        {
            if (loadedDocument is null) return;
            StickyNoteEditor? editor = documentSession;
            // The sticky note editor is hidden when it matches the annotation being deleted.
            if (editor is not null && editor.Matches(annotIndex, pageIndex)) editor.Hide();
            try
            {
                IPdfPage? item = await LoadPageAsync(pageIndex, default);
                try
                {
                    PdfiumPage? page = item as PdfiumPage;
                    if (page == null) return;
                    AnnotationMemento? memento = null;
                    // The memento is built before RemoveAnnotation so that it captures the
                    // annotation while it still exists. Both calls run under the gate.
                    await PdfiumAdapter.NativeGate.LockAsync();
                    try
                    {
                        memento = PdfViewer.BuildAnnotationEntry(page, pageIndex, annotIndex);
                        page.RemoveAnnotation(annotIndex);
                    }
                    finally
                    {
                        PdfiumAdapter.NativeGate.Release();
                    }
                    // Recording the deletion and re-rendering happen only after the gate has been
                    // released.
                    DeleteAnnotation(memento);
                    await RenderPageAsync(pageIndex);
                    if (!AutoSave) return;
                    await SaveIfAutoSaveAsync();
                }
                finally
                {
                    // The page is disposed on every path, including the early return when it is
                    // not a PdfiumPage.
                    item?.Dispose();
                }
            }
            catch (Exception ex)
            {
                // Failures are reported through RaiseAnnotationError instead of being thrown to
                // the caller.
                RaiseAnnotationError(PdfAnnotationOperation.Delete, string.Format(Strings.FailedToDeleteTheNoteFormat, ex.Message), ex);
            }
        }

        private static async Task DisposePagesAsync(List<PdfiumPage> pages)
        {
            if (pages.Count == 0) return;
            // The blocking Acquire runs on the thread pool, and every page is disposed under one
            // hold of the gate.
            await Task.Run(delegate
            {
                PdfiumAdapter.NativeGate.Acquire();
                try
                {
                    foreach (PdfiumPage page in pages)
                    {
                        page.Dispose();
                    }
                }
                finally
                {
                    PdfiumAdapter.NativeGate.Release();
                }
            });
        }

        async Task RefreshVisiblePagesAsync()
        {
            if (isDetached || loadedDocument == null || ViewMode != PdfViewMode.Continuous) return;

            // If two scrolls come in quickly, the second call cancels the first, whether it is
            // still waiting or already rendering.
            renderCancellation?.Cancel();
            System.Threading.CancellationTokenSource cts = new();
            renderCancellation = cts;
            var ct = cts.Token;

            try
            {
                await renderLock.WaitAsync(ct);
            }
            catch (OperationCanceledException)
            {
                // Cancelled before the lock was taken, so there is nothing to release.
                return;
            }

            try
            {
                try
                {
                    await RenderVisiblePagesAsync(ct);
                }
                catch (OperationCanceledException) { }
                catch (ObjectDisposedException) { }
                catch (Exception ex)
                {
                    SetErrorMessage(string.Format(Strings.FailedToRenderPagesFormat, ex.Message));
                }
            }
            finally
            {
                renderLock.Release();
            }
        }
    }
}
