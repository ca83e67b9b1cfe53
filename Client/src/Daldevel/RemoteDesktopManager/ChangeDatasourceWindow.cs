/*
 * Shows a floating search panel for picking a data source, shared as one lazily created instance.
 * Text typed into the search field is written to SearchValue through a binding, and each change
 * restarts a 350 ms timer. When the timer fires, Refresh filters DataSourceManager.DataSources by
 * name, wraps each match for bindings, loads the results into an array controller on the main
 * thread and resizes the result list. Arrow keys, Return and Escape are caught by the search field
 * and drive the table's selection, choose the selected data source or hide the panel. Becoming key
 * restores the saved search text and refreshes, and losing key saves the text and hides the panel.
 */
using System;
using System.Drawing;
using System.Linq;
using AppKit;
using Client;
using CoreAnimation;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Managers;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.RemoteDesktopManager.Services;
using Daldevel.Utils;
using Foundation;
using ObjCRuntime;
using CoreGraphics;

namespace Daldevel.RemoteDesktopManager
{
    /// <summary>
    /// Acts as the table's delegate so it can supply a custom row view and cell view for every row;
    /// the constructors are private, so the panel is only reached through
    /// SharedChangeDatasourceWindow.
    /// </summary>
    public class ChangeDatasourceWindow : NSPanel, INSTableViewDelegate
    {
        /// <summary>
        /// A borderless text field that is its own delegate, so it sees editing commands from the
        /// field editor before they run and can turn them into events.
        /// </summary>
        private class DatasourceSearchField : NSTextField, INSTextFieldDelegate
        {
            public delegate void KeyDownEvent();

            /// <summary>
            /// Each event is nullable; a key with no handler attached falls through to the field
            /// editor's normal behaviour.
            /// </summary>
            public event KeyDownEvent? OnDownKeyPressed;
            public event KeyDownEvent? OnEnterKeyPressed;
            public event KeyDownEvent? OnEscapeKeyPressed;
            public event KeyDownEvent? OnUpKeyPressed;

            public DatasourceSearchField()
            {
                Initialize();
            }

            public DatasourceSearchField(CGRect frameRect) : base(frameRect)
            {
                Initialize();
            }

            public DatasourceSearchField(NSCoder coder) : base(coder)
            {
                Initialize();
            }

            public DatasourceSearchField(NativeHandle handle) : base(handle)
            {
                Initialize();
            }

            public DatasourceSearchField(NSObjectFlag t) : base(t)
            {
                Initialize();
            }

            /// <summary>
            /// Called by the field editor for each command selector. Returning true marks the
            /// command handled; returning false lets the text view perform it. For example, Down
            /// while typing arrives as "moveDown:", raises OnDownKeyPressed and returns true, so
            /// the caret does not move.
            /// </summary>
            [Export("control:textView:doCommandBySelector:")]
            private bool DoCommand(NSControl control, NSTextView textView, Selector selector)
            {
                switch (selector.Name)
                {
                    case "cancelOperation:":
                        if (OnEscapeKeyPressed is { } escapeHandler)
                        {
                            escapeHandler();
                            return true;
                        }
                        break;
                    case "insertNewline:":
                        if (OnEnterKeyPressed is { } enterHandler)
                        {
                            enterHandler();
                            return true;
                        }
                        break;
                    case "moveDown:":
                        if (OnDownKeyPressed is { } downHandler)
                        {
                            downHandler();
                            return true;
                        }
                        break;
                    case "moveUp:":
                        if (OnUpKeyPressed is { } upHandler)
                        {
                            upHandler();
                            return true;
                        }
                        break;
                }

                return false;
            }


            /// <summary>
            /// Every constructor calls this, so any creation path wires up the command
            /// interception.
            /// </summary>
            private void Initialize()
            {
                Delegate = this;
            }

        }

        /// <summary>
        /// Row cell with an icon, a name line and a type line. Each one is bound through KVC to
        /// objectValue.image, objectValue.name and objectValue.type, which resolve against the
        /// SearchedDatasource the table assigns for the row.
        /// </summary>
        private class TableCellView : NSTableCellView
        {
            private NSImageView imageView;
            private NSTextField nameField;
            private bool selected;
            private NSTextField typeField;

            public TableCellView()
            {
                Initialize();
            }

            public TableCellView(CGRect frameRect) : base(frameRect)
            {
                Initialize();
            }

            public TableCellView(NSCoder coder) : base(coder)
            {
                Initialize();
            }

            public TableCellView(NativeHandle handle) : base(handle)
            {
                Initialize();
            }

            public TableCellView(NSObjectFlag t) : base(t)
            {
                Initialize();
            }

            /// <summary>
            /// Exported so it can be bound to the row view's "selected" key. The setter notifies
            /// observers, then recolours the text white on the selection fill and back to the label
            /// colours otherwise. It relies on Initialize having created both fields.
            /// </summary>
            [Export("selected")]
            private bool Selected
            {
                get => selected;
                set
                {
                    WillChangeValue("selected");
                    selected = value;
                    DidChangeValue("selected");
                    nameField.TextColor = selected ? NSColor.White : NSColor.Label;
                    typeField.TextColor = selected ? NSColor.White : NSColor.SecondaryLabel;
                }
            }

            private void Initialize()
            {
                // Fixed frames fit the table's 44 pt rows: the 32 pt icon at y=6 leaves 6 pt above
                // and below. Text starts at x=58 and is 376 wide, ending at 434, inside the 460 pt
                // column.
                imageView = new NSImageView(new CGRect(10, 6, 32, 32));
                imageView.Bind("value", this, "objectValue.image", null);
                AddSubview(imageView);

                nameField = new NSTextField(new CGRect(58, 23, 376, 17))
                {
                    Font = NSFont.SystemFontOfSize(14),
                    TextColor = NSColor.Label,
                    Editable = false,
                    Selectable = false,
                    Bordered = false,
                    DrawsBackground = false,
                    LineBreakMode = NSLineBreakMode.TruncatingMiddle
                };
                nameField.Bind("value", this, "objectValue.name", null);
                // The tooltip carries the full name because middle truncation can hide part of it.
                nameField.Bind("toolTip", this, "objectValue.name", null);
                AddSubview(nameField);

                typeField = new NSTextField(new CGRect(58, 7, 376, 14))
                {
                    Font = NSFont.SystemFontOfSize(11),
                    TextColor = NSColor.SecondaryLabel,
                    Editable = false,
                    Selectable = false,
                    Bordered = false,
                    DrawsBackground = false,
                    LineBreakMode = NSLineBreakMode.TruncatingMiddle
                };
                typeField.Bind("value", this, "objectValue.type", null);
                typeField.Bind("toolTip", this, "objectValue.type", null);
                AddSubview(typeField);
            }

        }

        /// <summary>
        /// Row view that fills its whole bounds with the selected-content colour when selected,
        /// instead of the default selection drawing; nothing is drawn when the highlight style is
        /// None.
        /// </summary>
        private class TableRowView : NSTableRowView
        {
            public TableRowView()
            {
            }

            public TableRowView(CGRect frameRect) : base(frameRect)
            {
            }

            public TableRowView(NSCoder coder) : base(coder)
            {
            }

            public TableRowView(NativeHandle handle) : base(handle)
            {
            }

            public TableRowView(NSObjectFlag t) : base(t)
            {
            }

            public override void DrawSelection(CGRect dirtyRect)
            {
                if (SelectionHighlightStyle != NSTableViewSelectionHighlightStyle.None)
                {
                    NSColor.SelectedContentBackground.SetFill();
                    NSBezierPath selectionPath = NSBezierPath.FromRect(Bounds);
                    selectionPath.Fill();
                }
            }
        }

        /// <summary>
        /// 352 is eight 44 pt rows; longer result lists scroll inside that height.
        /// </summary>
        private const int RESULT_LIST_VIEW_HEIGHT = 352;
        /// <summary>
        /// Raises the panel's top edge this many points above the vertical middle of the screen;
        /// see Center.
        /// </summary>
        private const float WINDOW_LOCATION_OFFSET = 100;
        private const float WINDOW_WIDTH = 460;

        /// <summary>
        /// Backing store for the single instance, created on first access and then reused, so the
        /// search text and position persist between showings.
        /// </summary>
        private static ChangeDatasourceWindow? sharedChangeDatasourceWindow;
        private NSButton? clearButton;
        private NSScreen? currentScreen;
        private NSImageView? imageView;
        /// <summary>
        /// True while Refresh is replacing the items; UpdateListViewHeight returns early while it
        /// is set.
        /// </summary>
        private bool isClearingItems;
        private NSArrayController? itemsArray;
        private NSTableView? listView;
        private NSScrollView? listViewContainer;
        private NSLayoutConstraint? listViewHeightConstraint;
        /// <summary>
        /// Search text saved when the panel loses key status and restored when it becomes key
        /// again.
        /// </summary>
        private string? preservedSearchValue;
        private DatasourceSearchField? searchField;
        private System.Timers.Timer? searchTimer;
        /// <summary>
        /// Backing field of the KVC key "searchValue" that the search field and the clear button
        /// are bound to.
        /// </summary>
        private string? searchValue;
        private NSBox? separator;
        private NSLayoutConstraint? separatorHeightConstraint;

        private ChangeDatasourceWindow()
        {
            Initialize();
        }

        private ChangeDatasourceWindow(NSCoder coder) : base(coder)
        {
            Initialize();
        }

        private ChangeDatasourceWindow(NativeHandle handle) : base(handle)
        {
            Initialize();
        }

        private ChangeDatasourceWindow(NSObjectFlag t) : base(t)
        {
            Initialize();
        }

        /// <summary>
        /// Creates the panel the first time it is read and returns the same instance afterwards.
        /// </summary>
        public static ChangeDatasourceWindow SharedChangeDatasourceWindow
        {
            get
            {
                if (sharedChangeDatasourceWindow == null)
                {
                    sharedChangeDatasourceWindow = new ChangeDatasourceWindow();
                }

                return sharedChangeDatasourceWindow;
            }
        }

        /// <summary>
        /// Exported as "searchValue" for the two-way binding with the search field. Each write
        /// notifies observers, then restarts the debounce timer. For example, typing "abc" quickly
        /// restarts it three times, and only one Refresh runs, 350 ms after the last key.
        /// </summary>
        [Export("searchValue")]
        private string? SearchValue
        {
            get => searchValue;
            set
            {
                WillChangeValue("searchValue");
                searchValue = value;
                DidChangeValue("searchValue");

                // Stopping before starting resets the countdown rather than letting an earlier one
                // finish.
                searchTimer.Stop();
                searchTimer.Start();
            }
        }

        /// <summary>
        /// Repositions only when the screen differs from the last one used, so a panel the user
        /// dragged keeps its place on the same screen. The panel is centred horizontally in the
        /// visible frame. CGRect.Bottom is Y + Height, so the top edge lands 100 pt above the
        /// middle. Example: visible frame y=0, height 1000, panel height 48 gives origin.y = 1000 -
        /// 500 - 48 + 100 = 552, so the top is at 600.
        /// </summary>
        public void Center(NSScreen screenToCenterIn)
        {
            if (currentScreen == null || !currentScreen.Equals(screenToCenterIn))
            {
                currentScreen = screenToCenterIn;
                var origin = new CGPoint(screenToCenterIn.VisibleFrame.Left + (screenToCenterIn.VisibleFrame.Width - Frame.Width) / 2,
                    screenToCenterIn.VisibleFrame.Bottom - screenToCenterIn.VisibleFrame.Height / 2 - Frame.Height + WINDOW_LOCATION_OFFSET);

                SetFrameOrigin(origin);
            }
        }

        /// <summary>
        /// Every row gets a TableRowView, so selection always uses the custom full-width fill.
        /// </summary>
        [Export("tableView:rowViewForRow:")]
        public NSTableRowView GetRowViewForRow(NSTableView tableView, nint row)
        {
            var rowView = new TableRowView();
            return rowView;
        }

        /// <summary>
        /// Assigns through the property so the bound field empties, the clear button updates and
        /// the timer triggers a Refresh that lists every data source.
        /// </summary>
        private void ClearSearchField(object? sender, EventArgs e)
        {
            SearchValue = string.Empty;
        }

        /// <summary>
        /// Builds a new cell on each request, with no reuse. Fetching the row view with
        /// makeIfNecessary true creates it through GetRowViewForRow if needed. The cell's
        /// "selected" is bound to the row's "selected", so text colours follow the selection.
        /// </summary>
        [Export("tableView:viewForTableColumn:row:")]
        private NSView GetViewForItem(NSTableView tableView, NSTableColumn? tableColumn, nint row)
        {
            var view = new TableCellView();
            var rowView = tableView.GetRowView(row, true);
            view.Bind("selected", rowView, "selected", null);

            return view;
        }

        /// <summary>
        /// Configures a floating, non-activating panel with a hidden title bar and no standard
        /// buttons, then builds the search row, separator and result list with Auto Layout. The
        /// list's height constraint starts at 0, so only the search row shows until results arrive.
        /// </summary>
        private void Initialize()
        {
            FloatingPanel = true;
            StyleMask = NSWindowStyle.NonactivatingPanel | NSWindowStyle.Titled | NSWindowStyle.FullSizeContentView;
            HidesOnDeactivate = false;
            Level = NSWindowLevel.Floating;
            MovableByWindowBackground = true;
            TitlebarAppearsTransparent = true;
            TitleVisibility = NSWindowTitleVisibility.Hidden;
            ShowsToolbarButton = false;
            isClearingItems = false;

            var fullScreenButton = StandardWindowButton(NSWindowButton.FullScreenButton);
            if (fullScreenButton != null)
            {
                fullScreenButton.Hidden = true;
            }

            var miniaturizeButton = StandardWindowButton(NSWindowButton.MiniaturizeButton);
            if (miniaturizeButton != null)
            {
                miniaturizeButton.Hidden = true;
            }

            var closeButton = StandardWindowButton(NSWindowButton.CloseButton);
            if (closeButton != null)
            {
                closeButton.Hidden = true;
            }

            var zoomButton = StandardWindowButton(NSWindowButton.ZoomButton);
            if (zoomButton != null)
            {
                zoomButton.Hidden = true;
            }

            // 48 pt is the search row alone: 12 pt top margin, 24 pt icon, 12 pt below.
            SetFrame(new CGRect(0, 0, WINDOW_WIDTH, 48), false);
            ContentView.SetFrameSize(Frame.Size);

            // Key status drives the panel's lifecycle: gaining it loads results, losing it hides
            // the panel.
            DidResignKey += WindowDidResignKey;
            DidBecomeKey += WindowDidBecomeKey;

            // System.Timers.Timer raises Elapsed on a thread-pool thread, which is why Refresh
            // marshals its UI work to the main thread.
            searchTimer = new System.Timers.Timer(350);
            searchTimer.Elapsed += SearchTimerElapsed;

            imageView = new NSImageView
            {
                Image = Resources.SearchTemplate
            };
            ContentView.AddSubview(imageView);
            imageView.TranslatesAutoresizingMaskIntoConstraints = false;
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 12),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 12)
            });
            imageView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 24),
                NSLayoutConstraint.Create(imageView, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 24)
            });

            searchField = new DatasourceSearchField();
            searchField.Bordered = false;
            searchField.DrawsBackground = false;
            searchField.FocusRingType = NSFocusRingType.None;
            searchField.Font = NSFont.SystemFontOfSize(19);
            searchField.OnEnterKeyPressed += SearchFieldEnterKeyPressed;
            searchField.OnEscapeKeyPressed += SearchFieldEscapeKeyPressed;
            searchField.OnUpKeyPressed += SearchFieldUpKeyPressed;
            searchField.OnDownKeyPressed += SearchFieldDownKeyPressed;
            // Continuously-updates makes every keystroke write SearchValue, not just Return. The
            // localized label is shown as placeholder for the null and no-selection cases.
            searchField.Bind(new NSString("value"), this, "searchValue", NSDictionary.FromObjectsAndKeys(new NSObject[]
            {
                NSNumber.FromBoolean(true), new NSString(UIResources.lblSearchDataSources), new NSString(UIResources.lblSearchDataSources)
            }, new NSObject[]
            {
                AppkitConstants.NSContinuouslyUpdatesValueBindingOption, AppkitConstants.NSNullPlaceholderBindingOption, AppkitConstants.NSNoSelectionPlaceholderBindingOption
            }));
            ContentView.AddSubview(searchField);
            searchField.TranslatesAutoresizingMaskIntoConstraints = false;
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(searchField, NSLayoutAttribute.Left, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(searchField, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 12)
            });
            searchField.AddConstraint(NSLayoutConstraint.Create(searchField, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 24));

            clearButton = new NSButton();
            clearButton.SetButtonType(NSButtonType.MomentaryPushIn);
            clearButton.BezelStyle = NSBezelStyle.SmallSquare;
            clearButton.ImagePosition = NSCellImagePosition.ImageOnly;
            clearButton.ImageScaling = NSImageScale.ProportionallyDown;
            clearButton.Image = NSImage.ImageNamed(NSImageName.StopProgressFreestandingTemplate);
            clearButton.Bordered = false;
            clearButton.Activated += ClearSearchField;
            // Visibility is bound through IsNullOrEmptyTransformer to searchValue, so the button
            // follows the search text without extra code.
            clearButton.Bind(new NSString("hidden"), this, "searchValue", NSDictionary.FromObjectAndKey(new IsNullOrEmptyTransformer(), AppkitConstants.NSValueTransformerBindingOption));
            ContentView.AddSubview(clearButton);
            clearButton.TranslatesAutoresizingMaskIntoConstraints = false;
            // The clear button is pinned 22 pt from the right edge, and the search field stretches
            // between the icon and the button.
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Left, NSLayoutRelation.Equal, searchField, NSLayoutAttribute.Right, 1, 8),
                NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Top, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Top, 1, 17),
                NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, -22)
            });
            clearButton.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, 14),
                NSLayoutConstraint.Create(clearButton, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 14)
            });

            separator = new NSBox(new CGRect(0, 0, WINDOW_WIDTH, 0))
            {
                BoxType = NSBoxType.NSBoxCustom,
                BorderColor = ColorConstants.Border,
                TitlePosition = NSTitlePosition.NoTitle,
                TranslatesAutoresizingMaskIntoConstraints = false
            };
            ContentView.AddSubview(separator);
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(separator, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(separator, NSLayoutAttribute.Top, NSLayoutRelation.Equal, imageView, NSLayoutAttribute.Bottom, 1, 13),
                NSLayoutConstraint.Create(separator, NSLayoutAttribute.Right, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Right, 1, 0)
            });
            // Kept in a field so UpdateListViewHeight can collapse the separator to 0 when there
            // are no results.
            separatorHeightConstraint = NSLayoutConstraint.Create(separator, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 1);
            separator.AddConstraint(separatorHeightConstraint);

            listViewContainer = new NSScrollView(new CGRect(0, 0, WINDOW_WIDTH, 200))
            {
                BorderType = NSBorderType.NoBorder,
                HasVerticalScroller = true,
                AutohidesScrollers = true,
                DrawsBackground = false
            };

            // RefusesFirstResponder keeps keyboard focus in the search field, which forwards the
            // arrow keys instead. AllowsEmptySelection false and the controller's
            // AvoidsEmptySelection keep a row selected whenever there are items.
            listView = new NSTableView(new CGRect(0, 0, WINDOW_WIDTH, 200))
            {
                HeaderView = null,
                BackgroundColor = NSColor.Clear,
                RowHeight = 44,
                AllowsMultipleSelection = false,
                RefusesFirstResponder = true,
                IntercellSpacing = new CGSize(0, 0),
                AllowsEmptySelection = false,
                Delegate = this
            };

            // The Style property is only set from Big Sur onward.
            if (SystemHelper.GetOSXVersion() >= SystemHelper.MacOSBigSur)
            {
                listView.Style = AppKit.NSTableViewStyle.Plain;
            }

            listView.DoubleClick += ListViewDoubleClick;

            NSTableColumn tableColumn = new("SingleColumn")
            {
                Width = WINDOW_WIDTH
            };
            listView.AddColumn(tableColumn);

            itemsArray = new NSArrayController
            {
                AvoidsEmptySelection = true
            };
            // Binding content and selection to the array controller means
            // itemsArray.SelectedObjects reflects the highlighted row, which is what the Return
            // handler reads.
            listView.Bind("content", itemsArray, "arrangedObjects", null);
            listView.Bind("selectionIndexes", itemsArray, "selectionIndexes", null);

            listViewContainer.DocumentView = listView;
            listViewContainer.TranslatesAutoresizingMaskIntoConstraints = false;
            ContentView.AddSubview(listViewContainer);
            ContentView.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Left, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Bottom, NSLayoutRelation.Equal, ContentView, NSLayoutAttribute.Bottom, 1, 0),
                NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Top, NSLayoutRelation.Equal, separator, NSLayoutAttribute.Bottom, 1, 1)
            });
            listViewContainer.AddConstraints(new[]
            {
                NSLayoutConstraint.Create(listView, NSLayoutAttribute.Left, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Left, 1, 0),
                NSLayoutConstraint.Create(listView, NSLayoutAttribute.Top, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Top, 1, 0),
                NSLayoutConstraint.Create(listView, NSLayoutAttribute.Right, NSLayoutRelation.Equal, listViewContainer, NSLayoutAttribute.Right, 1, 0)
            });
            // The scroll view's height is driven only by this constant; UpdateListViewHeight
            // animates it between 0 and RESULT_LIST_VIEW_HEIGHT.
            listViewHeightConstraint = NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Height, NSLayoutRelation.Equal, 1, 0);
            ContentView.AddConstraints(new[]
            {
                listViewHeightConstraint,
                NSLayoutConstraint.Create(listViewContainer, NSLayoutAttribute.Width, NSLayoutRelation.Equal, 1, WINDOW_WIDTH),
            });
        }

        /// <summary>
        /// A double click chooses the row just like Return.
        /// </summary>
        private void ListViewDoubleClick(object? sender, EventArgs e)
        {
            SearchFieldEnterKeyPressed();
        }

        /// <summary>
        /// Builds the result list on the calling thread. With no search text, every data source is
        /// listed in manager order. Otherwise the list is a case-insensitive substring match on
        /// Name with null entries skipped, sorted by name; for example "prod" matches both
        /// "Production" and "My Prod".
        /// </summary>
        private void Refresh()
        {
            var datasources = string.IsNullOrEmpty(SearchValue)
                ? DataSourceManager.DataSources.Select(datasource => new SearchedDatasource(datasource)).ToArray()
                : DataSourceManager.DataSources.Where(datasource => datasource != null &&
                    StringUtils.NullToEmpty(datasource.Name).ToLower().Contains(StringUtils.NullToEmpty(SearchValue).ToLower())).OrderBy(datasource => datasource.Name).Select(datasource => new SearchedDatasource(datasource)).ToArray();

            // Item and layout changes run through ThreadManager.Invoke because Refresh is also
            // called from the timer thread.
            ThreadManager.Invoke(() =>
            {
                isClearingItems = true;

                itemsArray.Clear();
                if (datasources.Length > 0)
                {
                    itemsArray.AddObjects(NSArray.FromObjects(datasources));
                    // Selecting the first row lets Return choose the top match straight away.
                    if (listView.RowCount > 0)
                    {
                        listView.SelectRow(0, false);
                    }
                }

                isClearingItems = false;

                UpdateListViewHeight();
            });
        }

        /// <summary>
        /// Down selects the first row when nothing is selected, otherwise the next row. It stops at
        /// the last row with no wrap-around, then scrolls the selection into view.
        /// </summary>
        private void SearchFieldDownKeyPressed()
        {
            if (listView.RowCount > 0)
            {
                if (listView.SelectedRowCount == 0)
                {
                    listView.SelectRow(0, false);
                }
                else if (listView.SelectedRow < listView.RowCount - 1)
                {
                    listView.SelectRow(listView.SelectedRow + 1, false);
                }

                if (listView.SelectedRow > -1)
                {
                    listView.ScrollRowToVisible(listView.SelectedRow);
                }
            }
        }

        /// <summary>
        /// Returns without doing anything unless a SearchedDatasource is selected. Otherwise it
        /// hides the panel, then asks the action service to select that data source by ID.
        /// </summary>
        private void SearchFieldEnterKeyPressed()
        {
            if (itemsArray.SelectedObjects == null || itemsArray.SelectedObjects.Length == 0)
            {
                return;
            }

            if (itemsArray.SelectedObjects[0] is not SearchedDatasource searchedDatasource)
            {
                return;
            }

            OrderOut(this);

            // If the wrapper holds no data source, the panel is only hidden.
            if (searchedDatasource.Datasource is not { } datasource)
            {
                return;
            }

            Kernel.ActionService.SelectDataSource(datasource.ID);
        }

        /// <summary>
        /// Escape hides the panel without changing the search text.
        /// </summary>
        private void SearchFieldEscapeKeyPressed()
        {
            OrderOut(this);
        }

        /// <summary>
        /// Up mirrors Down: with no selection it jumps to the last row, and it stops at the first
        /// row.
        /// </summary>
        private void SearchFieldUpKeyPressed()
        {
            if (listView.RowCount > 0)
            {
                if (listView.SelectedRowCount == 0)
                {
                    listView.SelectRow(listView.RowCount - 1, false);
                }
                else if (listView.SelectedRow > 0)
                {
                    listView.SelectRow(listView.SelectedRow - 1, false);
                }

                if (listView.SelectedRow > -1)
                {
                    listView.ScrollRowToVisible(listView.SelectedRow);
                }
            }
        }

        /// <summary>
        /// The timer auto-resets by default, so it is stopped here to make each burst of typing
        /// produce a single Refresh.
        /// </summary>
        private void SearchTimerElapsed(object? sender, System.Timers.ElapsedEventArgs e)
        {
            searchTimer.Stop();
            Refresh();
        }

        /// <summary>
        /// Target height is item count times 44, capped at 352. For example, 3 items give 132; 10
        /// items give 440, capped to 352 with scrolling; 0 gives 0. It returns early if the height
        /// is unchanged.
        /// </summary>
        private void UpdateListViewHeight()
        {
            if (isClearingItems) return;

            var newHeight = 0;
            if(itemsArray.GetCount() > 0)
            {
                newHeight = Math.Min((int)itemsArray.GetCount() * (int)listView.RowHeight, RESULT_LIST_VIEW_HEIGHT);
            }
            
            if (newHeight == listViewHeightConstraint.Constant)
                return;
            
            // Animates the height change over 0.1 s. The separator is shown, or hidden and
            // collapsed to 0, only in the completion handler, after the list has finished
            // resizing.
            var updateListViewHeightAction = new Action(() =>
            {
                NSAnimationContext.RunAnimation(ctx =>
                {
                    ctx.Duration = 0.1;
                    ctx.TimingFunction = CAMediaTimingFunction.FromName(CAMediaTimingFunction.Default);
                    listViewHeightConstraint.Animator.Constant = newHeight;
                }, () =>
                {
                    separator.Hidden = newHeight == 0;
                    separatorHeightConstraint.Constant = newHeight == 0 ? 0 : 1;
                });
            });

            // Runs directly when already on the main thread, otherwise marshals the animation
            // there.
            if (ThreadManager.IsMainThread)
            {
                updateListViewHeightAction();
            }
            else
            {
                ThreadManager.Invoke(() =>
                {
                    updateListViewHeightAction();
                });
            }
        }

        /// <summary>
        /// Restores saved text by assigning the backing field directly, so no change notification
        /// is sent and the timer is not restarted; the Refresh below applies it at once. Empty
        /// saved text is not restored.
        /// </summary>
        private void WindowDidBecomeKey(object? sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(preservedSearchValue))
            {
                searchValue = preservedSearchValue;
            }

            if (searchField != null)
            {
                // Focuses the search field and selects its text, so typing replaces the previous
                // query.
                MakeFirstResponder(searchField);
                searchField.SelectText(this);
            }

            Refresh();
        }

        /// <summary>
        /// Losing key status, for example after a click elsewhere, saves the current text and hides
        /// the panel.
        /// </summary>
        private void WindowDidResignKey(object? sender, EventArgs args)
        {
            preservedSearchValue = SearchValue;
            OrderOut(this);
        }

        /// <summary>
        /// NSObject wrapper that exposes a data source's image, name and type through exported keys
        /// for the cell bindings, and keeps the data source itself for the Return handler.
        /// </summary>
        private class SearchedDatasource : NSObject
        {
            private readonly BaseConnectionDataSource datasource;

            public SearchedDatasource(BaseConnectionDataSource datasource)
            {
                this.datasource = datasource;
            }

            public BaseConnectionDataSource Datasource => datasource;

            [Export("image")]
            public NSImage Image => datasource.ImageLarge.ToNSImage();

            [Export("name")]
            public string Name => datasource.Name;

            [Export("type")]
            public string Type => datasource.TypeName;
        }
    }
}
