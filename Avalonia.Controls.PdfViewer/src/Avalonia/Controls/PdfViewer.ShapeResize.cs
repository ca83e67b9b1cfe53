/*
 * Handles the end of a shape resize in the annotation editor. It converts the new device-space
 * bounds into page coordinates, writes them to the annotation through the native PDF layer, then
 * removes the editor controls and optionally saves. Failures are reported as a Modify annotation
 * error.
 */
using System.Runtime.ExceptionServices;
using Avalonia.Automation.Peers;
using Avalonia.Collections.Pooled;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Input;
using Avalonia.Controls.Pdf.Rendering;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Controls.Pdf.ViewModels;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.Rendering;
using Avalonia.Threading;

namespace Avalonia.Controls;

public partial class PdfViewer
{
    private async void OnAnnotationShapeChanged(object? link, ShapeResizedEventArgs e)
    {
        // With no document, no current page, or a mode other than Code2, the editor controls are
        // dropped and the annotation is left unchanged.
        if (loadedDocument == null || CurrentPageIndex < 0 || annotationMode != OperationCode.Code2)
        {
            RemoveEditorControls();
            return;
        }

        var pageIndex = activeAnnotationIndex;
        var annotationIndex = CurrentPageIndex;
        var bounds = e.Bounds;
        // A positive overlayX overrides ZoomLevel as the scale for converting device bounds back
        // to page units.
        var zoom = overlayX > 0 ? overlayX : ZoomLevel;

        double left, top, right, bottom;
        // This page is opened only for coordinate conversion and is disposed before the edit.
        using (var page = loadedDocument.GetPage(pageIndex))
        {
            if (page is not PdfiumPage pdfPage)
            {
                RemoveEditorControls();
                return;
            }

            (left, top) = pdfPage.DeviceToPagePoint(bounds.Left, bounds.Top, zoom);
            (right, bottom) = pdfPage.DeviceToPagePoint(bounds.Right, bounds.Bottom, zoom);
        }

        // Min and Max normalize the corners because page space can flip the vertical axis: device
        // top 100 and bottom 200 might map to page y 700 and 600, which gives Top 600 and Bottom
        // 700.
        var rect = new FloatRect
        {
            Left = (float)Math.Min(left, right),
            Top = (float)Math.Min(top, bottom),
            Right = (float)Math.Max(left, right),
            Bottom = (float)Math.Max(top, bottom)
        };

        try
        {
            using var loadedPage = await LoadPageAsync(pageIndex, default);
            if (loadedPage is not PdfiumPage editablePage)
            {
                RemoveEditorControls();
                return;
            }

            // The gate serializes native calls, and Release sits in finally so a throwing
            // UpdateAnnotation does not leave it held.
            await PdfiumAdapter.NativeGate.LockAsync();
            try
            {
                editablePage.UpdateAnnotation(annotationIndex, rect, null);
            }
            finally
            {
                PdfiumAdapter.NativeGate.Release();
            }

            annotationRect = rect;
            RemoveEditorControls();

            if (AutoSave)
                await SaveIfAutoSaveAsync();
        }
        catch (Exception ex)
        {
            RemoveEditorControls();
            // The original exception is passed along with the formatted message.
            RaiseAnnotationError(PdfAnnotationOperation.Modify, string.Format(Strings.FailedToResizeTheLinkFormat, ex.Message), ex);
        }
        finally
        {
            // isBusy is cleared on both success and failure, but only on paths that reach this
            // try.
            isBusy = false;
        }
    }
}
