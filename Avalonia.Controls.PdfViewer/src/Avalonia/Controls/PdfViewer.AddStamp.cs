/*
 * Adds a stamp annotation to a page of the loaded PDF and returns its index, or -1 when it cannot
 * be added. The color, style and date text come from the arguments or else from the viewer's
 * defaults, and the native annotation is created while holding the shared native gate. After that
 * the page is rendered again, the result goes to AddAnnotation, AnnotationAdded is raised, and the
 * document is saved when AutoSave is on.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Threading;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Metadata;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Avalonia.Platform.Storage;

namespace Avalonia.Controls
{
    public partial class PdfViewer
    {
        /// <summary>
        /// Adds a stamp annotation with the given label at the given PDF coordinates.
        /// </summary>
        /// <returns>The index of the new annotation, or -1 if it could not be added.</returns>
        public async Task<int> AddStampAsync(int pageIndex, double pdfX, double pdfY, string label, PdfAnnotationColor? color = null, PdfStampStyle? style = null, bool? includeDate = null)
        {
            // A null, empty or whitespace label throws before any other check, even when no
            // document is loaded.
            ArgumentException.ThrowIfNullOrWhiteSpace(label);
            if (loadedDocument == null || !CanEditAnnotations)
                return -1;

            // The color argument wins, then the StampColor property, then a color derived from the
            // label text.
            PdfAnnotationColor stampColor = color ?? StampColor ?? DefaultStampColorFor(label);
            string? stampDateText = (includeDate ?? IncludeStampDate) ? StampDateText : null;

            try
            {
                var lookup = new AnnotationLookup();
                using IPdfPage page = await LoadPageAsync(pageIndex, default);
                // Only Pdfium-backed pages can take native annotations, and any other page type
                // returns -1.
                var nativePage = page as PdfiumPage;
                if (nativePage == null)
                    return -1;

                // Releasing in finally keeps the gate from staying held if creation throws.
                await PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    lookup.annotIndex = PdfAnnotationHelper.CreateStampAnnotation(
                        nativePage,
                        null,
                        pdfX,
                        pdfY,
                        label,
                        StampNameForLabel(label),
                        stampColor,
                        0d,
                        style ?? StampStyle,
                        stampDateText);
                }
                finally
                {
                    PdfiumAdapter.NativeGate.Release();
                }

                if (lookup.annotIndex < 0)
                    return -1;

                await RenderPageAsync(pageIndex);
                // After the re-render, the annotation is read back by its new index from the page
                // view that FindPageByIndex returns.
                AnnotationMemento memento = await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, lookup.annotIndex);
                AddAnnotation(memento);

                lookup.live = FindPageByIndex(pageIndex)?.Page;
                // RunGated also serializes this native read, and no event is raised if the page
                // view is gone.
                AnnotationInfo? info = lookup.live != null ? PdfiumAdapter.RunGated(lookup.GetAnnotation) : null;
                if (info != null)
                    AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(info));

                if (AutoSave)
                    await SaveIfAutoSaveAsync();

                return lookup.annotIndex;
            }
            catch (Exception ex)
            {
                // Any failure, including in rendering or saving, is reported as an AddShape
                // operation and the method returns -1.
                RaiseAnnotationError(PdfAnnotationOperation.AddShape, string.Format(Strings.FailedToAddTheStampFormat, ex.Message), ex);
                return -1;
            }
        }
    }
}
