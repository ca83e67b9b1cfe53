/*
 * Handles markup on the current text selection and mirrors the markup kinds found on the selected
 * pages into the toolbar toggle buttons. SetPageSubtypeAsync either creates an annotation of a
 * given kind or calls the matching selection method with a null argument.
 * SyncAnnotationTogglesToSelection loads the selection's anchor page and reads its annotations
 * while holding the shared native gate. It keeps the annotations whose page range overlaps the
 * selection and sets each button's checked state while isSyncingToggles is raised.
 */
using System;
using System.Collections.Generic;
using System.Threading.Tasks;
using Avalonia.Controls.Pdf.Core;

namespace Avalonia.Controls;

/// <summary>
/// A composite control for viewing and navigating PDF documents.
/// </summary>
public partial class PdfViewer
{
    /// <summary>
    /// When isPresent is true, every subtype goes to CreateAnnotationAsync. When it is false, only
    /// Code9 through Code12 reach a selection method, and any other code does nothing.
    /// </summary>
    private async Task SetPageSubtypeAsync(OperationCode subtype, bool isPresent)
    {
        if (isPresent)
        {
            await CreateAnnotationAsync(subtype);
            return;
        }

        switch (subtype)
        {
            case OperationCode.Code9:
                await HighlightSelectionAsync(null);
                break;
            case OperationCode.Code10:
                await UnderlineSelectionAsync(null);
                break;
            case OperationCode.Code11:
                await SquigglySelectionAsync(null);
                break;
            case OperationCode.Code12:
                await StrikeoutSelectionAsync(null);
                break;
        }
    }

    /// <summary>
    /// Because this is async void, callers cannot await it, so every failure is handled inside.
    /// When there is no document, no selection, a non-Pdfium page or an error, it falls back to
    /// SyncToggleStates.
    /// </summary>
    private async void SyncAnnotationTogglesToSelection()
    {
        if (loadedDocument == null || !selection.HasSelection)
        {
            SyncToggleStates();
            return;
        }

        // Annotations are read only from the anchor page, but they are matched against the whole
        // selected span.
        int selectionPageIndex = selection.AnchorPage;
        int firstPageIndex = selection.FirstIndex;
        // Inclusive range. For example, FirstIndex 3 and SpanLength 2 gives pages 3 to 4.
        int lastPageIndex = firstPageIndex + selection.SpanLength - 1;
        try
        {
            IPdfPage page = await LoadPageAsync(selectionPageIndex, default);
            try
            {
                if (page is not PdfiumPage pdfiumPage)
                {
                    SyncToggleStates();
                    return;
                }

                // The gate is taken after the page loads and is released in its own finally before
                // the page is disposed, so an early return or a throw still frees both.
                await PdfiumAdapter.NativeGate.LockAsync();
                try
                {
                    IReadOnlyList<AnnotationInfo> annotations = pdfiumPage.LoadAnnotations();
                    bool hasHighlight = false;
                    bool hasUnderline = false;
                    bool hasStrikeout = false;
                    bool hasSquiggly = false;
                    bool hasNote = false;
                    foreach (AnnotationInfo info in annotations)
                    {
                        if (info.Paths == null || info.Paths.Count == 0)
                            continue;
                        var (firstPage, lastPage) = GetQuadPageRange(pdfiumPage, info.Paths);
                        // An annotation is skipped if either end of its range is negative or if
                        // the ranges don't intersect. For example, an annotation on pages 4 to 6
                        // is kept for a selection on 3 to 4, because 4 ≤ 4 and 6 ≥ 3.
                        if (firstPage < 0 || lastPage < 0 || firstPage > lastPageIndex || lastPage < firstPageIndex)
                            continue;
                        switch (info.AnnotationType)
                        {
                            case OperationCode.Code9:
                                hasHighlight = true;
                                break;
                            case OperationCode.Code10:
                                hasUnderline = true;
                                break;
                            case OperationCode.Code12:
                                hasStrikeout = true;
                                break;
                            case OperationCode.Code11:
                                hasSquiggly = true;
                                break;
                            case OperationCode.Code28:
                                hasNote = true;
                                break;
                        }
                    }

                    // The flag is true only while the IsChecked assignments run, and the finally
                    // resets it even if a setter throws.
                    isSyncingToggles = true;
                    try
                    {
                        // A button is checked when a matching annotation overlaps the selection or
                        // when its code is in ActiveAnnotationKinds. Buttons that are null are
                        // skipped. drawButton follows Code9 and highlightButton follows Code10.
                        if (drawButton != null)
                            drawButton.IsChecked = hasHighlight || ActiveAnnotationKinds.Contains(OperationCode.Code9);
                        if (highlightButton != null)
                            highlightButton.IsChecked = hasUnderline || ActiveAnnotationKinds.Contains(OperationCode.Code10);
                        if (strikeoutButton != null)
                            strikeoutButton.IsChecked = hasStrikeout || ActiveAnnotationKinds.Contains(OperationCode.Code12);
                        if (squigglyButton != null)
                            squigglyButton.IsChecked = hasSquiggly || ActiveAnnotationKinds.Contains(OperationCode.Code11);
                        if (noteButton != null)
                            noteButton.IsChecked = hasNote || ActiveAnnotationKinds.Contains(OperationCode.Code28);
                    }
                    finally
                    {
                        isSyncingToggles = false;
                    }
                }
                finally
                {
                    PdfiumAdapter.NativeGate.Release();
                }
            }
            finally
            {
                page?.Dispose();
            }
        }
        catch (Exception ex)
        {
            // Any exception from loading, locking or reading is logged, and the toggles are then
            // reset from SyncToggleStates.
            PdfViewerLog.LogOperationFailure(this, "Syncing annotation toggles to the selection", ex);
            SyncToggleStates();
        }
    }
}
