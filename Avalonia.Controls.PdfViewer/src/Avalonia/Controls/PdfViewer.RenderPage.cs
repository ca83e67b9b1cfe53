/*
 * Re-renders one page of the PDF viewer at the current zoom and swaps the new bitmap into the
 * image that already shows that page. It picks the target image from the view mode. When two-page
 * mode is active, or no usable image exists for the page, it hands off to a full
 * ScrollAndRenderAsync(0) pass instead. A fresh cancellation token replaces the previous one so an
 * older render still using it is abandoned, and the loading and drawing then run under renderLock
 * so only one render holds it at a time. The loaded page, bitmap and overlay objects travel in a
 * PageRenderContext, whose UpdatePage is run on the UI thread to apply them.
 */
using System;
using System.Buffers;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Interactivity;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Input.Platform;
using Avalonia.Media.Imaging;
using Avalonia.Platform;
using Avalonia.Platform.Storage;
using Avalonia.Threading;

namespace Avalonia.Controls;

/// <summary>
/// A controlled component template that displays a PDF document.
/// </summary>
[PseudoClasses(":has-document", ":loading", ":error", ":read-only", ":annotating", ":sidebar-open", ":mobile", ":text-selected", ":shape-selected", ":form-field-focused", ":editing-text", ":narrow", ":search-open")]
[TemplatePart("PART_AddBookmarkButton", typeof(Button))]
[TemplatePart("PART_BookmarksList", typeof(ListBox))]
[TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_CenterToolbar", typeof(OverflowToolbarPanel))]
[TemplatePart("PART_CollapsedSidebar", typeof(Border))]
[TemplatePart("PART_ColorFooterRow", typeof(Grid))]
[TemplatePart("PART_ColorIndicator", typeof(Border))]
[TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
[TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
[TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
[TemplatePart("PART_CustomZoomBackdrop", typeof(Border))]
[TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
[TemplatePart("PART_CustomZoomOkButton", typeof(Button))]
[TemplatePart("PART_CustomZoomOverlay", typeof(Panel))]
[TemplatePart("PART_CustomZoomTextBox", typeof(TextBox))]
[TemplatePart("PART_DrawButton", typeof(ToggleButton))]
[TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
[TemplatePart("PART_ErrorDismissButton", typeof(Button))]
[TemplatePart("PART_FileSection", typeof(Control))]
[TemplatePart("PART_FileSeparator", typeof(Control))]
[TemplatePart("PART_FillModeIndicator", typeof(Border))]
[TemplatePart("PART_FillNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
[TemplatePart("PART_FillTabButton", typeof(Button))]
[TemplatePart("PART_FormatSeparator", typeof(Control))]
[TemplatePart("PART_GoToPageBackdrop", typeof(Border))]
[TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
[TemplatePart("PART_GoToPageOkButton", typeof(Button))]
[TemplatePart("PART_GoToPageOverlay", typeof(Panel))]
[TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
[TemplatePart("PART_GoToPageTextBox", typeof(TextBox))]
[TemplatePart("PART_HexColorInput", typeof(TextBox))]
[TemplatePart("PART_HexSeparator", typeof(Border))]
[TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
[TemplatePart("PART_LinkButton", typeof(ToggleButton))]
[TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
[TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
[TemplatePart("PART_MobileScrollRightHint", typeof(Control))]
[TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
[TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
[TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
[TemplatePart("PART_MoreOptionsSeparator", typeof(Control))]
[TemplatePart("PART_NoColorButton", typeof(Button))]
[TemplatePart("PART_NoteButton", typeof(ToggleButton))]
[TemplatePart("PART_OpenMenuItem", typeof(Button))]
[TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
[TemplatePart("PART_OverflowButton", typeof(DropDownButton))]
[TemplatePart("PART_PageNumberTextBox", typeof(TextBox))]
[TemplatePart("PART_PagesContainer", typeof(ItemsControl), IsRequired = true)]
[TemplatePart("PART_PasswordBackdrop", typeof(Border))]
[TemplatePart("PART_PasswordCancelButton", typeof(Button))]
[TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
[TemplatePart("PART_PasswordOkButton", typeof(Button))]
[TemplatePart("PART_PasswordOverlay", typeof(Panel))]
[TemplatePart("PART_PasswordTextBox", typeof(TextBox))]
[TemplatePart("PART_PrintMenuItem", typeof(Button))]
[TemplatePart("PART_PrintShareSection", typeof(Control))]
[TemplatePart("PART_PrintShareSeparator", typeof(Control))]
[TemplatePart("PART_RedactButton", typeof(ToggleButton))]
[TemplatePart("PART_SaveAsMenuItem", typeof(Button))]
[TemplatePart("PART_SaveMenuItem", typeof(Button))]
[TemplatePart("PART_ScrollViewer", typeof(ScrollViewer), IsRequired = true)]
[TemplatePart("PART_SearchClearButton", typeof(Button))]
[TemplatePart("PART_SearchNextButton", typeof(Button))]
[TemplatePart("PART_SearchPrevButton", typeof(Button))]
[TemplatePart("PART_SearchMatchCaseToggle", typeof(ToggleButton))]
[TemplatePart("PART_SearchWholeWordToggle", typeof(ToggleButton))]
[TemplatePart("PART_SearchResultCount", typeof(TextBlock))]
[TemplatePart("PART_SearchTextBox", typeof(TextBox))]
[TemplatePart("PART_SearchCluster", typeof(Control))]
[TemplatePart("PART_SearchToggleButton", typeof(Button))]
[TemplatePart("PART_SearchCloseButton", typeof(Button))]
[TemplatePart("PART_RightCluster", typeof(StackPanel))]
[TemplatePart("PART_ShapeArrowItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeCircleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ShapeLineItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapePolygonItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeStarItem", typeof(ToggleButton))]
[TemplatePart("PART_ShareMenuItem", typeof(Button))]
[TemplatePart("PART_SidebarBookmarksTab", typeof(Button))]
[TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
[TemplatePart("PART_SidebarExpandButton", typeof(Button))]
[TemplatePart("PART_SidebarPanel", typeof(Border))]
[TemplatePart("PART_SidebarResizeGrip", typeof(Border))]
[TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
[TemplatePart("PART_SidebarTocTab", typeof(Button))]
[TemplatePart("PART_SinglePageMenuItem", typeof(ToggleButton))]
[TemplatePart("PART_StrikethroughButton", typeof(ToggleButton))]
[TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
[TemplatePart("PART_StrokeNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
[TemplatePart("PART_StampDropDown", typeof(DropDownButton))]
[TemplatePart("PART_StampList", typeof(StackPanel))]
[TemplatePart("PART_StampStyleBar", typeof(StackPanel))]
[TemplatePart("PART_StampDateToggle", typeof(CheckBox))]
[TemplatePart("PART_StrokePreviewPath", typeof(Avalonia.Controls.Shapes.Path))]
[TemplatePart("PART_StrokeTabButton", typeof(Button))]
[TemplatePart("PART_StrokeWidthLabel", typeof(TextBlock))]
[TemplatePart("PART_StrokeWidthSlider", typeof(Slider))]
[TemplatePart("PART_TextAlignCenterButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignLeftButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignRightButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAnnotationButton", typeof(ToggleButton))]
[TemplatePart("PART_TextBoldButton", typeof(ToggleButton))]
[TemplatePart("PART_TextColorBackButton", typeof(Button))]
[TemplatePart("PART_TextColorButton", typeof(Button))]
[TemplatePart("PART_TextColorHexInput", typeof(TextBox))]
[TemplatePart("PART_TextColorIndicator", typeof(Border))]
[TemplatePart("PART_TextColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_TextFontComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextFontSizeComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextFormatCarousel", typeof(Carousel))]
[TemplatePart("PART_TextFormatColorBar", typeof(Border))]
[TemplatePart("PART_TextFormatDropDown", typeof(DropDownButton))]
[TemplatePart("PART_TextItalicButton", typeof(ToggleButton))]
[TemplatePart("PART_TextToolButton", typeof(ToggleButton))]
[TemplatePart("PART_TextUnderlineButton", typeof(ToggleButton))]
[TemplatePart("PART_ThumbnailsPanel", typeof(StackPanel))]
[TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
[TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
[TemplatePart("PART_TwoPagesMenuItem", typeof(ToggleButton))]
[TemplatePart("PART_UnderlineButton", typeof(ToggleButton))]
[TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
[TemplatePart("PART_ZoomDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ZoomFitPageItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
[TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
public partial class PdfViewer : TemplatedControl
{
    // Takes a zero-based page index and returns quietly when there is nothing to render;
    // cancellation is ignored, and other errors raised while loading or rendering the page are
    // reported through SetErrorMessage instead of reaching the caller.
    private async Task RenderPageAsync(int pageIndex)
    {
        // The context gathers the viewer, index, target image, scale and render results as the
        // steps below run, so UpdatePage on the UI thread gets them all from one object.
        var context = new PageRenderContext
        {
            Viewer = this,
            pageIndex = pageIndex
        };
        // A detached control or a missing document leaves nothing to draw into.
        if (isDetached || loadedDocument == null)
        {
            return;
        }
        // The render call below needs the PdfiumAdapter type, so with any other adapter this
        // method does nothing.
        if (pdfAdapter is not PdfiumAdapter adapter)
        {
            return;
        }
        // Valid indices run from 0 to PageCount - 1; for a 10-page document, requests for -1 or 10
        // are ignored.
        if (context.pageIndex < 0 || context.pageIndex >= loadedDocument.PageCount)
        {
            return;
        }
        // Two-page layout is not refreshed one page at a time here; the whole view goes through
        // ScrollAndRenderAsync(0) instead.
        if (ViewMode == PdfViewMode.TwoPages)
        {
            await ScrollAndRenderAsync(0);
            return;
        }
        if (ViewMode == PdfViewMode.Continuous)
        {
            // An index past the end of pageImages has no image to update, so the full render path
            // runs instead.
            if (context.pageIndex >= pageImages.Count)
            {
                await ScrollAndRenderAsync(0);
                return;
            }
            // In continuous mode each page index selects its own entry in pageImages.
            context.targetImage = pageImages[context.pageIndex];
        }
        else
        {
            // CurrentPage is one-based and only the current page is visible, so with CurrentPage 3
            // only index 2 is rendered and requests for other pages are dropped.
            if (context.pageIndex != CurrentPage - 1)
            {
                return;
            }
            // In single-page mode the visible page is drawn into previewImage.
            context.targetImage = previewImage;
        }
        // An image with no Source has no bitmap to replace, so the full render path runs instead
        // of a swap.
        if (context.targetImage?.Source == null)
        {
            await ScrollAndRenderAsync(0);
            return;
        }

        // The device scale is computed once before the lock and passed to the adapter separately
        // from the zoom level.
        double dpiScale = ComputeRenderScale();
        // Cancelling the previous token makes an earlier render still using it stop with
        // OperationCanceledException, which is swallowed below; the new source then governs this
        // call.
        renderCancellation2?.Cancel();
        renderCancellation2 = new CancellationTokenSource();
        CancellationToken cancellationToken = renderCancellation2.Token;
        // The wait takes no token, so this call queues behind an earlier render until that one has
        // unwound. Every path after this point, including the early return on detach, reaches the
        // finally that releases the lock.
        await renderLock.WaitAsync();
        try
        {
            // Zoom is read inside the lock, so the scale matches the zoom at the moment rendering
            // starts rather than when the request was made.
            context.scale = ZoomLevel;
            IPdfPage pdfPage = await LoadPageFromDocumentAsync(loadedDocument, context.pageIndex, cancellationToken);
            // This is null when the loaded page is not a PdfiumPage, and UpdatePage receives
            // whatever the cast yields.
            context.pdfiumPage = pdfPage as PdfiumPage;
            try
            {
                (context.newBitmap, context.overlayAnnotations) = await adapter.RenderPageWithObjectsAsync(pdfPage, context.scale, dpiScale, cancellationToken);
                // The adapter can complete even after the token was cancelled; this check turns
                // that late result into a cancellation, so a superseded bitmap is disposed rather
                // than shown.
                cancellationToken.ThrowIfCancellationRequested();
            }
            catch
            {
                // On failure or cancel the page and any rendered bitmap are disposed here because
                // the UI update that would take ownership of them never runs; the exception is then
                // passed on to the handlers below.
                context.newBitmap?.Dispose();
                pdfPage.Dispose();
                throw;
            }
            // The control may have been detached while rendering ran; the results are disposed
            // because no UI will display them, and the finally still releases the lock.
            if (isDetached)
            {
                context.newBitmap.Dispose();
                pdfPage.Dispose();
                return;
            }
            // Avalonia controls may only be changed on the UI thread, so UpdatePage is marshalled
            // there. Awaiting it keeps the lock held until the new bitmap is applied, so the next
            // render cannot start in between.
            await Dispatcher.UIThread.InvokeAsync(new Action(context.UpdatePage));
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception ex)
        {
            // Any other failure shows a message built from Strings.FailedToRefreshPageFormat and
            // the exception text instead of propagating.
            SetErrorMessage(string.Format(Strings.FailedToRefreshPageFormat, ex.Message));
        }
        finally
        {
            // The lock is released on success, cancellation, failure and the detached return
            // alike, so a failed render does not block later ones.
            renderLock.Release();
        }
    }
}
