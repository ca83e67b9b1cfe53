/*
 * Declares the state of a templated PDF viewer control: the named template parts it expects, the
 * pseudo-classes it can set for styling, and the per-instance fields that hold control references,
 * document and rendering data, annotation-editing values, commands, timers and cancellation
 * sources. The TemplatePart attributes pair each PART_ name with a control type, and only
 * PART_PagesContainer and PART_ScrollViewer are marked IsRequired, so a template may leave out any
 * of the others. The public string constants repeat, one for one, the thirteen names given in the
 * PseudoClasses attribute, so code and styles can share one spelling. Apart from the one static
 * file-type descriptor, nothing here is built when the control is constructed; every reference
 * starts empty until something assigns it.
 */
using Avalonia.Animation;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Pdf.Services;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Path = Avalonia.Controls.Shapes.Path;
using Avalonia.Input;
using Avalonia.Layout;
using Avalonia.Logging;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Threading;
using System;
using System.Collections.Generic;
using System.Threading;
using System.Threading.Tasks;

namespace Avalonia.Controls
{
    /// <summary>
    /// PDF viewer control.
    /// </summary>
    [TemplatePart("PART_AddBookmarkButton", typeof(Button))]
    [TemplatePart("PART_BookmarksList", typeof(ListBox))]
    [TemplatePart("PART_BorderSizeDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ContinuousScrollItem", typeof(ToggleButton))]
    [TemplatePart("PART_SinglePageMenuItem", typeof(ToggleButton))]
    [TemplatePart("PART_TwoPagesMenuItem", typeof(ToggleButton))]
    [TemplatePart("PART_OpenMenuItem", typeof(Button))]
    [TemplatePart("PART_SaveAsMenuItem", typeof(Button))]
    [TemplatePart("PART_SaveMenuItem", typeof(Button))]
    [TemplatePart("PART_PrintMenuItem", typeof(Button))]
    [TemplatePart("PART_ShareMenuItem", typeof(Button))]
    [TemplatePart("PART_FileSeparator", typeof(Control))]
    [TemplatePart("PART_PrintShareSeparator", typeof(Control))]
    [TemplatePart("PART_FormatSeparator", typeof(Control))]
    [TemplatePart("PART_MoreOptionsSeparator", typeof(Control))]
    [TemplatePart("PART_FileSection", typeof(Control))]
    [TemplatePart("PART_PrintShareSection", typeof(Control))]
    [TemplatePart("PART_CenterToolbar", typeof(Pdf.Controls.OverflowToolbarPanel))]
    [TemplatePart("PART_RightCluster", typeof(StackPanel))]
    [TemplatePart("PART_ToolbarOverflowStack", typeof(StackPanel))]
    [TemplatePart("PART_OverflowButton", typeof(DropDownButton))]
    [TemplatePart("PART_DrawButton", typeof(ToggleButton))]
    [TemplatePart("PART_ColorFooterRow", typeof(Grid))]
    [TemplatePart("PART_ColorIndicator", typeof(Border))]
    [TemplatePart("PART_HexSeparator", typeof(Border))]
    [TemplatePart("PART_NoColorButton", typeof(Button))]
    [TemplatePart("PART_ColorSwatchSeparator", typeof(Border))]
    [TemplatePart("PART_ColorPickerDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ColorSwatchPanel", typeof(WrapPanel))]
    [TemplatePart("PART_ColorIndicatorNoColorLine", typeof(Line))]
    [TemplatePart("PART_ErrorBannerDismissButton", typeof(Button))]
    [TemplatePart("PART_ErrorDismissButton", typeof(Button))]
    [TemplatePart("PART_FillModeIndicator", typeof(Border))]
    [TemplatePart("PART_FillNoColorLine", typeof(Line))]
    [TemplatePart("PART_FillTabButton", typeof(Button))]
    [TemplatePart("PART_GoToPageBackdrop", typeof(Border))]
    [TemplatePart("PART_GoToPageCancelButton", typeof(Button))]
    [TemplatePart("PART_GoToPageOkButton", typeof(Button))]
    [TemplatePart("PART_GoToPageOverlay", typeof(Panel))]
    [TemplatePart("PART_GoToPageRangeLabel", typeof(TextBlock))]
    [TemplatePart("PART_GoToPageTextBox", typeof(TextBox))]
    [TemplatePart("PART_HexColorInput", typeof(TextBox))]
    [TemplatePart("PART_HighlightButton", typeof(ToggleButton))]
    [TemplatePart("PART_LinkButton", typeof(ToggleButton))]
    [TemplatePart("PART_MobilePinnedHost", typeof(Panel))]
    [TemplatePart("PART_MobileScrollLeftHint", typeof(Control))]
    [TemplatePart("PART_MobileScrollRightHint", typeof(Control))]
    [TemplatePart("PART_MobileToolbarHost", typeof(Panel))]
    [TemplatePart("PART_MobileToolbarScroll", typeof(ScrollViewer))]
    [TemplatePart("PART_MoreOptionsDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_NoteButton", typeof(ToggleButton))]
    [TemplatePart("PART_OutlineTreeView", typeof(TreeView))]
    [TemplatePart("PART_PageNumberTextBox", typeof(TextBox))]
    [TemplatePart("PART_PasswordBackdrop", typeof(Border))]
    [TemplatePart("PART_PasswordCancelButton", typeof(Button))]
    [TemplatePart("PART_PasswordErrorLabel", typeof(TextBlock))]
    [TemplatePart("PART_PasswordOkButton", typeof(Button))]
    [TemplatePart("PART_PasswordOverlay", typeof(Panel))]
    [TemplatePart("PART_PasswordTextBox", typeof(TextBox))]
    [TemplatePart("PART_RedactButton", typeof(ToggleButton))]
    [TemplatePart("PART_SearchClearButton", typeof(Button))]
    [TemplatePart("PART_SearchCloseButton", typeof(Button))]
    [TemplatePart("PART_SearchNextButton", typeof(Button))]
    [TemplatePart("PART_SearchPrevButton", typeof(Button))]
    [TemplatePart("PART_SearchMatchCaseToggle", typeof(ToggleButton))]
    [TemplatePart("PART_SearchWholeWordToggle", typeof(ToggleButton))]
    [TemplatePart("PART_SearchResultCount", typeof(TextBlock))]
    [TemplatePart("PART_SearchTextBox", typeof(TextBox))]
    [TemplatePart("PART_SearchCluster", typeof(Control))]
    [TemplatePart("PART_SearchToggleButton", typeof(Button))]
    [TemplatePart("PART_ShapeArrowItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeCircleItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ShapeLineItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapePolygonItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeRectangleItem", typeof(ToggleButton))]
    [TemplatePart("PART_ShapeStarItem", typeof(ToggleButton))]
    [TemplatePart("PART_SidebarBookmarksTab", typeof(Button))]
    [TemplatePart("PART_SidebarCollapseButton", typeof(Button))]
    [TemplatePart("PART_SidebarExpandButton", typeof(Button))]
    [TemplatePart("PART_SidebarPanel", typeof(Border))]
    [TemplatePart("PART_SidebarResizeGrip", typeof(Border))]
    [TemplatePart("PART_SidebarThumbnailsTab", typeof(Button))]
    [TemplatePart("PART_SidebarTocTab", typeof(Button))]
    [TemplatePart("PART_StampList", typeof(StackPanel))]
    [TemplatePart("PART_StampDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_StampStyleBar", typeof(StackPanel))]
    [TemplatePart("PART_StampDateToggle", typeof(CheckBox))]
    [TemplatePart("PART_StrikethroughButton", typeof(ToggleButton))]
    [TemplatePart("PART_StrokeModeIndicator", typeof(Border))]
    [TemplatePart("PART_StrokeNoColorLine", typeof(Line))]
    [TemplatePart("PART_StrokePreviewPath", typeof(Path))]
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
    [TemplatePart("PART_UnderlineButton", typeof(ToggleButton))]
    [TemplatePart("PART_Zoom100Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom25Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom50Item", typeof(MenuItem))]
    [TemplatePart("PART_Zoom75Item", typeof(MenuItem))]
    [TemplatePart("PART_ZoomDropDown", typeof(DropDownButton))]
    [TemplatePart("PART_ZoomFitPageItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomFitWidthItem", typeof(MenuItem))]
    [TemplatePart("PART_ZoomInItem", typeof(MenuItem))]
    [TemplatePart("PART_PagesContainer", typeof(ItemsControl), IsRequired = true)]
    [TemplatePart("PART_TopToolbarCenterHost", typeof(Panel))]
    [TemplatePart("PART_ZoomLabel", typeof(TextBlock))]
    [TemplatePart("PART_ZoomOutItem", typeof(MenuItem))]
    [TemplatePart("PART_CollapsedSidebar", typeof(Border))]
    [TemplatePart("PART_CustomZoomBackdrop", typeof(Border))]
    [TemplatePart("PART_CustomZoomCancelButton", typeof(Button))]
    [TemplatePart("PART_CustomZoomOkButton", typeof(Button))]
    [TemplatePart("PART_CustomZoomOverlay", typeof(Panel))]
    [TemplatePart("PART_CustomZoomTextBox", typeof(TextBox))]
    [TemplatePart("PART_ScrollViewer", typeof(ScrollViewer), IsRequired = true)]
    [PseudoClasses(":has-document", ":loading", ":error", ":read-only", ":annotating", ":sidebar-open", ":mobile", ":text-selected", ":shape-selected", ":form-field-focused", ":editing-text", ":narrow", ":search-open")]
    public partial class PdfViewer : TemplatedControl
    {
        // No instance field in this list has an initializer, so each starts at its language
        // default: null for every nullable reference such as the ToggleButton, Grid and Task
        // fields, false for each bool, zero for each int, float and double, and zero coordinates
        // for the Point and Vector structs. Every PdfViewer instance gets its own copy of all of
        // them.
        private bool isBusy;
        // A DispatcherTimer raises its Tick on the UI dispatcher thread, so a handler can touch
        // controls directly. This field stays null until a timer is stored, so starting or
        // stopping it needs a null check first.
        private DispatcherTimer? renderTimer;
        private bool isScrollPending;
        private bool isAnnotationDrawing;
        // This is one of several SelectionHighlightCanvas? fields; the others are dragPage,
        // currentPage, dragOverlay, selectionDragPage, activePage and editingPage. Each is a
        // separate reference, so assigning or clearing one leaves all the others as they were.
        private SelectionHighlightCanvas? drawingPage;
        private InkAnnotationControl? drawingTool;
        private Grid? overlayHost;
        private ToggleButton? DrawToggle;
        private bool isDragging;
        private SelectionHighlightCanvas? dragPage;
        private FloatExtent dragStartPoint;
        // Point is an Avalonia struct with double X and Y, so this field holds a copied pair of
        // coordinates. It is not a reference to a live position, and later pointer movement does
        // not change it.
        private Point dragStartScreen;
        private ShapeAnnotation? activeShape;
        private Grid? annotationHost;
        private ShapeAdorner? activeFrame;
        private LineAdornerControl? activeOutline;
        private Grid? adornerHost;
        private SelectionHighlightCanvas? currentPage;
        private OperationCode annotationMode;
        private bool isDraggingAdorner;
        private bool isDrawing;
        private Point drawStartPoint;
        private PdfAnnotationColor? editStrokeColor;
        private PdfAnnotationColor? editFillColor;
        // This is a float and starts at 0, so a width read before any assignment is zero rather
        // than some visible stroke.
        private float strokeWidth;
        private bool hasArrowHead;
        private double lastZoomValue;
        private double cornerRadius;
        private bool isTextSelecting;
        private bool isEditorBusy;
        // This is a list of lists. The outer list may hold several separate sequences, and each is
        // an ordered read-only list of FloatExtent points. Null and an empty outer list are
        // distinct states: null means no sequence set is stored, while an empty list means a
        // stored set with no sequences.
        private IReadOnlyList<IReadOnlyList<FloatExtent>>? pathPoints;
        private FloatRect annotationRect;
        private string? annotationText;
        private string? editorFontFamily;
        // This starts at 0 under the float default, so it cannot tell "never set" apart from an
        // explicit zero.
        private float fontSizeOverride;
        private FontAttributes fontAttributesOverride;
        private TextAnnotationAlignment textAlignment;
        private PdfAnnotationColor? textColor;
        private TextBox? textEditor;
        private Grid? annotationLayer;
        private bool isAnnotating;
        private ShapeAnnotation? annotationMenu;
        private InkAnnotationControl? currentMarkup;
        private Grid? previewHost;
        private double overlayX;
        private double halfStrokeWidth;
        private ToggleButton? highlightButton;
        private ToggleButton? strikeoutButton;
        private ToggleButton? squigglyButton;
        private ToggleButton? noteButton;
        private ToggleButton? drawButton;
        private bool isSyncingToggles;
        // This is a separate field from noteButton, although both are typed ToggleButton?. C#
        // field names are case-sensitive and each field holds its own reference, so assigning one
        // leaves the other unchanged. The same holds for DrawToggle and drawButton.
        private ToggleButton? NoteToggle;
        private ToggleButton? LinkToggle;
        private DropDownButton? shapeDropDown;
        private Geometry? shapeIconGeometry;
        private ToggleButton? LineShapeToggle;
        private ToggleButton? RectangleShapeToggle;
        private ToggleButton? CircleShapeToggle;
        private ToggleButton? ArrowShapeToggle;
        private ToggleButton? PolygonShapeToggle;
        private ToggleButton? StarShapeToggle;
        private bool isShapeSelecting;
        private PdfAnnotationColor? shapeFillColor;
        private bool hasShapeStroke;
        private DropDownButton? ExtraDropDown;
        private ComboBox? fontComboBox;
        private ComboBox? fontSizeComboBox;
        private ToggleButton? boldToggle;
        private ToggleButton? italicToggle;
        private ToggleButton? underlineToggle;
        private ToggleButton? alignLeftToggle;
        private ToggleButton? alignCenterToggle;
        private ToggleButton? alignRightToggle;
        private Border? colorIndicator;
        private Button? textColorButton;
        private Border? fillIndicator;
        private Carousel? formatCarousel;
        private Button? colorBackButton;
        private WrapPanel? textColorSwatchPanel;
        private TextBox? textColorHexInput;
        private FontAttributes selectedFontAttributes;
        private TextAnnotationAlignment selectedAlignment;
        private FontAttributes pendingFontAttributes;
        private AnnotationStateSlot? currentLoadState;
        private bool isTextStyleOpen;
        private ToggleButton? TextToggle;
        private DropDownButton? ColorDropDown;
        private Slider? strokeWidthSlider;
        private TextBlock? strokeWidthLabel;
        private Path? strokePreviewPath;
        private bool isStrokePreviewVisible;
        private DropDownButton? AnnotationDropDown;
        private Border? dualColorPreview;
        private Line? dualColorNoColorLine;
        private Button? saveButton;
        private Button? saveAsButton;
        private Button? noColorButton;
        private Border? primaryColorPreview;
        private Line? fillNoColorLine;
        private Border? secondaryColorPreview;
        private Line? colorIndicatorLine;
        private WrapPanel? colorSwatchPanel;
        private Border? hexSeparator;
        private TextBox? hexColorInput;
        private Border? passwordBackdrop;
        private Grid? footerGrid;
        // Because this is internal, code anywhere in this assembly can see it. As a const, its
        // value 5.0 is copied into each use at compile time.
        internal const double DefaultOverlayInset = 5.0;
        // A public const value is baked into every assembly that reads it when that assembly is
        // compiled. Changing 100.0 here does not reach a consumer that was already built until
        // that consumer is rebuilt. The same applies to every public const in this class.
        public const double MaxZoomLimit = 100.0;
        private bool isDirtyState;
        private IPrintService? printService;
        private bool isPrintAvailable;
        private IShareService? shareService;
        private bool isShareAvailable;
        // Because this is static readonly, one descriptor is built with the type and shared by
        // every viewer. It describes PDF files three ways: a "*.pdf" glob, the application/pdf
        // MIME type and an Apple uniform type identifier. These are the different keys that
        // storage pickers on different platforms read when filtering.
        private static readonly FilePickerFileType pdfFileType = new("PDF") { Patterns = ["*.pdf"], MimeTypes = ["application/pdf"], AppleUniformTypeIdentifiers = ["com.adobe.pdf"] };
        private bool isFileDialogOpen;
        private bool isSavePending;
        // This starts at 0, which is also a valid index into any non-empty list. The value alone
        // therefore cannot show that nothing has been selected.
        private int selectedSearchIndex;
        private AnnotationInfo? copiedAnnotation;
        // This is the first of twenty RelayCommand? fields, and each is null until built. Pairs
        // with similar names, such as openAction and openCommand, or nextPageCommand and
        // nextPageAction, are distinct fields. Binding to one says nothing about the other.
        private RelayCommand? printAction;
        private RelayCommand? pageNavigator;
        private RelayCommand? openAction;
        private RelayCommand? fitWidthCommand;
        private RelayCommand? fitPageCommand;
        private RelayCommand? nextPageCommand;
        private RelayCommand? previousPageCommand;
        private RelayCommand? annotationHandler;
        private RelayCommand? inkHandler;
        private RelayCommand? copyCommand;
        private RelayCommand? dismissErrorCommand;
        private RelayCommand? openCommand;
        private RelayCommand? nextPageAction;
        private RelayCommand? previousPageAction;
        private RelayCommand? colorHandler;
        private RelayCommand? closeSearchAction;
        private RelayCommand? bookmarkAction;
        private RelayCommand? addBookmarkCommand;
        private RelayCommand? customZoomHandler;
        private RelayCommand? menuHandler;
        private Popup? contextPopup;
        private Border? flyoutCard;
        private FlyoutBase? contextFlyout;
        private Button? dismissButton;
        private bool isPointerDown;
        // This int counter starts at 0. In C#'s default unchecked context, incrementing past
        // int.MaxValue wraps to int.MinValue instead of throwing.
        private int flyoutSerial;
        private bool isFlyoutHiding;
        private const int defaultItemLimit = 100;
        private const double DefaultSidebarInset = 30.0;
        private Vector dragOffset;
        private SelectionHighlightCanvas? dragOverlay;
        private Point dragDropPoint;
        private Border? pageAdorner;
        private const double minPageWidth = 100.0;
        private const double maxSidebarWidth = 250.0;
        // With minSidebarWidth at 80.0 and maxSidebarWidth at 250.0, the lower value is below the
        // upper. Any clamp built from this pair, such as Math.Clamp(w, 80, 250), has a non-empty
        // range; for example, 300 comes out as 250 and 40 as 80.
        private const double minSidebarWidth = 80.0;
        // This has the same value as collapseThreshold, 500.0, but it is a separate constant.
        // Editing one leaves the other where it is.
        private const double resizeThreshold = 500.0;
        public const int MaxPageRenderBuffer = 10;
        // At 20, this public value is twice MaxPageRenderBuffer (10). Both are public consts, so
        // consumers compiled against them keep the old numbers until rebuilt.
        public const int MaxPageRetentionBuffer = 20;
        private IPdfAdapter? pdfAdapter;
        private IPdfDocument? loadedDocument;
        // Each CancellationTokenSource cancels only the tokens it handed out. Keeping separate
        // sources in loadCancellation, renderCancellation, renderCancellation2,
        // pageRenderCancellation, searchCancellation and bookmarkCancellation means cancelling one
        // leaves work tied to the others running. A source is also IDisposable, and once cancelled
        // it cannot be reset through Cancel alone.
        private CancellationTokenSource? loadCancellation;
        // Awaiting a null Task throws NullReferenceException, so this and the other Task? fields
        // (saveTask, annotationTask) must be checked before being awaited.
        private Task? lastRenderTask;
        private Task? saveTask;
        private ScrollViewer? scrollViewer;
        private ItemsControl? pagesContainer;
        private int lastVisiblePage;
        private bool isPageLayoutDirty;
        private string? lastLoadedSource;
        // Null and an empty list are different states here. Null means no result set is stored,
        // while an empty list means a stored set that found nothing. A check for "no results" must
        // decide which of the two it accepts.
        private IReadOnlyList<PdfSearchResult>? searchResultCache;
        private bool isSearchDirty;
        private bool isLayoutPending;
        private string? passwordAttempt;
        private bool isPasswordRequired;
        private TextBlock? pageCountLabel;
        private TextBox? pageNumberBox;
        private Button? previousButton;
        private Button? nextButton;
        private Border? goToPageBackdrop;
        private Panel? anchorPanel;
        private Panel? passwordOverlay;
        private TextBox? goToPageTextBox;
        private Button? goToPageOkButton;
        private Button? goToPageCancelButton;
        private Border? customZoomBackdrop;
        private Panel? customZoomOverlay;
        private TextBox? customZoomTextBox;
        private TextBlock? passwordErrorLabel;
        private Button? passwordOkButton;
        private Button? passwordCancelButton;
        private Border? errorBannerBorder;
        // This is a nullable struct, so HasValue separates "no bytes stored" from a stored
        // ReadOnlyMemory<byte> whose Length is 0. Reading .Value while it is null throws
        // InvalidOperationException.
        private ReadOnlyMemory<byte>? documentData;
        private bool formFocused;
        private PdfiumPage? focusedFormPage;
        private Image? focusedImage;
        private bool isImageDirty;
        private Border? selectionBorder;
        private PdfGestureController? gestureController;
        private PinchGestureRecognizer? pointerTracker;
        private Vector scrollTargetOffset;
        // The default DateTime is DateTime.MinValue with Kind Unspecified. Subtracting this field
        // from a current time before it is first set gives a very large TimeSpan rather than an
        // error.
        private DateTime lastInteractionTime;
        private bool isIdleRefreshPending;
        private int navigationDirection;
        private DragState? dragState;
        private TopLevel? currentTopLevel;
        private TopLevel? closeWatchedTopLevel;
        private string? documentPassword;
        private bool isAutoSaving;
        private SelectionHighlightCanvas? selectionDragPage;
        private FloatExtent selectionDragStart;
        private Point dragStartPointer;
        private LinkHoverAdorner? leftDragHandle;
        private Grid? leftDragGrid;
        private LinkHoverAdorner? linkHighlight;
        private Grid? linkHighlightHost;
        private FloatRect activeSearch;
        private string? annotationContent;
        private Panel? dialogOverlay;
        private DropDownButton? moreOptionsButton;
        private Button? openMenuItem;
        private Button? saveMenuItem;
        private Button? saveAsMenuItem;
        private Control? fileSection;
        private Control? fileSeparator;
        private Button? printButton;
        private Button? shareButton;
        private Control? printShareSection;
        private Control? printShareSeparator;
        private ToggleButton? continuousModeButton;
        private ToggleButton? singlePageModeButton;
        // This is distinct from continuousModeButton, though both are ToggleButton? fields; each
        // keeps its own reference.
        private ToggleButton? continuousToggle;
        private bool isViewModeChanging;
        // This is a separate TextBox? field from pageNumberBox. Updating the text through one
        // field does not affect a control held only by the other.
        private TextBox? pageNumberTextBox;
        private bool isSearchFocused;
        private bool isMobileLayout;
        private bool isNarrowLayout;
        private bool isPageAdjusting;
        private bool isSettingSource;
        private int activeSidebarTab;
        // Each of the thirteen string constants starting here repeats one entry of the
        // PseudoClasses attribute on the class. The attribute argument and the const are separate
        // literals, so renaming a pseudo-class means changing both, or the two will disagree.
        public const string HasDocumentClass = ":has-document";
        public const string LoadingClass = ":loading";
        public const string ErrorClass = ":error";
        public const string ReadOnlyClass = ":read-only";
        public const string AnnotatingClass = ":annotating";
        public const string SidebarOpenClass = ":sidebar-open";
        public const string MobileClass = ":mobile";
        public const string TextSelectedClass = ":text-selected";
        public const string ShapeSelectedClass = ":shape-selected";
        public const string FormFieldFocusedClass = ":form-field-focused";
        public const string EditingTextClass = ":editing-text";
        public const string NarrowClass = ":narrow";
        public const string SearchOpenClass = ":search-open";
        private DispatcherTimer? idleRefreshTimer;
        private bool isApplyingZoom;
        private Task? annotationTask;
        private CancellationTokenSource? renderCancellation;
        private const double defaultStampAngle = 90.0;
        private DispatcherTimer? continuousTimer;
        private bool continuousTickPending;
        // This is a second render cancellation source, independent of renderCancellation. Calling
        // Cancel on either one has no effect on tokens issued by the other.
        private CancellationTokenSource? renderCancellation2;
        private Image? previewImage;
        private Image? thumbnailImage;
        private Panel? thumbnailContainer;
        private PdfiumPage? currentPageImage;
        private PdfiumPage? previousPageImage;
        private bool isPageTransitionActive;
        private SelectionHighlightCanvas? activePage;
        private AnnotationOverlay? focusedPage;
        private AnnotationCanvas? selectedAnnotationItem;
        private CancellationTokenSource? pageRenderCancellation;
        private DispatcherTimer? searchDebounceTimer;
        private TextBlock? searchResultCountText;
        private Button? searchClearButton;
        private Button? searchNextButton;
        private Button? searchPrevButton;
        private TextBox? searchBox;
        private ToggleButton? matchCaseToggle;
        private ToggleButton? searchWholeWordToggle;
        private Control? searchCluster;
        private Button? searchToggleButton;
        private Button? searchCloseButton;
        private StackPanel? rightCluster;
        private TreeView? outlineTree;
        private ListBox? bookmarksList;
        private bool isSidebarLoaded;
        private CancellationTokenSource? searchCancellation;
        private CancellationTokenSource? bookmarkCancellation;
        private const double defaultSidebarHeaderHeight = 32.0;
        private const double defaultScaleStep = 1.5;
        private Button? sidebarTocTab;
        private Button? sidebarBookmarksTab;
        private Button? bookmarksTabButton;
        private Button? addBookmarkButton;
        private Button? sidebarCollapseButton;
        private Button? sidebarExpandButton;
        private Border? collapsedSidebarBorder;
        private Border? sidebarDividerBorder;
        private Border? sidebarHeaderBorder;
        private bool isResizingSidebar;
        private double resizeStartX;
        private double resizeStartWidth;
        private ScrollViewer? thumbnailScrollViewer;
        private DispatcherTimer? scrollDebounceTimer;
        private const int stampColumnCount = 4;
        private const int stampLabelLimit = 12;
        // This is a .NET custom date format: "dd" gives a two-digit day, "MMM" gives the month's
        // abbreviated name, and "yyyy" gives a four-digit year. The month abbreviation comes from
        // whatever culture the formatting call uses, so the same date can render differently per
        // culture.
        public const string DefaultStampDateFormat = "dd MMM yyyy";
        // Because this is static, a single Cursor is shared by every PdfViewer in the process
        // rather than held per instance. It starts null.
        private static Cursor? dragCursor;
        // This is path-markup data in the syntax that Avalonia's Geometry.Parse reads, where M
        // starts a subpath and Z closes it. Being a const string, it costs nothing until it is
        // parsed.
        private const string bookmarkIconPath = "M5 1.5A1.5 1.5 0 0 1 8 1.5V5H9.5A1.5 1.5 0 0 1 11 6.5V8H2V6.5A1.5 1.5 0 0 1 3.5 5H5V1.5ZM6.4 2.9V6.4H3.5A0.1 0.1 0 0 0 3.4 6.5V6.6H9.6V6.5A0.1 0.1 0 0 0 9.5 6.4H6.6V2.9H6.4ZM1 9.5H12V11H1V9.5ZM2 11.7H11V13H2V11.7Z";
        private ShapeAnnotation? stampOverlay;
        private Grid? stampPreviewHost;
        private DropDownButton? stampDropDown;
        private StackPanel? stampListPanel;
        private CheckBox? includeDateToggle;
        private StackPanel? stampList;
        private string? selectedStampLabel;
        private string? blockingMessage;
        private string? stampDate;
        private PdfStampStyle stampStyle;
        // C# names are case-sensitive, so this is a different field from selectedStampLabel.
        // Writing to one never changes what the other returns.
        private string? SelectedStampLabel;
        private StickyNoteEditor? documentSession;
        // Like dragCursor, this is static, so every PdfViewer instance sees the same Cursor
        // reference.
        private static Cursor? noteCursor;
        private const string rectangleIconPath = "M13 0V6.51472C13 8.10602 12.3679 9.63214 11.2426 10.7574L10.7574 11.2426C9.63214 12.3679 8.10602 13 6.51472 13H0V0H13Z";
        private const string squareIconPath = "M11.6 1.4H1.4V11.6H6.5H6.5H11.6V1.4Z";
        private const string arrowIconPath = "M11.4932 7.50037L7.5 7.5L7.50037 11.4932C8.2742 11.3234 8.99564 10.9555 9.59085 10.4202L9.76741 10.2527L10.2527 9.76741C10.8165 9.2036 11.2188 8.50851 11.4299 7.75398L11.4932 7.50037Z";
        // This string is exactly rectangleIconPath, then squareIconPath, then arrowIconPath,
        // joined end to end as one literal. Editing any of those three constants does not update
        // this one.
        private const string shapeIconPath = "M13 0V6.51472C13 8.10602 12.3679 9.63214 11.2426 10.7574L10.7574 11.2426C9.63214 12.3679 8.10602 13 6.51472 13H0V0H13ZM11.6 1.4H1.4V11.6H6.5H6.5H11.6V1.4ZM11.4932 7.50037L7.5 7.5L7.50037 11.4932C8.2742 11.3234 8.99564 10.9555 9.59085 10.4202L9.76741 10.2527L10.2527 9.76741C10.8165 9.2036 11.2188 8.50851 11.4299 7.75398L11.4932 7.50037Z";
        private bool holdActive;
        private SelectionHighlightCanvas? editingPage;
        // This is a nullable unnamed tuple, so its parts are read as Item1 through Item4: a
        // canvas, an int and two doubles. HasValue must be checked, or null compared, before
        // reading them.
        private (SelectionHighlightCanvas, int, double, double)? pendingHold;
        private OverflowToolbarPanel? centerToolbar;
        private StackPanel? OverflowMenuPanel;
        private DropDownButton? MoreOptionsDropDown;
        private Panel? DesktopToolbarHost;
        private Panel? mobileToolbarHost;
        private ScrollViewer? mobileToolbarScroll;
        private Control? mobileScrollLeftHint;
        private Control? mobileScrollRightHint;
        private Panel? MobilePinnedHost;
        private Control? formatSeparator;
        private double LastDesktopWidth;
        // At 500.0, this matches resizeThreshold numerically while staying a separate constant.
        private const double collapseThreshold = 500.0;
        /// <summary>
        /// Width threshold in effective pixels below which the toolbar switches to narrow mode.
        /// </summary>
        public const double NarrowToolbarWidth = 640.0;
        private bool isNarrowToolbarOpen;
        private const int toolbarRowCount = 2;
        private const double minToolbarWidth = 80.0;
        private PopupFlyoutBase? OpenFlyout;
        private bool IsUpdatingActiveTool;
        private bool IsApplyingTool;
        private bool NoteToolArmed;
        private bool hasPendingSelection;
        // This is a nullable pair of ints read as Item1 and Item2. Null means no pair is stored,
        // which differs from a stored (0, 0).
        private (int, int)? pendingNoteKey;
        private const int defaultHistoryCap = 100;
        private UndoRedoHistory? redactionHistory;
        // As a worked number, MaxUndoStepsLimit (1000) divided by this batch size of 10 gives 100.
        // That equals both MaxRedactionUndoStepsLimit and defaultHistoryCap.
        private const int undoStepBatch = 10;
        // This has the same value as the private defaultHistoryCap (100), but it is declared
        // separately. As a public const, it also carries the rebuild rule that applies to
        // consumers.
        public const int MaxRedactionUndoStepsLimit = 100;
        public const int MaxUndoStepsLimit = 1000;
        // Both canUndo and canRedo start false. They are plain fields with no change notification
        // of their own.
        private bool canUndo;
        private bool canRedo;
        private AnnotationGroup? activeAnnotationGroup;
        private DropDownButton? annotationDropDown;
        private TextBlock? annotationLabel;
        private MenuItem? fitPageItem;
        private MenuItem? fitWidthItem;
        private MenuItem? zoom50MenuItem;
        private MenuItem? zoom75MenuItem;
        private MenuItem? zoom100Item;
        // This is distinct from zoom75MenuItem, just as zoom50Item is distinct from
        // zoom50MenuItem. Each MenuItem? field holds its own reference, so enabling or checking a
        // menu item through one leaves a control held by the other untouched.
        private MenuItem? zoom75Item;
        private MenuItem? zoom50Item;
        private MenuItem? zoom25Item;
        private double pageOffsetRatio;
        private bool isScaleDirty;
        private const int defaultFlyoutDelay = 120;
        // Like renderTimer, idleRefreshTimer, continuousTimer, searchDebounceTimer and
        // scrollDebounceTimer, this timer is null until created. Once started, a DispatcherTimer
        // keeps ticking at its Interval until Stop is called.
        private DispatcherTimer? flyoutDelayTimer;
    }
}
