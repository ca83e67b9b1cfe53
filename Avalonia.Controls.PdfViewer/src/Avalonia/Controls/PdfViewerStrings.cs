using System;

namespace Avalonia.Controls
{
    /// <summary>
    /// All user-visible strings exposed by <see cref="PdfViewer"/>, grouped in
    /// one place so they can be translated or overridden without touching code.
    /// </summary>
    public class PdfViewerStrings
    {
        /// <summary>The default English string set used by <see cref="PdfViewer"/>.</summary>
        public static PdfViewerStrings Default { get; } = new();

        // ── Toolbar / chrome ──────────────────────────────────────────────
        /// <summary>Label of the back navigation button.</summary>
        public string Back { get; init; } = "Back";
        /// <summary>Button label for opening the source document.</summary>
        public string Open { get; init; } = "Open...";
        /// <summary>Button label for saving the in-memory document to the source file.</summary>
        public string Save { get; init; } = "Save";
        /// <summary>Button label for saving the in-memory document to a new file.</summary>
        public string SaveAs { get; init; } = "Save As...";
        /// <summary>Button label for printing the document.</summary>
        public string Print { get; init; } = "Print";
        /// <summary>Button label for sharing the document.</summary>
        public string Share { get; init; } = "Share";
        /// <summary>Label of the collapsed-sidebar toggle (Thumbnails/TOC).</summary>
        public string ExpandSidebar { get; init; } = "Expand Sidebar";
        /// <summary>Label of the expanded-sidebar toggle (Thumbnails/TOC).</summary>
        public string CollapseSidebar { get; init; } = "Collapse Sidebar";
        /// <summary>Sidebar tab/section header for the page thumbnails.</summary>
        public string Thumbnails { get; init; } = "Thumbnails";
        /// <summary>Sidebar tab/section header for the table of contents.</summary>
        public string TableOfContents { get; init; } = "Table of Contents";
        /// <summary>Sidebar tab/section header for the bookmarks list.</summary>
        public string Bookmarks { get; init; } = "Bookmarks";
        /// <summary>Label of the go-to-page button.</summary>
        public string GoToPage { get; init; } = "Go to Page";
        /// <summary>Label of the zoom-in button.</summary>
        public string ZoomIn { get; init; } = "Zoom In";
        /// <summary>Label of the zoom-out button.</summary>
        public string ZoomOut { get; init; } = "Zoom Out";
        /// <summary>Trailing label after the zoom-percentage box.</summary>
        public string Zoom { get; init; } = "Zoom";
        /// <summary>Label of the fit-to-page zoom preset.</summary>
        public string FitPage { get; init; } = "Fit Page";
        /// <summary>Label of the fit-to-width zoom preset.</summary>
        public string FitToWidth { get; init; } = "Fit to Width";
        /// <summary>Label of the fit-to-page option.</summary>
        public string FitToPage { get; init; } = "Fit to Page";
        /// <summary>Label of the continuous-scroll page layout.</summary>
        public string ContinuousScroll { get; init; } = "Continuous Scroll";
        /// <summary>Label of the single-page layout.</summary>
        public string SinglePage { get; init; } = "Single Page";
        /// <summary>Label of the two-page (spread) layout.</summary>
        public string TwoPages { get; init; } = "Two Pages";
        /// <summary>Tooltip of the overflowing "more tools" menu button.</summary>
        public string MoreTools { get; init; } = "More tools";
        /// <summary>Tooltip of the overflowing "more options" menu button.</summary>
        public string MoreOptions { get; init; } = "More Options";

        // ── Edit mode ─────────────────────────────────────────────────────
        /// <summary>Label of the underline markup tool.</summary>
        public string Underline { get; init; } = "Underline";
        /// <summary>Label of the highlight markup tool.</summary>
        public string Highlight { get; init; } = "Highlight";
        /// <summary>Label of the strikethrough markup tool.</summary>
        public string Strikethrough { get; init; } = "Strikethrough";
        /// <summary>Label of the squiggly-underline markup tool.</summary>
        public string Squiggly { get; init; } = "Squiggly";
        /// <summary>Label of the redact (blackout) markup tool.</summary>
        public string Redact { get; init; } = "Redact";
        /// <summary>Label of the ink/draw tool.</summary>
        public string Draw { get; init; } = "Draw";
        /// <summary>Label of the sticky-note tool.</summary>
        public string Note { get; init; } = "Note";
        /// <summary>Label of the free-text tool.</summary>
        public string AddText { get; init; } = "Add Text";
        /// <summary>Label of the rectangle shape tool.</summary>
        public string Rectangle { get; init; } = "Rectangle";
        /// <summary>Label of the circle shape tool.</summary>
        public string Circle { get; init; } = "Circle";
        /// <summary>Label of the straight-line tool.</summary>
        public string Line { get; init; } = "Line";
        /// <summary>Label of the arrow tool.</summary>
        public string Arrow { get; init; } = "Arrow";
        /// <summary>Label of the polygon shape tool.</summary>
        public string Polygon { get; init; } = "Polygon";
        /// <summary>Label of the star shape tool.</summary>
        public string Star { get; init; } = "Star";
        /// <summary>Label of the stamp tool.</summary>
        public string Stamp { get; init; } = "Stamp";
        /// <summary>Label of the link tool.</summary>
        public string Link { get; init; } = "Link";
        /// <summary>Label of the add-link action.</summary>
        public string AddLink { get; init; } = "Add Link";
        /// <summary>Label of the fill-color option button.</summary>
        public string Fill { get; init; } = "Fill";
        /// <summary>Label of the stroke-color option button.</summary>
        public string Stroke { get; init; } = "Stroke";
        /// <summary>Label of the markup-color option button.</summary>
        public string Color { get; init; } = "Color";
        /// <summary>Label of the text-color option button.</summary>
        public string TextColor { get; init; } = "Text Color";
        /// <summary>Trailing label after the border-size spinner.</summary>
        public string BorderSize { get; init; } = "Border Size";
        /// <summary>Trailing label after the stroke-width spinner.</summary>
        public string StrokeWidth { get; init; } = "Stroke Width";
        /// <summary>Section header of the text-formatting options.</summary>
        public string TextFormatting { get; init; } = "Text Formatting";
        /// <summary>Section header of the text-format options.</summary>
        public string TextFormat { get; init; } = "Text Format";

        // ── Edit options panels ───────────────────────────────────────────
        /// <summary>Watermark for the sticky-note text box.</summary>
        public string NotePlaceholder { get; init; } = "Type a note…";
        /// <summary>Label of the bold toggle for formatted text.</summary>
        public string Bold { get; init; } = "Bold";
        /// <summary>Label of the italic toggle for formatted text.</summary>
        public string Italic { get; init; } = "Italic";
        /// <summary>Label of the align-left button for formatted text.</summary>
        public string AlignLeft { get; init; } = "Align Left";
        /// <summary>Label of the align-center button for formatted text.</summary>
        public string AlignCenter { get; init; } = "Align Center";
        /// <summary>Label of the align-right button for formatted text.</summary>
        public string AlignRight { get; init; } = "Align Right";
        /// <summary>Section header of the shape-style options.</summary>
        public string Shapes { get; init; } = "Shapes";
        /// <summary>Applies the current options.</summary>
        public string Apply { get; init; } = "Apply";
        /// <summary>Dismisses the options panel without applying.</summary>
        public string Dismiss { get; init; } = "Dismiss";
        /// <summary>Section header of the canvas/page options.</summary>
        public string CanvasOptions { get; init; } = "CANVAS OPTIONS";
        /// <summary>Section header of the stroke-preview swatch.</summary>
        public string StrokePreview { get; init; } = "STROKE PREVIEW";
        /// <summary>Label of the custom zoom level spinner.</summary>
        public string CustomZoom { get; init; } = "Custom Zoom";
        /// <summary>Prompt of the custom zoom level editor.</summary>
        public string EnterZoomLevel { get; init; } = "Enter zoom level (5% - 500%)";

        // ── Stamp styles ──────────────────────────────────────────────────
        /// <summary>Name of the classic stamp style.</summary>
        public string StampStyleClassic { get; init; } = "Classic";
        /// <summary>Name of the flat stamp style.</summary>
        public string StampStyleFlat { get; init; } = "Flat";
        /// <summary>Name of the legal stamp style.</summary>
        public string StampStyleLegal { get; init; } = "Legal";
        /// <summary>Name of the outline stamp style.</summary>
        public string StampStyleOutline { get; init; } = "Outline";
        /// <summary>Name of the pill stamp style.</summary>
        public string StampStylePill { get; init; } = "Pill";

        // ── Context menus ─────────────────────────────────────────────────
        /// <summary>Context-menu item that cuts the active annotation.</summary>
        public string Cut { get; init; } = "Cut";
        /// <summary>Context-menu item that copies the active annotation.</summary>
        public string Copy { get; init; } = "Copy";
        /// <summary>Context-menu item that pastes into the clicked page.</summary>
        public string Paste { get; init; } = "Paste";
        /// <summary>Context-menu item that deletes the active annotation.</summary>
        public string Delete { get; init; } = "Delete";
        /// <summary>Context-menu item that resizes the active annotation.</summary>
        public string Resize { get; init; } = "Resize";
        /// <summary>Context-menu item that clears all annotations on the page.</summary>
        public string ClearAnnotations { get; init; } = "Clear Annotations";
        /// <summary>Context-menu item that enlarges/shrinks the active note box.</summary>
        public string ToggleNoteSize { get; init; } = "Toggle note size";
        /// <summary>Context-menu item that edits the active link's URL.</summary>
        public string EditUrl { get; init; } = "Edit URL";
        /// <summary>Context-menu item that removes the active link.</summary>
        public string DeleteLink { get; init; } = "Delete Link";
        /// <summary>Context-menu item that removes the active note.</summary>
        public string DeleteNote { get; init; } = "Delete Note";
        /// <summary>Context-menu item that removes the active shape.</summary>
        public string DeleteShape { get; init; } = "Delete Shape";
        /// <summary>Context-menu item that removes the active stamp.</summary>
        public string DeleteStamp { get; init; } = "Delete Stamp";
        /// <summary>Context-menu item that removes the active text.</summary>
        public string DeleteText { get; init; } = "Delete Text";
        /// <summary>Label of the add-page action.</summary>
        public string AddPage { get; init; } = "＋ Add page";

        // ── Bookmark panel ────────────────────────────────────────────────
        /// <summary>Empty-state headline shown when a document has no bookmarks.</summary>
        public string NoBookmarks { get; init; } = "No bookmarks";
        /// <summary>Tooltip of the bookmark-current-page button.</summary>
        public string BookmarkCurrentPage { get; init; } = "Bookmark the current page (Ctrl/⌘ + D)";
        /// <summary>Empty-state hint shown when a document has no bookmarks.</summary>
        public string NoBookmarksHint { get; init; } = "Press Ctrl/⌘ + D to bookmark the current page.";
        /// <summary>Tooltip of the remove-bookmark button on a list row.</summary>
        public string RemoveBookmark { get; init; } = "Remove bookmark";
        /// <summary>Format for the default bookmark title. <c>{0}</c> = page number.</summary>
        public string PageLabelFormat { get; init; } = "Page {0}";

        // ── Table of contents ─────────────────────────────────────────────
        /// <summary>Empty-state headline shown when a document declares no TOC.</summary>
        public string NoTableOfContents { get; init; } = "No table of contents";
        /// <summary>Empty-state hint shown when a document declares no TOC.</summary>
        public string NoTableOfContentsHint { get; init; } = "This document does not have a table of contents.";

        // ── Notes ─────────────────────────────────────────────────────────
        /// <summary>Label of the "include date in note" toggle.</summary>
        public string IncludeDate { get; init; } = "Include date";
        /// <summary>Format for the note "include date" label. <c>{0}</c> = the current date.</summary>
        public string IncludeDateFormat { get; init; } = "Include date · {0}";

        // ── Engine result errors ──────────────────────────────────────────
        /// <summary>Format for a failed add-markup error. <c>{0}</c> = reason.</summary>
        public string FailedToAddTheMarkupFormat { get; init; } = "Failed to add the markup: {0}";
        /// <summary>Format for a failed delete-annotation error. <c>{0}</c> = reason.</summary>
        public string FailedToDeleteTheAnnotationFormat { get; init; } = "Failed to delete the annotation: {0}";
        /// <summary>Format for a failed remove-annotation error. <c>{0}</c> = reason.</summary>
        public string FailedToRemoveTheAnnotationFormat { get; init; } = "Failed to remove the annotation: {0}";
        /// <summary>Format for a failed update-annotation error. <c>{0}</c> = reason.</summary>
        public string FailedToUpdateTheAnnotationFormat { get; init; } = "Failed to update the annotation: {0}";
        /// <summary>Format for a failed paste error. <c>{0}</c> = reason.</summary>
        public string FailedToPasteTheAnnotationFormat { get; init; } = "Failed to paste the annotation: {0}";
        /// <summary>Format for a failed move-across-pages error. <c>{0}</c> = reason.</summary>
        public string FailedToMoveTheAnnotationAcrossPagesFormat { get; init; } = "Failed to move the annotation across pages: {0}";
        /// <summary>Format for a failed resize error. <c>{0}</c> = reason.</summary>
        public string FailedToResizeTheAnnotationFormat { get; init; } = "Failed to resize the annotation: {0}";
        /// <summary>Format for a failed restyle error. <c>{0}</c> = reason.</summary>
        public string FailedToRestyleTheAnnotationFormat { get; init; } = "Failed to restyle the annotation: {0}";
        /// <summary>Format for a failed stamp-add error. <c>{0}</c> = reason.</summary>
        public string FailedToAddTheStampFormat { get; init; } = "Failed to add the stamp: {0}";
        /// <summary>Format for a failed link-create error. <c>{0}</c> = reason.</summary>
        public string FailedToCreateTheLinkFormat { get; init; } = "Failed to create the link: {0}";
        /// <summary>Format for a failed link-remove error. <c>{0}</c> = reason.</summary>
        public string FailedToDeleteTheLinkFormat { get; init; } = "Failed to delete the link: {0}";
        /// <summary>Format for a failed link-resize error. <c>{0}</c> = reason.</summary>
        public string FailedToResizeTheLinkFormat { get; init; } = "Failed to resize the link: {0}";
        /// <summary>Format for a failed link-URL-update error. <c>{0}</c> = reason.</summary>
        public string FailedToUpdateTheLinkFormat { get; init; } = "Failed to update the link: {0}";
        /// <summary>Format for a failed in-place text save error. <c>{0}</c> = reason.</summary>
        public string FailedToSaveTheAnnotationTextFormat { get; init; } = "Failed to save the annotation text: {0}";
        /// <summary>Format for a failed in-place text restyle error. <c>{0}</c> = reason.</summary>
        public string FailedToRestyleTheAnnotationTextFormat { get; init; } = "Failed to restyle the annotation text: {0}";
        /// <summary>Format for a failed drawing-add error. <c>{0}</c> = reason.</summary>
        public string FailedToAddTheDrawingFormat { get; init; } = "Failed to add the drawing: {0}";
        /// <summary>Format for a failed shape-add error. <c>{0}</c> = reason.</summary>
        public string FailedToAddTheShapeFormat { get; init; } = "Failed to add the shape: {0}";
        /// <summary>Format for a failed line move error. <c>{0}</c> = reason.</summary>
        public string FailedToMoveTheLineFormat { get; init; } = "Failed to move the line: {0}";
        /// <summary>Format for a failed note-add error. <c>{0}</c> = reason.</summary>
        public string FailedToAddTheNoteFormat { get; init; } = "Failed to add the note: {0}";
        /// <summary>Format for a failed note-delete error. <c>{0}</c> = reason.</summary>
        public string FailedToDeleteTheNoteFormat { get; init; } = "Failed to delete the note: {0}";
        /// <summary>Format for a failed note-move error. <c>{0}</c> = reason.</summary>
        public string FailedToMoveTheNoteFormat { get; init; } = "Failed to move the note: {0}";
        /// <summary>Format for a failed note-update error. <c>{0}</c> = reason.</summary>
        public string FailedToUpdateTheNoteFormat { get; init; } = "Failed to update the note: {0}";
        /// <summary>Format for a failed page-refresh error. <c>{0}</c> = reason.</summary>
        public string FailedToRefreshPageFormat { get; init; } = "Failed to refresh page: {0}";

        // ── Engine status / errors ────────────────────────────────────────
        /// <summary>Status shown while a document is parsing/rendering.</summary>
        public string Loading { get; init; } = "Loading...";
        /// <summary>Format for a render-pages failure. <c>{0}</c> = reason.</summary>
        public string FailedToRenderPagesFormat { get; init; } = "Failed to render pages: {0}";
        /// <summary>Format for a generic render-page failure. <c>{0}</c> = reason.</summary>
        public string FailedToRenderFormat { get; init; } = "Failed to render: {0}";
        /// <summary>Tooltip of the button that dismisses an error message.</summary>
        public string DismissError { get; init; } = "Dismiss error";

        // ── Password dialog ───────────────────────────────────────────────
        /// <summary>Headline of the password dialog.</summary>
        public string PasswordRequired { get; init; } = "Password Required";
        /// <summary>Hint shown in the password dialog.</summary>
        public string PasswordProtectedHint { get; init; } = "This document is password protected.";
        /// <summary>Error shown when the entered password is wrong.</summary>
        public string IncorrectPassword { get; init; } = "Incorrect password. Please try again.";

        // ── Password UI ───────────────────────────────────────────────────
        /// <summary>Watermark of the password text box.</summary>
        public string EnterPassword { get; init; } = "Enter password";
        /// <summary>Label of the button that submits the Password dialog.</summary>
        public string Unlock { get; init; } = "Unlock";

        // ── Dialog buttons ────────────────────────────────────────────────
        /// <summary>Label of a dialog's confirm button.</summary>
        public string OK { get; init; } = "OK";
        /// <summary>Label of a dialog's cancel button.</summary>
        public string Cancel { get; init; } = "Cancel";

        // ── Find bar ──────────────────────────────────────────────────────
        /// <summary>Watermark of the find-bar search box.</summary>
        public string SearchPlaceholder { get; init; } = "Search...";
        /// <summary>Text of the find-bar match-count badge when there are 0 matches.</summary>
        public string NoResults { get; init; } = "No results";
        /// <summary>Tooltip of the find-bar go-to-previous-match button.</summary>
        public string PreviousMatch { get; init; } = "Previous match (Shift+Enter)";
        /// <summary>Tooltip of the find-bar go-to-next-match button.</summary>
        public string NextMatch { get; init; } = "Next match (Enter)";
        /// <summary>Tooltip of the Match Case option.</summary>
        public string MatchCase { get; init; } = "Match case";
        /// <summary>Tooltip of the Whole Words option.</summary>
        public string WholeWords { get; init; } = "Whole words";
        /// <summary>Tooltip of the clear-search button.</summary>
        public string ClearSearch { get; init; } = "Clear search";
        /// <summary>Format for a failed search. <c>{0}</c> = the failure message.</summary>
        public string SearchFailedFormat { get; init; } = "Search failed: {0}";

        // ── Pagination bar ────────────────────────────────────────────────
        /// <summary>Watermark of the go-to-page editor.</summary>
        public string PageNumber { get; init; } = "Page number";
        /// <summary>Format for the page-count badge next to the box. <c>{0}</c> = total pages.</summary>
        public string PageCountFormat { get; init; } = "of {0}";
        /// <summary>Label of the go-to-page submit button.</summary>
        public string Go { get; init; } = "Go";
        /// <summary>Prompt of the go-to-page box when the page count is unknown.</summary>
        public string EnterPageNumber { get; init; } = "Enter page number";
        /// <summary>Prompt of the go-to-page box. <c>{0}</c> = total pages.</summary>
        public string EnterPageNumberFormat { get; init; } = "Enter page number (1-{0})";
        /// <summary>Tooltip of the zoom percentage spinner.</summary>
        public string ZoomPercentage { get; init; } = "Zoom percentage";

        // ── Link confirmations ────────────────────────────────────────────
        /// <summary>Dialog headline for opening a link target ("Open link?").</summary>
        public string OpenLinkTitle { get; init; } = "Open link?";
        /// <summary>Dialog prompt above the link target ("This link will open:").</summary>
        public string OpenLinkMessage { get; init; } = "This link will open:";
        /// <summary>Label of the button that opens the link target.</summary>
        public string OpenLink { get; init; } = "Open";
        /// <summary>Prompt of the link-annotation URL box.</summary>
        public string EnterLinkUrl { get; init; } = "Enter the URL this link should open:";
    }
}
