/*
 * Connects the viewer's control template to its behavior. Each time a template is applied, it
 * detaches handlers from the parts it held before, looks the named parts up again in the new name
 * scope, and attaches handlers to whichever parts were found. It then refreshes the state that
 * depends on those parts. The parts are kept in fields and properties shared with the rest of the
 * partial class, so each group's detach step must run while those members still point at the old
 * parts, before a lookup overwrites them. The groups are the scroller, search bar, zoom menu,
 * view-mode toggles, file and share commands, sidebar, go-to-page, custom-zoom and password
 * overlays, error dismiss buttons, annotation tools, text formatting and the color picker. Any
 * part may be absent from a template: its member is then null and no handler is attached to it.
 */
using System.Collections.Concurrent;
using Avalonia;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Primitives;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Media;

namespace Avalonia.Controls;

public partial class PdfViewer : TemplatedControl
{
    /// <summary>
    /// Avalonia can apply a template more than once in a control's life, for example when the
    /// template is replaced. Each apply therefore follows the same pattern per group: release the
    /// old instance, find the new one, then subscribe. If the release step were skipped, parts from
    /// a discarded template would keep calling into this control, and a part found again would
    /// receive every handler twice.
    /// </summary>
    protected override void OnApplyTemplate(TemplateAppliedEventArgs e)
    {
        // The base call runs first so the base class completes its own template handling before
        // this method starts reading the new name scope.
        base.OnApplyTemplate(e);
        // The custom-zoom dialog's old parts are released at the very start, although they are
        // looked up again much later. goToPageOkButton holds PART_CustomZoomCancelButton and
        // goToPageCancelButton holds PART_CustomZoomOkButton, so each one is detached from the
        // handler it was given further down.
        if (goToPageOkButton != null)
        {
            goToPageOkButton.Click -= OnZoomDialogCancelClick;
        }

        if (goToPageCancelButton != null)
        {
            goToPageCancelButton.Click -= OnZoomDialogOkClick;
        }

        if (customZoomBackdrop != null)
        {
            customZoomBackdrop.PointerPressed -= OnZoomDialogBackdropPressed;
        }

        if (customZoomInput != null)
        {
            customZoomInput.KeyDown -= OnZoomDialogKeyDown;
        }

        // The error dismiss buttons have no member of their own, so thumbnailButtons is the only
        // record of which buttons received OnPasswordDialogCloseClick. Each recorded button is
        // unsubscribed here.
        foreach (Button item in thumbnailButtons)
        {
            item.Click -= OnPasswordDialogCloseClick;
        }

        // The list is cleared so the lookup further down starts empty. Without this, a second
        // template apply would keep the discarded buttons in the list and add the new ones after
        // them.
        thumbnailButtons.Clear();
        if (passwordOkButton != null)
        {
            passwordOkButton.Click -= OnPasswordCancelClick;
        }

        if (passwordCancelButton != null)
        {
            passwordCancelButton.Click -= OnPasswordOkClick;
        }

        if (errorBannerBorder != null)
        {
            errorBannerBorder.PointerPressed -= OnPasswordBackdropPressed;
        }

        if (customZoomTextBox != null)
        {
            customZoomTextBox.KeyDown -= OnPasswordKeyDown;
        }

        // UnsubscribeModeButtons pairs with SubscribeModeButtons further down and runs while the
        // three mode toggles still reference the previous template.
        UnsubscribeModeButtons();
        // ScrollChanged is released here, but it is only reattached after the sidebar setup.
        // SizeChanged on the same viewer is released separately, just before the new viewer is
        // found.
        if (scrollViewer != null)
        {
            scrollViewer.ScrollChanged -= OnScrollChanged;
        }

        UnsubscribeToolbarEvents();
        if (searchBox != null)
        {
            searchBox.KeyDown -= OnSearchBoxKeyDown;
        }

        // Both GotFocus and LostFocus on the search cluster go to the same OnInitialized handler,
        // so both must be removed to fully release the old cluster.
        if (searchCluster != null)
        {
            searchCluster.GotFocus -= OnInitialized;
            searchCluster.LostFocus -= OnInitialized;
        }

        if (searchToggleButton != null)
        {
            searchToggleButton.Click -= OnRefreshRequested;
        }

        if (searchCloseButton != null)
        {
            searchCloseButton.Click -= OnActivated;
        }

        if (searchClearButton != null)
        {
            searchClearButton.Click -= OnSearchCleared;
        }

        if (searchNextButton != null)
        {
            searchNextButton.Click -= OnPrimaryActionClicked;
        }

        if (searchPrevButton != null)
        {
            searchPrevButton.Click -= OnSecondaryActionClicked;
        }

        // UnsubscribeEvents runs before the zoom menu parts are found again, and SubscribeEvents
        // runs after them. Together the two calls bracket those lookups.
        UnsubscribeEvents();
        if (openMenuItem != null)
        {
            openMenuItem.Click -= CloseMoreOptionsFlyout;
        }

        if (saveMenuItem != null)
        {
            saveMenuItem.Click -= CloseMoreOptionsFlyout;
        }

        if (saveAsMenuItem != null)
        {
            saveAsMenuItem.Click -= CloseMoreOptionsFlyout;
        }

        if (printButton != null)
        {
            printButton.Click -= CloseMoreOptionsFlyout;
        }

        if (shareButton != null)
        {
            shareButton.Click -= CloseMoreOptionsFlyout;
        }

        // The old flyout is read through moreOptionsButton before that member is replaced. If the
        // pattern does not match, because there is no button or the flyout is not a
        // PopupFlyoutBase, there is nothing to release.
        if (moreOptionsButton?.Flyout is PopupFlyoutBase oldMoreOptionsFlyout)
        {
            oldMoreOptionsFlyout.Opening -= OnVisibilityPropertiesChanged;
        }

        if (pageNumberTextBox != null)
        {
            pageNumberTextBox.KeyDown -= OnPageNumberKeyDown;
            pageNumberTextBox.LostFocus -= OnPageNumberLostFocus;
        }

        // The annotation tool toggles are all released here in one block. Their matching
        // subscriptions come after OnTemplateApplied, near the end of the method.
        if (DrawToggle != null)
        {
            DrawToggle.IsCheckedChanged -= OnDrawToggleChanged;
        }

        if (drawButton != null)
        {
            drawButton.IsCheckedChanged -= OnToolClicked;
        }

        if (highlightButton != null)
        {
            highlightButton.IsCheckedChanged -= OnToolClicked;
        }

        if (strikeoutButton != null)
        {
            strikeoutButton.IsCheckedChanged -= OnToolClicked;
        }

        if (squigglyButton != null)
        {
            squigglyButton.IsCheckedChanged -= OnToolClicked;
        }

        if (noteButton != null)
        {
            noteButton.IsCheckedChanged -= OnToolClicked;
        }

        if (LineShapeToggle != null)
        {
            LineShapeToggle.IsCheckedChanged -= OnShapeButtonClicked;
        }

        if (RectangleShapeToggle != null)
        {
            RectangleShapeToggle.IsCheckedChanged -= OnShapeButtonClicked;
        }

        if (CircleShapeToggle != null)
        {
            CircleShapeToggle.IsCheckedChanged -= OnShapeButtonClicked;
        }

        if (ArrowShapeToggle != null)
        {
            ArrowShapeToggle.IsCheckedChanged -= OnShapeButtonClicked;
        }

        if (PolygonShapeToggle != null)
        {
            PolygonShapeToggle.IsCheckedChanged -= OnShapeButtonClicked;
        }

        if (StarShapeToggle != null)
        {
            StarShapeToggle.IsCheckedChanged -= OnShapeButtonClicked;
        }

        if (TextToggle != null)
        {
            TextToggle.IsCheckedChanged -= OnTextToolClicked;
        }

        if (NoteToggle != null)
        {
            NoteToggle.IsCheckedChanged -= OnToolToggleChanged;
        }

        // UnbindStampControls pairs with BindStampControls(e), which is called after the new shape
        // toggles are wired.
        UnbindStampControls();
        if (LinkToggle != null)
        {
            LinkToggle.IsCheckedChanged -= OnTextSelectToggled;
        }

        // The stroke-width slider is released through its general PropertyChanged event, matching
        // the subscription made further down.
        if (strokeWidthSlider != null)
        {
            strokeWidthSlider.PropertyChanged -= OnZoomSliderChanged;
        }

        if (scrollViewer != null)
        {
            scrollViewer.SizeChanged -= OnViewportSizeChanged;
        }

        // The new scroll viewer gets SizeChanged straight away. Its ScrollChanged subscription
        // waits until the toolbar and sidebar have been set up.
        scrollViewer = e.NameScope.Find<ScrollViewer>("PART_ScrollViewer");
        if (scrollViewer != null)
        {
            scrollViewer.SizeChanged += OnViewportSizeChanged;
        }

        pagesContainer = e.NameScope.Find<ItemsControl>("PART_PagesContainer");
        // rightCluster holds PART_ThumbnailsPanel. Its old SizeChanged subscription is removed
        // before the field is reassigned, so the release happens on the right instance.
        if (rightCluster != null)
        {
            rightCluster.SizeChanged -= HandleThumbnailsPanelSizeChanged;
        }

        rightCluster = e.NameScope.Find<StackPanel>("PART_ThumbnailsPanel");
        if (rightCluster != null)
        {
            rightCluster.SizeChanged += HandleThumbnailsPanelSizeChanged;
        }

        outlineTree = e.NameScope.Find<TreeView>("PART_OutlineTreeView");
        bookmarksList = e.NameScope.Find<ListBox>("PART_BookmarksList");
        searchBox = e.NameScope.Find<TextBox>("PART_SearchTextBox");
        searchResultCountText = e.NameScope.Find<TextBlock>("PART_SearchResultCount");
        searchClearButton = e.NameScope.Find<Button>("PART_SearchClearButton");
        // searchNextButton is bound to PART_SearchPrevButton and searchPrevButton to
        // PART_SearchNextButton. The handlers follow the members: OnPrimaryActionClicked goes to
        // searchNextButton and OnSecondaryActionClicked to searchPrevButton.
        searchNextButton = e.NameScope.Find<Button>("PART_SearchPrevButton");
        matchCaseToggle = e.NameScope.Find<ToggleButton>("PART_SearchMatchCaseToggle");
        searchWholeWordToggle = e.NameScope.Find<ToggleButton>("PART_SearchWholeWordToggle");
        searchPrevButton = e.NameScope.Find<Button>("PART_SearchNextButton");
        searchCluster = e.NameScope.Find<Control>("PART_SearchCluster");
        searchToggleButton = e.NameScope.Find<Button>("PART_SearchToggleButton");
        searchCloseButton = e.NameScope.Find<Button>("PART_SearchCloseButton");
        // Search handlers are attached only after all search parts have been found. Each handler
        // is guarded separately, so a template may provide any subset of these parts.
        if (searchCluster != null)
        {
            searchCluster.GotFocus += OnInitialized;
            searchCluster.LostFocus += OnInitialized;
        }

        if (searchToggleButton != null)
        {
            searchToggleButton.Click += OnRefreshRequested;
        }

        if (searchCloseButton != null)
        {
            searchCloseButton.Click += OnActivated;
        }

        if (searchBox != null)
        {
            searchBox.KeyDown += OnSearchBoxKeyDown;
        }

        if (searchClearButton != null)
        {
            searchClearButton.Click += OnSearchCleared;
        }

        if (searchNextButton != null)
        {
            searchNextButton.Click += OnPrimaryActionClicked;
        }

        if (searchPrevButton != null)
        {
            searchPrevButton.Click += OnSecondaryActionClicked;
        }
        // annotationDropDown and annotationLabel hold the zoom dropdown and its label. The two
        // MenuItem members zoom50MenuItem and zoom75MenuItem are bound to the zoom-in and zoom-out
        // items, not to fixed percentages.
        annotationDropDown = e.NameScope.Find<DropDownButton>("PART_ZoomDropDown");
        annotationLabel = e.NameScope.Find<TextBlock>("PART_ZoomLabel");
        fitPageItem = e.NameScope.Find<MenuItem>("PART_ZoomFitPageItem");
        fitWidthItem = e.NameScope.Find<MenuItem>("PART_ZoomFitWidthItem");
        zoom50MenuItem = e.NameScope.Find<MenuItem>("PART_ZoomInItem");
        zoom75MenuItem = e.NameScope.Find<MenuItem>("PART_ZoomOutItem");
        zoom100Item = e.NameScope.Find<MenuItem>("PART_Zoom100Item");
        zoom75Item = e.NameScope.Find<MenuItem>("PART_Zoom75Item");
        zoom50Item = e.NameScope.Find<MenuItem>("PART_Zoom50Item");
        zoom25Item = e.NameScope.Find<MenuItem>("PART_Zoom25Item");
        SubscribeEvents();
        // UpdateZoomLabel runs after annotationLabel has been found, so the label shows the
        // current zoom as soon as the template is live.
        UpdateZoomLabel();
        moreOptionsButton = e.NameScope.Find<DropDownButton>("PART_MoreOptionsDropDown");
        continuousModeButton = e.NameScope.Find<ToggleButton>("PART_ContinuousScrollItem");
        singlePageModeButton = e.NameScope.Find<ToggleButton>("PART_SinglePageMenuItem");
        continuousToggle = e.NameScope.Find<ToggleButton>("PART_TwoPagesMenuItem");
        // SubscribeModeButtons comes first and SyncModeButtons second, after all three toggles
        // exist. The toggles are brought into line with the current mode once they are wired.
        SubscribeModeButtons();
        SyncModeButtons();
        openMenuItem = e.NameScope.Find<Button>("PART_OpenMenuItem");
        saveMenuItem = e.NameScope.Find<Button>("PART_SaveMenuItem");
        saveAsMenuItem = e.NameScope.Find<Button>("PART_SaveAsMenuItem");
        fileSection = e.NameScope.Find<Control>("PART_FileSection");
        fileSeparator = e.NameScope.Find<Control>("PART_FileSeparator");
        // Each file-menu button is given its command and also closes the more-options flyout
        // through Click. A click therefore both runs the command and dismisses the menu.
        if (openMenuItem != null)
        {
            openMenuItem.Command = OpenCommand;
            openMenuItem.Click += CloseMoreOptionsFlyout;
        }

        if (saveMenuItem != null)
        {
            saveMenuItem.Command = SaveCommand;
            saveMenuItem.Click += CloseMoreOptionsFlyout;
        }

        if (saveAsMenuItem != null)
        {
            saveAsMenuItem.Command = SaveAsCommand;
            saveAsMenuItem.Click += CloseMoreOptionsFlyout;
        }

        printButton = e.NameScope.Find<Button>("PART_PrintMenuItem");
        shareButton = e.NameScope.Find<Button>("PART_ShareMenuItem");
        printShareSection = e.NameScope.Find<Control>("PART_PrintShareSection");
        printShareSeparator = e.NameScope.Find<Control>("PART_PrintShareSeparator");
        if (printButton != null)
        {
            printButton.Command = PrintCommand;
            printButton.Click += CloseMoreOptionsFlyout;
        }

        if (shareButton != null)
        {
            shareButton.Command = ShareCommand;
            shareButton.Click += CloseMoreOptionsFlyout;
        }

        // The flyout's Opening event calls OnVisibilityPropertiesChanged, so command visibility is
        // refreshed each time the menu opens, not just once.
        if (moreOptionsButton?.Flyout is PopupFlyoutBase moreOptionsFlyout)
        {
            moreOptionsFlyout.Opening += OnVisibilityPropertiesChanged;
        }

        // UpdateCommandVisibility runs only after the file and print/share sections and their
        // separators have been found, so it can show or hide them on the first pass.
        UpdateCommandVisibility();
        // The sidebar tab members are bound one template name over: sidebarTocTab holds the
        // thumbnails tab, sidebarBookmarksTab holds the table-of-contents tab, and
        // bookmarksTabButton holds the bookmarks tab. sidebarDividerBorder holds the sidebar panel
        // and sidebarHeaderBorder holds the resize grip.
        sidebarTocTab = e.NameScope.Find<Button>("PART_SidebarThumbnailsTab");
        sidebarBookmarksTab = e.NameScope.Find<Button>("PART_SidebarTocTab");
        bookmarksTabButton = e.NameScope.Find<Button>("PART_SidebarBookmarksTab");
        addBookmarkButton = e.NameScope.Find<Button>("PART_AddBookmarkButton");
        sidebarCollapseButton = e.NameScope.Find<Button>("PART_SidebarCollapseButton");
        sidebarExpandButton = e.NameScope.Find<Button>("PART_SidebarExpandButton");
        collapsedSidebarBorder = e.NameScope.Find<Border>("PART_CollapsedSidebar");
        sidebarDividerBorder = e.NameScope.Find<Border>("PART_SidebarPanel");
        sidebarHeaderBorder = e.NameScope.Find<Border>("PART_SidebarResizeGrip");
        // SubscribeToolbarEvents pairs with the UnsubscribeToolbarEvents call near the top. The
        // three updates after it apply the current sidebar state to the newly found tabs, panels
        // and content margin.
        SubscribeToolbarEvents();
        UpdateSidebarTabStates();
        UpdateSidebarVisibility();
        UpdateContentMargin();
        // ScrollChanged is attached last in this section, once the sidebar and content margin
        // reflect the current state.
        if (scrollViewer != null)
        {
            scrollViewer.ScrollChanged += OnScrollChanged;
        }

        // RegisterGestureHandlers is called once per template apply. No matching release call
        // appears in this method.
        RegisterGestureHandlers();
        pageNumberTextBox = e.NameScope.Find<TextBox>("PART_PageNumberTextBox");
        if (pageNumberTextBox != null)
        {
            pageNumberTextBox.KeyDown += OnPageNumberKeyDown;
            pageNumberTextBox.LostFocus += OnPageNumberLostFocus;
        }

        // In the go-to-page dialog, previousButton holds PART_GoToPageCancelButton and nextButton
        // holds PART_GoToPageOkButton. Each is released from, and later given, the cancel or OK
        // handler that matches its template name.
        if (previousButton != null)
        {
            previousButton.Click -= OnPageNavigatorCancelClick;
        }

        if (nextButton != null)
        {
            nextButton.Click -= OnPageNavigatorOkClick;
        }

        if (goToPageBackdrop != null)
        {
            goToPageBackdrop.PointerPressed -= OnPageNavigatorBackdropPressed;
        }

        if (pageNumberBox != null)
        {
            pageNumberBox.KeyDown -= OnPageNavigatorKeyDown;
        }

        // anchorPanel is the go-to-page overlay and pageCountLabel is its range label. Neither
        // receives a handler here.
        anchorPanel = e.NameScope.Find<Panel>("PART_GoToPageOverlay");
        pageCountLabel = e.NameScope.Find<TextBlock>("PART_GoToPageRangeLabel");
        pageNumberBox = e.NameScope.Find<TextBox>("PART_GoToPageTextBox");
        previousButton = e.NameScope.Find<Button>("PART_GoToPageCancelButton");
        nextButton = e.NameScope.Find<Button>("PART_GoToPageOkButton");
        goToPageBackdrop = e.NameScope.Find<Border>("PART_GoToPageBackdrop");
        if (previousButton != null)
        {
            previousButton.Click += OnPageNavigatorCancelClick;
        }

        if (nextButton != null)
        {
            nextButton.Click += OnPageNavigatorOkClick;
        }

        if (goToPageBackdrop != null)
        {
            goToPageBackdrop.PointerPressed += OnPageNavigatorBackdropPressed;
        }

        if (pageNumberBox != null)
        {
            pageNumberBox.KeyDown += OnPageNavigatorKeyDown;
        }

        // passwordOverlay holds the custom-zoom overlay. The handlers attached below follow the
        // template names: the cancel button gets OnZoomDialogCancelClick and the OK button gets
        // OnZoomDialogOkClick.
        passwordOverlay = e.NameScope.Find<Panel>("PART_CustomZoomOverlay");
        customZoomInput = e.NameScope.Find<TextBox>("PART_CustomZoomTextBox");
        goToPageOkButton = e.NameScope.Find<Button>("PART_CustomZoomCancelButton");
        goToPageCancelButton = e.NameScope.Find<Button>("PART_CustomZoomOkButton");
        customZoomBackdrop = e.NameScope.Find<Border>("PART_CustomZoomBackdrop");
        if (goToPageOkButton != null)
        {
            goToPageOkButton.Click += OnZoomDialogCancelClick;
        }

        if (goToPageCancelButton != null)
        {
            goToPageCancelButton.Click += OnZoomDialogOkClick;
        }

        if (customZoomBackdrop != null)
        {
            customZoomBackdrop.PointerPressed += OnZoomDialogBackdropPressed;
        }

        if (customZoomInput != null)
        {
            customZoomInput.KeyDown += OnZoomDialogKeyDown;
        }

        // Both banner names are tried, and every button found gets the same close handler. For
        // example, if a template defines only PART_ErrorDismissButton, the list ends with one
        // entry, which the next template apply unsubscribes and clears.
        string[] dismissButtonNames = ["PART_ErrorDismissButton", "PART_ErrorBannerDismissButton"];
        foreach (string buttonName in dismissButtonNames)
        {
            Button button = e.NameScope.Find<Button>(buttonName);
            if (button != null)
            {
                button.Click += OnPasswordDialogCloseClick;
                thumbnailButtons.Add(button);
            }
        }

        // The password dialog's parts are held in members with zoom and banner names:
        // customZoomOverlay, customZoomTextBox and errorBannerBorder. These are the same members
        // released near the top, so the release and the subscription stay paired.
        customZoomOverlay = e.NameScope.Find<Panel>("PART_PasswordOverlay");
        customZoomTextBox = e.NameScope.Find<TextBox>("PART_PasswordTextBox");
        passwordErrorLabel = e.NameScope.Find<TextBlock>("PART_PasswordErrorLabel");
        passwordOkButton = e.NameScope.Find<Button>("PART_PasswordCancelButton");
        passwordCancelButton = e.NameScope.Find<Button>("PART_PasswordOkButton");
        errorBannerBorder = e.NameScope.Find<Border>("PART_PasswordBackdrop");
        if (passwordOkButton != null)
        {
            passwordOkButton.Click += OnPasswordCancelClick;
        }

        if (passwordCancelButton != null)
        {
            passwordCancelButton.Click += OnPasswordOkClick;
        }

        if (errorBannerBorder != null)
        {
            errorBannerBorder.PointerPressed += OnPasswordBackdropPressed;
        }

        if (customZoomTextBox != null)
        {
            customZoomTextBox.KeyDown += OnPasswordKeyDown;
        }

        // OnTemplateApplied receives the same arguments after the dialogs are wired and before the
        // annotation tools are found.
        OnTemplateApplied(e);
        DrawToggle = e.NameScope.Find<ToggleButton>("PART_DrawButton");
        if (DrawToggle != null)
        {
            DrawToggle.IsCheckedChanged += OnDrawToggleChanged;
        }

        // The toggle members are bound one template name over: drawButton holds the highlight
        // button and noteButton holds the redact button. All five toggles here share
        // OnToolClicked, which fires on IsCheckedChanged, so unchecking raises it as well as
        // checking.
        drawButton = e.NameScope.Find<ToggleButton>("PART_HighlightButton");
        if (drawButton != null)
        {
            drawButton.IsCheckedChanged += OnToolClicked;
        }

        highlightButton = e.NameScope.Find<ToggleButton>("PART_UnderlineButton");
        if (highlightButton != null)
        {
            highlightButton.IsCheckedChanged += OnToolClicked;
        }

        strikeoutButton = e.NameScope.Find<ToggleButton>("PART_StrikethroughButton");
        if (strikeoutButton != null)
        {
            strikeoutButton.IsCheckedChanged += OnToolClicked;
        }

        squigglyButton = e.NameScope.Find<ToggleButton>("PART_TextAnnotationButton");
        if (squigglyButton != null)
        {
            squigglyButton.IsCheckedChanged += OnToolClicked;
        }

        noteButton = e.NameScope.Find<ToggleButton>("PART_RedactButton");
        if (noteButton != null)
        {
            noteButton.IsCheckedChanged += OnToolClicked;
        }

        shapeDropDown = e.NameScope.Find<DropDownButton>("PART_ShapeDropDown");
        // The shape dropdown's icon geometry is captured as the template defines it. It becomes
        // null if the dropdown is missing or its content is not a PathIcon.
        shapeIconGeometry = (shapeDropDown?.Content as PathIcon)?.Data;
        LineShapeToggle = e.NameScope.Find<ToggleButton>("PART_ShapeLineItem");
        RectangleShapeToggle = e.NameScope.Find<ToggleButton>("PART_ShapeRectangleItem");
        CircleShapeToggle = e.NameScope.Find<ToggleButton>("PART_ShapeCircleItem");
        ArrowShapeToggle = e.NameScope.Find<ToggleButton>("PART_ShapeArrowItem");
        PolygonShapeToggle = e.NameScope.Find<ToggleButton>("PART_ShapePolygonItem");
        StarShapeToggle = e.NameScope.Find<ToggleButton>("PART_ShapeStarItem");
        // All six shape toggles share OnShapeButtonClicked through IsCheckedChanged, so the
        // handler runs whenever any of them is checked or unchecked.
        if (LineShapeToggle != null)
        {
            LineShapeToggle.IsCheckedChanged += OnShapeButtonClicked;
        }

        if (RectangleShapeToggle != null)
        {
            RectangleShapeToggle.IsCheckedChanged += OnShapeButtonClicked;
        }

        if (CircleShapeToggle != null)
        {
            CircleShapeToggle.IsCheckedChanged += OnShapeButtonClicked;
        }

        if (ArrowShapeToggle != null)
        {
            ArrowShapeToggle.IsCheckedChanged += OnShapeButtonClicked;
        }

        if (PolygonShapeToggle != null)
        {
            PolygonShapeToggle.IsCheckedChanged += OnShapeButtonClicked;
        }

        if (StarShapeToggle != null)
        {
            StarShapeToggle.IsCheckedChanged += OnShapeButtonClicked;
        }

        TextToggle = e.NameScope.Find<ToggleButton>("PART_TextToolButton");
        if (TextToggle != null)
        {
            TextToggle.IsCheckedChanged += OnTextToolClicked;
        }

        // BindStampControls gets the template arguments directly, unlike most groups here, which
        // are looked up inline.
        BindStampControls(e);
        NoteToggle = e.NameScope.Find<ToggleButton>("PART_NoteButton");
        if (NoteToggle != null)
        {
            NoteToggle.IsCheckedChanged += OnToolToggleChanged;
        }

        LinkToggle = e.NameScope.Find<ToggleButton>("PART_LinkButton");
        if (LinkToggle != null)
        {
            LinkToggle.IsCheckedChanged += OnTextSelectToggled;
        }

        ColorDropDown = e.NameScope.Find<DropDownButton>("PART_BorderSizeDropDown");
        strokeWidthSlider = e.NameScope.Find<Slider>("PART_StrokeWidthSlider");
        strokeWidthLabel = e.NameScope.Find<TextBlock>("PART_StrokeWidthLabel");
        strokePreviewPath = e.NameScope.Find<Avalonia.Controls.Shapes.Path>("PART_StrokePreviewPath");
        // PropertyChanged on an Avalonia object fires for every property of the slider, not only
        // Value. OnZoomSliderChanged therefore receives all property changes on it.
        if (strokeWidthSlider != null)
        {
            strokeWidthSlider.PropertyChanged += OnZoomSliderChanged;
        }

        // SyncZoomDisplay runs after the slider, label and preview path are found, so these
        // controls show current values from the first layout.
        SyncZoomDisplay();
        // The text-format parts are released from their old instances here, before the lookups
        // that replace them.
        if (fontComboBox != null)
        {
            fontComboBox.SelectionChanged -= OnFontFamilyChanged;
        }

        if (fontSizeComboBox != null)
        {
            fontSizeComboBox.SelectionChanged -= OnFontSizeChanged;
        }

        if (boldToggle != null)
        {
            boldToggle.IsCheckedChanged -= OnBoldClicked;
        }

        if (italicToggle != null)
        {
            italicToggle.IsCheckedChanged -= OnItalicClicked;
        }

        if (underlineToggle != null)
        {
            underlineToggle.IsCheckedChanged -= OnUnderlineClicked;
        }

        if (alignLeftToggle != null)
        {
            alignLeftToggle.IsCheckedChanged -= OnTextAlignClicked;
        }

        if (alignCenterToggle != null)
        {
            alignCenterToggle.IsCheckedChanged -= OnTextAlignClicked;
        }

        if (alignRightToggle != null)
        {
            alignRightToggle.IsCheckedChanged -= OnTextAlignClicked;
        }

        if (textColorButton != null)
        {
            textColorButton.Click -= SelectSecondCarouselItem;
        }

        if (colorBackButton != null)
        {
            colorBackButton.Click -= SelectFirstCarouselItemOnClick;
        }

        if (textColorHexInput != null)
        {
            textColorHexInput.KeyDown -= OnHexColorInputKeyDown;
        }

        // The old format flyout is read through ExtraDropDown before that member is reassigned.
        // Reassigning first would leave SelectFirstCarouselItem attached to a flyout this control
        // no longer tracks.
        if (ExtraDropDown?.Flyout is PopupFlyoutBase oldFormatFlyout)
        {
            oldFormatFlyout.Opening -= SelectFirstCarouselItem;
        }

        ExtraDropDown = e.NameScope.Find<DropDownButton>("PART_TextFormatDropDown");
        fontComboBox = e.NameScope.Find<ComboBox>("PART_TextFontComboBox");
        fontSizeComboBox = e.NameScope.Find<ComboBox>("PART_TextFontSizeComboBox");
        boldToggle = e.NameScope.Find<ToggleButton>("PART_TextBoldButton");
        italicToggle = e.NameScope.Find<ToggleButton>("PART_TextItalicButton");
        underlineToggle = e.NameScope.Find<ToggleButton>("PART_TextUnderlineButton");
        alignLeftToggle = e.NameScope.Find<ToggleButton>("PART_TextAlignLeftButton");
        alignCenterToggle = e.NameScope.Find<ToggleButton>("PART_TextAlignCenterButton");
        alignRightToggle = e.NameScope.Find<ToggleButton>("PART_TextAlignRightButton");
        colorIndicator = e.NameScope.Find<Border>("PART_TextColorIndicator");
        textColorButton = e.NameScope.Find<Button>("PART_TextColorButton");
        fillIndicator = e.NameScope.Find<Border>("PART_TextFormatColorBar");
        formatCarousel = e.NameScope.Find<Carousel>("PART_TextFormatCarousel");
        colorBackButton = e.NameScope.Find<Button>("PART_TextColorBackButton");
        textColorSwatchPanel = e.NameScope.Find<WrapPanel>("PART_TextColorSwatchPanel");
        textColorHexInput = e.NameScope.Find<TextBox>("PART_TextColorHexInput");
        // The text-format handlers are attached here; the old parts were detached before the
        // lookups above.
        if (fontComboBox != null)
        {
            fontComboBox.SelectionChanged += OnFontFamilyChanged;
        }

        if (fontSizeComboBox != null)
        {
            fontSizeComboBox.SelectionChanged += OnFontSizeChanged;
        }

        if (boldToggle != null)
        {
            boldToggle.IsCheckedChanged += OnBoldClicked;
        }

        if (italicToggle != null)
        {
            italicToggle.IsCheckedChanged += OnItalicClicked;
        }

        if (underlineToggle != null)
        {
            underlineToggle.IsCheckedChanged += OnUnderlineClicked;
        }

        if (alignLeftToggle != null)
        {
            alignLeftToggle.IsCheckedChanged += OnTextAlignClicked;
        }

        if (alignCenterToggle != null)
        {
            alignCenterToggle.IsCheckedChanged += OnTextAlignClicked;
        }

        if (alignRightToggle != null)
        {
            alignRightToggle.IsCheckedChanged += OnTextAlignClicked;
        }

        if (textColorButton != null)
        {
            textColorButton.Click += SelectSecondCarouselItem;
        }

        if (colorBackButton != null)
        {
            colorBackButton.Click += SelectFirstCarouselItemOnClick;
        }

        if (textColorHexInput != null)
        {
            textColorHexInput.KeyDown += OnHexColorInputKeyDown;
        }

        // Opening is subscribed here for the format flyout.
        if (ExtraDropDown?.Flyout is PopupFlyoutBase formatFlyout)
        {
            formatFlyout.Opening += SelectFirstCarouselItem;
        }

        // The swatches are rebuilt after textColorSwatchPanel has been found.
        // SyncTextFormatControls then sets the font, size, style, alignment and color controls
        // from the current state.
        RebuildColorSwatches();
        SyncTextFormatControls();
        // The color-picker group follows the same order as the others: release the old flyout and
        // buttons, find the new parts, then subscribe.
        if (AnnotationDropDown?.Flyout is PopupFlyoutBase oldAnnotationFlyout)
        {
            oldAnnotationFlyout.Opening -= OnRebuildRequested;
        }

        if (saveButton != null)
        {
            saveButton.Click -= OnSecondaryTargetSelected;
        }

        if (saveAsButton != null)
        {
            saveAsButton.Click -= OnPrimaryTargetSelected;
        }

        if (noColorButton != null)
        {
            noColorButton.Click -= OnClearColorClicked;
        }

        if (hexColorInput != null)
        {
            hexColorInput.KeyDown -= OnHexInputKeyDown;
        }

        AnnotationDropDown = e.NameScope.Find<DropDownButton>("PART_ColorPickerDropDown");
        dualColorPreview = e.NameScope.Find<Border>("PART_ColorIndicator");
        dualColorNoColorLine = e.NameScope.Find<Avalonia.Controls.Shapes.Line>("PART_ColorIndicatorNoColorLine");
        // saveButton holds the fill tab and gets OnSecondaryTargetSelected. saveAsButton holds the
        // stroke tab and gets OnPrimaryTargetSelected. passwordBackdrop holds PART_HexSeparator.
        saveButton = e.NameScope.Find<Button>("PART_FillTabButton");
        saveAsButton = e.NameScope.Find<Button>("PART_StrokeTabButton");
        noColorButton = e.NameScope.Find<Button>("PART_NoColorButton");
        primaryColorPreview = e.NameScope.Find<Border>("PART_FillModeIndicator");
        fillNoColorLine = e.NameScope.Find<Avalonia.Controls.Shapes.Line>("PART_FillNoColorLine");
        secondaryColorPreview = e.NameScope.Find<Border>("PART_StrokeModeIndicator");
        colorIndicatorLine = e.NameScope.Find<Avalonia.Controls.Shapes.Line>("PART_StrokeNoColorLine");
        colorSwatchPanel = e.NameScope.Find<WrapPanel>("PART_ColorSwatchPanel");
        hexSeparator = e.NameScope.Find<Border>("PART_ColorSwatchSeparator");
        hexColorInput = e.NameScope.Find<TextBox>("PART_HexColorInput");
        passwordBackdrop = e.NameScope.Find<Border>("PART_HexSeparator");
        footerGrid = e.NameScope.Find<Grid>("PART_ColorFooterRow");
        if (saveButton != null)
        {
            saveButton.Click += OnSecondaryTargetSelected;
        }

        if (saveAsButton != null)
        {
            saveAsButton.Click += OnPrimaryTargetSelected;
        }

        if (noColorButton != null)
        {
            noColorButton.Click += OnClearColorClicked;
        }

        if (hexColorInput != null)
        {
            hexColorInput.KeyDown += OnHexInputKeyDown;
        }

        // Each opening of the color-picker flyout calls OnRebuildRequested.
        if (AnnotationDropDown?.Flyout is PopupFlyoutBase annotationFlyout)
        {
            annotationFlyout.Opening += OnRebuildRequested;
        }

        // RebuildAnnotationPanel runs once every color-picker part is known, and
        // UpdateOverflowHost is the final step after all toolbar groups have been found and wired.
        RebuildAnnotationPanel();
        UpdateOverflowHost();
    }
}
