/*
 * Drives the sidebar thumbnail pass for the PDF viewer. RefreshSidebarThumbnails is the entry
 * point: it waits for an in-flight save, swaps in a fresh cancellation source so an earlier pass
 * stops, picks a render scale and width, and hands off to StartPageRenderAsync. That method waits
 * for a pending annotation task and asks the UI thread for the page range. For each page it checks
 * and applies on the UI thread and renders on the thread pool, with one KeepRangeContext shared by
 * every request of the pass. Cancellation surfaces as OperationCanceledException, which the entry
 * point swallows, while other failures are logged.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.Versioning;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Presenters;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Input;
using Avalonia.Input.Raw;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Styling;
using Avalonia.Threading;
using MediaPen = Avalonia.Media.Pen;
using Avalonia.Input.Platform;
using System.Runtime.CompilerServices;
using Avalonia.Platform.Storage;

namespace Avalonia.Controls
{
    /// <summary>
    /// A full-featured PDF viewer control with page navigation, zoom, scroll, and search capabilities.
    /// </summary>
    [PseudoClasses(":has-document", ":loading", ":error", ":read-only", ":annotating", ":sidebar-open", ":mobile", ":text-selected", ":shape-selected", ":form-field-focused", ":editing-text", ":narrow", ":search-open")]
    [TemplatePart("PART_ScrollViewer", typeof(ScrollViewer), IsRequired = true)]
    [TemplatePart("PART_PagesContainer", typeof(ItemsControl), IsRequired = true)]
    [TemplatePart("PART_PageNumberTextBox", typeof(TextBox))]
    [TemplatePart("PART_SearchTextBox", typeof(TextBox))]
    [TemplatePart("PART_SearchResultCount", typeof(TextBlock))]
    [TemplatePart("PART_SearchPrevButton", typeof(Button))]
    [TemplatePart("PART_SearchNextButton", typeof(Button))]
    [TemplatePart("PART_SearchClearButton", typeof(Button))]
    [TemplatePart("PART_SearchCloseButton", typeof(Button))]
    [TemplatePart("PART_SearchToggleButton", typeof(Button))]
    [TemplatePart("PART_SearchCluster", typeof(Control))]
    [TemplatePart("PART_SearchMatchCaseToggle", typeof(ToggleButton))]
    [TemplatePart("PART_SearchWholeWordToggle", typeof(ToggleButton))]
    [TemplatePart("PART_ThumbnailsPanel", typeof(StackPanel))]
    [TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
    [TemplatePart("PART_BookmarksList", typeof(ListBox))]
    [TemplatePart("PART_AddBookmarkButton", typeof(Button))]
    [TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
    [TemplatePart("PART_SidebarTocTab", typeof(Button))]
    [TemplatePart("PART_SidebarBookmarksTab", typeof(Button))]
    [TemplatePart("PART_CollapsedSidebar", typeof(Border))]
    [TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
    [TemplatePart("PART_SidebarExpandButton", typeof(Button))]
    [TemplatePart("PART_SidebarPanel", typeof(Border))]
    [TemplatePart("PART_SidebarResizeGrip", typeof(Border))]
    [TemplatePart("PART_ZoomDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
    [TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
    [TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomFitPageItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
    [TemplatePart("PART_SinglePageMenuItem", typeof(ToggleButton))]
    [TemplatePart("PART_TwoPagesMenuItem", typeof(ToggleButton))]
    [TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
    [TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
    [TemplatePart("PART_UnderlineButton", typeof(ToggleButton))]
    [TemplatePart("PART_StrikethroughButton", typeof(ToggleButton))]
    [TemplatePart("PART_RedactButton", typeof(ToggleButton))]
    [TemplatePart("PART_NoteButton", typeof(ToggleButton))]
    [TemplatePart("PART_LinkButton", typeof(ToggleButton))]
    [TemplatePart("PART_DrawButton", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeCircleItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeLineItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeArrowItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapePolygonItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeStarItem", typeof(ToggleButton))]
    [TemplatePart("PART_FillTabButton", typeof(Button))]
    [TemplatePart("PART_StrokeTabButton", typeof(Button))]
    [TemplatePart("PART_TextAnnotationButton", typeof(ToggleButton))]
    [TemplatePart("PART_CenterToolbar", typeof(OverflowToolbarPanel))]
    [TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
    [TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
    [TemplatePart("PART_RightCluster", typeof(StackPanel))]
    [TemplatePart("PART_OverflowButton", typeof(DropDownButton))]
    [TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_FileSeparator", typeof(Control))]
    [TemplatePart("PART_FileSection", typeof(Control))]
    [TemplatePart("PART_FormatSeparator", typeof(Control))]
    [TemplatePart("PART_MoreOptionsSeparator", typeof(Control))]
    [TemplatePart("PART_PrintShareSeparator", typeof(Control))]
    [TemplatePart("PART_PrintShareSection", typeof(Control))]
    [TemplatePart("PART_StampDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_StampList", typeof(StackPanel))]
    [TemplatePart("PART_StampStyleBar", typeof(StackPanel))]
    [TemplatePart("PART_StampDateToggle", typeof(CheckBox))]
    [TemplatePart("PART_StrokeWidthLabel", typeof(TextBlock))]
    [TemplatePart("PART_StrokePreviewPath", typeof(Avalonia.Controls.Shapes.Path))]
    [TemplatePart("PART_ColorIndicator", typeof(Border))]
    [TemplatePart("PART_FillModeIndicator", typeof(Border))]
    [TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
    [TemplatePart("PART_FillNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
    [TemplatePart("PART_StrokeNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
    [TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
    [TemplatePart("PART_NoColorButton", typeof(Button))]
    [TemplatePart("PART_StrokeWidthSlider", typeof(Slider))]
    [TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ColorSwatchPanel", typeof(WrapPanel))]
    [TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
    [TemplatePart("PART_HexColorInput", typeof(TextBox))]
    [TemplatePart("PART_ColorFooterRow", typeof(Grid))]
    [TemplatePart("PART_HexSeparator", typeof(Border))]
    [TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_TextToolButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextFormatDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_TextFormatCarousel", typeof(Carousel))]
    [TemplatePart("PART_TextFontComboBox", typeof(ComboBox))]
    [TemplatePart("PART_TextFontSizeComboBox", typeof(ComboBox))]
    [TemplatePart("PART_TextBoldButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextItalicButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextUnderlineButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAlignLeftButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAlignCenterButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAlignRightButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextColorButton", typeof(Button))]
    [TemplatePart("PART_TextColorBackButton", typeof(Button))]
    [TemplatePart("PART_TextColorHexInput", typeof(TextBox))]
    [TemplatePart("PART_TextColorIndicator", typeof(Border))]
    [TemplatePart("PART_TextColorSwatchPanel", typeof(WrapPanel))]
    [TemplatePart("PART_TextFormatColorBar", typeof(Border))]
    [TemplatePart("PART_GoToPageOverlay", typeof(Panel))]
    [TemplatePart("PART_GoToPageBackdrop", typeof(Border))]
    [TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
    [TemplatePart("PART_GoToPageTextBox", typeof(TextBox))]
    [TemplatePart("PART_GoToPageOkButton", typeof(Button))]
    [TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
    [TemplatePart("PART_PasswordOverlay", typeof(Panel))]
    [TemplatePart("PART_PasswordBackdrop", typeof(Border))]
    [TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
    [TemplatePart("PART_PasswordTextBox", typeof(TextBox))]
    [TemplatePart("PART_PasswordOkButton", typeof(Button))]
    [TemplatePart("PART_PasswordCancelButton", typeof(Button))]
    [TemplatePart("PART_CustomZoomOverlay", typeof(Panel))]
    [TemplatePart("PART_CustomZoomBackdrop", typeof(Border))]
    [TemplatePart("PART_CustomZoomTextBox", typeof(TextBox))]
    [TemplatePart("PART_CustomZoomOkButton", typeof(Button))]
    [TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
    [TemplatePart("PART_OpenMenuItem", typeof(Button))]
    [TemplatePart("PART_SaveMenuItem", typeof(Button))]
    [TemplatePart("PART_SaveAsMenuItem", typeof(Button))]
    [TemplatePart("PART_PrintMenuItem", typeof(Button))]
    [TemplatePart("PART_ShareMenuItem", typeof(Button))]
    [TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
    [TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
    [TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
    [TemplatePart("PART_MobileScrollRightHint", typeof(Control))]
    [TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
    [TemplatePart("PART_ErrorDismissButton", typeof(Button))]
    [TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
    public partial class PdfViewer : TemplatedControl
    {
        /// <summary>
        /// Renders the sidebar thumbnails on a background task, starting from
        /// the pages nearest the current one and yielding between pages so
        /// scrolling stays smooth. Pages whose thumbnail is already current
        /// are skipped.
        /// </summary>
        private async Task StartPageRenderAsync(
            double dpiScale, double thumbWidthDips, CancellationToken ct, bool highlightCurrent)
        {
            // One context object is shared by every request in this pass, so the token, adapter,
            // raster size and keep bounds set on it below are seen by each page job.
            var keepRange = new KeepRangeContext();
            keepRange.Viewer = this;
            keepRange.ct = ct;
            // Leaving here, before the context is complete, means no page is touched and the keep
            // range is not applied.
            if (loadedDocument == null)
                return;
            // The `as` cast yields null for an adapter without bitmap rendering, or when
            // pdfAdapter is null, and the pass then ends quietly.
            keepRange.bitmapAdapter = pdfAdapter as IPdfAdapterWithBitmapRendering;
            if (keepRange.bitmapAdapter == null)
                return;

            // Let the pending operation finish first; its outcome is not ours to report.
            var pending = annotationTask;
            // The field is read once into a local, so a newer task stored meanwhile does not
            // change what is awaited; a task that has already completed is not awaited at all.
            if (pending != null && !pending.IsCompleted)
            {
                // Faults and cancellation of that task are swallowed so they do not abort the
                // thumbnail pass.
                try { await pending; } catch { }
            }

            // Width is floored at 80 DIPs before scaling to pixels: thumbWidthDips 168 with
            // dpiScale 1.5 gives 252, while a width of 40 gives 80 × 1.5 = 120.
            keepRange.rasterKey = Math.Max(80d, thumbWidthDips) * dpiScale;

            // The range is computed on the UI thread; start..end is the span to render, focusIndex
            // is the page the visiting order is built around, and keepLo..keepHi are stored on the
            // context for the final step.
            var (start, end, keepLo, keepHi, focusIndex) =
                await Dispatcher.UIThread.InvokeAsync(GetVisibleThumbnailRange);
            keepRange.keepLo = keepLo;
            keepRange.keepHi = keepHi;

            // An empty range (end below start) renders nothing and also skips the keep-range and
            // highlight steps.
            if (end < start)
                return;

            foreach (var pageIndex in EnumerateNeighborIndices(focusIndex, start, end))
            {
                // Each page gets its own request tied to the shared context, wrapped in a job that
                // carries the rendered bitmap from the worker to the UI thread.
                var request = new PageRenderRequest();
                request.Context = keepRange;
                request.pageIndex = pageIndex;
                var job = new PageRenderJob2();
                job.Request = request;
                // Checking before each page lets a cancel from a newer refresh stop the loop
                // between pages; the exception propagates to the caller.
                job.Request.Context.ct.ThrowIfCancellationRequested();

                // Once detached, the loop stops without applying anything further.
                if (isDetached)
                    return;

                // The rerender check runs on the UI thread; pages it reports as up to date are
                // skipped without rendering.
                if (!await Dispatcher.UIThread.InvokeAsync(job.Request.NeedsRerender))
                    continue;

                // Rendering runs on the thread pool; if the token is already cancelled when
                // Task.Run is called, the task is cancelled and the await throws.
                job.bitmap = await Task.Run<Bitmap>(job.Request.RenderBitmapAsync, job.Request.Context.ct);
                // A bitmap finished after detach or cancellation is disposed here because it is
                // never handed to a thumbnail, and the pass ends without applying the keep range.
                if (isDetached || job.Request.Context.ct.IsCancellationRequested)
                {
                    job.bitmap.Dispose();
                    return;
                }

                // The bitmap is handed over from the job on the UI thread.
                await Dispatcher.UIThread.InvokeAsync(job.ApplyThumbnail);

                // Yield so scrolling / typing stays smooth
                await Task.Yield();
            }

            // The keep range is applied only after the whole loop completed without cancellation;
            // a cancel arriving at this point throws instead.
            keepRange.ct.ThrowIfCancellationRequested();
            await Dispatcher.UIThread.InvokeAsync(keepRange.ApplyKeepRange);

            // Only callers passing true get the highlight refresh; RefreshSidebarThumbnails passes
            // false.
            if (highlightCurrent)
                UpdateThumbnailHighlight();
        }

        /// <summary>
        /// Cancels any running thumbnail pass and starts a new one for the
        /// loaded document once the pending save has finished.
        /// </summary>
        private async Task RefreshSidebarThumbnails()
        {
            // Nothing runs when the control is detached, no document is loaded, or the sidebar has
            // not been loaded.
            if (isDetached || loadedDocument == null || !isSidebarLoaded)
                return;

            // Same pattern as with the annotation task: read the field once, await it if still
            // running, and ignore its outcome.
            var pending = saveTask;
            if (pending != null && !pending.IsCompleted)
            {
                try { await pending; } catch { }
            }

            // Cancelling the previous source stops an earlier pass that still holds its token; a
            // new source is then created so this pass starts with an uncancelled token.
            searchCancellation?.Cancel();
            searchCancellation = new CancellationTokenSource();
            var ct = searchCancellation.Token;

            // Render scaling is capped at 1.5 and falls back to 1.0 when there is no top level; a
            // scaling of 2.0, for example, becomes 1.5.
            var dpiScale = Math.Min(1.5, TopLevel.GetTopLevel(this)?.RenderScaling ?? 1.0);
            // 32 DIPs are taken off the sidebar width, so a SidebarWidth of 200 gives 168; a very
            // narrow sidebar is later raised to the 80 DIP floor.
            var thumbWidthDips = SidebarWidth - 32d;

            // Cancellation from a newer refresh is expected and ignored; any other error is logged
            // as a warning with its message rather than rethrown.
            try
            {
                // Passing false means the current-page highlight is not refreshed after this pass.
                await StartPageRenderAsync(dpiScale, thumbWidthDips, ct, false);
            }
            catch (OperationCanceledException) { }
            catch (Exception ex) { PdfViewerLog.LogWarning(this, "Thumbnail render failed: " + ex.Message); }
        }
    }
}
