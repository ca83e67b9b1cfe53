/*
 * Handles tool toggles, the stroke-width slider, command visibility, text selection and pointer
 * hit-testing for the viewer. Checking a tool toggle turns off the other tools and clears the
 * selection before the annotation panel is rebuilt. Selected text is read from the selection's
 * anchor page through PdfiumAdapter.RunGated, and read failures are logged and treated as no text.
 * The isStrokePreviewVisible flag keeps the slider handler from reacting while SyncZoomDisplay
 * writes to the slider.
 */
using System;
using System.Collections.Generic;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Input.Platform;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Controls.Presenters;
using Avalonia.Markup.Xaml.MarkupExtensions;
using Avalonia.Media;
using Avalonia.Platform.Storage;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

/// <summary>
/// A full-featured PDF viewer control with toolbar, file operations (open/save/share),
/// search, navigation, zoom, password dialog, sidebar, annotations, and adaptive responsive layout.
/// </summary>
public partial class PdfViewer
{
    #region Text Selection

    /// <summary>
    /// When a tool is checked, every other tool state and the selection are cleared so only one
    /// mode stays active. The annotation panel is rebuilt whether the toggle was checked or
    /// unchecked.
    /// </summary>
    private void OnToolToggleChanged(object? sender, RoutedEventArgs e)
    {
        if (sender is not ToggleButton btn)
            return;

        if (btn.IsChecked == true)
        {
            // Deactivate other member-tracked tools
            ClearAnnotationToggles();
            ClearShapeSelectionAndNotify();
            ResetTextToggle();
            ResetDrawToggle();
            UncheckTextSelect();
            ClearNoteToggle();
            ClearSelection();
        }
        RebuildAnnotationPanel();
    }

    /// <summary>
    /// Unchecks LinkToggle, which IsTextSelectActive also counts as a source of text-select mode. A
    /// null toggle leaves nothing to do.
    /// </summary>
    private void UncheckTextSelect()
    {
        if (LinkToggle != null)
            LinkToggle.IsChecked = false;
    }

    /// <summary>
    /// Checking adds OperationCode.TextSelect to ActiveAnnotationKinds, but only after all the
    /// other tool and selection resets have run. Unchecking removes it and clears the link
    /// highlight.
    /// </summary>
    private void OnTextSelectToggled(object? sender, RoutedEventArgs e)
    {
        if (sender is not ToggleButton btn)
            return;

        if (btn.IsChecked == true)
        {
            ClearAnnotationToggles();
            ClearShapeSelectionAndNotify();
            ResetTextToggle();
            ResetDrawToggle();
            ClearColorPickerToggle();
            ClearNoteToggle();
            ClearSelection();
            ResetAnnotationState();
            ActiveAnnotationKinds.Add(OperationCode.TextSelect);
        }
        else
        {
            ActiveAnnotationKinds.Remove(OperationCode.TextSelect);
            ClearLinkHighlight();
        }
        RebuildAnnotationPanel();
    }

    /// <summary>
    /// True if either LinkToggle is checked or the TextSelect kind is active. A null LinkToggle
    /// counts as unchecked.
    /// </summary>
    private bool IsTextSelectActive
    {
        get
        {
            return LinkToggle?.IsChecked == true
                || ActiveAnnotationKinds.Contains(OperationCode.TextSelect);
        }
    }

    /// <summary>
    /// Ignores changes to any property other than Value, and any change made while
    /// isStrokePreviewVisible is set. That keeps SyncZoomDisplay's writes from feeding back into
    /// SetStrokeWidth. The label shows the width rounded to a whole number, for example 3.6 becomes
    /// "4px".
    /// </summary>
    private void OnZoomSliderChanged(object? sender, AvaloniaPropertyChangedEventArgs e)
    {
        if (isStrokePreviewVisible || e.Property != RangeBase.ValueProperty || strokeWidthSlider == null)
            return;

        var size = (float)strokeWidthSlider.Value;
        SetStrokeWidth(size);

        if (strokeWidthLabel != null)
            strokeWidthLabel.Text = $"{size:0}px";

        if (strokePreviewPath != null)
            strokePreviewPath.StrokeThickness = size;
    }

    private void SyncZoomDisplay()
    {
        var size = GetStrokeWidth();
        // The flag is set before the slider is written, and the finally block always clears it. If
        // a setter threw without that, later user changes to the slider would go on being ignored.
        isStrokePreviewVisible = true;
        try
        {
            if (strokeWidthSlider != null)
                strokeWidthSlider.Value = size;

            if (strokeWidthLabel != null)
                strokeWidthLabel.Text = $"{size:0}px";

            if (strokePreviewPath != null)
                strokePreviewPath.StrokeThickness = size;
        }
        finally
        {
            isStrokePreviewVisible = false;
        }
    }

    private void OnVisibilityPropertiesChanged(object? sender, EventArgs e)
    {
        UpdateCommandVisibility();
    }

    private void CloseMoreOptionsFlyout(object? sender, RoutedEventArgs e)
    {
        (moreOptionsButton)?.Flyout?.Hide();
    }

    private void UpdateCommandVisibility()
    {
        var showOpen = IsOpenVisible;
        // Save is shown only if it is both visible and allowed.
        var showSave = IsSaveVisible && IsSavingAllowed;
        var showSaveAs = IsSaveAsVisible;

        if (openMenuItem != null)
            openMenuItem.IsVisible = showOpen;

        if (saveMenuItem != null)
            saveMenuItem.IsVisible = showSave;

        if (saveAsMenuItem != null)
            saveAsMenuItem.IsVisible = showSaveAs;

        // The file section and its separator appear if at least one of the three items does. For
        // example, if only Save As is visible, the section still shows.
        var showFileSection = showOpen || showSave || showSaveAs;

        if (fileSection != null)
            fileSection.IsVisible = showFileSection;

        if (fileSeparator != null)
            fileSeparator.IsVisible = showFileSection;

        // Print and Share each need their visibility flag plus either an attached handler or a
        // service that reports support. A null service counts as unsupported.
        var showPrint = IsPrintVisible
            && (PrintRequested != null || PrintService?.IsSupported == true);
        var showShare = IsShareVisible
            && (ShareRequested != null || ShareService?.IsSupported == true);

        if (printButton != null)
            printButton.IsVisible = showPrint;

        if (shareButton != null)
            shareButton.IsVisible = showShare;

        if (printShareSection != null)
            printShareSection.IsVisible = showPrint || showShare;

        if (printShareSeparator != null)
            printShareSeparator.IsVisible = showPrint || showShare;
    }

    /// <summary>
    /// Returns the text of the current selection. Uses the characters inside the
    /// dragged region for a region selection, otherwise the selected character range.
    /// </summary>
    public string? GetSelectedText()
    {
        // Returns null when no document is loaded or nothing is selected.
        if (loadedDocument == null || !selection.HasSelection)
            return null;
        try
        {
            using var page = loadedDocument.GetPage(selection.AnchorPage);
            // Only PdfiumPage supports text extraction, so other page types give null. The page is
            // disposed when the try block exits, after the gated read has returned.
            if (page is not PdfiumPage pdfiumPage)
                return null;

            return PdfiumAdapter.RunGated(() =>
            {
                // A region selection reads the characters inside the rectangle set by the anchor
                // and current points. If no characters fall inside it, the code falls back to the
                // index range below.
                if (selection.IsRegion)
                {
                    var ranges = pdfiumPage.GetCharRangesInRect(
                        selection.AnchorX, selection.AnchorY,
                        selection.CurrentX, selection.CurrentY);
                    if (ranges.Count > 0)
                        return pdfiumPage.GetRangesText(ranges);
                }
                return pdfiumPage.GetTextRange(selection.FirstIndex, selection.SpanLength);
            });
        }
        catch (Exception ex)
        {
            // Any exception is logged and the result is treated as no text.
            PdfViewerLog.LogOperationFailure(this, "Reading the selected text", ex);
            return null;
        }
    }

    /// <summary>
    /// Copies the currently selected text to the system clipboard.
    /// Can also be triggered by Ctrl+C keyboard shortcut.
    /// </summary>
    public async System.Threading.Tasks.Task CopySelectionToClipboard()
    {
        // Null or empty text, or a missing top level or clipboard, leaves the clipboard unchanged.
        var text = GetSelectedText();
        if (!string.IsNullOrEmpty(text))
        {
            var clipboard = TopLevel.GetTopLevel(this)?.Clipboard;
            if (clipboard != null)
                await clipboard.SetTextAsync(text);
        }
    }

    /// <summary>
    /// Clears the current text selection and resets selection state.
    /// </summary>
    public void ClearSelection()
    {
        selection.Reset();
        // Listeners are notified after the reset, and SelectedText is cleared directly rather than
        // re-read.
        selection.OnSelectionChanged();
        SelectedText = null;
    }

    /// <summary>
    /// Selects all text on the current page.
    /// </summary>
    public void SelectAll()
    {
        if (loadedDocument == null)
            return;
        // CurrentPage is one-based, so page 3 maps to index 2. An out-of-range index returns
        // without changing anything.
        var pageIndex = CurrentPage - 1;
        if (pageIndex < 0 || pageIndex >= loadedDocument.PageCount)
            return;

        try
        {
            using var page = loadedDocument.GetPage(pageIndex);
            if (page is PdfiumPage pdfiumPage)
            {
                var charCount = PdfiumAdapter.RunGated(() => pdfiumPage.CountChars());
                if (charCount > 0)
                {
                    // The selection covers characters 0 through charCount-1, so 120 characters
                    // select 0 to 119. A page with no characters leaves the current selection
                    // untouched.
                    selection.BeginSelection(pageIndex, 0);
                    selection.ExtendSelection(charCount - 1);
                    selection.OnSelectionChanged();

                    RefreshSelectedText();
                }
            }
        }
        catch (Exception ex)
        {
            PdfViewerLog.LogOperationFailure(this, "Selecting all text on the page", ex);
        }
    }

    private void RefreshSelectedText()
    {
        SelectedText = GetSelectedText();
        HasSelection = selection.HasSelection;
    }

    /// <summary>
    /// While holdActive is set, only HasSelection is updated. Text extraction and the annotation
    /// toggle sync run only once holdActive is false.
    /// </summary>
    private void OnSelectionUpdated(object? sender, EventArgs e)
    {
        if (holdActive)
            HasSelection = selection.HasSelection;
        else
            RefreshSelectedText();

        UpdatePseudoClasses();
        DisposeHandlers();
        if (!holdActive)
            SyncAnnotationTogglesToSelection();
    }

    #endregion

    #region Pointer Helpers

    /// <summary>
    /// True only when the event source is a Visual nested inside pagesContainer.
    /// </summary>
    private bool IsPointerInsideContent(PointerEventArgs e)
    {
        if (pagesContainer == null || e.Source is not Visual visual)
            return false;

        return pagesContainer.IsVisualAncestorOf(visual);
    }

    /// <summary>
    /// Checks activePage first, then scans pageImageSources in order, skipping canvases that have
    /// no Page. Bounds are inclusive at the edges. Returns null if the pointer is over no page.
    /// </summary>
    private SelectionHighlightCanvas? FindPageAtPointer(PointerEventArgs e)
    {
        if (activePage?.Page != null)
        {
            var point = e.GetPosition(activePage);
            if (point.X >= 0 && point.Y >= 0
                && point.X <= activePage.Bounds.Width
                && point.Y <= activePage.Bounds.Height)
                return activePage;
        }

        foreach (var control in pageImageSources)
        {
            if (control.Page == null)
                continue;
            var point = e.GetPosition(control);
            if (point.X >= 0 && point.Y >= 0
                && point.X <= control.Bounds.Width
                && point.Y <= control.Bounds.Height)
                return control;
        }
        return null;
    }

    #endregion
}
