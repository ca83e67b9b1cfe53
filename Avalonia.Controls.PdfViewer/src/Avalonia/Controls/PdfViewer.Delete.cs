/*
 * Removes the selected annotation or link from a PDF page and schedules a delayed thumbnail
 * reload. Each delete copies the selection indices, clears the annotation state, then loads the
 * page. Under the native gate it records a memento of the annotation and removes it. Outside the
 * gate it passes the memento to DeleteAnnotation, re-renders the page and saves when AutoSave is
 * on; any failure is reported through RaiseAnnotationError.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Form;
using Avalonia.Controls.Pdf.Rendering;
using Avalonia.Controls.Pdf.Search;
using Avalonia.Controls.Pdf.Sidebar;
using Avalonia.Controls.Pdf.Text;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Controls.Templates;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Input.TextInput;
using Avalonia.Layout;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Rendering;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Waits 200 ms before starting LoadThumbnailsAsync, so a cancelled token skips the load; the
    /// resulting task is stored in saveTask.
    /// </summary>
    async Task ScheduleThumbnailLoadAsync(CancellationToken ct)
    {
        try
        {
            await Task.Delay(200, ct);
            if (!ct.IsCancellationRequested)
                saveTask = LoadThumbnailsAsync();
        }
        catch (TaskCanceledException) { }
    }

    /// <summary>
    /// Returns without doing anything when no document is loaded or activeAnnotationIndex is
    /// negative.
    /// </summary>
    async Task DeleteSelectedLinkAsync(int annotIndex)
    {
        if (loadedDocument == null || activeAnnotationIndex < 0)
            return;

        // The value is copied before ResetAnnotationState so the later steps use the value from
        // before the reset.
        int pageIndex = activeAnnotationIndex;
        ResetAnnotationState();
        try
        {
            using (var page = await LoadPageAsync(pageIndex, default))
            {
                // Pages that are not PdfiumPage cannot be edited here, so the method returns
                // without changes.
                if (page is not PdfiumPage pdfPage)
                    return;

                AnnotationMemento? removal = null;
                // Building the memento and removing the annotation both touch native page data, so
                // they run together under the gate.
                await PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    // The memento is captured before removal, while the annotation still exists.
                    removal = BuildAnnotationEntry(pdfPage, pageIndex, annotIndex);
                    pdfPage.RemoveAnnotation(annotIndex);
                }
                finally
                {
                    // Releasing in finally keeps the gate from staying held if removal throws.
                    PdfiumAdapter.NativeGate.Release();
                }

                DeleteAnnotation(removal);
                await RenderPageAsync(pageIndex);
                if (AutoSave)
                    await SaveIfAutoSaveAsync();
            }
        }
        catch (Exception ex)
        {
            RaiseAnnotationError(PdfAnnotationOperation.Link, string.Format(Strings.FailedToDeleteTheLinkFormat, ex.Message), ex);
        }
    }

    async Task DeleteSelectedAnnotationAsync()
    {
        if (loadedDocument == null || CurrentPageIndex < 0 || activeAnnotationIndex < 0)
            return;

        // The two indices are copied before the reset clears the selection state.
        int pageIndex = activeAnnotationIndex;
        int annotIndex = CurrentPageIndex;
        ResetAnnotationState();
        try
        {
            using (var page = await LoadPageAsync(pageIndex, default))
            {
                if (page is not PdfiumPage pdfPage)
                    return;

                AnnotationMemento? removal = null;
                await PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    removal = BuildAnnotationEntry(pdfPage, pageIndex, annotIndex);
                    pdfPage.RemoveAnnotation(annotIndex);
                }
                finally
                {
                    PdfiumAdapter.NativeGate.Release();
                }

                DeleteAnnotation(removal);
                await RenderPageAsync(pageIndex);
                if (AutoSave)
                    await SaveIfAutoSaveAsync();
            }
        }
        catch (Exception ex)
        {
            // The exception message is inserted into the localized format string, and the
            // exception itself is passed along.
            RaiseAnnotationError(PdfAnnotationOperation.Delete, string.Format(Strings.FailedToDeleteTheAnnotationFormat, ex.Message), ex);
        }
    }

}
