/*
 * Sets up the viewer's opening view and handles two kinds of paste. ApplyInitialViewAsync uses
 * fit-page zoom for the paged modes and scrolls to the top. In continuous mode it then jumps to
 * the page that was current on entry, once a render pass has run. In the paged modes it fits the
 * page after the scroll ends. PasteAnnotationAsync adds the copied annotation to the current page
 * under the native lock, records it, re-renders the page, opens it for editing, raises
 * AnnotationAdded and may auto-save. PasteIntoFormFieldAsync writes the first clipboard line into
 * the focused form field.
 */
using System;
using System.Buffers;
using System.IO.Compression;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Selection;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Threading;
using Avalonia.VisualTree;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Rendering;
using Avalonia.Styling;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
private async Task ApplyInitialViewAsync()
        {
            SyncModeButtons();
            // Read before the scroll to the top starts, so the continuous-mode jump below uses the
            // page that was current on entry.
            var initialPage = CurrentPage;

            // Single-page and two-page layouts open fitted to the whole page.
            if (ViewMode == PdfViewMode.SinglePage ||
                ViewMode == PdfViewMode.TwoPages)
            {
                zoomMode = PdfZoomMode.FitPage;
            }

            var initialScrollTask = AnimateScrollAsync(0);
            lastRenderTask = initialScrollTask;

            // Continuous mode scrolls to the initial page once a render pass has laid out the pages.
            if (ViewMode == PdfViewMode.Continuous && initialPage > 0)
            {
                // Awaiting an empty callback at Render priority lets queued layout and render work
                // run first, so the target page has a position.
                await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Render);
                ScrollToPageNumber(initialPage);
            }

            await initialScrollTask;

            if (ViewMode == PdfViewMode.SinglePage ||
                ViewMode == PdfViewMode.TwoPages)
            {
                // FitPage waits for both the finished scroll and another render pass, so it works
                // on laid-out pages.
                await Dispatcher.UIThread.InvokeAsync(() => { }, DispatcherPriority.Render);
                FitPage();
            }
        }

private async Task PasteAnnotationAsync()
        {
            var source = copiedAnnotation;
            if (source == null || loadedDocument == null || !CanEditAnnotations)
                return;

            // CurrentPage is 1-based, so page 3 gives index 2; page 0 or a page past PageCount
            // ends the paste.
            var pageIndex = CurrentPage - 1;
            if (pageIndex < 0 || pageIndex >= loadedDocument.PageCount)
                return;

            try
            {
                ResetAnnotationState();

                var page = FindPageByIndex(pageIndex)?.Page;
                if (page == null)
                    return;

                global::AnnotationInfo created = null;
                int annotationIndex;

                // The finally releases the native gate even if AddAnnotation or the lookup throws.
                await global::PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    annotationIndex = AddAnnotation(page, pageIndex, source, 18f, -18f);
                    if (annotationIndex >= 0)
                        created = FindPageById(page, annotationIndex);
                }
                finally
                {
                    global::PdfiumAdapter.NativeGate.Release();
                }

                // A negative index means the native add failed, so nothing is recorded, rendered
                // or announced.
                if (annotationIndex < 0)
                    return;

                var memento = await CreateAnnotationAsync(page, pageIndex, annotationIndex);
                AddAnnotation(memento);
                await RenderPageAsync(pageIndex);

                var canvas = FindPageByIndex(pageIndex);
                if (canvas != null && created != null)
                    ShowEditingAnnotation(canvas, created);

                // If the new annotation could not be looked up, the event gets an info built from
                // the copied source with the new page and index.
                AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(created ?? new global::AnnotationInfo(
                    pageIndex, annotationIndex, source.AnnotationType, source.Flags, source.Bounds, source.Color,
                    source.InteriorColor, source.Contents, null, source.Paths, source.InkStrokes, source.BorderWidth)));

                if (AutoSave)
                    await SaveIfAutoSaveAsync();
            }
            catch (Exception ex)
            {
                // Failures become an annotation error event instead of reaching the caller.
                RaiseAnnotationError(PdfAnnotationOperation.Other, string.Format(Strings.FailedToPasteTheAnnotationFormat, ex.Message), ex);
            }
        }

private async Task PasteIntoFormFieldAsync(global::PdfiumPage page, global::AnnotationStore formHandler)
        {
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            var text = clipboard != null ? await clipboard.TryGetTextAsync() : null;

            // Focus and page are checked after the clipboard await, since focus may have moved or
            // the page been disposed meanwhile.
            if (string.IsNullOrEmpty(text) || !IsFormFocused || page.IsDisposed || focusedFormPage != page)
                return;

            // Form fields take a single line; anything after the first line break is dropped.
            var lineBreak = text.IndexOfAny(new[] { '\r', '\n' });
            // For example "ab\r\ncd" is cut to "ab".
            formHandler.ReplaceSelection(page.PageHandle, lineBreak >= 0 ? text.Substring(0, lineBreak) : text);
            UpdateHoverAnnotation(page);
            // The reload is not awaited; its faults go to ObserveTaskFaults under this method's
            // name.
            global::TaskExtensions.ObserveTaskFaults(ReloadFormStateAsync(), "PasteIntoFormFieldAsync");
        }
}
