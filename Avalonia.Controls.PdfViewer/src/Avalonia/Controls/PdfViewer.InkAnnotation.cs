/*
 * Turns one freehand stroke drawn on a page into an ink annotation saved in the document, as part
 * of a templated viewer control whose attributes declare its pseudo-classes and named template
 * parts. AddInkAnnotationAsync loads the page and hands the stroke, with the current draw color
 * and width, to the Pdfium adapter. On success it re-renders the page, builds an annotation record
 * through CreateAnnotationAsync and AddAnnotation, raises AnnotationAdded and, when AutoSave is
 * set, saves. Every early return, success, adapter failure and caught exception calls
 * DetachInkOverlay. Failures are not thrown to the caller but reported through
 * RaiseAnnotationError.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.CompilerServices;
using System.Threading.Tasks;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Platform;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    /// <summary>
    /// A PDF viewer control for Avalonia with page scrolling, annotation and text selection.
    /// </summary>
    [PseudoClasses(
        ":has-document",
        ":loading",
        ":error",
        ":read-only",
        ":annotating",
        ":sidebar-open",
        ":mobile",
        ":text-selected",
        ":shape-selected",
        ":form-field-focused",
        ":editing-text",
        ":narrow",
        ":search-open")]
    [TemplatePart("PART_PagesContainer", typeof(ItemsControl), IsRequired = true)]
    [TemplatePart("PART_ScrollViewer", typeof(ScrollViewer), IsRequired = true)]
    [TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
    [TemplatePart("PART_PageNumberTextBox", typeof(TextBox))]
    [TemplatePart("PART_OpenMenuItem", typeof(Button))]
    [TemplatePart("PART_SaveMenuItem", typeof(Button))]
    [TemplatePart("PART_SaveAsMenuItem", typeof(Button))]
    [TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
    [TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
    [TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomFitPageItem", typeof(MenuItem))]
    [TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
    [TemplatePart("PART_ErrorDismissButton", typeof(Button))]
    [TemplatePart("PART_PasswordOverlay", typeof(Panel))]
    [TemplatePart("PART_PasswordBackdrop", typeof(Border))]
    [TemplatePart("PART_PasswordTextBox", typeof(TextBox))]
    [TemplatePart("PART_PasswordOkButton", typeof(Button))]
    [TemplatePart("PART_PasswordCancelButton", typeof(Button))]
    [TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
    [TemplatePart("PART_GoToPageOverlay", typeof(Panel))]
    [TemplatePart("PART_GoToPageBackdrop", typeof(Border))]
    [TemplatePart("PART_GoToPageTextBox", typeof(TextBox))]
    [TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
    [TemplatePart("PART_GoToPageOkButton", typeof(Button))]
    [TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
    [TemplatePart("PART_CustomZoomOverlay", typeof(Panel))]
    [TemplatePart("PART_CustomZoomBackdrop", typeof(Border))]
    [TemplatePart("PART_CustomZoomTextBox", typeof(TextBox))]
    [TemplatePart("PART_CustomZoomOkButton", typeof(Button))]
    [TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
    [TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
    [TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
    [TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
    [TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
    [TemplatePart("PART_MobileScrollRightHint", typeof(Control))]
    [TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
    [TemplatePart("PART_RightCluster", typeof(StackPanel))]
    [TemplatePart("PART_CenterToolbar", typeof(OverflowToolbarPanel))]
    [TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
    [TemplatePart("PART_OverflowButton", typeof(DropDownButton))]
    [TemplatePart("PART_ZoomDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_MoreOptionsSeparator", typeof(Control))]
    [TemplatePart("PART_FileSection", typeof(Control))]
    [TemplatePart("PART_FileSeparator", typeof(Control))]
    [TemplatePart("PART_ShareMenuItem", typeof(Button))]
    [TemplatePart("PART_PrintMenuItem", typeof(Button))]
    [TemplatePart("PART_PrintShareSection", typeof(Control))]
    [TemplatePart("PART_PrintShareSeparator", typeof(Control))]
    [TemplatePart("PART_SinglePageMenuItem", typeof(ToggleButton))]
    [TemplatePart("PART_TwoPagesMenuItem", typeof(ToggleButton))]
    [TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
    [TemplatePart("PART_FormatSeparator", typeof(Control))]
    [TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
    [TemplatePart("PART_UnderlineButton", typeof(ToggleButton))]
    [TemplatePart("PART_StrikethroughButton", typeof(ToggleButton))]
    [TemplatePart("PART_DrawButton", typeof(ToggleButton))]
    [TemplatePart("PART_RedactButton", typeof(ToggleButton))]
    [TemplatePart("PART_NoteButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAnnotationButton", typeof(ToggleButton))]
    [TemplatePart("PART_LinkButton", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeCircleItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeLineItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeArrowItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapePolygonItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeStarItem", typeof(ToggleButton))]
    [TemplatePart("PART_StampDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_StampList", typeof(StackPanel))]
    [TemplatePart("PART_StampStyleBar", typeof(StackPanel))]
    [TemplatePart("PART_StampDateToggle", typeof(CheckBox))]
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
    [TemplatePart("PART_SidebarPanel", typeof(Border))]
    [TemplatePart("PART_SidebarExpandButton", typeof(Button))]
    [TemplatePart("PART_CollapsedSidebar", typeof(Border))]
    [TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
    [TemplatePart("PART_SidebarBookmarksTab", typeof(Button))]
    [TemplatePart("PART_SidebarTocTab", typeof(Button))]
    [TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
    [TemplatePart("PART_SidebarResizeGrip", typeof(Border))]
    [TemplatePart("PART_ThumbnailsPanel", typeof(StackPanel))]
    [TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
    [TemplatePart("PART_BookmarksList", typeof(ListBox))]
    [TemplatePart("PART_AddBookmarkButton", typeof(Button))]
    [TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ColorIndicator", typeof(Border))]
    [TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Shapes.Line))]
    [TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
    [TemplatePart("PART_ColorSwatchPanel", typeof(global::Avalonia.Controls.WrapPanel))]
    [TemplatePart("PART_ColorFooterRow", typeof(Grid))]
    [TemplatePart("PART_NoColorButton", typeof(Button))]
    [TemplatePart("PART_HexSeparator", typeof(Border))]
    [TemplatePart("PART_HexColorInput", typeof(TextBox))]
    [TemplatePart("PART_StrokeWidthSlider", typeof(Slider))]
    [TemplatePart("PART_StrokeWidthLabel", typeof(TextBlock))]
    [TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
    [TemplatePart("PART_StrokeNoColorLine", typeof(Shapes.Line))]
    [TemplatePart("PART_FillModeIndicator", typeof(Border))]
    [TemplatePart("PART_FillNoColorLine", typeof(Shapes.Line))]
    [TemplatePart("PART_StrokePreviewPath", typeof(Shapes.Path))]
    [TemplatePart("PART_TextFormatDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_TextFormatCarousel", typeof(Carousel))]
    [TemplatePart("PART_TextFormatColorBar", typeof(Border))]
    [TemplatePart("PART_TextToolButton", typeof(ToggleButton))]
    [TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_StrokeTabButton", typeof(Button))]
    [TemplatePart("PART_FillTabButton", typeof(Button))]
    [TemplatePart("PART_TextFontComboBox", typeof(ComboBox))]
    [TemplatePart("PART_TextFontSizeComboBox", typeof(ComboBox))]
    [TemplatePart("PART_TextBoldButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextItalicButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextUnderlineButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAlignLeftButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAlignCenterButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextAlignRightButton", typeof(ToggleButton))]
    [TemplatePart("PART_TextColorButton", typeof(Button))]
    [TemplatePart("PART_TextColorIndicator", typeof(Border))]
    [TemplatePart("PART_TextColorBackButton", typeof(Button))]
    [TemplatePart("PART_TextColorSwatchPanel", typeof(global::Avalonia.Controls.WrapPanel))]
    [TemplatePart("PART_TextColorHexInput", typeof(TextBox))]
    public partial class PdfViewer : TemplatedControl
    {
        // Takes a page index and the stroke's points. Work inside the try never faults the
        // returned task, because any exception there is caught and reported instead.
        async Task AddInkAnnotationAsync(int pageIndex, List<global::FloatExtent> stroke)
        {
            // One try covers the whole body, so a failed load, adapter call, render, event handler
            // or save all end in the same cleanup and error report.
            try
            {
                // With no open document there is nothing to write to, so the overlay is dropped
                // and the stroke is discarded silently, without raising an error.
                if (loadedDocument == null)
                {
                    DetachInkOverlay();
                    return;
                }

                // Ink is only written through the Pdfium adapter. Any other adapter, or a null one
                // (the pattern test is false for null), takes this branch and the stroke is
                // discarded without an error.
                if (!(pdfAdapter is global::PdfiumAdapter pdfiumAdapter))
                {
                    DetachInkOverlay();
                    return;
                }

                int result;
                // ConfigureAwait(true) resumes on the captured context, which the later rendering
                // and event code runs on. The page handle stays open until the whole success path,
                // including auto-save, has finished, and the using disposes it even if that path
                // throws.
                using (var pdfPage = await LoadPageAsync(pageIndex, default).ConfigureAwait(true))
                {
                    // Color and width are read once, so the adapter and the AnnotationInfo sent to
                    // listeners see identical values even if the properties change during the
                    // awaits below.
                    var drawColor = DrawStrokeColor;
                    var drawWidth = DrawStrokeWidth;
                    // The adapter takes a list of strokes, so this wraps the single stroke in a
                    // one-element array. The result is used as the new annotation's index on the
                    // page, and a negative value means nothing was written.
                    result = await pdfiumAdapter.AddInkAnnotationAsync(pdfPage, new IReadOnlyList<global::FloatExtent>[] { stroke }, drawColor, drawWidth, default).ConfigureAwait(true);
                    // Example: a result of 3 goes as annotation index 3 to CreateAnnotationAsync
                    // and into AnnotationInfo, while a result of -1 falls to the else branch.
                    if (result >= 0)
                    {
                        // Rendering comes before DetachInkOverlay, so by the time the overlay is
                        // removed the page has already been redrawn after the write.
                        await RenderPageAsync(pageIndex).ConfigureAwait(true);
                        // If FindPageByIndex finds no page for the index, the conditional access
                        // passes null as the page instead of throwing here.
                        var memento = await CreateAnnotationAsync(FindPageByIndex(pageIndex)?.Page, pageIndex, result).ConfigureAwait(true);
                        // The record is registered before listeners are told, so AnnotationAdded
                        // handlers run after AddAnnotation has taken it.
                        AddAnnotation(memento);
                        DetachInkOverlay();

                        // The event payload repeats the page index, annotation index, color, width
                        // and stroke. The stroke list is placed in a new one-element collection
                        // but is itself shared, not copied. The remaining slots are null or
                        // default.
                        var doc = new global::AnnotationInfo(
                            pageIndex, result, global::OperationCode.Code15, global::OptionFlags.Gamma, default,
                            drawColor, null, null, null, null, [stroke], drawWidth);
                        // Handlers run synchronously here. An exception from one is caught below
                        // and reported as an AddInk failure, even though the annotation has
                        // already been written and recorded.
                        AnnotationAdded?.Invoke(this, new PdfAnnotationEventArgs(doc));

                        // The save is awaited, so the returned task completes only after saving. A
                        // save failure is also reported through the catch below.
                        if (AutoSave)
                            await SaveIfAutoSaveAsync().ConfigureAwait(true);
                    }
                    else
                    {
                        // A negative result means nothing was added, so only the overlay is
                        // removed and no error event is raised for this case.
                        DetachInkOverlay();
                    }
                }
            }
            catch (Exception ex)
            {
                // Detaching first clears the overlay even when the failure came after the write.
                // If the failure happened after the success-path detach, DetachInkOverlay is
                // called a second time.
                DetachInkOverlay();
                // The exception's message is formatted into the localized text, and the exception
                // itself is passed along so handlers can inspect the details.
                RaiseAnnotationError(PdfAnnotationOperation.AddInk, string.Format(Strings.FailedToAddTheDrawingFormat, ex.Message), ex);
            }
        }
    }
}
