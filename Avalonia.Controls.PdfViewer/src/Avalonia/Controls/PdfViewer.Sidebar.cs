using System;
using System.Collections.Generic;
using System.Runtime.CompilerServices;
using System.Threading;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Animation;
using Avalonia.Collections;
using Avalonia.Controls;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Controls.Primitives;
using Avalonia.Controls.Shapes;
using Avalonia.Data;
using Avalonia.Input;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Platform.Storage;
using Avalonia.Rendering;
using Avalonia.Threading;

namespace Avalonia.Controls
{
    public partial class PdfViewer
    {
        private void OnInitialized(object? sender, RoutedEventArgs e)
        {
            // Posted at input priority so the search UI updates after initialization finishes
            // rather than during it.
            Dispatcher.UIThread.Post(UpdateSearchUi, DispatcherPriority.Input);
        }

        private void OnRefreshRequested(object? sender, RoutedEventArgs e)
        {
            OpenSearch();
        }

        private void OnActivated(object? sender, RoutedEventArgs e)
        {
            CloseSearch();
            // Keep focus on viewer
            Focus();
        }

        private void OnSearchCleared(object? sender, RoutedEventArgs e)
        {
            ClearSearch();
        }

        private void OnPrimaryActionClicked(object? sender, RoutedEventArgs e)
        {
            GoToPreviousResult();
        }

        private void OnSecondaryActionClicked(object? sender, RoutedEventArgs e)
        {
            GoToNextResult();
        }

        private SearchHighlightCanvas? CreatePageView(PdfiumPage? page, Avalonia.Media.Imaging.Bitmap bitmap, double width)
        {
            if (page is null)
                return null;
            return new SearchHighlightCanvas
            {
                CurrentPage = page,
                Zoom = width,
                ActiveSearch = pageCache,
                HorizontalAlignment = HorizontalAlignment.Stretch,
                VerticalAlignment = VerticalAlignment.Stretch,
                Width = page.Width * width,
                Height = page.Height * width
            };
        }

        /// <summary>
        /// Gets or sets the accent brush used for selected sidebar items.
        /// </summary>
        public IBrush? SidebarSelectionBrush
        {
            get => GetValue(SidebarSelectionBrushProperty);
            set => SetValue(SidebarSelectionBrushProperty, value);
        }

        /// <summary>
        /// Applies the accent brush to the theme resources used by the sidebar.
        /// </summary>
        private void UpdateSelectionResources()
        {
            IBrush? brush = SidebarSelectionBrush;
            if (brush is null)
            {
                // Removing the local overrides lets the theme's own accent resources apply again.
                Resources.Remove("PdfSelectionAccent");
                Resources.Remove("PdfSelectionAccentForeground");
            }
            else
            {
                Resources["PdfSelectionAccent"] = brush;
                // Each accent gets a matching text brush so selected items stay readable on any
                // theme colour.
                Resources["PdfSelectionAccentForeground"] = GetContrastingForeground(brush);
            }

            // Existing thumbnail highlights are refreshed so they pick up the new accent at once.
            UpdateThumbnailHighlight();
        }

        /// <summary>
        /// Gets or sets whether the table of contents tab is available.
        /// </summary>
        public bool IsTableOfContentsEnabled
        {
            get => GetValue(IsTableOfContentsEnabledProperty);
            set => SetValue(IsTableOfContentsEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets whether the bookmarks tab is available.
        /// </summary>
        public bool IsBookmarksEnabled
        {
            get => GetValue(IsBookmarksEnabledProperty);
            set => SetValue(IsBookmarksEnabledProperty, value);
        }

        /// <summary>
        /// Gets or sets how the sidebar is placed relative to the content.
        /// </summary>
        public SidebarPlacement SidebarPlacement
        {
            get => GetValue(SidebarPlacementProperty);
            set => SetValue(SidebarPlacementProperty, value);
        }

        /// <summary>
        /// Synchronizes the open state, visibility and tab states of the sidebar with the current mode.
        /// </summary>
        private void RefreshSidebar()
        {
            UpdatePseudoClasses();
            // The open state follows the mode: None means collapsed, any other mode means open.
            IsSidebarOpen = SidebarMode != SidebarMode.None;
            UpdateSidebarVisibility();
            UpdateSidebarTabStates();
            // Thumbnails load lazily, only the first time that mode is shown while a document is
            // open.
            if (SidebarMode == SidebarMode.Thumbnails && !isSidebarLoaded && loadedDocument is not null)
            {
                saveTask = LoadThumbnailsAsync();
            }

            UpdateContentMargin();
        }

        /// <summary>
        /// Pushes the scroll viewer aside by the sidebar's width when the sidebar is open
        /// and placed via <see cref="SidebarPlacement.Offset"/>.
        /// </summary>
        private void UpdateContentMargin()
        {
            if (scrollViewer is null)
                return;

            double leftMargin = 0;
            if (IsSidebarVisible && IsSidebarOpen && sidebarDividerBorder is not null &&
                GetEffectiveSidebarPlacement() == SidebarPlacement.Offset)
            {
                Thickness panelMargin = sidebarDividerBorder.Margin;
                // In offset placement the content is shifted by the whole panel footprint, meaning
                // the sidebar width plus the divider's left and right margins.
                leftMargin = panelMargin.Left + SidebarWidth + panelMargin.Right;
            }

            // This always resets the margin, so closing the sidebar or switching to overlay
            // returns the content to a zero left margin.
            scrollViewer.Margin = new Thickness(leftMargin, 0, 0, 0);
        }

        /// <summary>
        /// Resolves the configured sidebar placement, accounting for <see cref="SidebarPlacement.Auto"/>.
        /// </summary>
        private SidebarPlacement GetEffectiveSidebarPlacement()
        {
            SidebarPlacement placement = SidebarPlacement;
            if (placement != SidebarPlacement.Auto)
                return placement;
            // In auto placement, the sidebar covers the content on mobile layouts and pushes the
            // content aside otherwise.
            return IsMobileLayout ? SidebarPlacement.Overlay : SidebarPlacement.Offset;
        }

        private void ValidateSidebarMode()
        {
            // A mode whose tab has been disabled falls back to thumbnails, so the sidebar never
            // stays on a tab the user cannot see.
            if ((SidebarMode == SidebarMode.TableOfContents && !IsTableOfContentsEnabled)
                || (SidebarMode == SidebarMode.Bookmarks && !IsBookmarksEnabled))
            {
                SidebarMode = SidebarMode.Thumbnails;
            }

            UpdateSidebarTabStates();
        }

        /// <summary>
        /// Converts a theme brush to a highly legible foreground (black or white)
        /// based on the luminance of its solid color.
        /// </summary>
        private static IBrush GetContrastingForeground(IBrush? brush)
        {
            if (brush is ISolidColorBrush scb)
            {
                var c = scb.Color;
                const double threshold = 0.6;
                // Weighted luminance scaled to 0..1. Pure red (255, 0, 0) gives 0.299, below 0.6,
                // so the text is white; yellow (255, 255, 0) gives 0.886, so the text is black.
                double luminance = (0.299 * c.R + 0.587 * c.G + 0.114 * c.B) / 255.0;
                return luminance > threshold ? Brushes.Black : Brushes.White;
            }
            // Brushes without a single colour, such as gradients, always get white text.
            return Brushes.White;
        }

        /// <summary>
        /// Subscribes the sidebar button and resize grip events.
        /// </summary>
        private void SubscribeToolbarEvents()
        {
            if (sidebarTocTab is not null)
                sidebarTocTab.Click += OnThumbnailsTabClicked;
            if (sidebarBookmarksTab is not null)
                sidebarBookmarksTab.Click += OnTocTabClicked;
            if (addBookmarkButton is not null)
                addBookmarkButton.Click += OnAddBookmarkClicked;
            if (bookmarksTabButton is not null)
                bookmarksTabButton.Click += OnBookmarksTabClicked;
            if (sidebarCollapseButton is not null)
                sidebarCollapseButton.Click += OnSidebarCollapseClicked;
            if (sidebarExpandButton is not null)
                sidebarExpandButton.Click += OnSidebarExpandClicked;
            if (sidebarHeaderBorder is not null)
            {
                sidebarHeaderBorder.PointerPressed += OnResizeGripPressed;
                sidebarHeaderBorder.PointerMoved += OnResizeGripMoved;
                sidebarHeaderBorder.PointerReleased += OnResizeGripReleased;
            }
        }

        /// <summary>
        /// Unsubscribes the sidebar button and resize grip events.
        /// </summary>
        private void UnsubscribeToolbarEvents()
        {
            if (sidebarTocTab is not null)
                sidebarTocTab.Click -= OnThumbnailsTabClicked;
            if (sidebarBookmarksTab is not null)
                sidebarBookmarksTab.Click -= OnTocTabClicked;
            if (addBookmarkButton is not null)
                addBookmarkButton.Click -= OnAddBookmarkClicked;
            if (bookmarksTabButton is not null)
                bookmarksTabButton.Click -= OnBookmarksTabClicked;
            if (sidebarCollapseButton is not null)
                sidebarCollapseButton.Click -= OnSidebarCollapseClicked;
            if (sidebarExpandButton is not null)
                sidebarExpandButton.Click -= OnSidebarExpandClicked;
            if (sidebarHeaderBorder is not null)
            {
                sidebarHeaderBorder.PointerPressed -= OnResizeGripPressed;
                sidebarHeaderBorder.PointerMoved -= OnResizeGripMoved;
                sidebarHeaderBorder.PointerReleased -= OnResizeGripReleased;
            }
        }

        /// <summary>
        /// Handles thumbnails tab click.
        /// </summary>
        private void OnThumbnailsTabClicked(object? sender, RoutedEventArgs e)
        {
            SidebarMode = SidebarMode.Thumbnails;
            PostFocus();
        }

        /// <summary>
        /// Handles table of contents tab click.
        /// </summary>
        private void OnTocTabClicked(object? sender, RoutedEventArgs e)
        {
            SidebarMode = SidebarMode.TableOfContents;
            PostFocus();
        }

        /// <summary>
        /// Handles add bookmark button click.
        /// </summary>
        private void OnAddBookmarkClicked(object? sender, RoutedEventArgs e)
        {
            AddBookmark(CurrentPage);
            PostFocus();
        }

        /// <summary>
        /// Handles bookmarks tab click.
        /// </summary>
        private void OnBookmarksTabClicked(object? sender, RoutedEventArgs e)
        {
            SidebarMode = SidebarMode.Bookmarks;
            PostFocus();
        }

        /// <summary>
        /// Handles collapse button click.
        /// </summary>
        private void OnSidebarCollapseClicked(object? sender, RoutedEventArgs e)
        {
            if (SidebarMode != SidebarMode.None)
            {
                // Only a real mode is remembered, so collapsing twice does not overwrite the mode
                // that expand should restore.
                lastSidebarMode = SidebarMode;
            }
            SidebarMode = SidebarMode.None;
            PostFocus();
        }

        /// <summary>
        /// Handles expand button click (sidebar collapsed).
        /// </summary>
        private void OnSidebarExpandClicked(object? sender, RoutedEventArgs e)
        {
            // Expanding with no remembered mode opens thumbnails rather than leaving the sidebar
            // closed.
            SidebarMode = lastSidebarMode == SidebarMode.None ? SidebarMode.Thumbnails : lastSidebarMode;
            PostFocus();
        }

        /// <summary>
        /// Handles sidebar resize grip pointer press to start resizing.
        /// </summary>
        private void OnResizeGripPressed(object? sender, PointerPressedEventArgs e)
        {
            if (e.GetCurrentPoint(sidebarHeaderBorder).Properties.IsLeftButtonPressed)
            {
                isResizingSidebar = true;
                // The start position is taken relative to this control, not the grip, so the
                // offset stays consistent while the grip moves with the resizing panel.
                resizeStartX = e.GetCurrentPoint(this).Position.X;
                resizeStartWidth = SidebarWidth;
                // Capturing the pointer keeps move and release events coming to the grip even when
                // the pointer leaves it during a drag.
                e.Pointer.Capture(sidebarHeaderBorder);
                e.Handled = true;
            }
        }

        /// <summary>
        /// Handles sidebar resize grip pointer move to update width.
        /// </summary>
        private void OnResizeGripMoved(object? sender, PointerEventArgs e)
        {
            if (!isResizingSidebar)
                return;

            double currentX = e.GetCurrentPoint(this).Position.X;
            double delta = currentX - resizeStartX;
            // The width is computed from the drag start rather than added up step by step, so
            // small rounding errors do not build up over many move events.
            SidebarWidth = resizeStartWidth + delta;
            e.Handled = true;
        }

        /// <summary>
        /// Handles sidebar resize grip pointer release to stop resizing.
        /// </summary>
        private void OnResizeGripReleased(object? sender, PointerReleasedEventArgs e)
        {
            if (!isResizingSidebar)
                return;

            isResizingSidebar = false;
            // Releasing capture here stops the grip from keeping all pointer input after the drag
            // ends.
            e.Pointer.Capture(null);
            e.Handled = true;
        }

        /// <summary>
        /// Shows either the collapsed sidebar or the open sidebar panel.
        /// </summary>
        private void UpdateSidebarVisibility()
        {
            if (collapsedSidebarBorder is not null)
                collapsedSidebarBorder.IsVisible = IsSidebarVisible && !IsSidebarOpen;
            if (sidebarDividerBorder is not null)
                sidebarDividerBorder.IsVisible = IsSidebarVisible && IsSidebarOpen;
        }

        /// <summary>
        /// Updates sidebar tab states to match current mode.
        /// </summary>
        private void UpdateSidebarTabStates()
        {
            SetTabActive(sidebarTocTab, SidebarMode == SidebarMode.Thumbnails);
            SetTabActive(sidebarBookmarksTab, SidebarMode == SidebarMode.TableOfContents);
            SetTabActive(bookmarksTabButton, SidebarMode == SidebarMode.Bookmarks);
        }

        private static void SetTabActive(Button? button, bool isChecked)
        {
            if (button is null) return;
            if (isChecked)
            {
                // The check stops the same class from being added more than once.
                if (!button.Classes.Contains("sidebar-tab-active"))
                    button.Classes.Add("sidebar-tab-active");
            }
            else
            {
                button.Classes.Remove("sidebar-tab-active");
            }
        }

        /// <summary>
        /// Called when sidebar width changes. Triggers re-render if in thumbnail mode.
        /// </summary>
        private void HandleSidebarWidthChanged()
        {
            // The content margin depends on the sidebar width in offset placement, so it is
            // updated even when thumbnails are not shown.
            UpdateContentMargin();
            if (SidebarMode != SidebarMode.Thumbnails || !isSidebarLoaded)
                return;

            // Existing items are resized synchronously first so the panel reflows at once while
            // the slower bitmap render runs in the background.
            ResizeThumbnails();

            // Cancelling the previous render before starting a new one means only the render for
            // the latest width keeps running; otherwise several full renders would pile up during
            // a drag.
            bookmarkCancellation?.Cancel();
            bookmarkCancellation = new CancellationTokenSource();
            // The render task is not awaited here, so its faults are observed instead of going
            // unobserved; the label names the trigger for diagnostics.
            TaskExtensions.ObserveTaskFaults(RenderThumbnailsAsync(bookmarkCancellation.Token), "OnSidebarWidthChanged");
        }

        /// <summary>
        /// Called when panel size changes. Triggers re-render if width changed and in thumbnail mode.
        /// </summary>
        private void HandleThumbnailsPanelSizeChanged(object? sender, SizeChangedEventArgs e)
        {
            // Height-only changes do not affect thumbnail size, so they never trigger a re-render.
            if (!e.WidthChanged || SidebarMode != SidebarMode.Thumbnails || !isSidebarLoaded)
                return;

            ResizeThumbnails();

            bookmarkCancellation?.Cancel();
            bookmarkCancellation = new CancellationTokenSource();
            TaskExtensions.ObserveTaskFaults(RenderThumbnailsAsync(bookmarkCancellation.Token), "OnThumbnailsPanelSizeChanged");
        }

        /// <summary>
        /// Updates existing thumbnail item sizes synchronously
        /// so they resize immediately even before the async rebuild executes.
        /// </summary>
        private void ResizeThumbnails()
        {
            IPdfDocument? doc = loadedDocument;
            if (doc is null || pageBorders.Count == 0)
                return;

            // Thumbnails are 32 units narrower than the sidebar but never below 80; a 300-wide
            // sidebar gives 268, a 100-wide one gives 80.
            double targetWidth = Math.Max(80, SidebarWidth - 32);
            try
            {
                // Stops at whichever is shorter, the border list or the document's page count, so
                // a list built for a different page count is never indexed past either end.
                for (int i = 0; i < pageBorders.Count && i < doc.PageCount; i++)
                {
                    (double pageWidth, double pageHeight) = doc.GetPageSize(i);
                    pageBorders[i].Width = targetWidth;
                    // Height keeps the page's aspect ratio: a 612 by 792 page at width 268 gets
                    // height 268 * (792 / 612), about 346.8.
                    pageBorders[i].Height = targetWidth * (pageHeight / pageWidth);
                }
            }
            catch (ObjectDisposedException) { }
        }
    }
}
