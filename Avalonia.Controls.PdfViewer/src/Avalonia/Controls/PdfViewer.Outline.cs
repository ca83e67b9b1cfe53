/*
 * Drives the viewer's sidebar: it highlights the current page's thumbnail, fills the outline tree
 * and the user-bookmark list, clears the thumbnail caches, and throttles scroll events before
 * refreshing the thumbnails. The thumbnail state lives in the lists pageBorders, thumbnailImages
 * and pageOffsets, plus the bitmaps in thumbnailBitmaps. Position i in these lists is page index
 * i, while CurrentPage is 1-based, so page 1 sits at index 0. GetVisibleThumbnailRange turns the
 * scroll position into index ranges of thumbnails to render and to keep.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.InteropServices;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using Avalonia;
using Avalonia.Controls;
using Avalonia.Controls.Pdf;
using Avalonia.Controls.Pdf.Controls;
using Avalonia.Controls.Metadata;
using Avalonia.Controls.Primitives;
using Avalonia.Data;
using Avalonia.Platform.Storage;
using Avalonia.Input;
using Avalonia.Controls.Pdf.Core;
using Avalonia.Interactivity;
using Avalonia.Layout;
using Avalonia.Media;
using Avalonia.Media.Imaging;
using Avalonia.Threading;
using Avalonia.VisualTree;

namespace Avalonia.Controls;

/// <summary>
/// A pure Avalonia .NET control for viewing PDF documents.
/// </summary>
public partial class PdfViewer : TemplatedControl
{
    // =========================================================================
    // Sidebar
    // =========================================================================

    private void UpdateThumbnailHighlight()
    {
        // With no thumbnails built there is nothing to restyle, so no dispatcher work is queued.
        if (pageBorders.Count == 0)
            return;

        // Queuing the restyle on the UI thread means the loop touches the controls on that thread,
        // whichever thread calls this method.
        Dispatcher.UIThread.Post(() =>
        {
            for (int i = 0; i < pageBorders.Count; i++)
            {
                var border = pageBorders[i];
                // Converts the 0-based loop index to the 1-based page number before comparing it
                // with CurrentPage.
                if (i + 1 == CurrentPage)
                {
                    // The brush comes from the first source that gives one: SidebarSelectionBrush,
                    // then the theme resource, then a fixed grey.
                    border.BorderBrush = SidebarSelectionBrush
                        ?? GetBrushResourceOrDefault("PdfThumbnailSelectedBorder", new SolidColorBrush(Color.Parse("#808080"), 1d));
                    border.BorderThickness = new Thickness(3);
                    border.CornerRadius = new CornerRadius(2);
                    if (border.Parent is Control host)
                    {
                        host.Classes.Set("pdf-thumbnail", true);
                        host.Classes.Set("pdf-thumbnail-current", true);
                    }
                    // The current thumbnail is scrolled into view only when its parent is a
                    // StackPanel.
                    if (border.Parent is StackPanel panel)
                        panel.BringIntoView();
                }
                else
                {
                    // Every other border is reset, so at most one thumbnail looks selected after
                    // each pass.
                    border.BorderBrush = Brushes.Transparent;
                    border.BorderThickness = new Thickness(0);
                    border.CornerRadius = new CornerRadius(0);
                    if (border.Parent is Control host)
                    {
                        host.Classes.Set("pdf-thumbnail", true);
                        host.Classes.Set("pdf-thumbnail-current", false);
                    }
                }
            }
        });
    }

    private void RefreshOutline()
    {
        // With no document loaded, both the flag and the tree are cleared, so an outline from an
        // earlier document cannot remain.
        if (loadedDocument == null)
        {
            HasOutline = false;
            if (outlineTree != null)
                outlineTree.ItemsSource = null;
            return;
        }

        var outline = loadedDocument.GetOutline();
        // An empty outline gives a null ItemsSource instead of an empty list.
        HasOutline = outline.Count > 0;
        if (outlineTree != null)
            outlineTree.ItemsSource = outline.Count > 0 ? BuildOutlineItems(outline) : null;
    }

    // =========================================================================
    // Bookmarks
    // =========================================================================

    private void PopulateUserBookmarks()
    {
        if (bookmarksList == null)
            return;

        if (userBookmarks.Count == 0)
        {
            bookmarksList.ItemsSource = null;
            return;
        }

        // Collects snippet blocks whose page text is not cached yet. LoadBookmarkTextsAsync fills
        // them after the list is shown.
        var pending = new List<(int, TextBlock)>();
        var items = new List<ListBoxItem>(userBookmarks.Count);
        foreach (var bookmark in userBookmarks)
        {
            // The row context holds the 1-based page number for the label and the handlers. The
            // 0-based PageIndex is used only to key the text cache.
            var row = new BookmarkRowContext();
            row.Owner = this;
            row.pageNumber = bookmark.PageNumber;
            int pageIndex = bookmark.PageIndex;

            var title = new TextBlock
            {
                Text = string.Format(Strings.PageLabelFormat, GetPageLabelOrNumber(row.pageNumber)),
                FontSize = 12,
                FontWeight = FontWeight.SemiBold,
            };
            var snippet = new TextBlock
            {
                FontSize = 11,
                Opacity = 0.7,
                TextWrapping = TextWrapping.Wrap,
                TextTrimming = TextTrimming.CharacterEllipsis,
                MaxLines = 3,
                Margin = new Thickness(0, 2, 0, 0),
            };

            // A cached empty string keeps the snippet hidden, so pages without text show only
            // their title.
            if (bookmarkTextCache.TryGetValue(pageIndex, out var text))
            {
                snippet.Text = text;
                snippet.IsVisible = text.Length > 0;
            }
            else
            {
                snippet.IsVisible = false;
                pending.Add((pageIndex, snippet));
            }

            var textStack = new StackPanel { Orientation = Orientation.Vertical };
            textStack.Children.Add(title);
            textStack.Children.Add(snippet);
            Grid.SetColumn(textStack, 0);

            row.removeButton = new TextBlock
            {
                Text = "✕",
                FontSize = 12,
                Opacity = 0.7,
                Padding = new Thickness(8, 1, 2, 0),
                VerticalAlignment = VerticalAlignment.Top,
                Cursor = new Cursor(StandardCursorType.Hand),
            };
            ToolTip.SetTip(row.removeButton, Strings.RemoveBookmark);
            row.hoveredRow = null;
            row.removeButton.AttachedToVisualTree += row.OnRowAttached;
            row.removeButton.DetachedFromVisualTree += row.OnRowDetached;
            Grid.SetColumn(row.removeButton, 1);
            row.removeButton.PointerPressed += row.OnRemoveBookmarkPressed;

            // The text column takes the remaining width, and the Auto column sizes itself to the
            // remove glyph.
            var grid = new Grid { ColumnDefinitions = new ColumnDefinitions("*,Auto") };
            grid.Children.Add(textStack);
            grid.Children.Add(row.removeButton);

            // Tag stores the 1-based page number, unlike the outline items, which store the
            // 0-based index.
            var item = new ListBoxItem { Content = grid, Tag = row.pageNumber };
            row.removeGlyph = row.removeButton;
            item.Tapped += row.OnBookmarkTapped;
            items.Add(item);
        }

        bookmarksList.ItemsSource = items;
        // The async text load starts only when some snippet missed the cache. Its faults are
        // observed under this method's name.
        if (pending.Count > 0)
            global::TaskExtensions.ObserveTaskFaults(LoadBookmarkTextsAsync(pending), "PopulateUserBookmarks");
    }

    /// <summary>
    /// Collapses each run of whitespace to one space. For example, "  a\n\n  b " becomes "a b". A
    /// result longer than 80 characters is cut to 80, trailing spaces are trimmed, and an ellipsis
    /// is added.
    /// </summary>
    private static string TruncateText(string text)
    {
        if (string.IsNullOrWhiteSpace(text))
            return string.Empty;

        string collapsed = Regex.Replace(text, @"\s+", " ").Trim();
        if (collapsed.Length > 80)
            return collapsed.Substring(0, 80).TrimEnd() + "…";
        return collapsed;
    }

    /// <summary>
    /// Recurses into the children, so the tree mirrors the outline's nesting at every depth.
    /// </summary>
    private List<TreeViewItem> BuildOutlineItems(IReadOnlyList<PdfBookmark> bookmarks)
    {
        var items = new List<TreeViewItem>();
        foreach (var bookmark in bookmarks)
        {
            var item = new TreeViewItem
            {
                Header = bookmark.Title,
                Tag = bookmark.PageIndex,
            };
            item.Tapped += (s, e) =>
            {
                if (s is not TreeViewItem treeItem)
                    return;
                // Taps on the expand chevron are left unhandled so the TreeView can toggle the
                // node without navigating.
                if (IsInsideExpandChevron(e.Source as Visual, treeItem))
                    return;

                // Marking the tap handled stops it from bubbling to the ancestor TreeViewItems.
                // Otherwise those items would also run this handler and jump to their own pages.
                e.Handled = true;
                if (treeItem.Tag is int pageIndex)
                {
                    // The outline stores a 0-based index. For example, index 4 becomes CurrentPage
                    // 5.
                    CurrentPage = pageIndex + 1;
                    PostFocus();
                }
            };
            if (bookmark.Children.Count > 0)
                item.ItemsSource = BuildOutlineItems(bookmark.Children);
            items.Add(item);
        }
        return items;
    }

    private static bool IsInsideExpandChevron(Visual source, Visual item)
    {
        // The walk goes up from the tapped visual and stops at the item itself, so a chevron
        // belonging to an ancestor item is never matched.
        for (var current = source; current != null && current != item; current = current.GetVisualParent())
        {
            if (current is Control && current.Name == "PART_ExpandCollapseChevron")
                return true;
        }
        return false;
    }

    // =========================================================================
    // Thumbnails sidebar
    // =========================================================================

    private void ClearThumbnails()
    {
        // Images and border children are detached before the bitmaps are disposed. The index guard
        // handles a pageBorders list that is shorter than thumbnailImages.
        for (int i = 0; i < thumbnailImages.Count; i++)
        {
            thumbnailImages[i].Source = null;
            if (i < pageBorders.Count)
                pageBorders[i].Child = null;
        }

        foreach (var bitmap in thumbnailBitmaps)
            bitmap.Dispose();

        thumbnailBitmaps.Clear();
        pageBorders.Clear();
        thumbnailImages.Clear();
        pageOffsets.Clear();
    }

    private void AttachScrollViewer()
    {
        // The scroll viewer is looked up and subscribed only once, and only after rightCluster
        // exists, so the handler is never attached twice.
        if (thumbnailScrollViewer != null || rightCluster == null)
            return;

        thumbnailScrollViewer = rightCluster.GetVisualAncestors().OfType<ScrollViewer>().FirstOrDefault();
        if (thumbnailScrollViewer != null)
            thumbnailScrollViewer.ScrollChanged += OnThumbnailScrollChanged;
    }

    private void OnThumbnailScrollChanged(object sender, ScrollChangedEventArgs e)
    {
        // Scroll events are ignored unless the thumbnails sidebar is loaded, showing, and still
        // attached.
        if (isDetached || !isSidebarLoaded || SidebarMode != SidebarMode.Thumbnails)
            return;

        // The timer is created lazily and stops itself inside its callback, so each start produces
        // a single refresh.
        if (scrollDebounceTimer == null)
        {
            scrollDebounceTimer = new DispatcherTimer(TimeSpan.FromMilliseconds(100), DispatcherPriority.Background, (_, _) =>
            {
                scrollDebounceTimer.Stop();
                saveTask = RefreshSidebarThumbnails();
            });
        }

        // A running timer is not restarted. During continuous scrolling the refresh therefore
        // fires about every 100 ms, instead of waiting for the scrolling to stop.
        if (!scrollDebounceTimer.IsEnabled)
            scrollDebounceTimer.Start();
    }

    /// <summary>
    /// Returns renderStart, renderEnd, keepStart, keepEnd and a focus index, all 0-based and
    /// inclusive.
    /// </summary>
    private (int, int, int, int, int) GetVisibleThumbnailRange()
    {
        int count = pageBorders.Count;
        // With no thumbnails, each range has end -1 below start 0, so loops over these ranges run
        // zero times.
        if (count == 0)
            return (0, -1, 0, -1, 0);

        int first = -1;
        int last = -1;
        var viewer = thumbnailScrollViewer;
        // A zero viewport height means the viewer has not been laid out, so the fallback below is
        // used.
        if (viewer != null && viewer.Viewport.Height > 0)
        {
            double top = viewer.Offset.Y;
            double bottom = top + viewer.Viewport.Height;
            for (int i = 0; i < count; i++)
            {
                // Hosts that have not been measured have no usable bounds and are skipped.
                if (pageBorders[i].Parent is not Control host || host.Bounds.Height <= 0)
                    continue;

                var bounds = host.Bounds;
                // A host counts as visible when any part of it overlaps the span from top to
                // bottom.
                if (bounds.Bottom < top || bounds.Top > bottom)
                    continue;

                if (first < 0)
                    first = i;
                last = i;
            }
        }

        if (first < 0)
        {
            // Fallback range: the current page plus up to three pages after it, clamped to the
            // valid indexes.
            int current = Math.Clamp(CurrentPage - 1, 0, count - 1);
            first = current;
            last = Math.Min(count - 1, current + 3);
        }

        // Rendering extends 4 past the visible range, and keeping extends 12. For example, with 50
        // pages and 10 to 13 visible, render is 6 to 17 and keep is 0 to 25. If CurrentPage is 30,
        // focus is 29 clamped to 17.
        int renderStart = Math.Max(0, first - 4);
        int renderEnd = Math.Min(count - 1, last + 4);
        int keepStart = Math.Max(0, first - 12);
        int keepEnd = Math.Min(count - 1, last + 12);
        int focus = Math.Clamp(CurrentPage - 1, renderStart, renderEnd);
        return (renderStart, renderEnd, keepStart, keepEnd, focus);
    }
}
