/*
 * Declares the viewer's tool enumeration and the static part of the PdfViewer control: every
 * Avalonia styled and direct property with its default and coercion, shared lookup sets, zoom
 * tables, icon geometries, brushes and colour palettes, and the static constructor that wires them
 * together. Styled properties hold caller-settable configuration, and their coerce callbacks clamp
 * values before they are stored. Direct properties expose state the control computes and raises
 * itself. Static field initializers run in textual order before the static constructor body, so
 * every property exists before the constructor checks for an installed license entitlement and
 * throws if none matches. Only after that check passes does it make the control focusable and
 * attach class handlers, so that a change to a property on any instance calls one matching
 * instance method.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Avalonia;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Controls.Primitives;
using Avalonia.Media;
using Avalonia.Platform.Storage;

namespace Avalonia.Controls;

/// <summary>
/// The active interaction tool applied to the viewer's pages. Only one tool is active at a time;
/// <see cref="None"/> is the default document-browsing state.
/// </summary>
public enum PdfViewerTool
{
    /// <summary>No tool — plain document browsing.</summary>
    None,

    /// <summary>Text annotation placement or editing.</summary>
    TextAnnotation,

    /// <summary>Hyperlink creation.</summary>
    Link,

    /// <summary>Pen drawing (free-form ink).</summary>
    Draw,

    /// <summary>Highlight markup.</summary>
    Highlight,

    /// <summary>Underline markup.</summary>
    Underline,

    /// <summary>Strike-out markup.</summary>
    Strikethrough,

    /// <summary>Squiggly underline markup.</summary>
    Squiggly,

    /// <summary>Redaction of text or regions.</summary>
    Redact,

    /// <summary>Shape mode — produce a shape of <see cref="PdfViewer.SelectedShapeType"/>.</summary>
    Shape,

    /// <summary>Sticky-note mode.</summary>
    Note,

    /// <summary>
    /// Stamp mode — places one of the configured <see cref="PdfViewer.StampLabels"/> as a stamp annotation.
    /// </summary>
    Stamp,
}

/// <summary>
/// A flexible PDF viewer with rendering, navigation, interaction, and optional bookmarks/outlines.
/// </summary>
[PseudoClasses(
    ":has-document", ":loading", ":error",
    ":read-only", ":annotating", ":sidebar-open",
    ":mobile", ":text-selected", ":shape-selected",
    ":form-field-focused", ":editing-text", ":narrow",
    ":search-open")]
[TemplatePart("PART_ScrollViewer", typeof(ScrollViewer), IsRequired = true)]
[TemplatePart("PART_PagesContainer", typeof(ItemsControl), IsRequired = true)]
[TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
[TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
[TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitPageItem", typeof(MenuItem))]
[TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
[TemplatePart("PART_CustomZoomTextBox", typeof(TextBox))]
[TemplatePart("PART_CustomZoomOkButton", typeof(Button))]
[TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
[TemplatePart("PART_CustomZoomOverlay", typeof(Panel))]
[TemplatePart("PART_CustomZoomBackdrop", typeof(Border))]
[TemplatePart("PART_PageNumberTextBox", typeof(TextBox))]
[TemplatePart("PART_GoToPageTextBox", typeof(TextBox))]
[TemplatePart("PART_GoToPageOkButton", typeof(Button))]
[TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
[TemplatePart("PART_GoToPageOverlay", typeof(Panel))]
[TemplatePart("PART_GoToPageBackdrop", typeof(Border))]
[TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
[TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
[TemplatePart("PART_PrintMenuItem", typeof(Button))]
[TemplatePart("PART_ShareMenuItem", typeof(Button))]
[TemplatePart("PART_OpenMenuItem", typeof(Button))]
[TemplatePart("PART_SaveMenuItem", typeof(Button))]
[TemplatePart("PART_SaveAsMenuItem", typeof(Button))]
[TemplatePart("PART_SearchTextBox", typeof(TextBox))]
[TemplatePart("PART_SearchPrevButton", typeof(Button))]
[TemplatePart("PART_SearchNextButton", typeof(Button))]
[TemplatePart("PART_SearchMatchCaseToggle", typeof(ToggleButton))]
[TemplatePart("PART_SearchWholeWordToggle", typeof(ToggleButton))]
[TemplatePart("PART_SearchResultCount", typeof(TextBlock))]
[TemplatePart("PART_SearchClearButton", typeof(Button))]
[TemplatePart("PART_SearchCluster", typeof(Control))]
[TemplatePart("PART_SearchToggleButton", typeof(Button))]
[TemplatePart("PART_SearchCloseButton", typeof(Button))]
[TemplatePart("PART_SidebarBookmarksTab", typeof(Button))]
[TemplatePart("PART_BookmarksList", typeof(ListBox))]
[TemplatePart("PART_AddBookmarkButton", typeof(Button))]
[TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
[TemplatePart("PART_PasswordOverlay", typeof(Panel))]
[TemplatePart("PART_PasswordBackdrop", typeof(Border))]
[TemplatePart("PART_PasswordTextBox", typeof(TextBox))]
[TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
[TemplatePart("PART_PasswordOkButton", typeof(Button))]
[TemplatePart("PART_PasswordCancelButton", typeof(Button))]
[TemplatePart("PART_TextAnnotationButton", typeof(ToggleButton))]
[TemplatePart("PART_LinkButton", typeof(ToggleButton))]
[TemplatePart("PART_DrawButton", typeof(ToggleButton))]
[TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
[TemplatePart("PART_UnderlineButton", typeof(ToggleButton))]
[TemplatePart("PART_StrikethroughButton", typeof(ToggleButton))]
[TemplatePart("PART_RedactButton", typeof(ToggleButton))]
[TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeCircleItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeLineItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeArrowItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapePolygonItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeStarItem", typeof(ToggleButton))]
[TemplatePart("PART_ShapeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_NoteButton", typeof(ToggleButton))]
[TemplatePart("PART_OverflowButton", typeof(DropDownButton))]
[TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
[TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
[TemplatePart("PART_MobileScrollRightHint", typeof(Control))]
[TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
[TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
[TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
[TemplatePart("PART_RightCluster", typeof(StackPanel))]
[TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
[TemplatePart("PART_CenterToolbar", typeof(OverflowToolbarPanel))]
[TemplatePart("PART_SinglePageMenuItem", typeof(ToggleButton))]
[TemplatePart("PART_TwoPagesMenuItem", typeof(ToggleButton))]
[TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
[TemplatePart("PART_SidebarPanel", typeof(Border))]
[TemplatePart("PART_SidebarResizeGrip", typeof(Border))]
[TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
[TemplatePart("PART_SidebarExpandButton", typeof(Button))]
[TemplatePart("PART_CollapsedSidebar", typeof(Border))]
[TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
[TemplatePart("PART_SidebarTocTab", typeof(Button))]
[TemplatePart("PART_ThumbnailsPanel", typeof(StackPanel))]
[TemplatePart("PART_TextFontComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextFontSizeComboBox", typeof(ComboBox))]
[TemplatePart("PART_TextColorButton", typeof(Button))]
[TemplatePart("PART_TextColorBackButton", typeof(Button))]
[TemplatePart("PART_TextColorIndicator", typeof(Border))]
[TemplatePart("PART_TextColorHexInput", typeof(TextBox))]
[TemplatePart("PART_TextColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_TextFormatCarousel", typeof(Carousel))]
[TemplatePart("PART_TextFormatDropDown", typeof(DropDownButton))]
[TemplatePart("PART_TextToolButton", typeof(ToggleButton))]
[TemplatePart("PART_TextBoldButton", typeof(ToggleButton))]
[TemplatePart("PART_TextItalicButton", typeof(ToggleButton))]
[TemplatePart("PART_TextUnderlineButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignLeftButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignCenterButton", typeof(ToggleButton))]
[TemplatePart("PART_TextAlignRightButton", typeof(ToggleButton))]
[TemplatePart("PART_TextFormatColorBar", typeof(Border))]
[TemplatePart("PART_StrokePreviewPath", typeof(Avalonia.Controls.Shapes.Path))]
[TemplatePart("PART_StrokeWidthSlider", typeof(Slider))]
[TemplatePart("PART_StrokeWidthLabel", typeof(TextBlock))]
[TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
[TemplatePart("PART_FillModeIndicator", typeof(Border))]
[TemplatePart("PART_ColorIndicator", typeof(Border))]
[TemplatePart("PART_StrokeTabButton", typeof(Button))]
[TemplatePart("PART_FillTabButton", typeof(Button))]
[TemplatePart("PART_ColorSwatchPanel", typeof(WrapPanel))]
[TemplatePart("PART_NoColorButton", typeof(Button))]
[TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
[TemplatePart("PART_HexColorInput", typeof(TextBox))]
[TemplatePart("PART_ErrorDismissButton", typeof(Button))]
[TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
[TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
[TemplatePart("PART_FileSection", typeof(Control))]
[TemplatePart("PART_FileSeparator", typeof(Control))]
[TemplatePart("PART_PrintShareSection", typeof(Control))]
[TemplatePart("PART_PrintShareSeparator", typeof(Control))]
[TemplatePart("PART_FormatSeparator", typeof(Control))]
[TemplatePart("PART_MoreOptionsSeparator", typeof(Control))]
[TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
[TemplatePart("PART_HexSeparator", typeof(Border))]
[TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
[TemplatePart("PART_StrokeNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
[TemplatePart("PART_FillNoColorLine", typeof(Avalonia.Controls.Shapes.Line))]
[TemplatePart("PART_ColorFooterRow", typeof(Grid))]
[TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
[TemplatePart("PART_ZoomDropDown", typeof(DropDownButton))]
[TemplatePart("PART_StampDropDown", typeof(DropDownButton))]
[TemplatePart("PART_StampList", typeof(StackPanel))]
[TemplatePart("PART_StampStyleBar", typeof(StackPanel))]
[TemplatePart("PART_StampDateToggle", typeof(CheckBox))]
public partial class PdfViewer : TemplatedControl
{
    // Immutable 200 ms interval held in a static field, so every viewer instance shares the same
    // spacing and it cannot be tuned per control; changing it here changes it for all viewers at
    // once.
    private static readonly TimeSpan ScrollStepInterval = TimeSpan.FromMilliseconds(200);

    // Membership set of seven operation codes, used for constant-time Contains checks. All five
    // codes in PermanentKinds are also in this set, and none of the four codes in TransientKinds
    // is. Adding or removing a code here changes how the three sets overlap, so review all three
    // together.
    private static readonly HashSet<OperationCode> hitTestableKinds = new()
    {
        OperationCode.Code4, OperationCode.Code5, OperationCode.Code6, OperationCode.Code7,
        OperationCode.Code15, OperationCode.Code3, OperationCode.Code13,
    };

    /// <summary>Defines the <see cref="IsHighlightToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsHighlightToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsHighlightToolVisible), true);

    /// <summary>Defines the <see cref="IsUnderlineToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsUnderlineToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsUnderlineToolVisible), true);

    /// <summary>Defines the <see cref="IsSquigglyToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsSquigglyToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsSquigglyToolVisible), true);

    /// <summary>Defines the <see cref="IsStrikethroughToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsStrikethroughToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsStrikethroughToolVisible), true);

    /// <summary>Defines the <see cref="IsDrawToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsDrawToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsDrawToolVisible), true);

    /// <summary>Defines the <see cref="IsTextToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsTextToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsTextToolVisible), true);

    /// <summary>Defines the <see cref="IsShapeToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsShapeToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsShapeToolVisible), true);

    /// <summary>Defines the <see cref="IsNoteToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsNoteToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsNoteToolVisible), true);

    /// <summary>Defines the <see cref="IsLinkToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsLinkToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsLinkToolVisible), true);

    /// <summary>Defines the <see cref="IsRedactToolVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsRedactToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsRedactToolVisible), true);

    /// <summary>Defines the <see cref="DocumentSource"/> property.</summary>
    public static readonly StyledProperty<object?> DocumentSourceProperty =
        AvaloniaProperty.Register<PdfViewer, object?>(nameof(DocumentSource));

    /// <summary>Defines the <see cref="ZoomMode"/> property.</summary>
    public static readonly StyledProperty<PdfZoomMode> ZoomModeProperty =
        AvaloniaProperty.Register<PdfViewer, PdfZoomMode>(nameof(ZoomMode),
            defaultValue: PdfZoomMode.FitPage);

    /// <summary>Defines the <see cref="MinZoom"/> property.</summary>
    public static readonly StyledProperty<double> MinZoomProperty =
        AvaloniaProperty.Register<PdfViewer, double>(nameof(MinZoom),
            defaultValue: 0.05,
            coerce: static (o, v) =>
            {
                // A zero or negative request is replaced with 0.01, so the stored minimum is
                // always strictly positive. For example, -1 and 0 both become 0.01, while 0.2
                // passes through unchanged.
                var min = v <= 0 ? 0.01 : v;
                // The cap comes from the current effective MaxZoom of the same instance, which is
                // its default of 5.0 until someone sets it. This callback runs only when MinZoom
                // itself is written or re-coerced. A later change to MaxZoom is bounded by
                // MaxZoom's own coercion, which first caps the value at MaxZoomLimit and then
                // raises it to at least MinZoom.
                var currentMax = ((PdfViewer)o).MaxZoom;
                // Caps the minimum at MaxZoom so that min never exceeds max. With MaxZoom at 5.0,
                // a request of 7 is stored as 5.0 and a request of 0.2 stays 0.2. The currentMax >
                // 0 test lets the minimum through uncapped when MaxZoom is zero or negative,
                // instead of pulling MinZoom down to that value.
                return currentMax > 0 ? Math.Min(min, currentMax) : min;
            });

    /// <summary>Defines the <see cref="MaxZoom"/> property.</summary>
    public static readonly StyledProperty<double> MaxZoomProperty =
        AvaloniaProperty.Register<PdfViewer, double>(nameof(MaxZoom),
            defaultValue: 5.0,
            coerce: static (o, v) =>
                Math.Max(Math.Min(v, MaxZoomLimit), ((PdfViewer)o).MinZoom));

    /// <summary>Defines the <see cref="ZoomStep"/> property.</summary>
    public static readonly StyledProperty<double> ZoomStepProperty =
        AvaloniaProperty.Register<PdfViewer, double>(nameof(ZoomStep),
            defaultValue: 0.0,
            coerce: static (_, v) => v < 0 ? 0 : v);

    /// <summary>Defines the <see cref="IsReadOnly"/> property.</summary>
    public static readonly StyledProperty<bool> IsReadOnlyProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsReadOnly), defaultValue: false);

    /// <summary>Defines the <see cref="AllowTextSelection"/> property.</summary>
    public static readonly StyledProperty<bool> AllowTextSelectionProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(AllowTextSelection), defaultValue: true);

    /// <summary>Defines the <see cref="AllowAnnotationEditing"/> property.</summary>
    public static readonly StyledProperty<bool> AllowAnnotationEditingProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(AllowAnnotationEditing), defaultValue: true);

    /// <summary>Defines the <see cref="AllowFormEditing"/> property.</summary>
    public static readonly StyledProperty<bool> AllowFormEditingProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(AllowFormEditing), defaultValue: true);

    /// <summary>Defines the <see cref="AllowDocumentSaving"/> property.</summary>
    public static readonly StyledProperty<bool> AllowDocumentSavingProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(AllowDocumentSaving), defaultValue: true);

    /// <summary>Defines the <see cref="EnableKeyboardShortcuts"/> property.</summary>
    public static readonly StyledProperty<bool> EnableKeyboardShortcutsProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(EnableKeyboardShortcuts), defaultValue: true);

    /// <summary>Defines the <see cref="IsArrowKeyNudgeEnabled"/> property.</summary>
    public static readonly StyledProperty<bool> IsArrowKeyNudgeEnabledProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsArrowKeyNudgeEnabled), defaultValue: true);

    /// <summary>Defines the <see cref="ShapeSubtypeMode"/> property.</summary>
    public static readonly StyledProperty<PdfShapeSubtypeMode> ShapeSubtypeModeProperty =
        AvaloniaProperty.Register<PdfViewer, PdfShapeSubtypeMode>(nameof(ShapeSubtypeMode),
            defaultValue: PdfShapeSubtypeMode.Auto);

    /// <summary>
    /// Defines the <see cref="RedactionRemovesHiddenInformation"/> property. Default <c>true</c>.
    /// </summary>
    public static readonly StyledProperty<bool> RedactionRemovesHiddenInformationProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(RedactionRemovesHiddenInformation),
            defaultValue: true);

    /// <summary>Defines the <see cref="RespectDocumentPermissions"/> property.</summary>
    public static readonly StyledProperty<bool> RespectDocumentPermissionsProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(RespectDocumentPermissions),
            defaultValue: true);

    /// <summary>Defines the <see cref="IsDirty"/> read-only direct property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> IsDirtyProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(nameof(IsDirty), o => o.IsDirty);

    /// <summary>Defines the <see cref="CanEditAnnotations"/> read-only direct property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> CanEditAnnotationsProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(nameof(CanEditAnnotations), o => o.CanEditAnnotations);

    /// <summary>Defines the <see cref="PrintService"/> property.</summary>
    public static readonly StyledProperty<IPrintService?> PrintServiceProperty =
        AvaloniaProperty.Register<PdfViewer, IPrintService?>(nameof(PrintService));

    /// <summary>Defines the <see cref="ShareService"/> property.</summary>
    public static readonly StyledProperty<IShareService?> ShareServiceProperty =
        AvaloniaProperty.Register<PdfViewer, IShareService?>(nameof(ShareService));

    /// <summary>Defines the <see cref="IsPrintVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsPrintVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsPrintVisible), defaultValue: true);

    /// <summary>Defines the <see cref="IsShareVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsShareVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsShareVisible), defaultValue: true);

    /// <summary>Defines the <see cref="IsOpenVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsOpenVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsOpenVisible), defaultValue: false);

    /// <summary>Defines the <see cref="IsSaveVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsSaveVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsSaveVisible), defaultValue: false);

    /// <summary>Defines the <see cref="IsSaveAsVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsSaveAsVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsSaveAsVisible), defaultValue: false);

    /// <summary>File picker filter for the PDF format.</summary>
    private static readonly FilePickerFileType PdfFileType = new("PDF Files")
    {
        Patterns = new[] { "*.pdf" },
        MimeTypes = new[] { "application/pdf" },
        AppleUniformTypeIdentifiers = new[] { "com.adobe.pdf" },
    };

    /// <summary>Defines the <see cref="HasSelection"/> read-only direct property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> HasSelectionProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(nameof(HasSelection), o => o.HasSelection);

    /// <summary>Defines the <see cref="SearchResultCount"/> read-only direct property.</summary>
    public static readonly DirectProperty<PdfViewer, int> SearchResultCountProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, int>(nameof(SearchResultCount), o => o.SearchResultCount);

    /// <summary>Defines the <see cref="CurrentSearchResultIndex"/> read-only direct property.</summary>
    public static readonly DirectProperty<PdfViewer, int> CurrentSearchResultIndexProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, int>(nameof(CurrentSearchResultIndex), o => o.CurrentSearchResultIndex);

    /// <summary>Defines the <see cref="ShowBookmarkIndicators"/> property.</summary>
    public static readonly StyledProperty<bool> ShowBookmarkIndicatorsProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(ShowBookmarkIndicators), defaultValue: true);

    // Membership set of five operation codes. Every one of them is also in hitTestableKinds, and
    // none is in TransientKinds. Lookups are constant-time HashSet checks.
    private static readonly HashSet<OperationCode> PermanentKinds = new()
    {
        OperationCode.Code15, OperationCode.Code5, OperationCode.Code6, OperationCode.Code7, OperationCode.Code3,
    };

    // Default page margin in Avalonia's left, top, right, bottom order: 12 on the sides and
    // bottom, 8 on top. Margins do not collapse, so two stacked pages that both carry this margin
    // end up 12 + 8 = 20 apart.
    private static readonly Thickness defaultPageMargin = new(12, 8, 12, 12);
    // Each icon is parsed from path-markup text once, during type initialization, and the
    // resulting Geometry object is shared by every viewer instance. A malformed string throws
    // inside the static initializer and makes the whole PdfViewer type unusable, so check any
    // edited path data before shipping it.
    private static readonly Geometry highlightIcon = Geometry.Parse(
        "M1.5 1H12.5C12.7761 1 13 1.22386 13 1.5C13 1.77614 12.7761 2 12.5 2H1.5C1.22386 2 1 1.77614 1 1.5C1 1.22386 1.22386 1 1.5 1ZM2 5H12C12.5523 5 13 5.44772 13 6C13 6.55228 12.5523 7 12 7H2C1.44772 7 1 6.55228 1 6C1 5.44772 1.44772 5 2 5ZM2 10H12C12.5523 10 13 10.4477 13 11V12C13 12.5523 12.5523 13 12 13H2C1.44772 13 1 12.5523 1 12V11C1 10.4477 1.44772 10 2 10Z");
    private static readonly Geometry textFormatIcon = Geometry.Parse(
        "M2 1H9V3H6.5V11H4.5V3H2V1ZM10 5H13V6.5H11.75V11H10.25V6.5H10V5Z");
    private static readonly Geometry deleteIcon = Geometry.Parse(
        "M5 0H9C9.55228 0 10 0.447715 10 1V2H13.5C13.7761 2 14 2.22386 14 2.5C14 2.77614 13.7761 3 13.5 3H12.93L12.1 13.07C12.04 13.59 11.6 14 11.08 14H2.92C2.4 14 1.96 13.59 1.9 13.07L1.07 3H0.5C0.223858 3 0 2.77614 0 2.5C0 2.22386 0.223858 2 0.5 2H4V1C4 0.447715 4.44772 0 5 0ZM5 2H9V1H5V2ZM2.07 3L2.9 12.93H11.1L11.93 3H2.07Z");
    private static readonly Geometry strikethroughIcon = Geometry.Parse(
        "M2 9V13H6V12H3.7L7.5 8.2L6.8 7.5L3 11.3V9H2ZM12 1H8V2H10.3L6.5 5.8L7.2 6.5L11 2.7V5H12V1Z");
    private static readonly Geometry drawIcon = Geometry.Parse(
        "M4.715 6.542 3.343 7.914a3 3 0 1 0 4.243 4.243l1.828-1.829A3 3 0 0 0 8.586 5.5L8 6.086a1 1 0 0 0-.154.199 2 2 0 0 1 .861 3.337L6.88 11.45a2 2 0 1 1-2.83-2.830l.793-.792a4 4 0 0 1-.128-1.287zM6.586 4.672A3 3 0 0 0 7.414 9.5l.775-.776a2 2 0 0 1-.896-3.346L9.12 3.55a2 2 0 1 1 2.83 2.83l-.793.792c.112.42.155.855.128 1.287l1.372-1.372a3 3 0 1 0-4.243-4.243z");
    private static readonly Geometry textIcon = Geometry.Parse(
        "M11.7 11.2201C12.0866 11.2201 12.4 11.5335 12.4 11.9201C12.4 12.3067 12.0866 12.6201 11.7 12.6201H0.7C0.313401 12.6201 0 12.3067 0 11.9201C0 11.5335 0.313401 11.2201 0.7 11.2201H11.7ZM10.1899 0.41005L12.2101 2.43015C12.7568 2.97689 12.7568 3.86332 12.2101 4.41005L7.68995 8.93015C7.17739 9.44272 6.36626 9.47475 5.81638 9.02626L5.699 8.92L4.2 10.4201H0.2L3.699 6.92L3.68995 6.91005C3.14322 6.36332 3.14322 5.47689 3.68995 4.93015L8.21005 0.41005C8.75678 -0.136683 9.64322 -0.136683 10.1899 0.41005ZM9.2 1.4001L4.68 5.9201L6.7 7.9401L11.22 3.4201L9.2 1.4001Z");
    private static readonly Geometry shapeIcon = Geometry.Parse(
        "M8.7 0C9.0866 0 9.4 0.313401 9.4 0.7V4.7C9.4 7.0196 7.5196 8.9 5.2 8.9C2.8804 8.9 1 7.0196 1 4.7V0.7C1 0.313401 1.3134 0 1.7 0C2.0866 0 2.4 0.313401 2.4 0.7V4.7C2.4 6.2464 3.6536 7.5 5.2 7.5C6.7464 7.5 8 6.2464 8 4.7V0.7C8 0.313401 8.3134 0 8.7 0ZM9.7 10C10.0866 10 10.4 10.3134 10.4 10.7C10.4 11.0866 10.0866 11.4 9.7 11.4H0.7C0.313401 11.4 0 11.0866 0 10.7C0 10.3134 0.313401 10 0.7 10H9.7Z");
    private static readonly Geometry noteIcon = Geometry.Parse(
        "M10.7 0C11.0866 0 11.4 0.313401 11.4 0.7C11.4 1.0866 11.0866 1.4 10.7 1.4H7.4V8.7C7.4 9.0866 7.0866 9.4 6.7 9.4C6.3134 9.4 6 9.0866 6 8.7V1.4H2.7C2.3134 1.4 2 1.0866 2 0.7C2 0.313401 2.3134 0 2.7 0H10.7ZM9.7 10C10.8827 10 11.8948 10.4048 12.695 11.205C12.9683 11.4784 12.9683 11.9216 12.695 12.195C12.4216 12.4683 11.9784 12.4683 11.705 12.195C11.1719 11.6618 10.5173 11.4 9.7 11.4C9.29023 11.4 9.09247 11.4609 8.73188 11.6889L8.58829 11.7824C7.92134 12.2271 7.48901 12.4 6.7 12.4C6.01489 12.4 5.57213 12.2752 4.87823 11.9442L4.63695 11.8261C3.97673 11.496 3.68877 11.4 3.2 11.4C2.38267 11.4 1.72813 11.6618 1.19497 12.195C0.921608 12.4683 0.478392 12.4683 0.205025 12.195C-0.0683417 11.9216 -0.0683417 11.4784 0.205025 11.205C1.0052 10.4048 2.01733 10 3.2 10C3.88511 10 4.32787 10.1248 5.02177 10.4558L5.26305 10.5739C5.92327 10.904 6.21123 11 6.7 11C7.10977 11 7.30753 10.9391 7.66812 10.7111L7.81171 10.6176C8.47866 10.1729 8.91099 10 9.7 10Z");
    private static readonly Geometry linkIcon = Geometry.Parse(
        "M10.7 5.5C11.0866 5.5 11.4 5.8134 11.4 6.2C11.4 6.5866 11.0866 6.9 10.7 6.9L7.61144 6.89965C8.10864 7.53951 8.4 8.34106 8.4 9.2C8.4 10.9673 6.96731 12.4 5.2 12.4H4.7C3.20883 12.4 2 11.1912 2 9.7C2 9.3134 2.3134 9 2.7 9C3.05438 9 3.34726 9.26334 3.39361 9.60501L3.4 9.7C3.4 10.418 3.98203 11 4.7 11H5.2C6.19411 11 7 10.1941 7 9.2C7 8.08591 6.21776 7.12588 5.12853 6.89963L0.7 6.9C0.313401 6.9 0 6.5866 0 6.2C0 5.8134 0.313401 5.5 0.7 5.5H10.7ZM5.2 0C6.96731 0 8.4 1.43269 8.4 3.2C8.4 3.5866 8.0866 3.9 7.7 3.9C7.3134 3.9 7 3.5866 7 3.2C7 2.20589 6.19411 1.4 5.2 1.4C4.20589 1.4 3.4 2.20589 3.4 3.2C3.4 3.67726 3.54355 4.12624 3.79329 4.50138L2.23243 4.50085C2.08171 4.09365 2 3.65487 2 3.2C2 1.43269 3.43269 0 5.2 0Z");
    private static readonly Geometry copyIcon = Geometry.Parse(
        "M16 1H4C2.9 1 2 1.9 2 3v14h2V3h12V1zm3 4H8C6.9 5 6 5.9 6 7v14c0 1.1.9 2 2 2h11c1.1 0 2-.9 2-2V7c0-1.1-.9-2-2-2zm0 16H8V7h11v14z");
    private static readonly Geometry PasteIcon = Geometry.Parse(
        "M19 2h-4.18C14.4.84 13.3 0 12 0c-1.3 0-2.4.84-2.82 2H5c-1.1 0-2 .9-2 2v16c0 1.1.9 2 2 2h14c1.1 0 2-.9 2-2V4c0-1.1-.9-2-2-2zm-7 0c.55 0 1 .45 1 1s-.45 1-1 1-1-.45-1-1 .45-1 1-1zm7 18H5V4h2v3h10V4h2v16z");

    // Ascending table of 18 zoom factors. Its first and last entries, 0.05 and 5.00, equal the
    // default MinZoom and MaxZoom. The order matters to any code that walks it to find the next
    // larger or smaller step. A step taken from it is still clamped by the ZoomLevel coercion, so
    // steps outside a narrowed MinZoom..MaxZoom range collapse onto the nearer bound.
    private static readonly double[] ZoomSteps = [0.05, 0.10, 0.25, 0.50, 0.75, 0.90, 1.00, 1.10, 1.25, 1.50, 1.75, 2.00, 2.50, 3.00, 3.50, 4.00, 4.50, 5.00];
    // Eight fixed preset factors from 25 % to 300 %, all of which also appear in ZoomSteps. Like
    // any ZoomLevel write they pass through the clamp, so with MaxZoom set to 2.0 the 3.00 preset
    // would be stored as 2.0.
    private static readonly double[] zoomPresetValues = [0.25, 0.50, 0.75, 1.00, 1.25, 1.50, 2.00, 3.00];

    // -- Source -------------------------------------------------------------

    /// <summary>Defines the <see cref="Source"/> property.</summary>
    public static readonly StyledProperty<string?> SourceProperty =
        AvaloniaProperty.Register<PdfViewer, string?>(nameof(Source));

    /// <summary>Defines the <see cref="Password"/> property.</summary>
    public static readonly StyledProperty<string?> PasswordProperty =
        AvaloniaProperty.Register<PdfViewer, string?>(nameof(Password));

    // -- PageCount -----------------------------------------------------------

    /// <summary>Defines the <see cref="PageCount"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, int> PageCountProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, int>(
            nameof(PageCount),
            o => o.PageCount);

    // -- CurrentPage ---------------------------------------------------------

    /// <summary>Defines the <see cref="CurrentPage"/> property.</summary>
    public static readonly StyledProperty<int> CurrentPageProperty =
        AvaloniaProperty.Register<PdfViewer, int>(
            nameof(CurrentPage),
            defaultValue: 0,
            coerce: static (o, v) =>
            {
                // Reads PageCount from the same instance at the moment of the write. When the
                // count is 0, the page is forced to 0, the only value allowed outside the 1-based
                // range.
                var count = ((PdfViewer)o).PageCount;
                // Otherwise the page is 1-based and clamped. With 10 pages, 0 becomes 1, 15
                // becomes 10, and 4 stays 4. Coercion runs only when CurrentPage is written or
                // re-coerced, so a page number stored earlier is not narrowed by a later PageCount
                // change on its own.
                return count == 0 ? 0 : Math.Clamp(v, 1, count);
            });

    // -- ZoomLevel -----------------------------------------------------------

    /// <summary>Defines the <see cref="ZoomLevel"/> property.</summary>
    public static readonly StyledProperty<double> ZoomLevelProperty =
        AvaloniaProperty.Register<PdfViewer, double>(
            nameof(ZoomLevel),
            defaultValue: 1.0,
            coerce: static (o, v) =>
            {
                // Zoom is clamped against the instance's MinZoom and MaxZoom as they stand at the
                // time of the write, both already coerced by their own callbacks.
                var viewer = (PdfViewer)o;
                var min = viewer.MinZoom;
                // Math.Max keeps the upper bound from falling below the lower one, because
                // Math.Clamp throws ArgumentException when min exceeds max. For example, MinZoom
                // 0.5 with MaxZoom 0.3 gives the range 0.5..0.5, and every request is stored as
                // 0.5.
                var max = Math.Max(min, viewer.MaxZoom);
                // With the defaults 0.05..5.0, a request of 8 is stored as 5.0 and a request of
                // 0.01 as 0.05. The Changed handler registered below receives these coerced
                // values, not the raw request. A write that coerces to the value already stored
                // raises no change.
                return Math.Clamp(v, min, max);
            });

    // -- IsLoading -----------------------------------------------------------

    /// <summary>Defines the <see cref="IsLoading"/> property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> IsLoadingProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(nameof(IsLoading), o => o.IsLoading);

    // -- SidebarMode --------------------------------------------------------

    /// <summary>Defines the <see cref="SidebarMode"/> property.</summary>
    public static readonly StyledProperty<SidebarMode> SidebarModeProperty =
        AvaloniaProperty.Register<PdfViewer, SidebarMode>(
            nameof(SidebarMode),
            defaultValue: SidebarMode.Thumbnails);

    // -- IsSidebarOpen ------------------------------------------------------

    /// <summary>Defines the <see cref="IsSidebarOpen"/> property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> IsSidebarOpenProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(
            nameof(IsSidebarOpen),
            o => o.IsSidebarOpen);

    // -- SidebarWidth -------------------------------------------------------

    /// <summary>Defines the <see cref="SidebarWidth"/> property.</summary>
    public static readonly StyledProperty<double> SidebarWidthProperty =
        AvaloniaProperty.Register<PdfViewer, double>(
            nameof(SidebarWidth),
            defaultValue: 210.0,
            coerce: static (_, v) => Math.Clamp(v, 140.0, 260.0));

    // -- IsToolbarVisible ---------------------------------------------------

    /// <summary>Defines the <see cref="IsToolbarVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsToolbarVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(IsToolbarVisible),
            defaultValue: true);

    // -- IsSidebarVisible ---------------------------------------------------

    /// <summary>Defines the <see cref="IsSidebarVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsSidebarVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(IsSidebarVisible),
            defaultValue: true);

    // -- IsMobileLayout -----------------------------------------------------

    private static readonly bool ForceMobileLayout = OperatingSystem.IsAndroid() || OperatingSystem.IsIOS();

    /// <summary>
    /// Defines the <see cref="IsMobileLayout"/> property. Defaults to <c>true</c> on Android and iOS.
    /// </summary>
    public static readonly StyledProperty<bool> IsMobileLayoutProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(IsMobileLayout),
            defaultValue: ForceMobileLayout);

    // -- ToolbarLayoutMode --------------------------------------------------

    /// <summary>Defines the <see cref="ToolbarLayoutMode"/> property.</summary>
    public static readonly StyledProperty<PdfToolbarLayoutMode> ToolbarLayoutModeProperty =
        AvaloniaProperty.Register<PdfViewer, PdfToolbarLayoutMode>(
            nameof(ToolbarLayoutMode),
            defaultValue: PdfToolbarLayoutMode.Auto);

    // -- HasOutline ---------------------------------------------------------

    /// <summary>Defines the <see cref="HasOutline"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> HasOutlineProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(
            nameof(HasOutline),
            o => o.HasOutline);

    // -- HasBookmarks -------------------------------------------------------

    /// <summary>Defines the <see cref="HasBookmarks"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> HasBookmarksProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(
            nameof(HasBookmarks),
            o => o.HasBookmarks);

    // -- HasDocument --------------------------------------------------------

    /// <summary>Defines the <see cref="HasDocument"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> HasDocumentProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(
            nameof(HasDocument),
            o => o.HasDocument);

    // -- ErrorMessage -------------------------------------------------------

    /// <summary>Defines the <see cref="ErrorMessage"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, string?> ErrorMessageProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, string?>(
            nameof(ErrorMessage),
            o => o.ErrorMessage);

    // -- SearchQuery --------------------------------------------------------

    /// <summary>Defines the <see cref="SearchQuery"/> property.</summary>
    public static readonly StyledProperty<string?> SearchQueryProperty =
        AvaloniaProperty.Register<PdfViewer, string?>(
            nameof(SearchQuery));

    // -- SearchResults -------------------------------------------------------

    /// <summary>Defines the <see cref="SearchResults"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, IReadOnlyList<PdfSearchResult>> SearchResultsProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, IReadOnlyList<PdfSearchResult>>(
            nameof(SearchResults),
            o => o.SearchResults);

    // -- ViewMode -----------------------------------------------------------

    /// <summary>Defines the <see cref="ViewMode"/> property.</summary>
    public static readonly StyledProperty<PdfViewMode> ViewModeProperty =
        AvaloniaProperty.Register<PdfViewer, PdfViewMode>(
            nameof(ViewMode),
            defaultValue: PdfViewMode.Continuous);

    // -- PageRenderBuffer ----------------------------------------------------

    /// <summary>Defines the <see cref="PageRenderBuffer"/> property.</summary>
    /// <remarks>
    /// Buffer (in viewports) the viewer uses to eagerly render pages outside the current viewport.
    /// Default <c>2</c>.
    /// </remarks>
    public static readonly StyledProperty<int> PageRenderBufferProperty =
        AvaloniaProperty.Register<PdfViewer, int>(
            nameof(PageRenderBuffer),
            defaultValue: 2,
            coerce: static (_, value) => Math.Clamp(value, 0, MaxPageRenderBuffer));

    // -- PageRetentionBuffer --------------------------------------------------

    /// <summary>Defines the <see cref="PageRetentionBuffer"/> property.</summary>
    /// <remarks>
    /// Buffer (in viewports) of already-rendered pages the viewer keeps in memory beyond the
    /// pre-render window. Default <c>4</c>.
    /// </remarks>
    public static readonly StyledProperty<int> PageRetentionBufferProperty =
        AvaloniaProperty.Register<PdfViewer, int>(
            nameof(PageRetentionBuffer),
            defaultValue: 4,
            coerce: static (_, value) => Math.Clamp(value, 0, MaxPageRetentionBuffer));

    // -- SelectedText --------------------------------------------------------

    /// <summary>Defines the <see cref="SelectedText"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, string?> SelectedTextProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, string?>(
            nameof(SelectedText),
            o => o.SelectedText);

    /// <summary>Defines the <see cref="AutoSave"/> property.</summary>
    public static readonly StyledProperty<bool> AutoSaveProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(AutoSave), defaultValue: false);

    /// <summary>Defines the <see cref="AnnotationMode"/> property.</summary>
    public static readonly StyledProperty<AnnotationMode> AnnotationModeProperty =
        AvaloniaProperty.Register<PdfViewer, AnnotationMode>(
            nameof(AnnotationMode), defaultValue: AnnotationMode.None);

    /// <summary>Defines the <see cref="SelectedShapeType"/> property.</summary>
    public static readonly StyledProperty<ShapeType> SelectedShapeTypeProperty =
        AvaloniaProperty.Register<PdfViewer, ShapeType>(
            nameof(SelectedShapeType), defaultValue: ShapeType.None);

    /// <summary>Defines the <see cref="HighlightColor"/> property (default translucent yellow).</summary>
    public static readonly StyledProperty<PdfAnnotationColor> HighlightColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(HighlightColor),
            defaultValue: new PdfAnnotationColor(250, 205, 90, 128));

    /// <summary>Defines the <see cref="UnderlineColor"/> property (default standard green).</summary>
    public static readonly StyledProperty<PdfAnnotationColor> UnderlineColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(UnderlineColor),
            defaultValue: new PdfAnnotationColor(0, 128, 0, 255));

    /// <summary>Defines the <see cref="StrikeoutColor"/> property (default standard red).</summary>
    public static readonly StyledProperty<PdfAnnotationColor> StrikeoutColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(StrikeoutColor),
            defaultValue: new PdfAnnotationColor(255, 0, 0, 255));

    /// <summary>Defines the <see cref="SquigglyColor"/> property (default standard blue).</summary>
    public static readonly StyledProperty<PdfAnnotationColor> SquigglyColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(SquigglyColor),
            defaultValue: new PdfAnnotationColor(0, 0, 255, 255));

    /// <summary>Defines the <see cref="ShapeFillColor"/> property (default opaque white).</summary>
    public static readonly StyledProperty<PdfAnnotationColor?> ShapeFillColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor?>(
            nameof(ShapeFillColor),
            defaultValue: new PdfAnnotationColor(255, 255, 255, 255));

    /// <summary>Defines the <see cref="ShapeStrokeColor"/> property (default opaque black).</summary>
    public static readonly StyledProperty<PdfAnnotationColor?> ShapeStrokeColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor?>(
            nameof(ShapeStrokeColor),
            defaultValue: new PdfAnnotationColor(0, 0, 0, 255));

    /// <summary>Defines the <see cref="ShapeStrokeWidth"/> property (in PDF user-space points); default 2 pt (clamped 0.5–20).</summary>
    public static readonly StyledProperty<float> ShapeStrokeWidthProperty =
        AvaloniaProperty.Register<PdfViewer, float>(
            nameof(ShapeStrokeWidth), defaultValue: 2f,
            coerce: static (_, v) => Math.Clamp(v, 0.5f, 20f));

    /// <summary>Defines the <see cref="NoteColor"/> property (default canary yellow).</summary>
    public static readonly StyledProperty<PdfAnnotationColor> NoteColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(NoteColor),
            defaultValue: new PdfAnnotationColor(255, 240, 154, 255));

    /// <summary>Defines the <see cref="DrawStrokeColor"/> property (default opaque red).</summary>
    public static readonly StyledProperty<PdfAnnotationColor> DrawStrokeColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(DrawStrokeColor),
            defaultValue: new PdfAnnotationColor(255, 0, 0, 255));

    /// <summary>Defines the <see cref="DrawStrokeWidth"/> property (default 2 pt, clamped 0.5–20).</summary>
    public static readonly StyledProperty<float> DrawStrokeWidthProperty =
        AvaloniaProperty.Register<PdfViewer, float>(
            nameof(DrawStrokeWidth), defaultValue: 2f,
            coerce: static (_, v) => Math.Clamp(v, 0.5f, 20f));

    /// <summary>Defines the <see cref="TextAnnotationFillColor"/> property. <c>null</c> means no fill.</summary>
    public static readonly StyledProperty<PdfAnnotationColor?> TextAnnotationFillColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor?>(
            nameof(TextAnnotationFillColor), defaultValue: null);

    /// <summary>Defines the <see cref="TextAnnotationStrokeColor"/> property. <c>null</c> means no border.</summary>
    public static readonly StyledProperty<PdfAnnotationColor?> TextAnnotationStrokeColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor?>(
            nameof(TextAnnotationStrokeColor), defaultValue: null);

    /// <summary>Defines the <see cref="TextAnnotationStrokeWidth"/> property (in PDF user-space points); default 1 pt (clamped 0.5–20).</summary>
    public static readonly StyledProperty<float> TextAnnotationStrokeWidthProperty =
        AvaloniaProperty.Register<PdfViewer, float>(
            nameof(TextAnnotationStrokeWidth), defaultValue: 1f,
            coerce: static (_, v) => Math.Clamp(v, 0.5f, 20f));

    /// <summary>
    /// Defines the <see cref="TextAnnotationTextColor"/> property — the text colour of free-text
    /// annotations. Default opaque black.
    /// </summary>
    public static readonly StyledProperty<PdfAnnotationColor> TextAnnotationTextColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor>(
            nameof(TextAnnotationTextColor),
            defaultValue: new PdfAnnotationColor(0, 0, 0, 255));

    /// <summary>Defines the <see cref="TextAnnotationFont"/> property (default <c>"Helvetica"</c>).</summary>
    public static readonly StyledProperty<string> TextAnnotationFontProperty =
        AvaloniaProperty.Register<PdfViewer, string>(
            nameof(TextAnnotationFont), defaultValue: "Helvetica");

    /// <summary>
    /// Defines the <see cref="TextAnnotationFontSize"/> property. Default <c>12</c>, clamped to <c>1..144</c>.
    /// </summary>
    public static readonly StyledProperty<float> TextAnnotationFontSizeProperty =
        AvaloniaProperty.Register<PdfViewer, float>(
            nameof(TextAnnotationFontSize), defaultValue: 12f,
            coerce: static (_, v) => Math.Clamp(v, 1f, 144f));

    /// <summary>Defines the <see cref="TextAnnotationFontAttributes"/> property. Default none.</summary>
    public static readonly StyledProperty<FontAttributes> TextAnnotationFontAttributesProperty =
        AvaloniaProperty.Register<PdfViewer, FontAttributes>(
            nameof(TextAnnotationFontAttributes),
            defaultValue: FontAttributes.None);

    /// <summary>
    /// Defines the <see cref="TextAnnotationTextAlign"/> property — paragraph alignment of
    /// free-text annotations. Default centered.
    /// </summary>
    public static readonly StyledProperty<TextAnnotationAlignment> TextAnnotationTextAlignProperty =
        AvaloniaProperty.Register<PdfViewer, TextAnnotationAlignment>(
            nameof(TextAnnotationTextAlign),
            defaultValue: TextAnnotationAlignment.Center);

    /// <summary>Defines the <see cref="IsMoreOptionsVisible"/> property.</summary>
    public static readonly StyledProperty<bool> IsMoreOptionsVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsMoreOptionsVisible), defaultValue: true);

    /// <summary>Defines the <see cref="Strings"/> property.</summary>
    public static readonly StyledProperty<PdfViewerStrings> StringsProperty =
        AvaloniaProperty.Register<PdfViewer, PdfViewerStrings>(
            nameof(Strings),
            defaultValue: PdfViewerStrings.Default,
            coerce: static (_, v) => v ?? PdfViewerStrings.Default);

    /// <summary>Defines the <see cref="MaxRenderScale"/> property.</summary>
    public static readonly StyledProperty<double> MaxRenderScaleProperty =
        AvaloniaProperty.Register<PdfViewer, double>(
            nameof(MaxRenderScale), defaultValue: 2.0, coerce: static (_, v) => Math.Clamp(v, 1.0, 4.0));

    /// <summary>Defines the <see cref="SearchMatchCase"/> property.</summary>
    public static readonly StyledProperty<bool> SearchMatchCaseProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(SearchMatchCase), defaultValue: false);

    /// <summary>Defines the <see cref="SearchMatchWholeWord"/> property.</summary>
    public static readonly StyledProperty<bool> SearchMatchWholeWordProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(SearchMatchWholeWord), defaultValue: false);

    /// <summary>Defines the <see cref="SidebarSelectionBrush"/> property.</summary>
    public static readonly StyledProperty<IBrush?> SidebarSelectionBrushProperty =
        AvaloniaProperty.Register<PdfViewer, IBrush?>(nameof(SidebarSelectionBrush));

    /// <summary>Defines the <see cref="IsTableOfContentsEnabled"/> property.</summary>
    public static readonly StyledProperty<bool> IsTableOfContentsEnabledProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(IsTableOfContentsEnabled), defaultValue: true);

    /// <summary>Defines the <see cref="IsBookmarksEnabled"/> property.</summary>
    public static readonly StyledProperty<bool> IsBookmarksEnabledProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(IsBookmarksEnabled), defaultValue: true);

    /// <summary>Defines the <see cref="SidebarPlacement"/> property.</summary>
    public static readonly StyledProperty<SidebarPlacement> SidebarPlacementProperty =
        AvaloniaProperty.Register<PdfViewer, SidebarPlacement>(
            nameof(SidebarPlacement), defaultValue: SidebarPlacement.Auto);

    // -- Stamp tool --------------------------------------------------------

    /// <summary>
    /// Built-in stamp labels offered when <see cref="StampLabels"/> is left at its default.
    /// </summary>
    public static readonly IReadOnlyList<string> DefaultStampLabels = new[]
    {
        "Approved", "Not Approved", "Draft", "Final", "Confidential", "Top Secret",
        "For Comment", "For Public Release", "Not For Public Release", "Experimental", "Expired",
        "As Is", "Sold", "Departmental", "Received", "Reviewed", "Completed", "Void", "Paid", "Copy",
    };

    /// <summary>
    /// Defines the <see cref="IsStampToolVisible"/> property — shows or hides the toolbar's stamp entry.
    /// </summary>
    public static readonly StyledProperty<bool> IsStampToolVisibleProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IsStampToolVisible), defaultValue: true);

    /// <summary>
    /// Defines the <see cref="StampLabels"/> property — the labels offered by the stamp dropdown.
    /// Default <see cref="DefaultStampLabels"/>.
    /// </summary>
    public static readonly StyledProperty<IReadOnlyList<string>> StampLabelsProperty =
        AvaloniaProperty.Register<PdfViewer, IReadOnlyList<string>>(
            nameof(StampLabels), defaultValue: DefaultStampLabels);

    /// <summary>
    /// Defines the <see cref="StampColor"/> property. <c>null</c> (the default) lets the user pick per stamp.
    /// </summary>
    public static readonly StyledProperty<PdfAnnotationColor?> StampColorProperty =
        AvaloniaProperty.Register<PdfViewer, PdfAnnotationColor?>(
            nameof(StampColor), defaultValue: null);

    /// <summary>
    /// Defines the <see cref="StampStyle"/> property — the layout style of stamps emitted by the
    /// stamp dropdown. Default <see cref="PdfStampStyle.Classic"/>.
    /// </summary>
    public static readonly StyledProperty<PdfStampStyle> StampStyleProperty =
        AvaloniaProperty.Register<PdfViewer, PdfStampStyle>(
            nameof(StampStyle), defaultValue: PdfStampStyle.Classic);

    /// <summary>
    /// Defines the <see cref="IncludeStampDate"/> property — whether stamps include a date line.
    /// </summary>
    public static readonly StyledProperty<bool> IncludeStampDateProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(nameof(IncludeStampDate), defaultValue: false);

    /// <summary>
    /// Defines the <see cref="StampDateFormat"/> property — the date format of the stamp's date line.
    /// </summary>
    public static readonly StyledProperty<string> StampDateFormatProperty =
        AvaloniaProperty.Register<PdfViewer, string>(nameof(StampDateFormat), defaultValue: DefaultStampDateFormat);

    // -- Palettes ----------------------------------------------------------

    /// <summary>Fixed seven-swatch grey palette shown under the colour pickers.</summary>
    private static readonly Color[] colorSwatches =
    {
        Color.FromRgb(0, 0, 0),
        Color.FromRgb(64, 64, 64),
        Color.FromRgb(128, 128, 128),
        Color.FromRgb(191, 191, 191),
        Color.FromRgb(222, 222, 222),
        Color.FromRgb(237, 237, 237),
        Color.FromRgb(255, 255, 255),
    };

    /// <summary>Lighter / deeper colour pairs shown in the colour popup.</summary>
    private static readonly (Color Lighter, Color Deeper)[] colorPairSwatches =
    {
        (Color.FromRgb(255, 128, 128), Color.FromRgb(204, 0, 0)),
        (Color.FromRgb(255, 191, 128), Color.FromRgb(204, 102, 0)),
        (Color.FromRgb(255, 235, 128), Color.FromRgb(204, 163, 0)),
        (Color.FromRgb(128, 224, 128), Color.FromRgb(0, 153, 0)),
        (Color.FromRgb(128, 191, 255), Color.FromRgb(0, 102, 204)),
        (Color.FromRgb(192, 128, 255), Color.FromRgb(102, 0, 204)),
        (Color.FromRgb(255, 128, 255), Color.FromRgb(204, 0, 204)),
    };

    /// <summary>Lighter / deeper colour pairs of the text-colour palette.</summary>
    private static readonly (Color Lighter, Color Deeper)[] textColorPairs =
    {
        (Color.FromRgb(255, 243, 137), Color.FromRgb(255, 238, 0)),
        (Color.FromRgb(255, 202, 142), Color.FromRgb(255, 166, 0)),
        (Color.FromRgb(150, 255, 145), Color.FromRgb(177, 238, 0)),
        (Color.FromRgb(152, 220, 255), Color.FromRgb(0, 174, 255)),
        (Color.FromRgb(238, 189, 255), Color.FromRgb(218, 110, 255)),
        (Color.FromRgb(255, 158, 207), Color.FromRgb(255, 42, 145)),
        (Color.FromRgb(255, 164, 164), Color.FromRgb(255, 34, 34)),
    };

    // Opaque light-grey brush created once and shared as a single object by every viewer.
    // SolidColorBrush is mutable, so changing its Color or Opacity at run time would restyle every
    // instance that uses it.
    private static readonly SolidColorBrush defaultBorderBrush = new(Color.FromRgb(208, 208, 208), 1.0);
    // Black with alpha 20 of 255, about 8 % coverage, which gives a faint outline. The separate
    // Opacity argument of 1.0 does not fade it any further.
    private static readonly SolidColorBrush previewBorderBrush = new(Color.FromArgb(20, 0, 0, 0), 1.0);

    // Drop-down arrow geometry, parsed once at type initialization and shared by all instances,
    // like the icon geometries above.
    private static readonly Geometry DropDownArrowGeometry = Geometry.Parse(
        "M4.646 1.646a.5.5 0 0 1 .708 0l6 6a.5.5 0 0 1 0 .708l-6 6a.5.5 0 0 1-.708-.708L10.293 8 4.646 2.354a.5.5 0 0 1 0-.708z");

    // -- Styled properties --------------------------------------------------

    /// <summary>Defines the <see cref="ActiveTool"/> property.</summary>
    public static readonly StyledProperty<PdfViewerTool> ActiveToolProperty =
        AvaloniaProperty.Register<PdfViewer, PdfViewerTool>(nameof(ActiveTool), defaultValue: PdfViewerTool.None);

    // -- Undo stack ---------------------------------------------------------

    private static readonly HashSet<OperationCode> TransientKinds = new()
    {
        OperationCode.Code9, OperationCode.Code10, OperationCode.Code11, OperationCode.Code12,
    };

    /// <summary>Defines the <see cref="MaxRedactionUndoSteps"/> property.</summary>
    public static readonly StyledProperty<int> MaxRedactionUndoStepsProperty =
        AvaloniaProperty.Register<PdfViewer, int>(
            nameof(MaxRedactionUndoSteps), defaultValue: MaxPageRenderBuffer,
            coerce: static (_, v) => Math.Clamp(v, 0, MaxRedactionUndoStepsLimit));

    /// <summary>Defines the <see cref="IsRedactionUndoEnabled"/> property.</summary>
    public static readonly StyledProperty<bool> IsRedactionUndoEnabledProperty =
        AvaloniaProperty.Register<PdfViewer, bool>(
            nameof(IsRedactionUndoEnabled), defaultValue: true);

    /// <summary>Defines the <see cref="MaxUndoSteps"/> property.</summary>
    public static readonly StyledProperty<int> MaxUndoStepsProperty =
        AvaloniaProperty.Register<PdfViewer, int>(
            nameof(MaxUndoSteps), defaultValue: MaxRedactionUndoStepsLimit,
            coerce: static (_, v) => Math.Clamp(v, 0, MaxUndoStepsLimit));

    /// <summary>Defines the <see cref="CanUndo"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> CanUndoProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(nameof(CanUndo), o => o.CanUndo);

    /// <summary>Defines the <see cref="CanRedo"/> read-only property.</summary>
    public static readonly DirectProperty<PdfViewer, bool> CanRedoProperty =
        AvaloniaProperty.RegisterDirect<PdfViewer, bool>(nameof(CanRedo), o => o.CanRedo);

    // Runs once per process, before the first use of PdfViewer, after every static field
    // initializer above has run. If it throws, callers see a TypeInitializationException wrapping
    // the LicenseException, and every later touch of the type in that process fails the same way,
    // so no viewer can be created. The license gate comes before any class handler is attached, so
    // handlers are registered only when it passes.
    static PdfViewer()
    {
        // Product identifier matched against each entitlement's ProductId with ordinary string
        // equality, so case and spelling must match exactly. The same value is passed to
        // CheckProduct and used in the product-specific error message.
        const string appid = "Avalonia.Controls.PdfViewer";
        // A fixed instant built from a Unix-seconds constant instead of the current clock.
        // CheckBuildDate therefore receives the same value on every run and on every machine.
        var now = DateTimeOffset.FromUnixTimeSeconds(1789344000L);
        // Gathers the installed license records. The collection is first tested only for emptiness
        // and is then filtered by product below.
        var licenses = LicenseRecord.FindInstalled(null);
        // With no records at all, the generic no-license message is thrown before any product
        // matching is tried.
        if (licenses.Count == 0)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.CommercialControlNoLicense);
        }

        // Sorts newest first by IssuedAt, treating a missing date as DateTimeOffset.MinValue so
        // that undated records sort last, then takes the first record with an entitlement for
        // appid. A newer record that lacks the product is skipped in favour of an older one that
        // has it. For example, with record A issued later without the product and record B issued
        // earlier with it, B is chosen.
        var license = licenses
            .OrderByDescending(static l => l.IssuedAt ?? DateTimeOffset.MinValue)
            .FirstOrDefault(l => l.Entitlements.Any(p => p.ProductId == appid));
        // Records exist, but none carries an entitlement for this product id, so the
        // product-specific message naming appid is thrown instead of the generic one.
        if (license is null)
        {
            throw new LicenseException(CynoNor.Licensing.Strings.ProductLimits(appid));
        }

        // Only the chosen record is checked: build date first, then product. Either check may
        // throw, and the record is marked verified only after both have returned.
        license.CheckBuildDate(now);
        license.CheckProduct(appid);
        license.MarkVerifiedEmbedded(true, false);

        // Overrides Focusable's default for this type only, so a PdfViewer can take keyboard focus
        // without the template or caller opting in. Setting Focusable explicitly on an instance
        // still wins over this default.
        FocusableProperty.OverrideDefaultValue<PdfViewer>(true);

        // Each AddClassHandler call runs once for the type and then fires for every PdfViewer
        // whenever that property's effective value changes, passing the affected instance as x.
        // Because there is no per-instance subscription, nothing needs unhooking when a viewer is
        // discarded. A new Source value goes to OnSourceChanged.
        SourceProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.OnSourceChanged());
        // Replacing the print service, including clearing it to null, runs ResetViewState on that
        // viewer.
        PrintServiceProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ResetViewState());
        // The share service follows the same path as the print service, so swapping either one has
        // the same effect on view state.
        ShareServiceProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ResetViewState());
        // The five command-visibility flags and AllowDocumentSaving all feed one method, so the
        // file and print/share commands are recomputed together whichever flag changed. A new
        // command flag needs its own registration here to take part.
        IsPrintVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateCommandVisibility());
        IsShareVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateCommandVisibility());
        IsOpenVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateCommandVisibility());
        IsSaveVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateCommandVisibility());
        IsSaveAsVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateCommandVisibility());
        // AllowDocumentSaving joins the same refresh, so turning saving off recomputes command
        // visibility even when none of the IsSave flags changed.
        AllowDocumentSavingProperty.Changed.AddClassHandler<PdfViewer>((x,_) => x.UpdateCommandVisibility());

        // ApplyZoom receives both the previous and the new coerced zoom. The casts unbox the
        // doubles carried in the event arguments, and for a StyledProperty<double> both values are
        // always present. For example, a request of 8 over an old value of 1.0 arrives as old 1.0,
        // new 5.0 under the default bounds.
        ZoomLevelProperty.Changed.AddClassHandler<PdfViewer>((x, e) => x.ApplyZoom((double)e.OldValue!, (double)e.NewValue!));
        // Any effective page change runs UpdatePageState, including a change produced by coercion.
        // Assigning the value already stored raises no change and so no update.
        CurrentPageProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdatePageState());
        // Typing in the search box does not search right away. Each change to the query restarts a
        // debounce timer, so a burst of keystrokes leads to one search once input pauses.
        SearchQueryProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
        {
            x.RestartSearchDebounce();
        });
        // The match-case option skips the debounce and reapplies the search at once, since it
        // changes with a single toggle rather than a stream of keystrokes.
        SearchMatchCaseProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ReapplySearch());
        // Whole-word matching shares the immediate re-search path with match-case, so both options
        // take effect as soon as they flip.
        SearchMatchWholeWordProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ReapplySearch());
        // Switching view mode triggers a full reload rather than a relayout. The handler delegate
        // is synchronous, so the task is not awaited and is handed to ObserveTaskFaults together
        // with a label string.
        ViewModeProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
        {
            // Because this call is fire-and-forget, the property change returns before the reload
            // finishes, and a second mode change can start another reload while the first is still
            // running.
            TaskExtensions.ObserveTaskFaults(x.ReloadAsync(), ".cctor");
        });
        // Both page buffers restart continuous rendering, so a new pre-render or retention window
        // takes effect at once. The value seen here is already clamped to 0..MaxPageRenderBuffer;
        // a request of -1 arrives as 0.
        PageRenderBufferProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.StartContinuousRender());
        // The retention buffer follows the same path, after clamping to 0..MaxPageRetentionBuffer.
        // Changing either buffer restarts the same render pass.
        PageRetentionBufferProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.StartContinuousRender());
        // A new sidebar mode, such as thumbnails versus another panel, rebuilds the sidebar
        // content through RefreshSidebar.
        SidebarModeProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.RefreshSidebar());
        // A change of annotation mode is routed to its own handler, separate from the ActiveTool
        // path further down.
        AnnotationModeProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.OnAnnotationModeChanged());
        // Hiding or showing the sidebar runs two steps in a fixed order: first the sidebar's own
        // visibility, then the content margin.
        IsSidebarVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
        {
            x.UpdateSidebarVisibility();
            x.UpdateContentMargin();
        });
        // The width arrives already clamped to 140..260, so dragging to 300 delivers 260 and
        // dragging to 100 delivers 140. A repeat request that coerces to the stored width raises
        // no change, and the handler does not run again.
        SidebarWidthProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.HandleSidebarWidthChanged());
        // A new selection brush, including null, refreshes the selection resources on that
        // instance.
        SidebarSelectionBrushProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSelectionResources());
        // Toggling bookmark indicators redraws them through UpdateBookmarkIndicators.
        ShowBookmarkIndicatorsProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateBookmarkIndicators());
        // The table-of-contents and bookmarks enable flags share one handler, so toggling either
        // one re-runs ValidateSidebarMode.
        IsTableOfContentsEnabledProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ValidateSidebarMode());
        IsBookmarksEnabledProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ValidateSidebarMode());
        // Placement changes go straight to the content-margin recalculation. That method is also
        // reached from sidebar visibility and mobile-layout changes.
        SidebarPlacementProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateContentMargin());
        // The render scale is clamped to 1..4 before this handler runs, so a request of 6 arrives
        // as 4. It then starts a fire-and-forget ScrollAndRenderAsync(0), with faults observed the
        // same way as the reload above.
        MaxRenderScaleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => TaskExtensions.ObserveTaskFaults(x.ScrollAndRenderAsync(0), ".cctor"));
        // The undo limit is clamped to 0..MaxUndoStepsLimit first, then pushed to the undo history
        // by SyncUndoLimit. A request of -5 arrives as 0.
        MaxUndoStepsProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.SyncUndoLimit());
        // The redaction undo limit is clamped to 0..MaxRedactionUndoStepsLimit and synced through
        // a separate method, so the two histories keep independent caps.
        MaxRedactionUndoStepsProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.SyncRedactionUndoLimit());
        // Of the text-annotation styling properties, only the text colour has a handler here.
        // Changes to font, size, attributes or alignment do not resynchronise the formatting
        // controls from this registration.
        TextAnnotationTextColorProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.SyncTextFormatControls());
        // A new shape type runs two updates in a fixed order: load state first, then the active
        // tool.
        SelectedShapeTypeProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
        {
            x.UpdateLoadState();
            x.UpdateActiveTool();
        });
        // Every effective change of ActiveTool, whether from the toolbar or from code, is applied
        // through ApplyActiveTool.
        ActiveToolProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.ApplyActiveTool());
        // Strings is coerced so that null becomes PdfViewerStrings.Default. Assigning null while
        // Default is already stored therefore raises no change and no Refresh.
        StringsProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.Refresh());
        // The default is true on Android and iOS, computed once into ForceMobileLayout at type
        // initialization. Changing the property afterwards runs three updates in a fixed order:
        // pseudo-classes, the overflow host, then the content margin.
        IsMobileLayoutProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
        {
            x.UpdatePseudoClasses();
            x.UpdateOverflowHost();
            x.UpdateContentMargin();
        });

        // Bounds changes on every resize, including each step of a window drag, so
        // UpdateLayoutMode runs often and should stay inexpensive. ToolbarLayoutMode changes reach
        // the same method below.
        BoundsProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateLayoutMode());
        // All eleven tool-visibility flags, from highlight through redact and including stamp,
        // feed UpdateSeparatorVisibility. Hiding or showing any single tool recomputes the toolbar
        // separators, and a new tool flag needs its own line here.
        IsHighlightToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsUnderlineToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsSquigglyToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsStrikethroughToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsDrawToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsTextToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsShapeToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsStampToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsNoteToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsLinkToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        IsRedactToolVisibleProperty.Changed.AddClassHandler<PdfViewer>((x, _) => x.UpdateSeparatorVisibility());
        // An explicit toolbar layout mode re-runs the same layout decision as a size change, so
        // switching the mode is applied even when the bounds stay the same.
        ToolbarLayoutModeProperty.Changed.AddClassHandler<PdfViewer>((x, _) =>
        {
            x.UpdateLayoutMode();
        });

        // Called last, after the license check has passed and every property handler above is
        // attached, so it never runs for an unlicensed type.
        RegisterClassHandlers();
    }
}
