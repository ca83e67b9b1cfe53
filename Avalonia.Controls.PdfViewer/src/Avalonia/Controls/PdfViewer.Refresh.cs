using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

/// <summary>
/// Pdf Viewer for Avalonia
/// </summary>
public partial class PdfViewer : Avalonia.Controls.Primitives.TemplatedControl
{
    /// <summary>
    /// Takes the toolbar's current text formatting, applies it to the annotation at its
    /// placed slot and renders the page again.
    /// </summary>
    private async void RefreshAsync()
    {
        if (CurrentPageIndex < 0)
        {
            return;
        }

        // Snapshot the toolbar's current state.
        editorFontFamily = TextAnnotationFont;
        fontSizeOverride = TextAnnotationFontSize;
        fontAttributesOverride = TextAnnotationFontAttributes;
        textAlignment = TextAnnotationTextAlign;
        textColor = new PdfAnnotationColor(
            TextAnnotationTextColor.R,
            TextAnnotationTextColor.G,
            TextAnnotationTextColor.B,
            TextAnnotationTextColor.A);
        // The toolbar style is kept for the editor even when the text is blank and nothing is
        // written.
        ApplyTextAnnotationStyle();

        // A blank text leaves the placed annotation as it stands.
        if (string.IsNullOrEmpty(annotationText) || loadedDocument is null)
        {
            return;
        }

        int pageNumber2 = activeAnnotationIndex;
        int annotationId = CurrentPageIndex;
        try
        {
            IPdfPage currentPage = await LoadPageAsync(pageNumber2, default);
            try
            {
                if (currentPage is not PdfiumPage documentPage)
                {
                    return;
                }

                // Native page access goes through the shared gate.
                bool restyleLockTaken = false;
                try
                {
                    await PdfiumAdapter.NativeGate.LockAsync();
                    // The flag is set only once the gate is held, so the finally block releases it
                    // only when this call acquired it. If LockAsync throws, nothing is released.
                    restyleLockTaken = true;
                    if (annotationMode == OperationCode.Code3)
                    {
                        PdfAnnotationHelper.ApplyTextAppearance(
                            documentPage, annotationId, annotationText, editorFontFamily, fontSizeOverride, fontAttributesOverride, textColor, textAlignment);
                    }
                    else
                    {
                        // The two helpers take alignment and colour in opposite order.
                        PdfAnnotationHelper.WriteFreeTextAppearance(
                            documentPage, annotationId, annotationText, editorFontFamily, fontSizeOverride, fontAttributesOverride, textAlignment, textColor);
                    }
                }
                finally
                {
                    if (restyleLockTaken)
                    {
                        PdfiumAdapter.NativeGate.Release();
                    }
                }

                // The page is redrawn with the new appearance before the annotation is re-added.
                await RenderPageAsync(pageNumber2);
                await AddAnnotationAsync(pageNumber2, annotationMode, editStrokeColor, editFillColor, strokeWidth);
            }
            finally
            {
                // The page is disposed on every path, including the early return for a non-native
                // page.
                currentPage?.Dispose();
            }
        }
        catch (Exception ex)
        {
            // Failures while loading, writing or rendering are reported as a Modify error, not
            // rethrown. This method is async void, so an escaping exception would have no awaiting
            // caller to catch it.
            RaiseAnnotationError(
                PdfAnnotationOperation.Modify,
                string.Format(Strings.FailedToRestyleTheAnnotationTextFormat, ex.Message),
                ex);
        }
    }

    /// <summary>
    /// Waits for the render, annotation and save tasks still running, ignoring their failures.
    /// </summary>
    private async Task WaitForPendingTasksAsync()
    {
        // The capacity of three covers the render, annotation and save tasks.
        var pending = new List<Task>(3);
        if (lastRenderTask != null)
        {
            pending.Add(lastRenderTask);
        }

        if (annotationTask != null)
        {
            pending.Add(annotationTask);
        }

        if (saveTask != null)
        {
            pending.Add(saveTask);
        }

        if (pending.Count > 0)
        {
            try
            {
                // Task.WhenAll waits for all three tasks before it throws. Faulted or cancelled
                // tasks are swallowed so the caller can always continue.
                await Task.WhenAll(pending);
            }
            catch
            {
            }
        }
    }

    /// <summary>
    /// Captures the annotation at the given index for undo, or returns null when undo is
    /// suspended, the index is negative or the page is not a native page.
    /// </summary>
    private async Task<AnnotationMemento?> CreateAnnotationAsync(IPdfPage page, int pageIndex, int annotIndex)
    {
        if (IsUndoSuspended || annotIndex < 0 || page is not PdfiumPage documentPage)
        {
            return null;
        }

        AnnotationMemento? memento = null;
        // The lock is taken before the try block, so Release runs only after a successful
        // acquisition.
        await PdfiumAdapter.NativeGate.LockAsync();
        try
        {
            memento = BuildAnnotationEntry(documentPage, pageIndex, annotIndex);
        }
        finally
        {
            PdfiumAdapter.NativeGate.Release();
        }

        return memento;
    }
}
