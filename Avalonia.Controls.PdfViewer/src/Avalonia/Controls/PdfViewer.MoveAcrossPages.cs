/*
 * Moves a dragged annotation from one rendered page to another and re-creates the overlay
 * annotations for a text selection. The move reads the drag state, converts the drop point to page
 * coordinates, and edits the native document while holding the shared native gate. After a
 * successful move it re-renders both pages, raises AnnotationAdded, and optionally auto-saves; any
 * failure is reported through RaiseAnnotationError.
 */
using System;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Automation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Input.TextInput;
using Avalonia.Interactivity;
using Avalonia.Markup.Xaml;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Avalonia.Styling;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    private async Task RefreshOverlaysAsync()
    {
        // With no selection there is nothing to build overlays from, so none of the four creations
        // run.
        if (!selection.HasSelection)
        {
            return;
        }

        // Each creation is awaited in turn, so the four codes are applied one after another in
        // this order and never overlap.
        await CreateAnnotationAsync(OperationCode.Code9);
        await CreateAnnotationAsync(OperationCode.Code10);
        await CreateAnnotationAsync(OperationCode.Code11);
        await CreateAnnotationAsync(OperationCode.Code12);
    }

    private async Task MoveAnnotationAcrossPagesAsync()
    {
        // The drag state is copied into locals before the adorner and editor controls are removed,
        // so the rest of the move works only from these copies.
        SelectionHighlightCanvas? sourceCanvas = dragOverlay;
        Point dropPoint = dragDropPoint;
        SelectionHighlightCanvas? targetCanvas = currentPage;
        int savedPageIndex = CurrentPageIndex;
        RemovePageAdorner();
        RemoveEditorControls();

        try
        {
            PdfiumPage? sourcePage = null;
            PdfiumPage? targetPage = null;
            if (loadedDocument != null)
            {
                sourcePage = sourceCanvas?.Page;
                if (sourcePage != null)
                {
                    targetPage = targetCanvas?.Page;
                }
            }

            // A missing document or a canvas without a page ends the move here, after the
            // annotation state has been reset.
            if (sourcePage == null || targetPage == null)
            {
                ResetAnnotationState();
                return;
            }

            int sourceIndex = sourcePage.Index;
            // Subtracting dragOffset turns the pointer position back into the dragged item's
            // corner before it is converted with the source canvas scale.
            Point point = dropPoint - dragOffset;
            (double pointX, double pointY) = sourcePage.DeviceToPagePoint(point.X, point.Y, sourceCanvas!.Scale);
            ResetAnnotationState();

            int insertedIndex = -1;
            OperationCode annotationKind = OperationCode.Code15;

            // The early return below still passes through the finally block, so the gate is always
            // released.
            await PdfiumAdapter.NativeGate.LockAsync();
            try
            {
                AnnotationInfo? info = FindPageById(targetPage, savedPageIndex);
                if (info == null)
                {
                    return;
                }

                annotationKind = info.AnnotationType;
                (float originX, float originY) = GetPageDimensions(info);
                // The offset is relative to the values from GetPageDimensions: a drop at pointX
                // 200 with originX 50 gives newX 150.
                float newX = (float)pointX - originX;
                float newY = (float)pointY - originY;
                insertedIndex = AddAnnotation(sourcePage, sourceIndex, info, newX, newY);
                // The annotation is removed from the target page only after the insert succeeded,
                // so a failed insert leaves the annotation where it was.
                if (insertedIndex >= 0)
                {
                    targetPage.RemoveAnnotation(savedPageIndex);
                }
            }
            finally
            {
                PdfiumAdapter.NativeGate.Release();
            }

            // A failed insert returns without re-rendering or raising events.
            if (insertedIndex < 0)
            {
                return;
            }

            await RenderPageAsync(sourceIndex);
            await RenderPageAsync(targetPage.Index);
            StartContinuousRender();

            // Apart from the page index, annotation index and kind, the event carries default
            // values rather than the moved annotation's full properties.
            var added = new AnnotationInfo(
                sourceIndex, insertedIndex, annotationKind, OptionFlags.Gamma, default(FloatRect),
                null, null, null, null, null, null,
                null, null, null, false, null,
                0d, null, 0d, 0.5, false, null, 0f,
                FontAttributes.None, TextAnnotationAlignment.Left,
                null, null, null, PdfStampStyle.Classic, null, null, true);
            AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(added));

            if (AutoSave)
            {
                await SaveIfAutoSaveAsync();
            }
        }
        catch (Exception ex)
        {
            // Any exception from the move is reported as a Modify failure and is not rethrown.
            RaiseAnnotationError(PdfAnnotationOperation.Modify, string.Format(Strings.FailedToMoveTheAnnotationAcrossPagesFormat, ex.Message), ex);
        }
    }
}
