/*
 * Shows a compact search window, with a hidden title and no standard buttons, that finds vaults
 * and connections by name and opens the one chosen. Typing updates the KVO-bound SearchValue,
 * which restarts a 350 ms timer. When the timer fires, DoSearchUpdate builds result items on the
 * timer thread and hands them to the UI thread, where an array controller feeds the table and the
 * results area is resized with a short animation. SearchFieldEx routes the arrow, Return and
 * Escape keys in the field to the selection, open and hide handlers. The map from repository ID to
 * name is rebuilt each time the window becomes key; both the multi-vault sort and each connection
 * row's path read it. Losing key status saves the query, clears it and hides the window, and
 * becoming key again restores that query.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading.Tasks;
using AppKit;
using Client;
using CoreAnimation;
using CoreGraphics;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Entities;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using Daldevel.RemoteDesktopManager.Properties;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// A single-instance window that is also its own table delegate, so it supplies the row and
    /// cell views for the results table itself.
    /// </summary>
    public class FindQuicklyWindow : NSWindow, INSTableViewDelegate
    {
        #region Singleton

        /// <summary>
        /// Backing field for the lazily created instance; once created, it is reused every later
        /// time the window is shown.
        /// </summary>
        private static FindQuicklyWindow _sharedFindQuicklyWindow;

        public static FindQuicklyWindow SharedFindQuicklyWindow
        {
            get
            {
                // The window is created and centered on first access only; later accesses return
                // the same window wherever it was last moved.
                if (_sharedFindQuicklyWindow == null)
                {
                    _sharedFindQuicklyWindow = new FindQuicklyWindow();
                    _sharedFindQuicklyWindow.Center();
                }

                return _sharedFindQuicklyWindow;
            }
        }

        #endregion

        private NSButton _btnCloseSearchPopover;
        private NSImageView _imgInputSearch;
        private NSArrayController _tableViewController;
        private NSTableView _tableViewSearch;
        private NSScrollView _scrollView;
        /// <summary>
        /// Height of the results scroll view. It starts at 0, and DoSearchUpdate sets it to 44
        /// points per result, capped at 330.
        /// </summary>
        private NSLayoutConstraint _scrollViewHeightConstraint;
        /// <summary>
        /// Maps repository ID to repository name. OnWindowIsKey rebuilds it; it is used to sort
        /// multi-vault results and to build connection paths. It is null until the window first
        /// becomes key.
        /// </summary>
        private Dictionary<Guid, string> _dataSourceIdById;

        /// <summary>
        /// Query saved when the window loses key status and restored the next time it becomes key.
        /// </summary>
        private string _previousOpenName;

        private SearchFieldEx _searchBox;

        /// <summary>
        /// Debounce timer: every SearchValue change restarts it and DoSearchUpdate stops it again,
        /// so it behaves as a one-shot that fires 350 ms after the last change.
        /// </summary>
        private System.Timers.Timer _searchTimer;

        private string _searchValue;

        /// <summary>
        /// KVC key bound both by the search field's value and by the close button's hidden state;
        /// the field uses continuous updates, so each keystroke arrives here.
        /// </summary>
        [Export("searchValue")]
        private string SearchValue
        {
            get
            {
                return _searchValue;
            }

            set
            {
                // Will/DidChangeValue notify the bindings, so values set from code (clearing,
                // restoring) also appear in the field and refresh the close button.
                WillChangeValue("searchValue");
                _searchValue = value;
                DidChangeValue("searchValue");

                // Stop then Start resets the interval, so typing "abc" quickly gives one search
                // 350 ms after "c" instead of three. Changes made in code also pass through here,
                // so clearing the text schedules a search that empties the list.
                _searchTimer.Stop();
                _searchTimer.Start();
            }
        }

        /// <summary>
        /// Separator strip below the search row. Its height constraint is 0 with no results and 1
        /// with results, so its border shows only as a line above the list.
        /// </summary>
        private NSBox _topSearchBox;
        private NSLayoutConstraint _topBoxHeightConstraint;

        /// <summary>
        /// Private, so instances come only through SharedFindQuicklyWindow; every constructor runs
        /// the same setup.
        /// </summary>
        private FindQuicklyWindow()
        {
            InitializeComponents();
        }

        private FindQuicklyWindow(NSCoder coder) : base(coder)
        {
            InitializeComponents();
        }

        private FindQuicklyWindow(nint handle) : base(handle)
        {
            InitializeComponents();
        }

        private FindQuicklyWindow(NSObjectFlag t) : base(t)
        {
            InitializeComponents();
        }

        /// <summary>
        /// Builds the whole UI in code: window chrome, then the search row (icon, field, clear
        /// button), the separator box and the results table inside a scroll view, chained top to
        /// bottom by constraints. The separator and scroll view heights start at 0, so only the
        /// search row shows until results arrive.
        /// </summary>
        private void InitializeComponents()
        {
            StyleMask = NSWindowStyle.Titled | NSWindowStyle.FullSizeContentView; // Makes the titlebar unbordered
            MovableByWindowBackground = true;

            TitlebarAppearsTransparent = true;

            TitleVisibility = NSWindowTitleVisibility.Hidden;
            ShowsToolbarButton = false;

            // Each standard button is hidden only if the window returns one for that kind; the
            // null checks cover a missing button.
            var fullScreenButton = StandardWindowButton(NSWindowButton.FullScreenButton);
            if (fullScreenButton != null)
            {
                fullScreenButton.Hidden = true;
            }

            var closeButton = StandardWindowButton(NSWindowButton.CloseButton);
            if (closeButton != null)
            {
                closeButton.Hidden = true;
            }

            var minimizeButton = StandardWindowButton(NSWindowButton.MiniaturizeButton);
            if (minimizeButton != null)
            {
                minimizeButton.Hidden = true;
            }

            var zoomButton = StandardWindowButton(NSWindowButton.ZoomButton);
            if (zoomButton != null)
            {
                zoomButton.Hidden = true;
            }

            // The initial 454 × 48 frame holds just the search row; the content view is given the
            // same size so the constraints below start from it.
            SetFrame(new CGRect(0, 0, 454, 48), false);
            this.ContentView.SetFrameSize(this.Frame.Size);

            // Resigning key hides the window and clears the query, and becoming key reloads
            // repository names and focuses the field. Activating any other window therefore
            // dismisses this one.
            DidResignKey += OnWindowResignKey;
            DidBecomeKey += OnWindowIsKey;

            // Search with some delay to avoid spam connection manager for each character entered
            _searchTimer = new System.Timers.Timer(350);
            // System.Timers.Timer raises Elapsed on a thread-pool thread, so DoSearchUpdate has to
            // marshal its table and constraint changes to the UI thread.
            _searchTimer.Elapsed += DoSearchUpdate;

            // Create image for search box icon
            _imgInputSearch = new NSImageView() { Image = Resources.SearchTemplate };

            // The icon is pinned 12 points from the top-left of the content view at a fixed 24 ×
            // 24.
            ContentView.AddSubview(_imgInputSearch); // move up in hierarchy
            _imgInputSearch.TranslatesAutoresizingMaskIntoConstraints = false;

            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_imgInputSearch, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 12),
                NSLayoutConstraint.Create(_imgInputSearch, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 12)
            });

            _imgInputSearch.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_imgInputSearch, NSLayoutAttribute.Width,  NSLayoutRelation.Equal, 1, 24),
                NSLayoutConstraint.Create(_imgInputSearch, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 24),
            });

            // Create TextBox for search text
            _searchBox = new SearchFieldEx();
            _searchBox.Bordered = false;
            _searchBox.DrawsBackground = false;
            _searchBox.FocusRingType = NSFocusRingType.None;
            _searchBox.Font = NSFont.SystemFontOfSize(19);
            _searchBox.DidStartReturn += OnSearchBoxReturn;
            _searchBox.DidCancel += OnSearchBoxCancel;
            _searchBox.DidStartUp += OnSearchBoxUp;
            _searchBox.DidStartDown += OnSearchBoxDown;
            // Two-way binding to searchValue. NSContinuouslyUpdatesValue pushes every keystroke
            // instead of waiting for Return, and both placeholder options show the find-quickly
            // label when the value is null or nothing is selected.
            _searchBox.Bind(NSTextField.ValueBinding, this, "searchValue", new NSDictionary(AppkitConstants.NSContinuouslyUpdatesValueBindingOption, NSNumber.FromBoolean(true),
                                                                                            AppkitConstants.NSNullPlaceholderBindingOption, new NSString(UIResources.lblFindQuickly),
                                                                                            AppkitConstants.NSNoSelectionPlaceholderBindingOption, new NSString(UIResources.lblFindQuickly)));


            ContentView.AddSubview(_searchBox); // move up in hierarchy
            _searchBox.TranslatesAutoresizingMaskIntoConstraints = false;

            // The field has no width constraint and fills the gap between the icon and the clear
            // button. At the 454-point width: 454 − (12 + 24 + 8) − 8 − 14 − 22 = 366 points.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_searchBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _imgInputSearch, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(_searchBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 12)
            });

            _searchBox.AddConstraint(NSLayoutConstraint.Create(_searchBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 24));

            // Create button to close popover
            _btnCloseSearchPopover = new NSButton();
            _btnCloseSearchPopover.SetButtonType(NSButtonType.MomentaryPushIn);
            _btnCloseSearchPopover.BezelStyle = NSBezelStyle.SmallSquare;
            _btnCloseSearchPopover.ImagePosition = NSCellImagePosition.ImageOnly;
            _btnCloseSearchPopover.ImageScaling = NSImageScale.ProportionallyDown;
            _btnCloseSearchPopover.Image = NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate);

            _btnCloseSearchPopover.Bordered = false;
            _btnCloseSearchPopover.Activated += OnBtnCloseSearchPopoverClicked;
            // The hidden state follows searchValue through IsNullOrEmptyTransformer, so the
            // button's visibility is re-evaluated on every text change.
            _btnCloseSearchPopover.Bind(NSButton.HiddenBinding,
                                        this,
                                        "searchValue",
                                        new NSDictionary(AppkitConstants.NSValueTransformerBindingOption, new Client.IsNullOrEmptyTransformer()));

            ContentView.AddSubview(_btnCloseSearchPopover); // put up in hierarchy
            _btnCloseSearchPopover.TranslatesAutoresizingMaskIntoConstraints = false;

            // A top offset of 17 with a height of 14 centers the button on the 24-point row
            // starting at 12: 12 + 24/2 = 29 = 17 + 14/2.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_btnCloseSearchPopover, NSLayoutAttribute.Left, NSLayoutRelation.Equal, _searchBox, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(_btnCloseSearchPopover, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, -22),
                NSLayoutConstraint.Create(_btnCloseSearchPopover, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 17)
            });

            _btnCloseSearchPopover.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_btnCloseSearchPopover, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 14),
                NSLayoutConstraint.Create(_btnCloseSearchPopover, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 14)
            });

            // Top search Box
            _topSearchBox = new NSBox(new CGRect(0, 0, 460, 0))
            {
                BoxType = NSBoxType.NSBoxCustom,
                BorderColor = ColorConstants.Border,
                TitlePosition = NSTitlePosition.NoTitle,
            };

            ContentView.AddSubview(_topSearchBox);
            _topSearchBox.TranslatesAutoresizingMaskIntoConstraints = false;

            // The separator sits 13 points below the icon, 12 + 24 + 13 = 49 points from the
            // content top, and spans the full width.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_topSearchBox, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_topSearchBox, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _imgInputSearch, NSLayoutAttribute.Bottom, 1, 13),
                NSLayoutConstraint.Create(_topSearchBox, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0)
            });

            // Kept in a field so DoSearchUpdate can switch the separator between 0 and 1 point.
            _topBoxHeightConstraint = NSLayoutConstraint.Create(_topSearchBox, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
            _topSearchBox.AddConstraint(_topBoxHeightConstraint);

            // ScrollView
            _scrollView = new NSScrollView(new CGRect(0, 0, 454, 330))
            {
                BorderType = NSBorderType.NoBorder,
                HasVerticalScroller = true,
                AutohidesScrollers = true,
                DrawsBackground = false
            };

            // TableView
            _tableViewSearch = new NSTableView(new CGRect(0, 0, 454, 330))
            {
                HeaderView = null,
                BackgroundColor = NSColor.Clear,
                RowHeight = 44f,
                AllowsMultipleSelection = false,
                RefusesFirstResponder = true,
                IntercellSpacing = new CGSize(0, 0),
                AllowsEmptySelection = false,
                Delegate = this
            };

            // The table above uses 44-point rows, the same figure DoSearchUpdate uses per result.
            // RefusesFirstResponder keeps focus in the search field so arrow keys reach
            // SearchFieldEx. On macOS Big Sur and later the table is also set to the plain style.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
            {
                BigSurHelper.SetStyle(_tableViewSearch, Client.NSTableViewStyle.Plain);
            }

            // A double-click opens the selected result exactly as Return in the field does.
            _tableViewSearch.DoubleClick += OnTableViewDoubleClick;

            // Create a column for the text
            var column = new NSTableColumn("Connection")
            {
                Width = 454
            };
            // A single column sized to the 454-point width; the delegate method
            // TableView_GetViewForItem supplies its cells.
            _tableViewSearch.AddColumn(column);

            // Holds the result items. AvoidsEmptySelection has the controller pick a selection
            // when content is added, matching the table's refusal of an empty selection.
            _tableViewController = new NSArrayController { AvoidsEmptySelection = true };

            // The table's content and selection are bound to the controller, so each row's
            // objectValue is a result item and SelectedObjects in OnBtnConnectionOpenClicked
            // tracks the table's selected row.
            _tableViewSearch.Bind(NSTableView.ContentBinding, _tableViewController, "arrangedObjects", ObjectHelper.NSDictionaryEmpty);
            _tableViewSearch.Bind(NSTableView.SelectionIndexesBinding, _tableViewController, "selectionIndexes", ObjectHelper.NSDictionaryEmpty);

            _scrollView.DocumentView = _tableViewSearch;

            ContentView.AddSubview(_scrollView); // put up in hierarchy
            _scrollView.TranslatesAutoresizingMaskIntoConstraints = false;

            // The scroll view runs from the separator's bottom to the content view's bottom, so
            // its height constraint decides how far the content extends below the search row.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, _topSearchBox, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0),
                NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0)
            });

            // Starts at 0, so the table stays collapsed until a search returns items.
            _scrollViewHeightConstraint = NSLayoutConstraint.Create(_scrollView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
            _scrollView.AddConstraint(_scrollViewHeightConstraint);

        }

        private void OnTableViewDoubleClick(object sender, EventArgs e)
        {
            OnBtnConnectionOpenClicked();
        }

        /// <summary>
        /// Down arrow: with no selection it selects the first row; otherwise it moves down one row
        /// and stops at the last row without wrapping. With 5 rows and row 4 selected, nothing
        /// changes. The selected row is then scrolled into view.
        /// </summary>
        private void OnSearchBoxDown()
        {
            if (_tableViewSearch.RowCount > 0)
            {
                if (_tableViewSearch.SelectedRowCount == 0)
                {
                    _tableViewSearch.SelectRow(0, false);
                }
                else if (_tableViewSearch.SelectedRow < _tableViewSearch.RowCount - 1)
                {
                    _tableViewSearch.SelectRow(_tableViewSearch.SelectedRow + 1, false);
                }

                // Guards against -1, which SelectedRow returns when nothing is selected.
                if (_tableViewSearch.SelectedRow > -1)
                    _tableViewSearch.ScrollRowToVisible(_tableViewSearch.SelectedRow);
            }
        }

        private void OnSearchBoxReturn()
        {
            OnBtnConnectionOpenClicked();
        }

        /// <summary>
        /// Escape hides the window without opening anything.
        /// </summary>
        private void OnSearchBoxCancel()
        {
            OrderOut(this);
        }

        /// <summary>
        /// Up arrow mirrors OnSearchBoxDown: with no selection it selects the last row, otherwise
        /// it moves up one row and stops at row 0.
        /// </summary>
        private void OnSearchBoxUp()
        {
            if (_tableViewSearch.RowCount > 0)
            {
                if (_tableViewSearch.SelectedRowCount == 0)
                {
                    _tableViewSearch.SelectRow(_tableViewSearch.RowCount - 1, false);
                }
                else if (_tableViewSearch.SelectedRow > 0)
                {
                    _tableViewSearch.SelectRow(_tableViewSearch.SelectedRow - 1, false);
                }

                if (_tableViewSearch.SelectedRow > -1)
                    _tableViewSearch.ScrollRowToVisible(_tableViewSearch.SelectedRow);
            }
        }

        /// <summary>
        /// Runs on the timer's thread-pool thread. It computes the matching vaults and connections
        /// there, then posts the table refresh and resize to the UI thread through
        /// ThreadManager.Invoke.
        /// </summary>
        private void DoSearchUpdate(object sender, System.Timers.ElapsedEventArgs e)
        {
            // Makes the repeating timer act as a one-shot; the next SearchValue change starts it
            // again.
            _searchTimer.Stop();

            Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity[] repositoryConnections;
            Connection[] connections;

            // An empty or null query yields no items, which collapses the list to height 0.
            if (string.IsNullOrEmpty(SearchValue))
            {
                repositoryConnections = new RepositoryEntity[] { };
                connections = new Connection[] { };
            }
            else
            {
                if (RepositoryManager.IsSupported())
                {
                    // Vault names are matched case-insensitively by lowercasing both sides, with a
                    // null name counted as empty, and the matches are sorted by name. The query
                    // "Pro" matches both "Production" and "my project".
                    repositoryConnections = RepositoryManager.Repositories.Where(p => StringUtils.NullToEmpty(p.Name).ToLower().Contains(StringUtils.NullToEmpty(SearchValue).ToLower())).OrderBy(p => p.Name).ToArray<Daldevel.RemoteDesktopManager.Business.Entities.RepositoryEntity>();
                }
                else
                {
                    repositoryConnections = new RepositoryEntity[] { };
                }

                // The multi-vault search runs only when repositories are supported and the current
                // data source allows it; otherwise only the loaded connections are filtered.
                if (RepositoryManager.IsSupported() && DataSourceManager.DataSource != null && DataSourceManager.DataSource.SupportMultiVaultSearch)
                {
                    // Results are ordered by their repository's name from _dataSourceIdById, so
                    // this branch depends on OnWindowIsKey having filled the map. A connection
                    // with no RepositoryID or an unknown one gets an empty key and sorts ahead of
                    // named repositories; ties fall to Group, then NameExpanded.
                    connections = MultiVaultAdvancedSearchManager.Search(MultiVaultAdvancedSearchManager.CreateFilterSearchParameters(SearchValue))
                        .OrderBy(p => p.RepositoryID == null || !_dataSourceIdById.ContainsKey(ExtensionUtils.ToGuid(p.RepositoryID)) ? string.Empty : _dataSourceIdById[ExtensionUtils.ToGuid(p.RepositoryID)])
                        .ThenBy(p => p.Group).ThenBy(p => p.NameExpanded).ToArray<Daldevel.RemoteDesktopManager.Business.Connection>();
                }
                else
                {
                    // Fallback: a case-insensitive substring match on NameExpanded over the
                    // currently loaded connections, ordered by Group, then NameExpanded.
                    connections = ConnectionManager.Connections.Where(p => StringUtils.NullToEmpty(p.NameExpanded).ToLower().Contains(StringUtils.NullToEmpty(SearchValue).ToLower())).OrderBy(p => p.Group).ThenBy(p => p.NameExpanded).ToArray<Daldevel.RemoteDesktopManager.Business.Connection>();
                }
            }

            // Vaults come before connections in the list. Both are wrapped in the common base type
            // so the table binds the same image, name and path keys for every row.
            var items = repositoryConnections.Select(p => new FindQuicklyRepositoryResultItem(p)).Cast<FindQuicklyResultItem>().Concat(connections.Select(p => new FindQuicklyConnectionResultItem(p))).ToArray();

            // The results area is 44 points per item, capped at 330 (seven and a half rows): 3
            // items give 132, 10 give 330.
            int topBoxHeight = Math.Min(items.Length * 44, 330);

            ThreadManager.Invoke(() =>
            {
                // Content is replaced, not merged, so results from the previous query do not
                // remain.
                _tableViewController.Clear();

                if (items.Length > 0)
                {
                    _tableViewController.AddObjects(NSArray.FromObjects(items));

                    // Selects the first result so Return opens it without any arrow key presses.
                    if (_tableViewSearch.RowCount > 0)
                    {
                        _tableViewSearch.SelectRow(0, false);
                    }
                }

                // only animate if there is a change
                if ((nfloat)topBoxHeight != _scrollViewHeightConstraint.Constant)
                {
                    // Animates the scroll view height over 0.1 s through the constraint's animator
                    // proxy; when the animation finishes, the separator is set to 1 point with
                    // results and 0 without. Because this sits inside the change check, the
                    // separator changes only when the height does.
                    NSAnimationContext.RunAnimation(
                        (context) =>
                        {
                            context.Duration = 0.1;
                            context.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Default);

                            ((NSLayoutConstraint)_scrollViewHeightConstraint.Animator).Constant = topBoxHeight;
                        },
                        () =>
                        {
                            _topBoxHeightConstraint.Constant = topBoxHeight == 0 ? 0 : 1;
                        }
                    );
                }
            }, false, false);
        }

        /// <summary>
        /// Runs when the window becomes key: it rebuilds the repository map, restores the last
        /// query and focuses the field with its text selected, so typing replaces it.
        /// </summary>
        private void OnWindowIsKey(object sender, EventArgs e)
        {
            Dictionary<Guid, string> dataSourceIdById;

            if (!RepositoryManager.IsSupported())
            {
                dataSourceIdById = new Dictionary<Guid, string>();
            }
            else
            {
                // Repository IDs must be unique, because ToDictionary throws on a duplicate key.
                // The field is then swapped to the new map in one assignment, so readers see
                // either the old map or the new one.
                dataSourceIdById = RepositoryManager.Repositories.ToDictionary(
                    p => p.ID,
                    p => p.Name);
            }

            _dataSourceIdById = dataSourceIdById;

            // Setting SearchValue restarts the debounce timer, so the earlier results are rebuilt
            // 350 ms later. An empty saved query leaves the field as it was cleared on resign.
            if (!string.IsNullOrEmpty(_previousOpenName))
            {
                SearchValue = _previousOpenName;
            }

            if (_searchBox != null)
            {
                MakeFirstResponder(_searchBox);
                _searchBox.SelectText(this);
            }
        }

        /// <summary>
        /// The query is saved before it is cleared: clearing restarts the timer, which empties the
        /// list while the window is hidden, and the saved text returns on the next show.
        /// </summary>
        private void OnWindowResignKey(object sender, EventArgs e)
        {
            _previousOpenName = SearchValue;
            SearchValue = string.Empty;

            OrderOut(this);
        }

        /// <summary>
        /// Clearing the query also hides this button through its binding and, after the debounce
        /// delay, empties the list.
        /// </summary>
        private void OnBtnCloseSearchPopoverClicked(object sender, EventArgs e)
        {
            SearchValue = string.Empty;
        }

        /// <summary>
        /// Opens the first selected result after hiding the window. A vault result switches to the
        /// repositories view and to that vault; a connection result switches view and vault as
        /// needed, then selects or opens the connection.
        /// </summary>
        private void OnBtnConnectionOpenClicked()
        {
            if (_tableViewController.SelectedObjects == null || _tableViewController.SelectedObjects.Length == 0)
                return;

            // Ignores a selected object that is not a result item.
            if (!(_tableViewController.SelectedObjects[0] is FindQuicklyResultItem resultItem))
                return;

            OrderOut(this);

            // Repositories
            if (resultItem is FindQuicklyRepositoryResultItem repositoryResultItem)
            {
                var repository = repositoryResultItem.Repository;

                if (repository == null) return;

                // The view mode is set only when it differs from the current one.
                if (Kernel.UIService.ViewMode != ViewMode.Repositories)
                {
                    Kernel.UIService.ViewMode = ViewMode.Repositories;
                }

                // Switch repository if needed
                if (RepositoryManager.IsSupported())
                {
                    // ChangeRepository runs only when the chosen vault is not already the current
                    // one.
                    if (!RepositoryManager.IsCurrentRepository(DataSourceManager.DataSource.ID.ToString(),repository.IDString))
                    {
                        var result = RepositoryManager.ChangeRepository(repository.ID);
                    }
                }

                return;
            }

            // Connection
            if (resultItem is FindQuicklyConnectionResultItem connectionResultItem)
            {
                var connection = connectionResultItem.Connection;

                if (connection == null) return;

                // Records whether a view mode or vault change happened, because the open step then
                // waits for the UI to catch up.
                bool delay = false;

                // Private-vault connections go to the private vault view and skip vault switching;
                // other connections may need both the repositories view and a vault change.
                if (connection.IsPrivate)
                {
                    if (Kernel.UIService.ViewMode != ViewMode.PrivateVault)
                    {
                        Kernel.UIService.ViewMode = ViewMode.PrivateVault;
                        delay = true;
                    }
                }
                else
                {
                    if (Kernel.UIService.ViewMode != ViewMode.Repositories)
                    {
                        Kernel.UIService.ViewMode = ViewMode.Repositories;
                        delay = true;
                    }

                    // Switch repository if needed
                    if (RepositoryManager.IsSupported())
                    {
                        if (!RepositoryManager.IsCurrentRepository(connection.DataSourceID.ToString(), connection.RepositoryID))
                        {
                            // A refused vault change stops the open.
                            if (!RepositoryManager.ChangeRepository(ExtensionUtils.ToGuid(connection.RepositoryID)))
                                return;

                            Kernel.UIService.FrmMain.RefreshRepositories();

                            // Get new connection instance
                            connection = ConnectionManager.Connections.FirstOrDefault(p => p.ID == connection.ID);

                            if (connection == null) return;

                            delay = true;
                        }
                    }
                }

                // Depending on the ShowSessionSectionPane option, this either clears the filter
                // and selects the connection in the main window, or opens the connection directly.
                Action openConnection = () =>
                {
                    if (OptionManager.Options.ShowSessionSectionPane)
                    {
                        FilterManager.Filter = String.Empty;
                        Kernel.UIService.FrmMain.SelectConnection(connection);
                    }
                    else
                    {
                        var result = ConnectionManager.OpenConnection(connection);
                    }
                };

                // After the 250 ms wait the continuation can run off the UI thread, so
                // openConnection is sent back through ThreadManager.Invoke.
                if (delay)
                {
                    // Execute with a slight delay to allow the UI to change session view mode
                    Task.Delay(250).ContinueWith(_ => ThreadManager.Invoke(openConnection, false, false));
                }
                else
                {
                    openConnection();
                }

                return;
            }
        }

        /// <summary>
        /// Creates a fresh cell for each row and binds its selected property to the row view's
        /// selected state, so the text turns white on a highlighted row. GetRowView with true
        /// creates the row view if it does not exist yet, which goes through GetRowViewForRow.
        /// </summary>
        [Export("tableView:viewForTableColumn:row:")]
        private NSView TableView_GetViewForItem(NSTableView tableView, NSTableColumn tableColumn, nint row)
        {
            var cell = new TagsTableCellView();
            var rowView = tableView.GetRowView(row, true);
            cell.Bind(new NSString("selected"), rowView, "selected", ObjectHelper.NSDictionaryEmpty);
            return cell;
        }

        /// <summary>
        /// Every row uses MyTableRowView so that selection is painted with its own fill.
        /// </summary>
        [Export("tableView:rowViewForRow:")]
        public NSTableRowView GetRowViewForRow(NSTableView tableView, nint row)
        {
            return new MyTableRowView();
        }

        #region Top-level internal classes

        /// <summary>
        /// Common base for table rows; the exported image, path and name keys are what the cell's
        /// objectValue bindings read.
        /// </summary>
        abstract class FindQuicklyResultItem : NSObject
        {
            [Export("image")]
            public abstract NSImage Image { get; }

            [Export("path")]
            public abstract string Path { get; }

            [Export("name")]
            public abstract string Name { get; }
        }

        class FindQuicklyConnectionResultItem : FindQuicklyResultItem
        {
            private readonly Connection _connection;

            public FindQuicklyConnectionResultItem(Connection connection)
            {
                _connection = connection;
            }

            public Connection Connection => _connection;

            /// <summary>
            /// Converted from the connection's large image each time the binding reads it.
            /// </summary>
            public override NSImage Image => _connection.LargeImage.ToNSImage();

            /// <summary>
            /// Builds a breadcrumb from the root name, then the private-vault label or the vault
            /// name, then each group level. Root "Main", vault "Ops" and group "Servers\Linux" give
            /// "Main &gt; Ops &gt; Servers &gt; Linux".
            /// </summary>
            public override string Path
            {
                get
                {
                    var tokens = new List<string>();

                    var root = RootConnectionManager.RootConnection.Name;

                    // The root's name is kept unless it is empty or matches the default root name
                    // ignoring case; in either of those cases the data source name is used
                    // instead.
                    if (string.IsNullOrEmpty(root) || root.ToUpper() == RootConnectionManager.DEFAULT_ROOT_NAME.ToUpper())
                    {
                        root = ConnectionManager.DataSource.Name;
                    }

                    tokens.Add(root);

                    if (_connection.IsPrivate)
                    {
                        tokens.Add(UIResources.gbPrivateVault);
                    }
                    else
                    {
                        // Reads the shared window's map; if the map is not built yet or lacks the
                        // connection's vault, the vault segment is left out.
                        if (SharedFindQuicklyWindow._dataSourceIdById != null && SharedFindQuicklyWindow._dataSourceIdById.TryGetValue(_connection.RepositoryID.ToGuid(), out var dataSourceName))
                        {
                            tokens.Add(dataSourceName);
                        }
                    }

                    if (!string.IsNullOrEmpty(_connection.Group))
                    {
                        // Backslash separates group levels. StringSplitOptions.None keeps empty
                        // segments, so a trailing backslash adds an empty crumb.
                        tokens.AddRange(_connection.Group.Split("\\", StringSplitOptions.None));
                    }

                    return string.Join(" > ", tokens);
                }
            }

            public override string Name => _connection.NameFormatted;
        }

        class FindQuicklyRepositoryResultItem : FindQuicklyResultItem
        {
            private readonly RepositoryEntity _repository;

            public FindQuicklyRepositoryResultItem(RepositoryEntity repository)
            {
                _repository = repository;
            }

            public RepositoryEntity Repository => _repository;

            public override NSImage Image => _repository.LargeImage.ToNSImage();

            /// <summary>
            /// Vault rows show a fixed label as their path instead of a location.
            /// </summary>
            public override string Path => UIResources.lblVault;

            public override string Name => _repository.Name;
        }
        #endregion

        #region Inner Classes

        /// <summary>
        /// Row cell built in code: an icon, a name field and a path field bound to objectValue,
        /// with text colors driven by the selected property.
        /// </summary>
        class TagsTableCellView : NSTableCellView
        {
            private NSTextField _txtName;
            private NSImageView _imageView;
            private NSTextField _txtPath;
            private bool _selected;

            public TagsTableCellView() : base()
            {
                InitializeComponents();
            }

            public TagsTableCellView(CGRect frameRect) : base(frameRect)
            {
                InitializeComponents();
            }

            public TagsTableCellView(NSCoder coder) : base(coder)
            {
                InitializeComponents();
            }

            public TagsTableCellView(nint handle) : base(handle)
            {
                InitializeComponents();
            }

            public TagsTableCellView(NSObjectFlag t) : base(t)
            {
                InitializeComponents();
            }

            /// <summary>
            /// Bound to the row view's selected state in TableView_GetViewForItem. The text is
            /// white while selected, so it reads on the selection fill, and returns to the label
            /// colors otherwise.
            /// </summary>
            [Export("selected")]
            bool Selected
            {
                get
                {
                    return _selected;
                }
                set
                {
                    WillChangeValue("selected");
                    _selected = value;
                    DidChangeValue("selected");

                    _txtName.TextColor = _selected ? NSColor.White : NSColor.LabelColor;
                    _txtPath.TextColor = _selected ? NSColor.White : NSColor.SecondaryLabelColor;
                }
            }

            void InitializeComponents()
            {
                // Uses fixed frames rather than constraints: a 32-point icon with 6-point margins
                // fills the 44-point row (6 + 32 + 6), and the name (y 23) and path (y 7) lines
                // sit in a 376-point strip to its right.
                _imageView = new NSImageView(new CGRect(10, 6, 32, 32));
                _imageView.Bind(new NSString("value"), this, "objectValue.image", ObjectHelper.NSDictionaryEmpty);
                AddSubview(_imageView);

                _txtName = new NSTextField(new CGRect(58, 23, 376, 17))
                {
                    Font = NSFont.SystemFontOfSize(14),
                    TextColor = NSColor.LabelColor,
                    Editable = false,
                    Selectable = false,
                    Bordered = false,
                    DrawsBackground = false,
                    LineBreakMode = NSLineBreakMode.TruncatingMiddle
                };
                // The name feeds both the value and the tooltip, so a middle-truncated name can be
                // read in full on hover.
                _txtName.Bind(new NSString("value"), this, "objectValue.name", ObjectHelper.NSDictionaryEmpty);
                _txtName.Bind(new NSString("toolTip"), this, "objectValue.name", ObjectHelper.NSDictionaryEmpty);
                AddSubview(_txtName);

                _txtPath = new NSTextField(new CGRect(58, 7, 376, 14))
                {
                    Font = NSFont.SystemFontOfSize(11),
                    TextColor = NSColor.SecondaryLabelColor,
                    Editable = false,
                    Selectable = false,
                    Bordered = false,
                    DrawsBackground = false,
                    LineBreakMode = NSLineBreakMode.TruncatingMiddle,
                };
                // The path uses the same value-and-tooltip pairing as the name line, in the
                // smaller secondary style.
                _txtPath.Bind(new NSString("value"), this, "objectValue.path", ObjectHelper.NSDictionaryEmpty);
                _txtPath.Bind(new NSString("toolTip"), this, "objectValue.path", ObjectHelper.NSDictionaryEmpty);
                AddSubview(_txtPath);
            }
        }

        /// <summary>
        /// A row view that paints its own selection background.
        /// </summary>
        class MyTableRowView : NSTableRowView
        {
            public MyTableRowView()
            {
            }

            public MyTableRowView(CoreGraphics.CGRect frameRect) : base(frameRect)
            {
            }

            public MyTableRowView(NSCoder coder) : base(coder)
            {
            }

            public MyTableRowView(nint handle) : base(handle)
            {
            }

            public MyTableRowView(NSObjectFlag t) : base(t)
            {
            }

            /// <summary>
            /// Fills the dirty part of the row with the system selected-content color, and draws
            /// nothing when highlighting is turned off.
            /// </summary>
            public override void DrawSelection(CoreGraphics.CGRect dirtyRect)
            {
                if (SelectionHighlightStyle == NSTableViewSelectionHighlightStyle.None)
                {
                    return;
                }

                NSColor.SelectedContentBackgroundColor.SetFill();
                NSBezierPath.FromRect(dirtyRect).Fill();
            }
        }

        /// <summary>
        /// A text field that acts as its own delegate so it can intercept the editing commands for
        /// up, down, Return and Escape.
        /// </summary>
        private class SearchFieldEx : NSTextField, INSTextFieldDelegate
        {
            public SearchFieldEx() : base()
            {
                InitializeComponents();
            }

            public SearchFieldEx(CGRect frameRect) : base(frameRect)
            {
                InitializeComponents();
            }

            public SearchFieldEx(NSCoder coder) : base(coder)
            {
                InitializeComponents();
            }

            public SearchFieldEx(nint handle) : base(handle)
            {
                InitializeComponents();
            }

            public SearchFieldEx(NSObjectFlag t) : base(t)
            {
                InitializeComponents();
            }

            public delegate void SearchBoxEventHandler();

            public event SearchBoxEventHandler DidStartDown;

            public event SearchBoxEventHandler DidStartReturn;

            public event SearchBoxEventHandler DidCancel;

            public event SearchBoxEventHandler DidStartUp;

            /// <summary>
            /// Returning true tells AppKit the command is handled, which suppresses its default
            /// behavior such as moving the caret. A command with no subscriber returns false, and
            /// the field then handles it normally.
            /// </summary>
            [Export("control:textView:doCommandBySelector:")]
            private bool SearchBox_DoCommandBySelector(NSControl control, NSTextView textView, Selector commandSelector)
            {
                switch (commandSelector.Name)
                {
                    case "moveUp:":
                        if (DidStartUp != null)
                        {
                            DidStartUp();
                            return true;
                        }
                        break;
                    case "moveDown:":
                        if (DidStartDown != null)
                        {
                            DidStartDown();
                            return true;
                        }
                        break;
                    case "insertNewline:":
                        if (DidStartReturn != null)
                        {
                            DidStartReturn();
                            return true;
                        }
                        break;
                    case "cancelOperation:":
                        if (DidCancel != null)
                        {
                            DidCancel();
                            return true;
                        }
                        break;
                    default:
                        break;
                }
                return false;
            }

            private void InitializeComponents()
            {
                // Self-delegation is what routes control:textView:doCommandBySelector: to
                // SearchBox_DoCommandBySelector.
                Delegate = this;
            }
        }
        #endregion
    }
}
