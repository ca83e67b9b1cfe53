/*
 * Shows settings search results as a single-column table inside a scroll view, each row with an
 * icon, a title and a category path. The data source and delegate both read the controller's
 * current results list. UpdateResults replaces that list and reloads the table. Double-clicking a
 * row passes that row's SettingEntry to the callback given to the constructor.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AppKit;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager.Search
{
    /// <summary>
    /// Popover content controller that displays search results.
    /// </summary>
    public sealed class SettingsSearchResultsController : NSViewController
    {
        private readonly NSTableView tableView;
        private readonly NSScrollView scrollView;
        private readonly Action<SettingEntry> onResultSelected;
        /// <summary>
        /// Starts empty, so the table gets a row count of zero before any results arrive.
        /// </summary>
        private IReadOnlyList<SettingSearchResult> results = Array.Empty<SettingSearchResult>();

        public SettingsSearchResultsController(Action<SettingEntry> onResultSelected)
        {
            this.onResultSelected = onResultSelected;

            // Create table view for search results
            tableView = new NSTableView
            {
                HeaderView = null, // No header needed for search results
                UsesAlternatingRowBackgroundColors = true,
                SelectionHighlightStyle = NSTableViewSelectionHighlightStyle.Regular
            };
            tableView.DoubleClick += HandleDoubleClick;

            // Single column for title and category
            var column = new NSTableColumn("Result")
            {
                Width = 400
            };
            tableView.AddColumn(column);

            // Scroll view
            scrollView = new NSScrollView
            {
                DocumentView = tableView,
                HasVerticalScroller = true,
                Frame = new CGRect(0, 0, 420, 300)
            };

            // The scroll view, 420 by 300 points, is the controller's root view; the table's
            // single column is 400 points wide.
            View = scrollView;

            // Set up data source and delegate
            tableView.DataSource = new SearchResultsDataSource(this);
            tableView.Delegate = new SearchResultsDelegate(this);
        }

        public void UpdateResults(IReadOnlyList<SettingSearchResult> newResults)
        {
            results = newResults;
            tableView.ReloadData();
        }

        private void HandleDoubleClick(object sender, EventArgs e)
        {
            nint row = tableView.ClickedRow;
            // ClickedRow is -1 when the double click lands outside any row, and the upper bound
            // keeps the index inside the current list.
            if (row >= 0 && row < results.Count)
            {
                onResultSelected(results[(int)row].Entry);
            }
        }

        private sealed class SearchResultsDataSource : NSTableViewDataSource
        {
            private readonly SettingsSearchResultsController controller;

            public SearchResultsDataSource(SettingsSearchResultsController controller)
            {
                this.controller = controller;
            }

            public override nint GetRowCount(NSTableView tableView)
            {
                // The row count always mirrors the controller's current list, so a reload after
                // UpdateResults picks up the new count.
                return controller.results.Count;
            }
        }

        private sealed class SearchResultsDelegate : NSTableViewDelegate
        {
            private readonly SettingsSearchResultsController controller;

            public SearchResultsDelegate(SettingsSearchResultsController controller)
            {
                this.controller = controller;
            }

            public override NSView GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
            {
                // Reuses a cell with the ResultCell identifier when one is available; otherwise it
                // builds a new cell with an image view, a title label and a smaller grey category
                // label.
                var cellView = tableView.MakeView("ResultCell", this) as NSTableCellView;
                if (cellView is null)
                {
                    cellView = new NSTableCellView
                    {
                        Identifier = "ResultCell"
                    };

                    // Icon
                    var imageView = new NSImageView(new CGRect(4, 4, 24, 24));
                    cellView.AddSubview(imageView);
                    cellView.ImageView = imageView;

                    // Title
                    var titleTextField = NSTextField.CreateLabel(string.Empty);
                    titleTextField.Frame = new CGRect(34, 4, 350, 20);
                    cellView.AddSubview(titleTextField);
                    cellView.TextField = titleTextField;

                    // Category path
                    var categoryLabel = NSTextField.CreateLabel(string.Empty);
                    categoryLabel.Frame = new CGRect(34, 22, 350, 14);
                    var smallFont = NSFont.SystemFontOfSize(11);
                    if (smallFont is not null)
                    {
                        categoryLabel.Font = smallFont;
                    }
                    categoryLabel.TextColor = NSColor.Gray;
                    cellView.AddSubview(categoryLabel);
                }

                var result = controller.results[(int)row];

                if (cellView.ImageView is not null)
                {
                    // Entries without their own icon fall back to the system action template
                    // image.
                    cellView.ImageView.Image = result.Entry.Icon ?? NSImage.ImageNamed(NSImageName.ActionTemplate);
                }

                if (cellView.TextField is not null)
                {
                    cellView.TextField.StringValue = result.Entry.Title ?? string.Empty;
                }

                // Update category path (second subview)
                var categoryTextField = cellView.Subviews.OfType<NSTextField>().Skip(1).FirstOrDefault();
                if (categoryTextField is not null)
                {
                    categoryTextField.StringValue = result.Entry.CategoryPath ?? string.Empty;
                }

                return cellView;
            }

            public override nfloat GetRowHeight(NSTableView tableView, nint row)
            {
                // Every row is 44 points high, enough for the 20-high title at y=4 and the 14-high
                // category label at y=22.
                return 44; // Taller rows to accommodate two lines of text
            }
        }
    }
}
