/*
 * Copies text to the system clipboard and adds a hyperlink annotation to one page of the loaded
 * PDF. Adding a link loads the page, has the Pdfium adapter create the annotation, then unchecks
 * the link toggle, raises AnnotationAdded, re-renders the page, builds and stores a memento, and
 * auto-saves if enabled, in that order. Exceptions along that path are reported through
 * RaiseAnnotationError rather than thrown.
 */
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Consts;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Converters;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Fonts;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using System;
using AvaloniaColor = global::Avalonia.Media.Color;
using System.Buffers;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Animation;
using Avalonia.Animation.Easings;

namespace Avalonia.Controls
{
    public partial class PdfViewer : TemplatedControl
    {
        private async Task CopyTextToClipboardAsync(string text)
        {
            // Empty text returns before the clipboard is looked up, so nothing is written.
            if (text.Length == 0)
            {
                return;
            }
            // The clipboard comes from the control's TopLevel; when the control is not attached to
            // one, the copy does nothing.
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            if (clipboard == null)
            {
                return;
            }
            await clipboard.SetTextAsync(text);
        }

        private async Task AddLinkAsync(int pageIndex, FloatRect rect, string url)
        {
            // Link creation is supported only through PdfiumAdapter; with no document or another
            // adapter the call returns without raising an error.
            if (this.loadedDocument == null || !(this.pdfAdapter is PdfiumAdapter adapter))
            {
                return;
            }
            try
            {
                IPdfPage page = await this.LoadPageAsync(pageIndex, default(CancellationToken));
                try
                {
                    int annotationId = await adapter.AddLinkAnnotationAsync(page, rect, url, default(CancellationToken));
                    // A negative id means the adapter created nothing; the method returns quietly,
                    // and the finally block still disposes the page.
                    if (annotationId < 0)
                    {
                        return;
                    }
                    if (this.LinkToggle != null)
                    {
                        this.LinkToggle.IsChecked = false;
                    }
                    var info = new AnnotationInfo(pageIndex, annotationId, OperationCode.Code2, OptionFlags.Gamma, rect,
                        null, null, url, null, null, null, null, null, null, false, null, 0d, null, 0d, 0.5, false,
                        null, 0f, FontAttributes.None, TextAnnotationAlignment.Left, null, null, null,
                        PdfStampStyle.Classic, null, null, true);
                    this.AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(info));
                    await this.RenderPageAsync(pageIndex);
                    // FindPageByIndex may yield null, which is passed on to CreateAnnotationAsync
                    // as is.
                    AnnotationMemento memento = await this.CreateAnnotationAsync(this.FindPageByIndex(pageIndex)?.Page, pageIndex, annotationId);
                    this.AddAnnotation(memento);
                    if (this.AutoSave)
                    {
                        await this.SaveIfAutoSaveAsync();
                    }
                }
                finally
                {
                    // Disposes the page loaded above on every exit path, including early return
                    // and exceptions.
                    page?.Dispose();
                }
            }
            catch (Exception ex)
            {
                this.RaiseAnnotationError(PdfAnnotationOperation.Link, string.Format(this.Strings.FailedToCreateTheLinkFormat, ex.Message), ex);
            }
        }
    }
}
