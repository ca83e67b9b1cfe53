/*
 * Declares the template parts and pseudo-classes the PdfViewer control expects, and renders the
 * current page for display. RenderCurrentPageAsync first checks that the control is attached, that
 * a document is loaded, that the page index is in range and that no page transition is running. It
 * then loads the page and asks the adapter for a bitmap, checking for cancellation before and
 * after the render. The page, bitmap, overlay annotations and scale are collected in a
 * PageRenderContext2 and handed to the UI thread, where RenderWithGateAsync finishes the work.
 * Page and bitmap are disposed here only when rendering fails, is cancelled or the control
 * detaches; otherwise they travel on with the context.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Threading;

namespace Avalonia.Controls;

/// <summary>
/// High-level PDF viewer control similar to a standard PDF viewer.
/// Provides paging, zoom, find, and navigation over a PDF file.
/// </summary>
[TemplatePart("PART_ScrollViewer", typeof(ScrollViewer), IsRequired = true)]
[TemplatePart("PART_PagesContainer", typeof(ItemsControl), IsRequired = true)]
[PseudoClasses(":has-document", ":loading", ":error", ":read-only", ":annotating", ":sidebar-open", ":mobile", ":text-selected", ":shape-selected", ":form-field-focused", ":editing-text", ":narrow", ":search-open")]
//Left Toolbar parts
[TemplatePart("PART_ThumbnailsPanel", typeof(StackPanel))]
[TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
[TemplatePart("PART_LinkButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAnnotationButton", typeof(ToggleButton))]
[TemplatePart("PART_TextToolButton", typeof(ToggleButton))]
[TemplatePart("PART_DrawButton", typeof(ToggleButton))]
[TemplatePart("PART_NoteButton", typeof(ToggleButton))]
[TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
[TemplatePart("PART_UnderlineButton", typeof(ToggleButton))]
[TemplatePart("PART_StrikethroughButton", typeof(ToggleButton))]
[TemplatePart("PART_RedactButton", typeof(ToggleButton))]
[TemplatePart("PART_MoreOptionsSeparator", typeof(Control))]
[TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ShapeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeCircleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeLineItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeArrowItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeStarItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapePolygonItem", typeof(ToggleButton))]
[TemplatePart("PART_StampDropDown", typeof(DropDownButton))]
[TemplatePart("PART_StampList", typeof(StackPanel))]
//Center Toolbar parts
[TemplatePart("PART_CenterToolbar", typeof(OverflowToolbarPanel))]
[TemplatePart("PART_FormatSeparator", typeof(Control))]
[TemplatePart("PART_TextFormatDropDown", typeof(DropDownButton))]
[TemplatePart("PART_TextFormatCarousel", typeof(Carousel))]
[TemplatePart("PART_TextBoldButton", typeof(ToggleButton))]
[TemplatePart("PART_TextItalicButton", typeof(ToggleButton))]
[TemplatePart("PART_TextUnderlineButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignLeftButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignCenterButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignRightButton", typeof(ToggleButton))]
[TemplatePart("PART_TextFormatColorBar", typeof(Border))]
[TemplatePart("PART_PrintShareSeparator", typeof(Control))]
[TemplatePart("PART_HexSeparator", typeof(Border))]
[TemplatePart("PART_ColorFooterRow", typeof(Grid))]
[TemplatePart("PART_StampStyleBar", typeof(StackPanel))]
//Right Toolbar parts
[TemplatePart("PART_RightCluster", typeof(StackPanel))]
[TemplatePart("PART_FileSection", typeof(Control))]
[TemplatePart("PART_FileSeparator", typeof(Control))]
[TemplatePart("PART_ErrorDismissButton", typeof(Button))]
[TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
[TemplatePart("PART_OverflowButton", typeof(DropDownButton))]
//Overflow menu items
[TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
[TemplatePart("PART_SinglePageMenuItem", typeof(ToggleButton))]
[TemplatePart("PART_TwoPagesMenuItem", typeof(ToggleButton))]
[TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
[TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitPageItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
[TemplatePart("PART_ZoomDropDown", typeof(DropDownButton))]
[TemplatePart("PART_PageNumberTextBox", typeof(TextBox))]
[TemplatePart("PART_PrintShareSection", typeof(Control))]
[TemplatePart("PART_OpenMenuItem", typeof(Button))]
[TemplatePart("PART_SaveMenuItem", typeof(Button))]
[TemplatePart("PART_SaveAsMenuItem", typeof(Button))]
[TemplatePart("PART_PrintMenuItem", typeof(Button))]
[TemplatePart("PART_ShareMenuItem", typeof(Button))]
//Search
[TemplatePart("PART_SearchCluster", typeof(Control))]
[TemplatePart("PART_SearchToggleButton", typeof(Button))]
[TemplatePart("PART_SearchCloseButton", typeof(Button))]
[TemplatePart("PART_SearchTextBox", typeof(TextBox))]
[TemplatePart("PART_SearchPrevButton", typeof(Button))]
[TemplatePart("PART_SearchNextButton", typeof(Button))]
[TemplatePart("PART_SearchClearButton", typeof(Button))]
[TemplatePart("PART_SearchMatchCaseToggle", typeof(ToggleButton))]
[TemplatePart("PART_SearchWholeWordToggle", typeof(ToggleButton))]
[TemplatePart("PART_SearchResultCount", typeof(TextBlock))]
//Custom Zoom
[TemplatePart("PART_CustomZoomOverlay", typeof(Panel))]
[TemplatePart("PART_CustomZoomBackdrop", typeof(Border))]
[TemplatePart("PART_CustomZoomTextBox", typeof(TextBox))]
[TemplatePart("PART_CustomZoomOkButton", typeof(Button))]
[TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
//Custom navigation
[TemplatePart("PART_GoToPageOverlay", typeof(Panel))]
[TemplatePart("PART_GoToPageBackdrop", typeof(Border))]
[TemplatePart("PART_GoToPageTextBox", typeof(TextBox))]
[TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
[TemplatePart("PART_GoToPageOkButton", typeof(Button))]
[TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
//Password Screen
[TemplatePart("PART_PasswordOverlay", typeof(Panel))]
[TemplatePart("PART_PasswordBackdrop", typeof(Border))]
[TemplatePart("PART_PasswordTextBox", typeof(TextBox))]
[TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
[TemplatePart("PART_PasswordOkButton", typeof(Button))]
[TemplatePart("PART_PasswordCancelButton", typeof(Button))]

//Sidebar part
[TemplatePart("PART_SidebarPanel", typeof(Border))]
[TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
[TemplatePart("PART_SidebarExpandButton", typeof(Button))]
[TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
[TemplatePart("PART_SidebarBookmarksTab", typeof(Button))]
[TemplatePart("PART_SidebarTocTab", typeof(Button))]
[TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
[TemplatePart("PART_BookmarksList", typeof(ListBox))]
[TemplatePart("PART_AddBookmarkButton", typeof(Button))]
[TemplatePart("PART_SidebarResizeGrip", typeof(Border))]
[TemplatePart("PART_CollapsedSidebar", typeof(Border))]

//Stroke property dropdown
[TemplatePart("PART_StrokeTabButton", typeof(Button))]
[TemplatePart("PART_FillTabButton", typeof(Button))]
[TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
[TemplatePart("PART_FillModeIndicator", typeof(Border))]
[TemplatePart("PART_StrokeNoColorLine", typeof(Line))]
[TemplatePart("PART_FillNoColorLine", typeof(Line))]
[TemplatePart("PART_StrokeWidthSlider", typeof(Slider))]
[TemplatePart("PART_StrokeWidthLabel", typeof(TextBlock))]
[TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ColorIndicator", typeof(Border))]
[TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Line))]
[TemplatePart("PART_ColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
[TemplatePart("PART_NoColorButton", typeof(Button))]
[TemplatePart("PART_HexColorInput", typeof(TextBox))]
[TemplatePart("PART_StrokePreviewPath", typeof(Avalonia.Controls.Shapes.Path))]
[TemplatePart("PART_TextFontComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextFontSizeComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextColorButton", typeof(Button))]
[TemplatePart("PART_TextColorHexInput", typeof(TextBox))]
[TemplatePart("PART_TextColorBackButton", typeof(Button))]
[TemplatePart("PART_TextColorIndicator", typeof(Border))]
[TemplatePart("PART_TextColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_StampDateToggle", typeof(CheckBox))]

//Needed for mobile
[TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
[TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
[TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
[TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
[TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
[TemplatePart("PART_MobileScrollRightHint", typeof(Control))]

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Renders the current page at the current zoom level and hands the bitmap
    /// to the UI thread for display.
    /// </summary>
    private async Task RenderCurrentPageAsync(
        IPdfAdapterWithBitmapRendering bitmapAdapter, int animationDirection, CancellationToken ct)
    {
        // The context bundles everything the UI-thread step needs: the cancellation token, the
        // owning viewer, the animation direction, and, filled in below, the page, bitmap, overlay
        // annotations and scale.
        var context = new PageRenderContext2();
        context.cancellation = ct;
        context.owner = this;
        context.animationDirection = animationDirection;

        // The field is read once into a local, so the range check, the page load and the render
        // all use the same document instance even if the field changes during the awaits below.
        var document = loadedDocument;
        if (isDetached || document == null)
            return;

        // CurrentPage is one-based, so with PageCount 10, page 1 maps to index 0 and page 10 to
        // index 9. A page of 0 or 11 gives index -1 or 10, and the method returns without
        // rendering or throwing.
        var pageIndex = CurrentPage - 1;
        if (pageIndex < 0 || pageIndex >= document.PageCount)
            return;

        // While a page transition is active, no render starts and the call quietly does nothing.
        if (isPageTransitionActive)
            return;

        // The render scale is computed once, before any await, and both adapter branches below
        // receive the same value.
        var renderScale = ComputeRenderScale();
        // The page load sits outside the try block because no page exists yet to dispose if this
        // call throws or is cancelled.
        context.page = await LoadPageFromDocumentAsync(document, pageIndex, context.cancellation);
        // The cast yields null when the loaded page is not a PdfiumPage, so later users of this
        // field must allow for null.
        context.pdfiumPage = context.page as PdfiumPage;
        try
        {
            // Checking here stops a request that was cancelled during the page load before any
            // rendering work begins; the catch below then disposes the page.
            context.cancellation.ThrowIfCancellationRequested();

            // Only the Pdfium adapter returns overlay annotations together with the bitmap. Any
            // other adapter renders just the bitmap.
            if (bitmapAdapter is PdfiumAdapter pdfiumAdapter)
            {
                var (bitmap, overlayAnnotations) = await pdfiumAdapter.RenderPageWithObjectsAsync(
                    context.page, ZoomLevel, renderScale, context.cancellation);
                context.bitmap = bitmap;
                context.overlayAnnotations = overlayAnnotations;
            }
            else
            {
                // The fallback renders through the general bitmap interface with the same zoom
                // level, scale and token as the Pdfium branch.
                context.bitmap = await bitmapAdapter.RenderPageAsync(
                    context.page, ZoomLevel, renderScale, context.cancellation);
                // Other adapters get an empty array rather than null, so the UI step can always
                // enumerate the overlay annotations.
                context.overlayAnnotations = Array.Empty<AnnotationInfo>();
            }

            // This second check discards a render that finished after cancellation was requested;
            // the catch block then disposes both the finished bitmap and the page.
            context.cancellation.ThrowIfCancellationRequested();
        }
        catch
        {
            // If loading the bitmap fails or is cancelled, the page loaded above would otherwise
            // leak, so it is disposed here and the exception is rethrown unchanged; a bitmap from
            // a render that completed before cancellation is disposed as well.
            context.bitmap?.Dispose();
            context.page.Dispose();
            throw;
        }

        // The control can be detached while the awaits above are pending. In that case no UI step
        // will take ownership, so the bitmap and page are released here and nothing is shown.
        if (isDetached)
        {
            context.bitmap.Dispose();
            context.page.Dispose();
            return;
        }

        // The scale is taken from ZoomLevel as it reads at this point, after the render awaits
        // have completed.
        context.scale = ZoomLevel;
        // The Func<Task> overload makes the returned task finish only when RenderWithGateAsync has
        // completed on the UI thread. Its exceptions therefore reach the caller of this method,
        // and from here on the page and bitmap belong to the context.
        await Dispatcher.UIThread.InvokeAsync(new Func<Task>(context.RenderWithGateAsync));
    }
}
