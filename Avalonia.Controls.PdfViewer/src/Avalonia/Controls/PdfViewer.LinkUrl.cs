/*
 * Updates the URL of a link annotation on a page of the loaded document. It holds the shared
 * native gate around the change and saves afterwards when auto-save is on. It also orders indices
 * outward from an anchor, for nearest-first walks over a bounded range. Failures in the link
 * update are reported through the viewer's annotation error path rather than thrown. The neighbor
 * ordering is a lazy sequence, so callers pay only for the indices they read. The attributes name
 * the template parts and pseudo-classes the control's template may supply, two of them marked
 * required.
 */
using System;
using System.Buffers;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Automation.Peers;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.LogicalTree;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Threading;

namespace Avalonia.Controls;

/// <summary>
/// Main PDF Viewer control.
/// </summary>
[TemplatePart("PART_ScrollViewer",                typeof(ScrollViewer), IsRequired = true)]
[TemplatePart("PART_PagesContainer",             typeof(ItemsControl), IsRequired = true)]
[TemplatePart("PART_SearchTextBox",              typeof(TextBox))]
[TemplatePart("PART_SearchPrevButton",           typeof(Button))]
[TemplatePart("PART_SearchNextButton",           typeof(Button))]
[TemplatePart("PART_SearchMatchCaseToggle",      typeof(ToggleButton))]
[TemplatePart("PART_SearchWholeWordToggle",      typeof(ToggleButton))]
[TemplatePart("PART_SearchClearButton",          typeof(Button))]
[TemplatePart("PART_SearchResultCount",          typeof(TextBlock))]
[TemplatePart("PART_SidebarResizeGrip",          typeof(Border))]
[TemplatePart("PART_SearchCluster",      typeof(Control))]
[TemplatePart("PART_SearchToggleButton", typeof(Button))]
[TemplatePart("PART_SearchCloseButton",  typeof(Button))]
[PseudoClasses(":has-document", ":loading", ":error", ":read-only", ":annotating", ":sidebar-open", ":mobile", ":text-selected", ":shape-selected", ":form-field-focused", ":editing-text", ":narrow", ":search-open")]
[TemplatePart("PART_ZoomDropDown",        typeof(DropDownButton))]
[TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
[TemplatePart("PART_OverflowButton",      typeof(DropDownButton))]
[TemplatePart("PART_CenterToolbar",       typeof(OverflowToolbarPanel))]
[TemplatePart("PART_RightCluster",        typeof(StackPanel))]
[TemplatePart("PART_SidebarBookmarksTab",  typeof(Button))]
[TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
[TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitPageItem",  typeof(MenuItem))]
[TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
[TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
[TemplatePart("PART_ErrorDismissButton", typeof(Button))]
[TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
[TemplatePart("PART_FileSection",         typeof(Control))]
[TemplatePart("PART_FileSeparator",       typeof(Control))]
[TemplatePart("PART_FormatSeparator",     typeof(Control))]
[TemplatePart("PART_MoreOptionsSeparator",typeof(Control))]
[TemplatePart("PART_PrintShareSection",   typeof(Control))]
[TemplatePart("PART_PrintShareSeparator", typeof(Control))]
[TemplatePart("PART_ShapeArrowItem",     typeof(ToggleButton))]
[TemplatePart("PART_ShapeCircleItem",    typeof(ToggleButton))]
[TemplatePart("PART_ShapeDropDown",      typeof(DropDownButton))]
[TemplatePart("PART_ShapeLineItem",      typeof(ToggleButton))]
[TemplatePart("PART_ShapePolygonItem",   typeof(ToggleButton))]
[TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeStarItem",      typeof(ToggleButton))]
[TemplatePart("PART_TextColorButton",      typeof(Button))]
[TemplatePart("PART_TextColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_TextColorHexInput",    typeof(TextBox))]
[TemplatePart("PART_TextColorBackButton",  typeof(Button))]
[TemplatePart("PART_TextColorIndicator",   typeof(Border))]
[TemplatePart("PART_TextBoldButton",       typeof(ToggleButton))]
[TemplatePart("PART_TextItalicButton",     typeof(ToggleButton))]
[TemplatePart("PART_TextUnderlineButton",  typeof(ToggleButton))]
[TemplatePart("PART_TextFormatColorBar",   typeof(Border))]
[TemplatePart("PART_TextFormatCarousel",   typeof(Carousel))]
[TemplatePart("PART_TextFormatDropDown",   typeof(DropDownButton))]
[TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
[TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
[TemplatePart("PART_MobileScrollRightHint", typeof(Control))]
[TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
[TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
[TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
[TemplatePart("PART_StampList",           typeof(StackPanel))]
[TemplatePart("PART_StampStyleBar",       typeof(StackPanel))]
[TemplatePart("PART_StampDateToggle",     typeof(CheckBox))]
[TemplatePart("PART_StampDropDown",      typeof(DropDownButton))]
[TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
[TemplatePart("PART_StrokeNoColorLine",   typeof(Shapes.Line))]
[TemplatePart("PART_FillModeIndicator",   typeof(Border))]
[TemplatePart("PART_FillNoColorLine",     typeof(Shapes.Line))]
[TemplatePart("PART_DrawButton",  typeof(ToggleButton))]
[TemplatePart("PART_LinkButton", typeof(ToggleButton))]
[TemplatePart("PART_RedactButton", typeof(ToggleButton))]
[TemplatePart("PART_StrikethroughButton",        typeof(ToggleButton))]
[TemplatePart("PART_TextAnnotationButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignLeftButton",   typeof(ToggleButton))]
[TemplatePart("PART_TextAlignCenterButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignRightButton",  typeof(ToggleButton))]
[TemplatePart("PART_NoteButton", typeof(ToggleButton))]
[TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
[TemplatePart("PART_UnderlineButton",       typeof(ToggleButton))]
[TemplatePart("PART_TextFontSizeComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextFontComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextToolButton",      typeof(ToggleButton))]
[TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
[TemplatePart("PART_StrokePreviewPath",   typeof(Shapes.Path))] 
[TemplatePart("PART_ColorIndicator",      typeof(Border))]
[TemplatePart("PART_ColorSwatchPanel",    typeof(WrapPanel))]
[TemplatePart("PART_HexColorInput",       typeof(TextBox))]
[TemplatePart("PART_HexSeparator",        typeof(Border))]
[TemplatePart("PART_StrokeTabButton",     typeof(Button))]
[TemplatePart("PART_StrokeWidthLabel",    typeof(TextBlock))]
[TemplatePart("PART_StrokeWidthSlider",   typeof(Slider))]
[TemplatePart("PART_FillTabButton",       typeof(Button))]
[TemplatePart("PART_ColorFooterRow", typeof(Grid))]
[TemplatePart("PART_NoColorButton", typeof(Button))]
[TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
[TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Shapes.Line))]
[TemplatePart("PART_CollapsedSidebar", typeof(Border))]
[TemplatePart("PART_SidebarExpandButton", typeof(Button))]
[TemplatePart("PART_AddBookmarkButton", typeof(Button))]
[TemplatePart("PART_SaveMenuItem",    typeof(Button))]
[TemplatePart("PART_SaveAsMenuItem",  typeof(Button))]
[TemplatePart("PART_PrintMenuItem",   typeof(Button))]
[TemplatePart("PART_OpenMenuItem",    typeof(Button))]
[TemplatePart("PART_ShareMenuItem",   typeof(Button))]
[TemplatePart("PART_SinglePageMenuItem",   typeof(ToggleButton))]
[TemplatePart("PART_TwoPagesMenuItem",     typeof(ToggleButton))]
[TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
[TemplatePart("PART_PageNumberTextBox",    typeof(TextBox))]
[TemplatePart("PART_ThumbnailsPanel", typeof(StackPanel))]
[TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
[TemplatePart("PART_BookmarksList", typeof(ListBox))]
[TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
[TemplatePart("PART_SidebarTocTab", typeof(Button))]
[TemplatePart("PART_SidebarPanel", typeof(Border))]
[TemplatePart("PART_PasswordOverlay",    typeof(Panel))]
[TemplatePart("PART_PasswordBackdrop",   typeof(Border))]
[TemplatePart("PART_PasswordTextBox",    typeof(TextBox))]
[TemplatePart("PART_PasswordOkButton",   typeof(Button))]
[TemplatePart("PART_PasswordCancelButton",typeof(Button))]
[TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
[TemplatePart("PART_CustomZoomOverlay",  typeof(Panel))]
[TemplatePart("PART_CustomZoomBackdrop",  typeof(Border))]
[TemplatePart("PART_CustomZoomTextBox",  typeof(TextBox))]
[TemplatePart("PART_CustomZoomOkButton",     typeof(Button))]
[TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
[TemplatePart("PART_GoToPageOverlay",    typeof(Panel))]
[TemplatePart("PART_GoToPageBackdrop",   typeof(Border))]
[TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
[TemplatePart("PART_GoToPageTextBox",    typeof(TextBox))]
[TemplatePart("PART_GoToPageOkButton",     typeof(Button))]
[TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
public partial class PdfViewer : TemplatedControl
{
    #region Nested Types
    // Values are explicit with None at zero, so a default-initialized field reads as None.
    private enum AnnotationStateSlot { None = 0, Single = 1, Double = 2, Triple = 3 }
    // Off is zero, so a default-initialized field starts as Off.
    private enum DragState { Off = 0, On = 1 }
    #endregion Nested Types

    // Sets the URL of annotation annotIndex on one page and saves if auto-save is on. It returns
    // without any error report when no document is loaded, no annotation is active, or the loaded
    // page is not a PdfiumPage. Any exception from loading, updating or saving is caught and
    // reported instead, so the returned task completes normally.
    private async Task UpdateLinkUrlAsync(int annotIndex, string newUrl)
    {
        if (loadedDocument == null)
            return;

        // The page to edit is taken from activeAnnotationIndex; any negative value means nothing
        // is active and the method stops here.
        int pageIndex = activeAnnotationIndex >= 0 ? activeAnnotationIndex : -1;
        if (pageIndex < 0)
            return;

        try
        {
            // CancellationToken.None means nothing cancels the load. The using declaration keeps
            // the page open until the end of the try block, which includes the auto-save.
            using var page = await LoadPageAsync(pageIndex, CancellationToken.None);
            // Only the Pdfium-backed page type is edited here; any other page type ends the call
            // silently, with no update and no save.
            if (page is not PdfiumPage pdfiumPage)
                return;

            // Awaiting the shared gate makes this native edit wait behind any other holder instead
            // of running alongside it.
            await PdfiumAdapter.NativeGate.LockAsync();
            try
            {
                pdfiumPage.UpdateAnnotation(annotIndex, null, newUrl);
            }
            finally
            {
                // Released in finally so a throwing update still frees the gate; leaving it held
                // would stall every later caller of LockAsync.
                PdfiumAdapter.NativeGate.Release();
            }

            // Saving runs only after the gate is released and only when the update did not throw;
            // with AutoSave off, nothing here saves the change.
            if (AutoSave)
                await SaveIfAutoSaveAsync();
        }
        catch (Exception ex)
        {
            // Puts the exception message into the localized link-failure format and reports it
            // under the Link operation, passing the exception along; nothing is rethrown.
            RaiseAnnotationError(PdfAnnotationOperation.Link, string.Format(Strings.FailedToUpdateTheLinkFormat, ex.Message), ex);
        }
    }

    // Yields integers in the inclusive range lowerBound to upperBound in order of distance from
    // anchor, lower side first at each distance. For anchor 5 with bounds 3 and 7, the order is 5,
    // 4, 6, 3, 7. Because this is an iterator, nothing runs until enumeration, and a caller may
    // stop after the first few indices.
    private static IEnumerable<int> EnumerateNeighborIndices(int anchor, int lowerBound, int upperBound)
    {
        // An anchor outside the range falls back to lowerBound, so the walk then runs upward only:
        // anchor 12 with bounds 0 and 3 gives 0, 1, 2, 3. When lowerBound exceeds upperBound,
        // lowerBound is still yielded once.
        if (anchor < lowerBound || anchor > upperBound)
            anchor = lowerBound;

        yield return anchor;

        // The loop has no bound; the exit is the yield break once a radius finds neither side in
        // range.
        for (int radius = 1; ; radius++)
        {
            // Tracks whether this radius produced an index. Each side is checked separately, so
            // once one side runs out, the other keeps going alone.
            bool any = false;
            if (anchor - radius >= lowerBound)
            {
                yield return anchor - radius;
                any = true;
            }
            if (anchor + radius <= upperBound)
            {
                yield return anchor + radius;
                any = true;
            }
            // Radius only grows, so once both anchor - radius and anchor + radius are outside the
            // bounds, no later radius can land inside; stopping here loses nothing. Each in-range
            // index is yielded exactly once.
            if (!any)
                yield break;
        }
    }
}
